namespace Constancias_SIAE_AlumnoInscrito
{
	partial class FormAlumnoInscrito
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAlumnoInscrito));
			this.timerInicia = new System.Windows.Forms.Timer(this.components);
			this.crystalReportViewerReporte = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
			this.pictureBoxReloj = new System.Windows.Forms.PictureBox();
			this.textBoxTUTULO = new System.Windows.Forms.TextBox();
			this.labelDescripcion = new System.Windows.Forms.Label();
			this.buttonImprimir = new System.Windows.Forms.Button();
			this.buttonMostrarPrimerPagina = new System.Windows.Forms.Button();
			this.buttonMostrarPaginaAnterior = new System.Windows.Forms.Button();
			this.buttonMostrarUltimaPagina = new System.Windows.Forms.Button();
			this.buttonMostrarPaginaSiguiente = new System.Windows.Forms.Button();
			this.pictureBoxDescargar = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxReloj)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDescargar)).BeginInit();
			this.SuspendLayout();
			// 
			// timerInicia
			// 
			this.timerInicia.Interval = 25;
			this.timerInicia.Tick += new System.EventHandler(this.timerInicia_Tick);
			// 
			// crystalReportViewerReporte
			// 
			this.crystalReportViewerReporte.ActiveViewIndex = -1;
			this.crystalReportViewerReporte.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.crystalReportViewerReporte.Cursor = System.Windows.Forms.Cursors.Default;
			this.crystalReportViewerReporte.DisplayStatusBar = false;
			this.crystalReportViewerReporte.DisplayToolbar = false;
			this.crystalReportViewerReporte.Location = new System.Drawing.Point(37, 69);
			this.crystalReportViewerReporte.Name = "crystalReportViewerReporte";
			this.crystalReportViewerReporte.SelectionFormula = "";
			this.crystalReportViewerReporte.ShowCloseButton = false;
			this.crystalReportViewerReporte.ShowExportButton = false;
			this.crystalReportViewerReporte.ShowGotoPageButton = false;
			this.crystalReportViewerReporte.ShowGroupTreeButton = false;
			this.crystalReportViewerReporte.ShowPageNavigateButtons = false;
			this.crystalReportViewerReporte.ShowParameterPanelButton = false;
			this.crystalReportViewerReporte.ShowPrintButton = false;
			this.crystalReportViewerReporte.ShowRefreshButton = false;
			this.crystalReportViewerReporte.ShowTextSearchButton = false;
			this.crystalReportViewerReporte.ShowZoomButton = false;
			this.crystalReportViewerReporte.Size = new System.Drawing.Size(870, 505);
			this.crystalReportViewerReporte.TabIndex = 0;
			this.crystalReportViewerReporte.TabStop = false;
			this.crystalReportViewerReporte.ToolPanelView = CrystalDecisions.Windows.Forms.ToolPanelViewType.None;
			this.crystalReportViewerReporte.ViewTimeSelectionFormula = "";
			// 
			// pictureBoxReloj
			// 
			this.pictureBoxReloj.BackColor = System.Drawing.Color.White;
			this.pictureBoxReloj.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxReloj.Image = global::Constancias_SIAE_AlumnoInscrito.Properties.Resources.RELOJ;
			this.pictureBoxReloj.Location = new System.Drawing.Point(12, 12);
			this.pictureBoxReloj.Name = "pictureBoxReloj";
			this.pictureBoxReloj.Size = new System.Drawing.Size(24, 24);
			this.pictureBoxReloj.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxReloj.TabIndex = 2;
			this.pictureBoxReloj.TabStop = false;
			this.pictureBoxReloj.VisibleChanged += new System.EventHandler(this.pictureBoxReloj_VisibleChanged);
			// 
			// textBoxTUTULO
			// 
			this.textBoxTUTULO.BackColor = System.Drawing.Color.FromArgb(220, 224, 235);
			this.textBoxTUTULO.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxTUTULO.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.textBoxTUTULO.Font = new System.Drawing.Font("Arial", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxTUTULO.ForeColor = System.Drawing.Color.Black;
			this.textBoxTUTULO.Location = new System.Drawing.Point(12, 17);
			this.textBoxTUTULO.Name = "textBoxTUTULO";
			this.textBoxTUTULO.Size = new System.Drawing.Size(920, 32);
			this.textBoxTUTULO.TabIndex = 13;
			this.textBoxTUTULO.TabStop = false;
			this.textBoxTUTULO.Text = "ALUMNO INSCRITO";
			this.textBoxTUTULO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBoxTUTULO.Enter += new System.EventHandler(this.textBoxTUTULO_Enter);
			// 
			// labelDescripcion
			// 
			this.labelDescripcion.AutoSize = true;
			this.labelDescripcion.ForeColor = System.Drawing.Color.FromArgb(220, 224, 235);
			this.labelDescripcion.Location = new System.Drawing.Point(38, 46);
			this.labelDescripcion.Name = "labelDescripcion";
			this.labelDescripcion.Size = new System.Drawing.Size(76, 16);
			this.labelDescripcion.TabIndex = 14;
			this.labelDescripcion.Text = "Descripción";
			// 
			// buttonImprimir
			// 
			this.buttonImprimir.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonImprimir.Enabled = false;
			this.buttonImprimir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonImprimir.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonImprimir.Location = new System.Drawing.Point(832, 69);
			this.buttonImprimir.Name = "buttonImprimir";
			this.buttonImprimir.Size = new System.Drawing.Size(75, 27);
			this.buttonImprimir.TabIndex = 15;
			this.buttonImprimir.TabStop = false;
			this.buttonImprimir.Text = "Imprimir";
			this.buttonImprimir.UseVisualStyleBackColor = false;
			this.buttonImprimir.Click += new System.EventHandler(this.buttonImprimir_Click);
			this.buttonImprimir.Enter += new System.EventHandler(this.buttonImprimir_Enter);
			// 
			// buttonMostrarPrimerPagina
			// 
			this.buttonMostrarPrimerPagina.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonMostrarPrimerPagina.Enabled = false;
			this.buttonMostrarPrimerPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonMostrarPrimerPagina.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonMostrarPrimerPagina.Location = new System.Drawing.Point(700, 69);
			this.buttonMostrarPrimerPagina.Name = "buttonMostrarPrimerPagina";
			this.buttonMostrarPrimerPagina.Size = new System.Drawing.Size(34, 27);
			this.buttonMostrarPrimerPagina.TabIndex = 16;
			this.buttonMostrarPrimerPagina.TabStop = false;
			this.buttonMostrarPrimerPagina.Text = "|<";
			this.buttonMostrarPrimerPagina.UseVisualStyleBackColor = false;
			this.buttonMostrarPrimerPagina.Click += new System.EventHandler(this.buttonMostrarPrimerPagina_Click);
			this.buttonMostrarPrimerPagina.Enter += new System.EventHandler(this.buttonMostrarPrimerPagina_Enter);
			// 
			// buttonMostrarPaginaAnterior
			// 
			this.buttonMostrarPaginaAnterior.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonMostrarPaginaAnterior.Enabled = false;
			this.buttonMostrarPaginaAnterior.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonMostrarPaginaAnterior.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonMostrarPaginaAnterior.Location = new System.Drawing.Point(733, 69);
			this.buttonMostrarPaginaAnterior.Name = "buttonMostrarPaginaAnterior";
			this.buttonMostrarPaginaAnterior.Size = new System.Drawing.Size(34, 27);
			this.buttonMostrarPaginaAnterior.TabIndex = 17;
			this.buttonMostrarPaginaAnterior.TabStop = false;
			this.buttonMostrarPaginaAnterior.Text = "<";
			this.buttonMostrarPaginaAnterior.UseVisualStyleBackColor = false;
			this.buttonMostrarPaginaAnterior.Click += new System.EventHandler(this.buttonMostrarPaginaAnterior_Click);
			this.buttonMostrarPaginaAnterior.Enter += new System.EventHandler(this.buttonMostrarPaginaAnterior_Enter);
			// 
			// buttonMostrarUltimaPagina
			// 
			this.buttonMostrarUltimaPagina.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonMostrarUltimaPagina.Enabled = false;
			this.buttonMostrarUltimaPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonMostrarUltimaPagina.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonMostrarUltimaPagina.Location = new System.Drawing.Point(799, 69);
			this.buttonMostrarUltimaPagina.Name = "buttonMostrarUltimaPagina";
			this.buttonMostrarUltimaPagina.Size = new System.Drawing.Size(34, 27);
			this.buttonMostrarUltimaPagina.TabIndex = 19;
			this.buttonMostrarUltimaPagina.TabStop = false;
			this.buttonMostrarUltimaPagina.Text = ">|";
			this.buttonMostrarUltimaPagina.UseVisualStyleBackColor = false;
			this.buttonMostrarUltimaPagina.Click += new System.EventHandler(this.buttonMostrarUltimaPagina_Click);
			this.buttonMostrarUltimaPagina.Enter += new System.EventHandler(this.buttonMostrarUltimaPagina_Enter);
			// 
			// buttonMostrarPaginaSiguiente
			// 
			this.buttonMostrarPaginaSiguiente.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonMostrarPaginaSiguiente.Enabled = false;
			this.buttonMostrarPaginaSiguiente.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonMostrarPaginaSiguiente.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonMostrarPaginaSiguiente.Location = new System.Drawing.Point(766, 69);
			this.buttonMostrarPaginaSiguiente.Name = "buttonMostrarPaginaSiguiente";
			this.buttonMostrarPaginaSiguiente.Size = new System.Drawing.Size(34, 27);
			this.buttonMostrarPaginaSiguiente.TabIndex = 18;
			this.buttonMostrarPaginaSiguiente.TabStop = false;
			this.buttonMostrarPaginaSiguiente.Text = ">";
			this.buttonMostrarPaginaSiguiente.UseVisualStyleBackColor = false;
			this.buttonMostrarPaginaSiguiente.Click += new System.EventHandler(this.buttonMostrarPaginaSiguiente_Click);
			this.buttonMostrarPaginaSiguiente.Enter += new System.EventHandler(this.buttonMostrarPaginaSiguiente_Enter);
			// 
			// pictureBoxDescargar
			// 
			this.pictureBoxDescargar.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
			this.pictureBoxDescargar.BackgroundImage = global::Constancias_SIAE_AlumnoInscrito.Properties.Resources.descargar;
			this.pictureBoxDescargar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.pictureBoxDescargar.Location = new System.Drawing.Point(38, 70);
			this.pictureBoxDescargar.Name = "pictureBoxDescargar";
			this.pictureBoxDescargar.Size = new System.Drawing.Size(100, 24);
			this.pictureBoxDescargar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxDescargar.TabIndex = 20;
			this.pictureBoxDescargar.TabStop = false;
			this.pictureBoxDescargar.Click += new System.EventHandler(this.pictureBoxDescargar_Click);
			// 
			// FormAlumnoInscrito
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.FromArgb(220, 224, 235);
			this.ClientSize = new System.Drawing.Size(934, 591);
			this.Controls.Add(this.pictureBoxReloj);
			this.Controls.Add(this.pictureBoxDescargar);
			this.Controls.Add(this.buttonMostrarUltimaPagina);
			this.Controls.Add(this.buttonMostrarPaginaSiguiente);
			this.Controls.Add(this.buttonMostrarPaginaAnterior);
			this.Controls.Add(this.buttonMostrarPrimerPagina);
			this.Controls.Add(this.buttonImprimir);
			this.Controls.Add(this.labelDescripcion);
			this.Controls.Add(this.textBoxTUTULO);
			this.Controls.Add(this.crystalReportViewerReporte);
			this.Font = new System.Drawing.Font("Arial", 9.75F);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(950, 630);
			this.MinimumSize = new System.Drawing.Size(950, 630);
			this.Name = "FormAlumnoInscrito";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CONSTANCIAS";
			this.Load += new System.EventHandler(this.FormAlumnoInscrito_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxReloj)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDescargar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Timer timerInicia;
		private CrystalDecisions.Windows.Forms.CrystalReportViewer crystalReportViewerReporte;
		private System.Windows.Forms.PictureBox pictureBoxReloj;
		private System.Windows.Forms.TextBox textBoxTUTULO;
		private System.Windows.Forms.Label labelDescripcion;
		private System.Windows.Forms.Button buttonImprimir;
		private System.Windows.Forms.Button buttonMostrarPrimerPagina;
		private System.Windows.Forms.Button buttonMostrarPaginaAnterior;
		private System.Windows.Forms.Button buttonMostrarUltimaPagina;
		private System.Windows.Forms.Button buttonMostrarPaginaSiguiente;
		private System.Windows.Forms.PictureBox pictureBoxDescargar;
	}
}
