namespace Constancias_SIAE_AlumnoInscrito
{
	partial class FormNumeroConstancia
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelTipoConstancia = new System.Windows.Forms.Label();
			this.labelFecha = new System.Windows.Forms.Label();
			this.labelNoRecibo = new System.Windows.Forms.Label();
			this.textBoxNoRecibo = new System.Windows.Forms.TextBox();
			this.buttonAceptar = new System.Windows.Forms.Button();
			this.buttonSinRecibo = new System.Windows.Forms.Button();
			this.buttonCancelar = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelTipoConstancia
			// 
			this.labelTipoConstancia.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelTipoConstancia.Location = new System.Drawing.Point(12, 12);
			this.labelTipoConstancia.Name = "labelTipoConstancia";
			this.labelTipoConstancia.Size = new System.Drawing.Size(386, 20);
			this.labelTipoConstancia.TabIndex = 0;
			this.labelTipoConstancia.Text = "Constancia";
			// 
			// labelFecha
			// 
			this.labelFecha.Location = new System.Drawing.Point(12, 36);
			this.labelFecha.Name = "labelFecha";
			this.labelFecha.Size = new System.Drawing.Size(386, 20);
			this.labelFecha.TabIndex = 1;
			this.labelFecha.Text = "Fecha:";
			// 
			// labelNoRecibo
			// 
			this.labelNoRecibo.AutoSize = true;
			this.labelNoRecibo.Location = new System.Drawing.Point(12, 73);
			this.labelNoRecibo.Name = "labelNoRecibo";
			this.labelNoRecibo.Size = new System.Drawing.Size(150, 16);
			this.labelNoRecibo.TabIndex = 2;
			this.labelNoRecibo.Text = "No. de recibo de pago:";
			// 
			// textBoxNoRecibo
			// 
			this.textBoxNoRecibo.Location = new System.Drawing.Point(170, 70);
			this.textBoxNoRecibo.MaxLength = 20;
			this.textBoxNoRecibo.Name = "textBoxNoRecibo";
			this.textBoxNoRecibo.Size = new System.Drawing.Size(228, 22);
			this.textBoxNoRecibo.TabIndex = 3;
			// 
			// buttonAceptar
			// 
			this.buttonAceptar.Location = new System.Drawing.Point(90, 112);
			this.buttonAceptar.Name = "buttonAceptar";
			this.buttonAceptar.Size = new System.Drawing.Size(96, 28);
			this.buttonAceptar.TabIndex = 4;
			this.buttonAceptar.Text = "Aceptar";
			this.buttonAceptar.Click += new System.EventHandler(this.buttonAceptar_Click);
			// 
			// buttonSinRecibo
			// 
			this.buttonSinRecibo.Location = new System.Drawing.Point(196, 112);
			this.buttonSinRecibo.Name = "buttonSinRecibo";
			this.buttonSinRecibo.Size = new System.Drawing.Size(96, 28);
			this.buttonSinRecibo.TabIndex = 5;
			this.buttonSinRecibo.Text = "Sin recibo";
			this.buttonSinRecibo.Click += new System.EventHandler(this.buttonSinRecibo_Click);
			// 
			// buttonCancelar
			// 
			this.buttonCancelar.Location = new System.Drawing.Point(302, 112);
			this.buttonCancelar.Name = "buttonCancelar";
			this.buttonCancelar.Size = new System.Drawing.Size(96, 28);
			this.buttonCancelar.TabIndex = 6;
			this.buttonCancelar.Text = "Cancelar";
			this.buttonCancelar.Click += new System.EventHandler(this.buttonCancelar_Click);
			// 
			// FormNumeroConstancia
			// 
			this.AcceptButton = this.buttonAceptar;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.FromArgb(220, 224, 235);
			this.CancelButton = this.buttonCancelar;
			this.ClientSize = new System.Drawing.Size(410, 152);
			this.Controls.Add(this.buttonCancelar);
			this.Controls.Add(this.buttonSinRecibo);
			this.Controls.Add(this.buttonAceptar);
			this.Controls.Add(this.textBoxNoRecibo);
			this.Controls.Add(this.labelNoRecibo);
			this.Controls.Add(this.labelFecha);
			this.Controls.Add(this.labelTipoConstancia);
			this.Font = new System.Drawing.Font("Arial", 9.75F);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormNumeroConstancia";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "NÚMERO DE RECIBO";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label labelTipoConstancia;
		private System.Windows.Forms.Label labelFecha;
		private System.Windows.Forms.Label labelNoRecibo;
		private System.Windows.Forms.TextBox textBoxNoRecibo;
		private System.Windows.Forms.Button buttonAceptar;
		private System.Windows.Forms.Button buttonSinRecibo;
		private System.Windows.Forms.Button buttonCancelar;
	}
}
