using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using CrystalDecisions.CrystalReports.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Constancias_SIAE_AlumnoInscrito.Tests
{
	/// <summary>
	/// The constructor's arguments, in its order; each test changes what its job needs.
	/// </summary>
	internal class Opciones
	{
		public bool inscrito=true, condicion, promedio_general, promedio_anterior, promedio_actual, horario, vigencia, vigencia_fc, fotografia, resumen;
		public string calificaciones="";
		public long clave_unica=245001;
		public string generacion="2024", nombre="JUAN PÉREZ GÓMEZ", sexo="M", condicion_alumno="R";

		public static Opciones ExAlumna()
		{
			return new Opciones { inscrito=false, clave_unica=245002, nombre="ANA RUIZ SOTO", sexo="F" };
		}
	}

	/// <summary>
	/// What one run of the form left: the messages shown, the report given to the viewer and its
	/// text (null when the form closed before showing it).
	/// </summary>
	internal class Corrida
	{
		public List<string> Mensajes=new List<string>();
		public ReportDocument Reporte;
		public string Texto="";
		/// <summary>
		/// The text with its line breaks and runs of spaces as one space, as the viewer wraps lines.
		/// </summary>
		public string Plano="";
		public FormAlumnoInscrito Form;

		public bool Suprimida(int seccion)
		{
			return Reporte.ReportDefinition.Sections[seccion].SectionFormat.EnableSuppress;
		}

		public bool SinRecibo
		{
			get { return Reporte.ReportDefinition.Sections["ReportFooterSection4"].SectionFormat.EnableSuppress; }
		}
	}

	internal static class Apoyo
	{
		public static readonly string Conexion=Environment.GetEnvironmentVariable("SIAE_CONEXION");

		/// <summary>
		/// Opens the form as the example does and pumps events until its report is shown or it
		/// closes. A timer answers the receipt dialog with recibo (null: Cancelar, "~": Sin
		/// recibo), closes message boxes keeping their text, and once the report shows runs
		/// accion and closes the form.
		/// </summary>
		public static Corrida Abre(Opciones o, string recibo="R-100", Action<Corrida> accion=null)
		{
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			Corrida c=new Corrida();
			c.Form=new FormAlumnoInscrito(Conexion, o.inscrito, o.condicion, o.promedio_general, o.promedio_anterior, o.promedio_actual, o.horario,
				o.vigencia, o.vigencia_fc, o.calificaciones, o.fotografia, o.resumen, o.clave_unica, "ISC", o.generacion, 2017, o.nombre, o.sexo,
				"Ingeniería en Sistemas Computacionales", o.condicion_alumno, 0);
			bool listo=false;
			Timer timer=new Timer { Interval=30 };
			timer.Tick+=(s, e) =>
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				{
					if (f is FormNumeroConstancia)
					{
						if (recibo!=null) f.Controls.Find("textBoxNoRecibo", true)[0].Text=recibo;
						((Button)f.Controls.Find(recibo==null ? "buttonCancelar" : recibo=="~" ? "buttonSinRecibo" : "buttonAceptar", true)[0]).PerformClick();
					}
					else if (f!=c.Form && f.GetType().Name=="MessageBoxForm")
					{
						c.Mensajes.Add((string)Campo(f, "msgbox_text"));
						f.Close();
					};
				};
				Control reloj=(Control)Campo(c.Form, "pictureBoxReloj");
				if (!listo && c.Form.Visible && !reloj.Visible)
				{
					listo=true;
					c.Reporte=(ReportDocument)Visor(c).ReportSource;
					c.Texto=Visor(c).ReportText;
					c.Plano=System.Text.RegularExpressions.Regex.Replace(c.Texto, @"\s+", " ");
					// Mono's timer does not tick again while a Tick handler runs, so the action
					// (which may show message boxes) runs after this one returns.
					c.Form.BeginInvoke((Action)(() => { if (accion!=null) accion(c); c.Form.Close(); }));
				};
			};
			timer.Start();
			Application.Run(c.Form);
			timer.Dispose();
			return c;
		}

		public static CrystalDecisions.Windows.Forms.CrystalReportViewer Visor(Corrida c)
		{
			return (CrystalDecisions.Windows.Forms.CrystalReportViewer)Campo(c.Form, "crystalReportViewerReporte");
		}

		public static void Pulsa(Corrida c, string boton)
		{
			((Button)Campo(c.Form, boton)).PerformClick();
		}

		public static object Campo(object objeto, string nombre)
		{
			Type t=objeto.GetType();
			while (t.GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance)==null) t=t.BaseType;
			return t.GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objeto);
		}

		public static object Llama(object objeto, string metodo, params object[] argumentos)
		{
			return objeto.GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objeto, argumentos);
		}

		public static DataTable Consulta(string sql, params SqlParameter[] parametros)
		{
			DataTable tabla=new DataTable();
			SqlDataAdapter adapter=new SqlDataAdapter(sql, Conexion);
			adapter.SelectCommand.Parameters.AddRange(parametros);
			adapter.Fill(tabla);
			return tabla;
		}

		/// <summary>
		/// Runs cambio, then action, then deshacer even when action fails: for tests that need
		/// the sample data changed for a while.
		/// </summary>
		public static void ConDatos(string cambio, string deshacer, Action accion)
		{
			Consulta(cambio);
			try
			{
				accion();
			}
			finally
			{
				Consulta(deshacer);
			};
		}
	}
}
