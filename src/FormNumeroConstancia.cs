using System;
using System.Data;
using System.Windows.Forms;

namespace Constancias_SIAE_AlumnoInscrito
{
	/// <summary>
	/// Asks for the payment receipt number of the certificate. no_recibo holds the typed number
	/// after Aceptar, "~" after Sin recibo, and "" after Cancelar or closing the window; an empty
	/// number after Aceptar is "" too, which the caller takes as a cancel.
	/// </summary>
	public partial class FormNumeroConstancia : Form
	{
		public string no_recibo="";

		/// <summary>
		/// tipos has the caller's TIPOS_CONSTANCIAS columns id_tipo_constancia, descripcion and
		/// hoy (yyyy/mm/dd text). cadena_conexion is taken for the caller's call and not used.
		/// </summary>
		public FormNumeroConstancia(string cadena_conexion, DataTable tipos)
		{
			InitializeComponent();

			// Type 1 is the certificate FormAlumnoInscrito issues.
			DataRow[] tipo=tipos.Select("id_tipo_constancia = 1");

			if (tipo.Length>0)
			{
				labelTipoConstancia.Text=tipo[0]["descripcion"].ToString().Trim();
				// Shown day first: "2025/11/20" becomes "20/11/2025".
				string[] fecha=tipo[0]["hoy"].ToString().Trim().Split(new Char[] {'/'});
				labelFecha.Text="Fecha: "+fecha[2]+"/"+fecha[1]+"/"+fecha[0];
			};
		}

		private void buttonAceptar_Click(object sender, EventArgs e)
		{
			no_recibo=textBoxNoRecibo.Text.Trim();
			DialogResult=DialogResult.OK;
		}

		private void buttonSinRecibo_Click(object sender, EventArgs e)
		{
			no_recibo="~";
			DialogResult=DialogResult.Ignore;
		}

		private void buttonCancelar_Click(object sender, EventArgs e)
		{
			no_recibo="";
			DialogResult=DialogResult.Cancel;
		}
	};
}
