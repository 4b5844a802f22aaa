/*
 * Gathers a student's faculty, cycle, signer, enrolment, grade and schedule data from SQL Server
 * into the form's fields, then passes them as parameters to a Crystal Reports document shown in
 * the embedded viewer. The constructor stores the requested options and the student key. Load
 * reads the server date and the current cycle and starts a one-shot timer; its tick runs
 * constancia(), a chain of loaders that each show a message and return false on failure, which
 * closes the form. The loaders share data only through the uppercase fields, so their order
 * matters: later steps read cycle keys, the faculty id and the calculation facade set by earlier
 * ones. Printing records the issued certificate once per form with its receipt number, and the
 * schedule helpers turn per-row day and hour data into aligned multi-line report columns.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Globalization;

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

using CalcularAlumnosDatosFacultad;
using Calcular_Ciclo_Periodo;

namespace Constancias_SIAE_AlumnoInscrito
{
	public partial class FormAlumnoInscrito : Form
	{
		/// <summary>
		/// Which parts the certificate contains, as chosen by the caller. Each flag switches a
		/// report section, and several also trigger an extra query. calificaciones is a mode
		/// string: empty for no grades, "TODAS POR PERIODO", "COMPLETO ANTERIOR", "COMO
		/// CERTIFICADO", or a cycle key and period code that cargaDatos_Calificaciones splits
		/// around character 10.
		/// </summary>
		private struct OpcionConstancia
		{
			public bool inscrito;
			public bool condicion_academica;
			public bool promedio_general;
			public bool promedio_anterior;
			public bool promedio_actual;
			public bool horario;
			public bool vigencia_vacacional;
			public bool vigencia_vacacional_fc;
			public string calificaciones;
			public bool fotografia;
			public bool resumen_materias_cursadas;
		};

		/// <summary>
		/// Option set copied from the constructor arguments; most loaders and reporte read it to
		/// decide what to query and which sections to suppress.
		/// </summary>
		OpcionConstancia OPCION_CONSTANCIA = new OpcionConstancia();
		/// <summary>
		/// Connection string for every query, the stored procedure and both facades; reporte also
		/// reads the server and database names from it.
		/// </summary>
		string CADENA_CONEXION = "";
		/// <summary>
		/// Certificate type id spliced into the signer lookup in obtenAutoridadQueFirma; the insert
		/// in insertaNumeroDeReciboDePago writes the literal 1 instead.
		/// </summary>
		string ID_CONSTANCIA = "1";
		/// <summary>
		/// Generation parsed from the constructor text. Together with CLAVE_UNICA, CLAVE_CARRERA
		/// and CLAVE_PLAN_ESTUDIOS it forms the student key used in most AlumnosCarreras and
		/// AlumnosDatosFacultad filters, and it is the source of the entry cycle key.
		/// </summary>
		short GENERACION;
		long CLAVE_UNICA;
		/// <summary>
		/// Receipt number typed into FormNumeroConstancia. It stays empty only when the dialog was
		/// not shown. "~" prints as a blank on the report and is never recorded when printing.
		/// </summary>
		string NO_RECIBO ="";
		/// <summary>
		/// The _ESP values describe the CiclosEscolares row whose span, from course start to the
		/// end of the end-of-course vacation, contains today; it may be a winter (IV) or summer
		/// (VE) period. The _ACT values describe the period the certificate treats as current,
		/// which cargaDatosBase_Ciclos derives from it.
		/// </summary>
		string CLAVE_CICLO_ESCOLAR_ESP = "";
		string PERIODO_ESP = "";
		string INICIO_SEMESTRE_ESP = " ";
		string TERMINO_SEMESTRE_ESP = " ";
		string INICIO_VACACIONES_ESP = "";
		string TERMINO_VACACIONES_ESP = "";
		string CLAVE_CICLO_ESCOLAR_ACT = "";
		string PERIODO_ACT = "";
		string INICIO_SEMESTRE_ACT = "";
		string TERMINO_SEMESTRE_ACT = "";
		string INICIO_VACACIONES_ACT = "";
		string TERMINO_VACACIONES_ACT = "";
		/// <summary>
		/// Last Kardex period before the current one. A single space means none was found, and
		/// reporte uses that to hide the previous-average section.
		/// </summary>
		string CLAVE_CICLO_ESCOLAR_ANT = " ";
		string PERIODO_ANT = " ";
		/// <summary>
		/// Sex code from the caller. The ex-student status wording and the signer title test it
		/// against "F".
		/// </summary>
		string SEXO = "";
		string ID_FACULTAD = "";
		string NOMBRE_FACULTAD = "";
		string CLAVE_SEP = "";
		string NOMBRE_ALUMNO = "";
		/// <summary>
		/// Gendered articles and nouns spliced into report text and error messages.
		/// </summary>
		string GENERO_EL = "";
		string GENERO_DEL = "";
		string GENERO_ALUMNO = "";
		string NOMBRE_CARRERA = "";
		string GENERACION_CORTA = "";
		string FECHA_INGRESO = "";
		string FECHA_ACTUAL = "";
		string LEMA_FACULTAD = "";
		string LEMA_SEMESTRE = "";
		/// <summary>
		/// Title and name of the signing authority and the matching EL/LA QUE SUSCRIBE phrase,
		/// filled by cargaDatosBase_Autoridades.
		/// </summary>
		string CARGO_AUTORIDAD1 = "";
		string NOMBRE_AUTORIDAD1 = "";
		string GENERO_EL_QUE_SUSCRIBE = " ";
		string CARGO_AUTORIDAD2 = "";
		string NOMBRE_AUTORIDAD2 = "";
		
		string CLAVE_CARRERA = "";
		short CLAVE_PLAN_ESTUDIOS;
		short CLAVE_AREA_ESPECIALIZACION;
		/// <summary>
		/// CLAVE_ESTATUS and CARRERA_ACTIVA are filled by cargaEstatusAlumnoParaValidacion only in
		/// certificate mode, and CARRERA_ACTIVA is then sent to the kardex validation procedure.
		/// CARRERA_ACTIVA starts at 1.
		/// </summary>
		short CLAVE_ESTATUS;
		string GENERO_ESTATUS_ADMIN = "";
		decimal CARRERA_ACTIVA = 1;
		/// <summary>
		/// Text placed after the administrative status. The constructor adds a leading 'y' or 'e'
		/// only when an enrolled status word precedes it.
		/// </summary>
		string CONDICION_ACADEMICA = "";
		string PERIODO_INGRESO = " ";
		string PERIODO_EGRESO = " ";
		string SEMESTRE_ACTUAL_CURSA = " ";
		string CICLO_ESPECIAL_CURSANDO = "";
		/// <summary>
		/// Averages as display text. The one-space start value of the previous and current averages
		/// is a marker that reporte checks before showing their sections.
		/// </summary>
		string PROMEDIO_GENERAL = "";
		string PROMEDIO_ANTERIOR = " ";
		string PROMEDIO_ACTUAL = " ";
		string GENERO_EL_ALUMNO = "";
		string GENERO_APROBADO = "";
		/// <summary>
		/// Cycle and period pairs for the grades subreport. cargaDatos_Calificaciones sets "%" for
		/// the all-periods mode and "~" for an unused second pair.
		/// </summary>
		string CLAVE_CICLO_ESCOLAR1_CAL = " ";
		string PERIODO1_CAL = " ";
		string CLAVE_CICLO_ESCOLAR2_CAL = " ";
		string PERIODO2_CAL = " ";
		string GENERO_EL_SENOR = " ";
		string GENERO_INSCRITO = " ";
		string GENERO_AL_MISMO = " ";
		/// <summary>
		/// Wording pieces for the certificate, filled by cargaDatos_Alumno,
		/// certificadoGlobal_o_Parcial and the complementary loaders. LA_CARRERA_DE and
		/// MINIMA_APROBATORIA keep these defaults when their queries return no row.
		/// </summary>
		string MATERIAS_APROBADAS = " ";
		string PLAN_EST_CERT = " ";
		string CUBREN_EL_SEMESTRE = " ";
		string MATERIAS_APROBADAS_CON_LETRA = " ";
		string QUE_CORRESPONDEN_A_N_CREDITOS = "";
		string EL_PLAN_DE_ESTUDIOS = " ";
		string NOMBRE_CARRERA_CERTIFICADO = " ";
		string LA_CARRERA_DE = "a la Carrera de";
		string MINIMA_APROBATORIA = "6.0 (SEIS)";
		/// <summary>
		/// SQL texts that defineConsultas builds just before certificadoGlobal_o_Parcial runs them;
		/// TXT_MAT_OBLIG contains a '~' placeholder for the current level.
		/// </summary>
		string TXT_MAT_OBLIG = "";
		string TXT_MAT_OPTA = "";
		string TXT_SALDOS = "";
		/// <summary>
		/// Columns of the schedule subreport. Each is a CRLF-separated list whose lines must line
		/// up with the other five, so every extra line added to one column is matched by blank
		/// lines in the others.
		/// </summary>
		string HOR_NUM = " ";
		string HOR_GPO = " ";
		string HOR_MAT = " ";
		string HOR_DIA = " ";
		string HOR_HRS = " ";
		string HOR_SAL = " ";
		/// <summary>
		/// Subject counts per period: one CRLF-separated line per Kardex period, aligned across the
		/// four columns.
		/// </summary>
		string PER_MAT_CUR = " ";
		string TOT_MAT_CUR = " ";
		string APR_MAT_CUR = " ";
		string REP_MAT_CUR = " ";
		/// <summary>
		/// Certificate types plus the server date in the column 'hoy'; Load reads it, and it is
		/// handed to FormNumeroConstancia.
		/// </summary>
		DataTable TIPOS_CONSTANCIAS = new DataTable();
		/// <summary>
		/// Set after a successful insert so that printing again from the same form records the
		/// certificate only once.
		/// </summary>
		bool CONSTANCIA_CONTABILIZADA = false;

		/// <summary>
		/// Indexes into the main report's ReportDefinition.Sections, used to show or suppress
		/// blocks. They must match the section order in Constancia_AlumnoInscrito.rpt.
		/// </summary>
		private enum Seccion
		{
			hace_constar1 = 3,
			hace_constar2 = 4,
			hace_constar3 = 5,
			horario = 6,
			calificaciones = 7,
			certificado = 8,
			apr_rep_xperiodo = 9,
			prom_gral = 10,
			prom_ante = 11,
			prom_act = 12,
			vacaciones = 13,
			firma1 = 14,
			nota = 15,
			actualmente_esta = 16,
			permanecio = 17,			
			firma2 = 18
		};

        /// <summary>
        /// _calcularFacade is created in cargaDatosBase_Facultad once the faculty id is known, so
        /// every calculation must run after that step. _cicloEscolar is the current cycle chosen in
        /// Load; it feeds the current average, the certificate average and the record of the issued
        /// certificate.
        /// </summary>
        private CalcularFacade _calcularFacade;
        private CiclosEscolaresFacade _ciclosEscolaresFacade;
        private CicloEscolar _cicloEscolar;

		/// <summary>
		/// Stores the options and the student key and derives the gendered phrases, which do not
		/// depend on the database. generacion must be numeric and at least two characters long: it
		/// is parsed into GENERACION, and its text from index 2 onward becomes GENERACION_CORTA, so
		/// a four-digit generation keeps its last two digits. No query runs here, and the heavy
		/// work waits for the timer started in Load.
		/// </summary>
		public FormAlumnoInscrito(string cadena_conexion, bool opcion_inscrito, bool opcion_condicion_academica, bool opcion_promedio_general, bool opcion_promedio_anterior,
								  bool opcion_promedio_actual, bool opcion_horario, bool opcion_vigencia, bool opcion_vigencia_fc, string opcion_calificaciones, bool opcion_fotografia,
								  bool opcion_resumen_materias_cursadas, long clave_unica, string clave_carrera, string generacion, short clave_plan_estudios, string nombre_alumno, string sexo, string nombre_carrera,
								  string condicion, short clave_area_especializacion)
		{
			OPCION_CONSTANCIA.inscrito=opcion_inscrito;
			OPCION_CONSTANCIA.condicion_academica=opcion_condicion_academica;
			OPCION_CONSTANCIA.promedio_general=opcion_promedio_general;
			OPCION_CONSTANCIA.promedio_anterior=opcion_promedio_anterior;
			OPCION_CONSTANCIA.promedio_actual=opcion_promedio_actual;
			OPCION_CONSTANCIA.horario=opcion_horario;
			OPCION_CONSTANCIA.vigencia_vacacional=opcion_vigencia;
			OPCION_CONSTANCIA.vigencia_vacacional_fc=opcion_vigencia_fc;
			OPCION_CONSTANCIA.calificaciones=opcion_calificaciones;
			OPCION_CONSTANCIA.fotografia=opcion_fotografia;
			OPCION_CONSTANCIA.resumen_materias_cursadas=opcion_resumen_materias_cursadas;

			CADENA_CONEXION=cadena_conexion;
			SEXO=sexo;
			NOMBRE_ALUMNO=nombre_alumno;
			// Only "M" is compared, so an empty or unexpected code produces the feminine forms.
			GENERO_EL=SEXO=="M" ? "el" : "la";
			GENERO_DEL=SEXO=="M" ? "del" : "de la";
			GENERO_ALUMNO=SEXO=="M" ? "alumno" : "alumna";
			GENERO_EL_ALUMNO=SEXO=="M" ? "El alumno" : "La alumna";
			GENERO_EL_SENOR=SEXO=="M" ? "el Sr." : "la Srita.";
			GENERO_APROBADO=SEXO=="M" ? "aprobado" : "aprobada";
			NOMBRE_CARRERA=nombre_carrera;
			GENERACION=(short)Convert.ToInt32(generacion);
			GENERACION_CORTA=generacion.Substring(2);
			CLAVE_UNICA=clave_unica;
			CLAVE_CARRERA=clave_carrera;
			CLAVE_PLAN_ESTUDIOS=clave_plan_estudios;
			CLAVE_AREA_ESPECIALIZACION=clave_area_especializacion;

			// The status word is set here only for enrolled students; for ex-students
			// cargaDatos_Alumno reads it from the Estatus table.
			if (OPCION_CONSTANCIA.inscrito)
			{
				GENERO_ESTATUS_ADMIN=SEXO=="M" ? "Inscrito" : "Inscrita";
			};

			// For an enrolled student the condition follows 'Inscrito/Inscrita', so it is joined
			// with 'y', or 'e' before 'Irregular'; on its own it has no conjunction. Any code
			// other than "R" counts as irregular.
			if (OPCION_CONSTANCIA.condicion_academica)
			{
				if (OPCION_CONSTANCIA.inscrito)
				{
					CONDICION_ACADEMICA=condicion=="R" ? "y Regular " : "e Irregular ";
				}
				else
				{
					CONDICION_ACADEMICA=condicion=="R" ? "Regular " : "Irregular ";
				};
			};

			// Created here because Load needs it before any loader runs; the calculation facade
			// has to wait for the faculty id.
			this._ciclosEscolaresFacade = new CiclosEscolaresFacade(cadena_conexion);

			InitializeComponent();
		}

		/// <summary>
		/// Reads the certificate types and the server date, picks the current cycle for that date,
		/// covers the viewer with the clock picture and starts the timer. This lets the form appear
		/// before the long constancia() chain occupies the UI thread.
		/// </summary>
		private void FormAlumnoInscrito_Load(object sender, EventArgs e)
		{
			crystalReportViewerReporte.ToolPanelView=CrystalDecisions.Windows.Forms.ToolPanelViewType.None;

			// ejecutaConsulta does not catch errors, and Rows[0] below requires
			// dbo.ConstanciasSIAE to have at least one row. The date comes from the database
			// server, not the local clock.
			TIPOS_CONSTANCIAS=ejecutaConsulta("SELECT id_constancia AS id_tipo_constancia, descripcion, CONVERT(VARCHAR, GETDATE(), 111) AS hoy FROM dbo.ConstanciasSIAE");

			// SQL style 111 writes the date as yyyy/MM/dd, which is exactly the pattern parsed
			// here.
			var fecha = DateTime.ParseExact(TIPOS_CONSTANCIAS.Rows[0]["hoy"].ToString(), "yyyy/MM/dd", CultureInfo.InvariantCulture);
            var ciclosEscolares = this._ciclosEscolaresFacade.GetCicloEscolarActualYAnterior(6, fecha, false);

            this._cicloEscolar = ciclosEscolares.CicloEscolarActual;

			// Stretching the clock over the viewer hides the viewer while loading. The clock's
			// VisibleChanged handler keeps printing and paging disabled until constancia() hides
			// it.
			pictureBoxReloj.Location=crystalReportViewerReporte.Location;
			pictureBoxReloj.Size=crystalReportViewerReporte.Size;
			pictureBoxReloj.Visible=true;
			textBoxTUTULO.Text=OPCION_CONSTANCIA.inscrito ? "ALUMNO INSCRITO" : "EX ALUMNO";

			timerInicia.Start();			
		}

		/// <summary>
		/// Runs any SQL text with parameters and returns the filled table; for an INSERT the table
		/// is simply empty. Unlike consultaDatos, exceptions reach the caller.
		/// </summary>
		private DataTable ejecutaConsulta(string txt_consulta, params SqlParameter[] parametros)
		{
			DataTable tabla=new DataTable();
			using (SqlConnection cnn=new SqlConnection(CADENA_CONEXION))
			using (SqlCommand command=new SqlCommand(txt_consulta, cnn))
			{
				// A SqlParameter can belong to only one command, so every caller creates new
				// parameter objects for each call.
				command.Parameters.AddRange(parametros);
				cnn.Open();
				SqlDataAdapter adapter=new SqlDataAdapter(command);
				adapter.Fill(tabla);
				cnn.Close();
				adapter.Dispose();
			};

			return tabla;
		}

		/// <summary>
		/// Stopping first makes the 25 ms timer fire only once. When the chain returns false, the
		/// form closes after the failing step has shown its message.
		/// </summary>
		private void timerInicia_Tick(object sender, EventArgs e)
		{
			timerInicia.Stop();

			if (!constancia())
			{
				Close();
			};
		}

		/// Sección de cálculos previos a la generación de la constancia ///
		/// ////////////////////////////////////////////////////////////////

		private bool constancia()
		{
			// The steps run in a fixed order because each fills fields that later steps read. The
			// faculty step creates the calculation facade, the base step sets the cycle keys and
			// the previous period, the kardex check runs before a receipt is requested, and
			// reporte needs all of it. The first failing step ends the chain.
			if (!cargaDatosBase_Facultad())
			{
				return false;
			}
			else if (!calculaDatosFacultad())
			{
				return false;
			}
			else if (!cargaDatos_Base())
			{
				return false;
			}
			else if (!verificaKardexPuedeImprimirse())
			{
				return false;
			}
			else if (!tomaNoRecibo())
			{
				return false;
			}
			else if (!cargaDatos_Alumno())
			{
				return false;
			}
			else if (!cargaDatos_Horario())
			{
				return false;
			}
			else if (!cargaDatos_Calificaciones())
			{
				return false;
			}
			else if (!cargaDatos_ResumenMateriasCursadas())
			{
				return false;
			}
			else if (!reporte())
			{
				return false;
			}
			else
			{
				// Hiding the clock fires pictureBoxReloj_VisibleChanged, which enables the buttons
				// and shows the download picture.
				pictureBoxReloj.Visible=false;
				return true;
			}
		}

		/// <summary>
		/// Asks for a receipt number unless faculty "011" is issuing an enrolment or schedule
		/// certificate. If the dialog is shown, an empty answer after trimming fails the chain. If
		/// it is skipped, NO_RECIBO stays empty and the step succeeds.
		/// </summary>
		private bool tomaNoRecibo()
		{
			bool bandera=true;
			if (ID_FACULTAD=="011")
			{
				if (OPCION_CONSTANCIA.inscrito || OPCION_CONSTANCIA.horario)
				{
					bandera=false;
				};
			};

			if (bandera)
			{
				FormNumeroConstancia formConstancia=new FormNumeroConstancia(CADENA_CONEXION, TIPOS_CONSTANCIAS);
				formConstancia.ShowDialog();
				NO_RECIBO=formConstancia.no_recibo.Trim();
				formConstancia.Dispose();
				formConstancia=null;
			};

			// Because && binds tighter than ||, this reads as "not asked, or asked and answered".
			if (bandera && NO_RECIBO!="" || !bandera)
			{
				return true;
			}
			else
			{
				return false;
			};
		}

		/// <summary>
		/// Fails the chain when the status cannot be read, when the procedure call fails, or when
		/// the procedure answers with bloquear set; only the last case shows the kardex warning.
		/// </summary>
		private bool verificaKardexPuedeImprimirse()
		{
			// Esto solo se aplica a certificados
			if (OPCION_CONSTANCIA.calificaciones!="COMO CERTIFICADO")
				return true;

			if(!cargaEstatusAlumnoParaValidacion())
				return false;

			bool bloquear;
			byte motivo;
			if (!tryValidarKardexPuedeImprimirse(CLAVE_UNICA, CLAVE_CARRERA, CLAVE_PLAN_ESTUDIOS, GENERACION, CLAVE_ESTATUS, CARRERA_ACTIVA, out bloquear, out motivo))
				return false;

			if (bloquear)
			{
				MessageBox.Show(
					"No es posible generar la Constancia en este momento, ya que se detectaron inconsistencias en el Kardex del alumno.\r\n\r\n" +
					"Por favor, acuda con un administrador del sistema, para su revisión.",
					"Validación de Kardex",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return false;
			}

			return true;
			
		}

		/// <summary>
		/// Reads the status and active flag of the student's career record into CLAVE_ESTATUS and
		/// CARRERA_ACTIVA. consultaDatos turns query errors into an empty table, so a failed query
		/// and a missing record end in the same message. activo is converted to INT in SQL so its
		/// text parses as a decimal.
		/// </summary>
		private bool cargaEstatusAlumnoParaValidacion()
		{
			string txt_consulta_estatus_terminacion =
			   " SELECT TOP (1) clave_estatus, CONVERT(INT, activo) AS activo " +
			   " FROM   dbo.AlumnosCarreras " +
			   " WHERE  (clave_unica = " + CLAVE_UNICA + ") AND (clave_carrera = @clave_carrera) AND " +
			   "        (clave_plan_estudios = " + CLAVE_PLAN_ESTUDIOS + ") AND (generacion = " + GENERACION + ") ";
			   DataTable datos_terminacion_carrera = new DataTable();
			   consultaDatos(ref datos_terminacion_carrera, txt_consulta_estatus_terminacion, new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));

			   if (datos_terminacion_carrera.Rows.Count == 0)
			   {
				   MessageBox.Show("No se han encontrado los datos completos " + GENERO_DEL + " " + GENERO_ALUMNO + " para validar el Kardex.", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
				   return false;
			   }
			   else
			   {
				   CLAVE_ESTATUS = Convert.ToInt16(datos_terminacion_carrera.Rows[0]["clave_estatus"].ToString());
				   CARRERA_ACTIVA = Convert.ToDecimal(datos_terminacion_carrera.Rows[0]["activo"].ToString());
				   
				   return true;
			   }
		}

		/// <summary>
		/// Calls dbo.SIAE_Kardex_PuedeImprimirse and returns whether the call itself succeeded. The
		/// verdict comes back through bloquear and motivo; they start as false and 0 and keep those
		/// values when the call fails. Parameter types, precisions and scales are declared
		/// explicitly rather than inferred from the .NET values.
		/// </summary>
		private bool tryValidarKardexPuedeImprimirse(
			decimal claveUnica,
			string cveCarrera,
			decimal cvePlanEstudios,
			short generacion,
			short estatusAlumno,
			decimal activoAlumno,
			out bool bloquear,
			out byte motivo)
		{
			bloquear = false;
			motivo = 0;

			try
			{
				using (var cnn = new SqlConnection(CADENA_CONEXION))
				{
					cnn.Open();

					using (var cmd = new SqlCommand("dbo.SIAE_Kardex_PuedeImprimirse", cnn))
					{
						cmd.CommandType = CommandType.StoredProcedure;
						// Ten seconds. A timeout surfaces as a SqlException and gets the first
						// message below.
						cmd.CommandTimeout = 10;

						var pClaveUnica = cmd.Parameters.Add("@ClaveUnica", SqlDbType.Decimal);
						pClaveUnica.Precision = 7;
						pClaveUnica.Scale = 0;
						pClaveUnica.Value = claveUnica;

						var pCveCarrera = cmd.Parameters.Add("@CveCarrera", SqlDbType.Char, 3);
						// A null or empty career key is sent as ""; any other value is trimmed
						// before being sent as CHAR(3).
						pCveCarrera.Value = string.IsNullOrEmpty(cveCarrera) ? "" : cveCarrera.Trim();

						var pCvePlanEstudios = cmd.Parameters.Add("@CvePlanEstudios", SqlDbType.Decimal);
						pCvePlanEstudios.Precision = 4;
						pCvePlanEstudios.Scale = 0;
						pCvePlanEstudios.Value = cvePlanEstudios;

						var pGeneracion = cmd.Parameters.Add("@Generacion", SqlDbType.Decimal);
						pGeneracion.Precision = 4;
						pGeneracion.Scale = 0;
						pGeneracion.Value = generacion;

						var pActivoAlumno = cmd.Parameters.Add("@ActivoAlumno", SqlDbType.Decimal);
						pActivoAlumno.Precision = 1;
						pActivoAlumno.Scale = 0;
						pActivoAlumno.Value = activoAlumno;

						var pBloquear = cmd.Parameters.Add("@Bloquear", SqlDbType.Bit);
						pBloquear.Direction = ParameterDirection.Output;

						var pMotivo = cmd.Parameters.Add("@Motivo", SqlDbType.TinyInt);
						pMotivo.Direction = ParameterDirection.Output;

						cmd.ExecuteNonQuery();

						// A NULL output counts as not blocked, with motivo 0.
						bloquear = pBloquear.Value != DBNull.Value && Convert.ToBoolean(pBloquear.Value);
						motivo = pMotivo.Value != DBNull.Value ? Convert.ToByte(pMotivo.Value) : (byte)0;

						return true;
					}
				}
			}
			catch (SqlException ex)
			{
				// Permission errors, timeouts and other SqlExceptions all get this message; other
				// exception types go to the next handler.
				MessageBox.Show(
					"No se pudo validar el Kardex del alumno.\r\n\r\n" +
					"Necesitas permisos en el procedimiento almacenado dbo.SIAE_Kardex_PuedeImprimirse para validar el Kardex.\r\n\r\n" +
					"Detalle técnico: " + ex.Message,
					"Sin permisos / Sin conexión",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(
					"No se pudo validar el Kardex del alumno por un problema de conexión.\r\n\r\n" +
					"Detalle técnico: " + ex.Message,
					"Error de conexión",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return false;
			}
		}

		/// <summary>
		/// Loads Constancia_AlumnoInscrito.rpt, points its tables at the connection string's server
		/// and database, passes every field as a parameter and suppresses sections according to the
		/// options. Any exception (load, log-on, or an unknown parameter or section name) is shown
		/// and fails the chain. On success the document becomes the viewer's source at 100% zoom.
		/// </summary>
		private bool reporte()
		{
			try
			{
				ReportDocument crystalReport=new ReportDocument();

				// The .rpt file must be in the process's current directory, which can differ from
				// the executable's folder.
				crystalReport.Load(Directory.GetCurrentDirectory()+"\\Constancia_AlumnoInscrito.rpt");

				CrystalDecisions.Shared.TableLogOnInfo logInfo;
				// Never opened: DataSource and Database are read from the parsed connection
				// string.
				SqlConnection cnnReporte=new SqlConnection(CADENA_CONEXION);

				string nvaFormula;

				// For each main-report table index i, table i of every subreport is repointed
				// before main table i. Each subreport therefore needs at least as many tables as
				// the main report, or the indexer throws.
				for (int i=0;i<crystalReport.Database.Tables.Count;i++)
				{
					for (int j=0;j<crystalReport.Subreports.Count;j++)
					{
						ReportDocument subReporte=crystalReport.Subreports[j];
						CrystalDecisions.CrystalReports.Engine.Table subTabla=subReporte.Database.Tables[i];
						CrystalDecisions.Shared.TableLogOnInfo subLogInfo=subTabla.LogOnInfo;
						subLogInfo.ConnectionInfo.ServerName=cnnReporte.DataSource;
						subLogInfo.ConnectionInfo.DatabaseName=cnnReporte.Database;
						subTabla.ApplyLogOnInfo(subLogInfo);
					};

					CrystalDecisions.CrystalReports.Engine.Table tabla=crystalReport.Database.Tables[i];
					logInfo=tabla.LogOnInfo;
 
					logInfo.ConnectionInfo.ServerName=cnnReporte.DataSource;
					logInfo.ConnectionInfo.DatabaseName=cnnReporte.Database;
 
					tabla.ApplyLogOnInfo(logInfo);					
				};

				// Header and signer parameters. Each name must exist in the report, or
				// SetParameterValue throws.
				crystalReport.SetParameterValue("@ID_DEPENDENCIA", ID_FACULTAD);
				crystalReport.SetParameterValue("@NOMBRE_FACULTAD", NOMBRE_FACULTAD);
				crystalReport.SetParameterValue("@CLAVE_SEP", CLAVE_SEP);
				crystalReport.SetParameterValue("@CARGO_AUTORIDAD1", CARGO_AUTORIDAD1);
				crystalReport.SetParameterValue("@NOMBRE_AUTORIDAD1", NOMBRE_AUTORIDAD1);
				crystalReport.SetParameterValue("@GENERO_EL_QUE_SUSCRIBE", GENERO_EL_QUE_SUSCRIBE);
				crystalReport.SetParameterValue("@LEMA_FACULTAD", LEMA_FACULTAD);
				crystalReport.SetParameterValue("@LEMA_SEMESTRE", LEMA_SEMESTRE);

				// Receipt line: a real number is printed, "~" prints a blank, and an empty receipt
				// also hides ReportFooterSection4.
				if (NO_RECIBO!="")
				{
					if (NO_RECIBO!="~")
					{
						nvaFormula=NO_RECIBO;
					}
					else
					{
						nvaFormula=" ";
					}
				}
				else
				{
					nvaFormula=" ";
					crystalReport.ReportDefinition.Sections["ReportFooterSection4"].SectionFormat.EnableSuppress=true;
				};

				crystalReport.SetParameterValue("@NO_RECIBO", nvaFormula);

				crystalReport.SetParameterValue("@NOMBRE_ALUMNO", NOMBRE_ALUMNO);
				crystalReport.SetParameterValue("@GENERO_DEL", GENERO_DEL);
				crystalReport.SetParameterValue("@GENERO_ALUMNO", GENERO_ALUMNO);
				crystalReport.SetParameterValue("@NOMBRE_CARRERA", NOMBRE_CARRERA);
				crystalReport.SetParameterValue("@GENERO_ESTATUS_ADMIN", GENERO_ESTATUS_ADMIN);
				crystalReport.SetParameterValue("@CLAVE_UNICA", CLAVE_UNICA);
				crystalReport.SetParameterValue("@GENERACION_CORTA", GENERACION_CORTA);
				crystalReport.SetParameterValue("@FECHA_INGRESO", FECHA_INGRESO);
				crystalReport.SetParameterValue("@PERIODO_INGRESO", PERIODO_INGRESO);
				crystalReport.SetParameterValue("@PERIODO_EGRESO", PERIODO_EGRESO);
				crystalReport.SetParameterValue("@SEMESTRE_CURSA_ACTUAL", SEMESTRE_ACTUAL_CURSA);
				crystalReport.SetParameterValue("@INICIO_SEM_ACT", INICIO_SEMESTRE_ACT);
				crystalReport.SetParameterValue("@TERMINO_SEM_ACT", TERMINO_SEMESTRE_ACT);
				crystalReport.SetParameterValue("@CLAVE_CICLO_ESCOLAR_ACT", CLAVE_CICLO_ESCOLAR_ACT);
				crystalReport.SetParameterValue("@CONDICION_ACADEMICA", CONDICION_ACADEMICA);

				// Enrolled students get the first 'hace constar' wording and ex-students the
				// second; certificate mode later hides both.
				crystalReport.ReportDefinition.Sections[(int)Seccion.hace_constar1].SectionFormat.EnableSuppress=!OPCION_CONSTANCIA.inscrito;
				crystalReport.ReportDefinition.Sections[(int)Seccion.hace_constar2].SectionFormat.EnableSuppress=OPCION_CONSTANCIA.inscrito;

				crystalReport.SetParameterValue("@PROMEDIO_GENERAL", PROMEDIO_GENERAL);
				crystalReport.ReportDefinition.Sections[(int)Seccion.prom_gral].SectionFormat.EnableSuppress=!OPCION_CONSTANCIA.promedio_general;

				crystalReport.SetParameterValue("@PROMEDIO_ANTERIOR", PROMEDIO_ANTERIOR);
				crystalReport.SetParameterValue("@DESC_PERIODO_ANTERIOR", obtenDescPeriodo(CLAVE_CICLO_ESCOLAR_ANT, PERIODO_ANT));
				// Hidden when the option is off or when any value still holds the one-space
				// marker, meaning no earlier Kardex period was found or the average could not be
				// calculated.
				crystalReport.ReportDefinition.Sections[(int)Seccion.prom_ante].SectionFormat.EnableSuppress=!OPCION_CONSTANCIA.promedio_anterior || CLAVE_CICLO_ESCOLAR_ANT==" " || PERIODO_ANT==" " || PROMEDIO_ANTERIOR==" ";

				crystalReport.SetParameterValue("@PROMEDIO_PERIODO_ACTUAL", PROMEDIO_ACTUAL);
				crystalReport.SetParameterValue("@DESC_PERIODO_ACTUAL", obtenDescPeriodo(CLAVE_CICLO_ESCOLAR_ACT, PERIODO_ACT));
				crystalReport.ReportDefinition.Sections[(int)Seccion.prom_act].SectionFormat.EnableSuppress=!OPCION_CONSTANCIA.promedio_actual || CLAVE_CICLO_ESCOLAR_ACT==" " || PERIODO_ACT==" " || PROMEDIO_ACTUAL==" ";

				// Both values already hold full sentences, or empty text when their option is off.
				// The section is shown when either vacation option is on.
				crystalReport.SetParameterValue("@INICIO_VACACIONES", INICIO_VACACIONES_ACT);
				crystalReport.SetParameterValue("@TERMINO_VACACIONES", TERMINO_VACACIONES_ACT);
				crystalReport.ReportDefinition.Sections[(int)Seccion.vacaciones].SectionFormat.EnableSuppress=!OPCION_CONSTANCIA.vigencia_vacacional && !OPCION_CONSTANCIA.vigencia_vacacional_fc;

				crystalReport.SetParameterValue("@FECHA_ACTUAL", FECHA_ACTUAL);

				// With a photo, the student key is passed and ReportHeaderSection1 is hidden.
				// Without one, -1 is passed and ReportHeaderSection3 is hidden. Either way one of
				// the two headers stays visible.
				if (OPCION_CONSTANCIA.fotografia)
				{
					crystalReport.SetParameterValue("@CLAVE_UNICA_FOTO", (decimal)Convert.ToInt32(CLAVE_UNICA));
					crystalReport.ReportDefinition.Sections["ReportHeaderSection1"].SectionFormat.EnableSuppress=true;
				}
				else
				{
					crystalReport.SetParameterValue("@CLAVE_UNICA_FOTO", -1);
					crystalReport.ReportDefinition.Sections["ReportHeaderSection3"].SectionFormat.EnableSuppress=true;
				};

				// The third argument names a subreport. These values go to the schedule subreport
				// built from the HOR_* columns.
				crystalReport.SetParameterValue("@ID_DEPENDENCIA", ID_FACULTAD, "Constancia_AlumnoInscrito_Horario.rpt");
				crystalReport.SetParameterValue("@NUMERO", HOR_NUM, "Constancia_AlumnoInscrito_Horario.rpt");
				crystalReport.SetParameterValue("@GRUPOS", HOR_GPO, "Constancia_AlumnoInscrito_Horario.rpt");
				crystalReport.SetParameterValue("@MATERIAS", HOR_MAT, "Constancia_AlumnoInscrito_Horario.rpt");
				crystalReport.SetParameterValue("@DIAS", HOR_DIA, "Constancia_AlumnoInscrito_Horario.rpt");
				crystalReport.SetParameterValue("@HORAS", HOR_HRS, "Constancia_AlumnoInscrito_Horario.rpt");
				crystalReport.SetParameterValue("@SALONES", HOR_SAL, "Constancia_AlumnoInscrito_Horario.rpt");

				crystalReport.ReportDefinition.Sections[(int)Seccion.horario].SectionFormat.EnableSuppress=!OPCION_CONSTANCIA.horario;

				crystalReport.SetParameterValue("@GENERO_EL_ALUMNO", GENERO_EL_ALUMNO);
				crystalReport.SetParameterValue("@GENERO_APROBADO", GENERO_APROBADO);
				// Filters for the grades subreport. When no grade mode is chosen, or in
				// certificate mode, the subreport gets -1 as the student key and its section is
				// hidden.
				crystalReport.SetParameterValue("@clave_carrera", CLAVE_CARRERA, "Constancia_AlumnoInscrito_Calificaciones.rpt");
				crystalReport.SetParameterValue("@clave_plan_estudios", Convert.ToInt32(CLAVE_PLAN_ESTUDIOS), "Constancia_AlumnoInscrito_Calificaciones.rpt");
				crystalReport.SetParameterValue("@clave_ciclo_escolar1", CLAVE_CICLO_ESCOLAR1_CAL, "Constancia_AlumnoInscrito_Calificaciones.rpt");
				crystalReport.SetParameterValue("@periodo1", PERIODO1_CAL, "Constancia_AlumnoInscrito_Calificaciones.rpt");
				crystalReport.SetParameterValue("@clave_ciclo_escolar2", CLAVE_CICLO_ESCOLAR2_CAL, "Constancia_AlumnoInscrito_Calificaciones.rpt");
				crystalReport.SetParameterValue("@periodo2", PERIODO2_CAL, "Constancia_AlumnoInscrito_Calificaciones.rpt");
				if (OPCION_CONSTANCIA.calificaciones=="" || OPCION_CONSTANCIA.calificaciones=="COMO CERTIFICADO")
				{
					crystalReport.SetParameterValue("@clave_unica", -1, "Constancia_AlumnoInscrito_Calificaciones.rpt");
					crystalReport.ReportDefinition.Sections[(int)Seccion.calificaciones].SectionFormat.EnableSuppress=true;
				}
				else crystalReport.SetParameterValue("@clave_unica", (decimal)Convert.ToInt32(CLAVE_UNICA), "Constancia_AlumnoInscrito_Calificaciones.rpt");

				crystalReport.SetParameterValue("@GENERO_EL_SENOR", GENERO_EL_SENOR);
				crystalReport.SetParameterValue("@GENERO_INSCRITO", GENERO_INSCRITO);
				crystalReport.SetParameterValue("@GENERO_AL_MISMO", GENERO_AL_MISMO);
				crystalReport.SetParameterValue("@MATERIAS_APROBADAS", MATERIAS_APROBADAS);
				crystalReport.SetParameterValue("@CUBREN_EL_SEMESTRE", CUBREN_EL_SEMESTRE);
				crystalReport.SetParameterValue("@PLAN_EST_CERT", PLAN_EST_CERT);
				// Keys for the certificate subreport; it receives the real student key only in
				// certificate mode.
				crystalReport.SetParameterValue("@clave_carrera", CLAVE_CARRERA, "Constancia_AlumnoInscrito_Certificado.rpt");
				crystalReport.SetParameterValue("@clave_plan_estudios", Convert.ToInt32(CLAVE_PLAN_ESTUDIOS), "Constancia_AlumnoInscrito_Certificado.rpt");
				crystalReport.SetParameterValue("@Clave_area_especializacion", Convert.ToInt32(CLAVE_AREA_ESPECIALIZACION), "Constancia_AlumnoInscrito_Certificado.rpt");
				crystalReport.SetParameterValue("@generacion", Convert.ToInt32(GENERACION), "Constancia_AlumnoInscrito_Certificado.rpt");

				// Certificate mode rewrites the text objects, hides the ordinary wording and the
				// first signature, and shows either 'actualmente esta' or 'permanecio' depending
				// on enrolment. Otherwise every certificate-only section is hidden.
				if (OPCION_CONSTANCIA.calificaciones=="COMO CERTIFICADO")
				{
					crystalReport.SetParameterValue("@clave_unica", Convert.ToInt32(CLAVE_UNICA), "Constancia_AlumnoInscrito_Certificado.rpt");

					ajustaTextoCertificado(crystalReport);
					ajustaParrafosFinalesCertificado(crystalReport);

					crystalReport.ReportDefinition.Sections[(int)Seccion.hace_constar1].SectionFormat.EnableSuppress=true;
					crystalReport.ReportDefinition.Sections[(int)Seccion.hace_constar2].SectionFormat.EnableSuppress=true;
					crystalReport.ReportDefinition.Sections[(int)Seccion.firma1].SectionFormat.EnableSuppress=true;
					crystalReport.ReportDefinition.Sections[(int)Seccion.actualmente_esta].SectionFormat.EnableSuppress=!OPCION_CONSTANCIA.inscrito;
					crystalReport.ReportDefinition.Sections[(int)Seccion.permanecio].SectionFormat.EnableSuppress=OPCION_CONSTANCIA.inscrito;
				}
				else
				{
					crystalReport.SetParameterValue("@clave_unica", -1, "Constancia_AlumnoInscrito_Certificado.rpt");

					crystalReport.ReportDefinition.Sections[(int)Seccion.hace_constar3].SectionFormat.EnableSuppress=true;
					crystalReport.ReportDefinition.Sections[(int)Seccion.certificado].SectionFormat.EnableSuppress=true;
					crystalReport.ReportDefinition.Sections[(int)Seccion.nota].SectionFormat.EnableSuppress=true;
					crystalReport.ReportDefinition.Sections[(int)Seccion.actualmente_esta].SectionFormat.EnableSuppress=true;
					crystalReport.ReportDefinition.Sections[(int)Seccion.permanecio].SectionFormat.EnableSuppress=true;
					crystalReport.ReportDefinition.Sections[(int)Seccion.firma2].SectionFormat.EnableSuppress=true;
				};

				// Per-period counts; the section is shown only when requested.
				crystalReport.SetParameterValue("@PER_MAT_CUR", PER_MAT_CUR);
				crystalReport.SetParameterValue("@TOT_MAT_CUR", TOT_MAT_CUR);
				crystalReport.SetParameterValue("@APR_MAT_CUR", APR_MAT_CUR);
				crystalReport.SetParameterValue("@REP_MAT_CUR", REP_MAT_CUR);
				crystalReport.ReportDefinition.Sections[(int)Seccion.apr_rep_xperiodo].SectionFormat.EnableSuppress=!OPCION_CONSTANCIA.resumen_materias_cursadas;

				crystalReportViewerReporte.ReportSource=crystalReport;
				crystalReportViewerReporte.Zoom(100);
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("No se pudo generar la Constancia.\r\n\r\nDetalle técnico: " + ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Replaces Text16 with the certificate's opening statement and picks a font size from the
		/// text length. The fixed wording is 135 characters, so a trimmed name longer than 55
		/// characters gives 10 pt, 31 to 55 gives 10.5 pt, and up to 30 gives 11.5 pt. If Text16 is
		/// not a TextObject, the report is left unchanged.
		/// </summary>
		private void ajustaTextoCertificado(ReportDocument reporte)
		{
			TextObject txtTexto16= reporte.ReportDefinition.ReportObjects["Text16"] as TextObject;

			if (txtTexto16 == null)
				return;

			String textoEsperado = "\nH A C E     C O N S T A R :\n\nQue " + NOMBRE_ALUMNO.Trim() + " cursó, se examinó y aprobó las materias que enseguida se enumeran con las calificaciones siguientes:";
			txtTexto16.Text = textoEsperado;

			// Heights are in twips (1440 per inch), so 720 is half an inch; CanGrow lets the box
			// extend for long names, and the certificate section is set to 900.
			txtTexto16.Height = 720;
			txtTexto16.ObjectFormat.EnableCanGrow = true;
			txtTexto16.ObjectFormat.EnableKeepTogether = true;

			reporte.ReportDefinition.Sections[(int)Seccion.certificado].Height = 900;

			if (textoEsperado.Length > 190)
			{
				txtTexto16.ApplyFont(new System.Drawing.Font(txtTexto16.Font.FontFamily, 10, txtTexto16.Font.Style));
			}
			else if (textoEsperado.Length > 165)
			{
				txtTexto16.ApplyFont(new System.Drawing.Font(txtTexto16.Font.FontFamily, 10.5f, txtTexto16.Font.Style));	
			}
			else
			{
				txtTexto16.ApplyFont(new System.Drawing.Font(txtTexto16.Font.FontFamily, 11.5f, txtTexto16.Font.Style));
			}
		}

		/// <summary>
		/// Rewrites the certificate's closing paragraphs from fields filled in cargaDatos_Alumno
		/// and certificadoGlobal_o_Parcial. The career name falls back to NOMBRE_CARRERA in
		/// uppercase when the certificate lookup gave none. The credits phrase gets a trailing
		/// space only when present, so the sentence reads '... materias, que corresponden a X
		/// créditos, las cuales cubren ...' or leaves the credits part out.
		/// </summary>
		private void ajustaParrafosFinalesCertificado(ReportDocument reporte)
		{
			string nombreCarrera = NOMBRE_CARRERA_CERTIFICADO.Trim();
			if (nombreCarrera == "")
				nombreCarrera = NOMBRE_CARRERA.Trim().ToUpper();

			string creditos = QUE_CORRESPONDEN_A_N_CREDITOS.Trim();
			if (creditos != "")
				creditos += " ";

			string parrafoTexto15 =
				"NOTA: Con la información inherente en mi poder, extiendo la presente CONSTANCIA, misma que ampara " +
				MATERIAS_APROBADAS_CON_LETRA + " materias, " + creditos +
				"las cuales cubren " + CUBREN_EL_SEMESTRE + " " + EL_PLAN_DE_ESTUDIOS + " correspondiente " + LA_CARRERA_DE + " " + nombreCarrera + ".";

			string parrafoEscalaYMinima =
				"La escala de calificaciones es del 0 al 10 siendo la mínima aprobatoria la de " + MINIMA_APROBATORIA +
				" puntos. Obteniendo un promedio general de: " + PROMEDIO_GENERAL + ".";

			string parrafoExtiendePresente =
				"Extiendo la presente constancia a solicitud de la parte interesada y para los usos legales que a la misma le convengan, en la Ciudad de San Luis Potosí, Capital del Estado del mismo nombre, " +
				FECHA_ACTUAL + ".";

			// Text13 and Text17 both receive the grading-scale paragraph. A name that is not a
			// TextObject is skipped by ajustaTextoReporte.
			ajustaTextoReporte(reporte, "Text15", parrafoTexto15, 1080);

			ajustaTextoReporte(reporte, "Text13", parrafoEscalaYMinima, 600);
			ajustaTextoReporte(reporte, "Text17", parrafoEscalaYMinima, 600);

			ajustaTextoReporte(reporte, "Text18", parrafoExtiendePresente, 720);

			// Text15 keeps its size but is set to the regular style.
			TextObject txtTexto15 = reporte.ReportDefinition.ReportObjects["Text15"] as TextObject;
			if (txtTexto15 != null)
				txtTexto15.ApplyFont(new System.Drawing.Font(txtTexto15.Font.FontFamily, txtTexto15.Font.Size, FontStyle.Regular));
		}

		/// <summary>
		/// Sets the text, the height in twips and the grow and keep-together flags on one named
		/// object, and does nothing when that object is not a TextObject.
		/// </summary>
		private void ajustaTextoReporte(ReportDocument reporte, string nombreObjeto, string texto, int alto)
		{
			TextObject objeto = reporte.ReportDefinition.ReportObjects[nombreObjeto] as TextObject;

			if (objeto == null)
				return;

			objeto.Text = texto;
			objeto.Height = alto;
			objeto.ObjectFormat.EnableCanGrow = true;
			objeto.ObjectFormat.EnableKeepTogether = true;
		}

		/// <summary>
		/// Turns a cycle key of the form 'YYYY-ZZZZ' and a period code into an uppercase label. S1,
		/// IV and AN use the first year and S2 and VE the second, so ('YYYY-ZZZZ', 'S2') gives 'ENE
		/// - JUN ZZZZ'. Unknown codes give an empty string.
		/// </summary>
		private string obtenDescPeriodo(string clave_cicloescolar, string periodo)
		{
			return periodo=="S1" ? "AGO - DIC "+clave_cicloescolar.Substring(0, 4) : periodo=="IV" ? "INVIERNO "+clave_cicloescolar.Substring(0, 4) : periodo=="S2" ? "ENE - JUN "+clave_cicloescolar.Substring(5) : periodo=="VE" ? "VERANO "+clave_cicloescolar.Substring(5) : periodo=="AN" ? "AÑO "+clave_cicloescolar.Substring(0, 4) : "";
		}

        /// <summary>
        /// Runs the facade's faculty-data calculation for the student and the current cycle. Its
        /// return value is not used here; an exception is shown with its message and stops the
        /// chain.
        /// </summary>
        private bool calculaDatosFacultad()
        {
			try
			{
				this._calcularFacade.CalculaDatosFacultad(CLAVE_UNICA, CLAVE_CARRERA, CLAVE_PLAN_ESTUDIOS, GENERACION, CLAVE_AREA_ESPECIALIZACION, this._cicloEscolar);
			}
			catch (Exception exception)
			{
				MessageBox.Show("No se han podido calcular los Datos Académicos del alumno.\r\n"+exception.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
				
				return false;
			};

			return true;
		}

		/// <summary>
		/// Fills the caller's table with the query result. On any error the caller's variable is
		/// replaced by a new empty table, which is why the table is passed by ref. Callers
		/// therefore cannot tell a failed query from one that returned no rows.
		/// </summary>
		private void consultaDatos(ref DataTable consulta, string txt_consulta, params SqlParameter[] parametros)
		{
			try
			{
				SqlDataAdapter sqldataadapter=new SqlDataAdapter(txt_consulta, CADENA_CONEXION);
				sqldataadapter.SelectCommand.Parameters.AddRange(parametros);
				
				sqldataadapter.Fill(consulta);
			}
			catch
			{
				consulta=new DataTable();
			};
		}

		/// <summary>
		/// Converts 'dd/mm/yyyy' text (SQL style 103) into 'dd de Mes del yyyy', so '05/03/yyyy'
		/// becomes '05 de Marzo del yyyy'. Empty input gives empty output. Text with fewer than
		/// three parts or a non-numeric month is caught and also gives empty text, and a month
		/// outside 1 to 12 leaves the month name blank.
		/// </summary>
		private string formateaFecha_Media(string corta)
		{
			string media;

			if (corta=="")
			{
				media="";
			}
			else
			{
				try
				{
					string[] fecha=corta.Split(new Char[] {'/'});
					string nombre_mes="";
					switch (Convert.ToInt32(fecha[1]))
					{
						case 01:
							nombre_mes="Enero";
							break;
						case 02:
							nombre_mes="Febrero";
							break;
						case 03:
							nombre_mes="Marzo";
							break;
						case 04:
							nombre_mes="Abril";
							break;
						case 05:
							nombre_mes="Mayo";
							break;
						case 06:
							nombre_mes="Junio";
							break;
						case 07:
							nombre_mes="Julio";
							break;
						case 08:
							nombre_mes="Agosto";
							break;
						case 09:
							nombre_mes="Septiembre";
							break;
						case 10:
							nombre_mes="Octubre";
							break;
						case 11:
							nombre_mes="Noviembre";
							break;
						case 12:
							nombre_mes="Diciembre";
							break;
					};

					media=fecha[0]+" de "+nombre_mes+" del "+fecha[2];
				}
				catch
				{
					media="";
				};
			};

			return media;
		}

		/// <summary>
		/// Writes a date in legal prose. Day 1 gives 'al primer día del mes de ', any other day 'a
		/// los &lt;day in words&gt; días del mes de ', followed by the lowercase month and ' del
		/// año &lt;year in words&gt;'. The words come from Numalet.ToCustomCardinal, trimmed.
		/// </summary>
		private string formateaFecha_Larga(DateTime fecha)
		{
			string larga="";

			Numalet n=new Numalet();

			if (fecha.Day==1)
			{
				larga="al primer día del mes de ";
			}
			else
			{
				larga="a los "+(n.ToCustomCardinal(fecha.Day).Trim())+" días del mes de ";
			};

			if (fecha.Month==01)
			{
				larga+="enero";
			}
			else if (fecha.Month==02)
			{
				larga+="febrero";
			}
			else if (fecha.Month==03)
			{
				larga+="marzo";
			}
			else if (fecha.Month==04)
			{
				larga+="abril";
			}
			else if (fecha.Month==05)
			{
				larga+="mayo";
			}
			else if (fecha.Month==06)
			{
				larga+="junio";
			}
			else if (fecha.Month==07)
			{
				larga+="julio";
			}
			else if (fecha.Month==08)
			{
				larga+="agosto";
			}
			else if (fecha.Month==09)
			{
				larga+="septiembre";
			}
			else if (fecha.Month==10)
			{
				larga+="octubre";
			}
			else if (fecha.Month==11)
			{
				larga+="noviembre";
			}
			else if (fecha.Month==12)
			{
				larga+="diciembre";
			};

			larga=larga+" del año "+(n.ToCustomCardinal(fecha.Year).Trim());

			return larga;
		}

		/// <summary>
		/// Spells an amount in uppercase Spanish words, with cents as a fraction: '12.5' gives
		/// 'DOCE CON 50/100' and '3' gives 'TRES'. Text that is not a number returns an empty
		/// string. The unaccented compounds from convierteNumeroEnteroALetras are then replaced by
		/// their accented forms.
		/// </summary>
		public string pasaNumeroEnLetras(string num)
		{
			string retorno;
			string centavos="";
			double valor;

			try
			{
				valor=Convert.ToDouble(num);
			}
			catch
			{
				return "";
			};

			long tmpVal=Convert.ToInt64(Math.Truncate(valor));
			// Cents are the fractional part times 100, rounded, so .5 gives 50 and .05 gives 5
			// ('CON 5/100'); zero cents add nothing.
			int tmpCent=Convert.ToInt32(Math.Round((valor-tmpVal)*100, 2));
			if (tmpCent>0)
			{
				centavos=" CON "+tmpCent.ToString()+"/100";
			};

			retorno=convierteNumeroEnteroALetras(tmpVal)+centavos;

			if (retorno.Contains("DIECISEIS")) retorno=retorno.Replace("DIECISEIS", "DIECISÉIS");
			if (retorno.Contains("VEINTIDOS")) retorno=retorno.Replace("VEINTIDOS", "VEINTIDÓS");
			if (retorno.Contains("VEINTITRES")) retorno=retorno.Replace("VEINTITRES", "VEINTITRÉS");
			if (retorno.Contains("VEINTISEIS")) retorno=retorno.Replace("VEINTISEIS", "VEINTISÉIS");

			return retorno;
		}

		/// <summary>
		/// Recursively spells the integer part in uppercase Spanish. Up to 15 it uses fixed words;
		/// 16 to 29 use the 'DIECI' and 'VEINTI' prefixes (16 gives 'DIECISEIS', 21 'VEINTIUNO');
		/// 101 to 199 use 'CIENTO'; 300 is built as 'TRES' + 'CIENTOS'. Thousands, millions and
		/// billions divide and recurse on the remainder: 1500 gives 'MIL QUINIENTOS' and 2345 gives
		/// 'DOS MIL TRESCIENTOS CUARENTA Y CINCO'. The value is truncated first.
		/// </summary>
		private string convierteNumeroEnteroALetras(double value)
		{
			string retorno="";
			
			value=Math.Truncate(value);

			if (value==0)
			{
				retorno="CERO";
			}
			else if (value==1)
			{
				retorno="UNO";
			}
			else if (value==2)
			{
				retorno="DOS";
			}
			else if (value==3)
			{
				retorno="TRES";
			}
			else if (value==4)
			{
				retorno="CUATRO";
			}
			else if (value==5)
			{
				retorno="CINCO";
			}
			else if (value==6)
			{
				retorno="SEIS";
			}
			else if (value==7)
			{
				retorno="SIETE";
			}
			else if (value==8)
			{
				retorno="OCHO";
			}
			else if (value==9)
			{
				retorno="NUEVE";
			}
			else if (value==10)
			{
				retorno="DIEZ";
			}
			else if (value==11)
			{
				retorno="ONCE";
			}
			else if (value==12)
			{
				retorno="DOCE";
			}
			else if (value==13)
			{
				retorno="TRECE";
			}
			else if (value==14)
			{
				retorno="CATORCE";
			}
			else if (value==15)
			{
				retorno="QUINCE";
			}
			else if (value<20)
			{
				retorno="DIECI"+convierteNumeroEnteroALetras(value-10);
			}
			else if (value==20)
			{
				retorno="VEINTE";
			}
			else if (value<30)
			{
				retorno="VEINTI"+convierteNumeroEnteroALetras(value-20);
			}
			else if (value==30)
			{
				retorno="TREINTA";
			}
			else if (value==40)
			{
				retorno="CUARENTA";
			}
			else if (value==50)
			{
				retorno="CINCUENTA";
			}
			else if (value==60)
			{
				retorno="SESENTA";
			}
			else if (value==70)
			{
				retorno="SETENTA";
			}
			else if (value==80)
			{
				retorno="OCHENTA";
			}
			else if (value==90)
			{
				retorno="NOVENTA";
			}
			else if (value<100)
			{
				// Used for 31 to 99 when the number is not a whole ten: 67 becomes convierte(60) +
				// ' Y ' + convierte(7) = 'SESENTA Y SIETE'.
				retorno=convierteNumeroEnteroALetras(Math.Truncate(value/10)*10)+" Y "+convierteNumeroEnteroALetras(value%10);
			}
			else if (value==100)
			{
				retorno="CIEN";
			}
			else if (value<200)
			{
				retorno="CIENTO "+convierteNumeroEnteroALetras(value-100);
			}
			else if ((value==200) || (value==300) || (value==400) || (value==600) || (value==800))
			{
				retorno=convierteNumeroEnteroALetras(Math.Truncate(value/100))+"CIENTOS";
			}
			else if (value==500)
			{
				retorno="QUINIENTOS";
			}
			else if (value==700)
			{
				retorno="SETECIENTOS";
			}
			else if (value==900)
			{
				retorno="NOVECIENTOS";
			}
			else if (value<1000)
			{
				// Covers the remaining numbers below 1000: 245 becomes convierte(200) + ' ' +
				// convierte(45) = 'DOSCIENTOS CUARENTA Y CINCO'.
				retorno=convierteNumeroEnteroALetras(Math.Truncate(value/100)*100)+" "+convierteNumeroEnteroALetras(value%100);
			}
			else if (value==1000)
			{
				retorno="MIL";
			}
			else if (value<2000)
			{
				retorno="MIL "+convierteNumeroEnteroALetras(value%1000);
			}
			else if (value<1000000)
			{
				retorno=convierteNumeroEnteroALetras(Math.Truncate(value/1000))+" MIL";

				if ((value%1000)>0)
				{
					retorno=retorno+" "+convierteNumeroEnteroALetras(value%1000);
				};
			}
			else if (value==1000000)
			{
				retorno="UN MILLON";
			}
			else if (value<2000000)
			{
				retorno="UN MILLON "+convierteNumeroEnteroALetras(value%1000000);
			}
			else if (value<1000000000000)
			{
				retorno=convierteNumeroEnteroALetras(Math.Truncate(value/1000000))+" MILLONES ";

				if ((value-Math.Truncate(value/1000000)*1000000)>0)
				{
					retorno=retorno+" "+convierteNumeroEnteroALetras(value-Math.Truncate(value/1000000)*1000000);
				};
			}
			else if (value==1000000000000)
			{
				retorno="UN BILLON";
			}
			else if (value<2000000000000)
			{
				retorno="UN BILLON "+convierteNumeroEnteroALetras(value-Math.Truncate(value/1000000000000)*1000000000000);
			}
			else
			{
				retorno=convierteNumeroEnteroALetras(Math.Truncate(value/1000000000000))+" BILLONES";

				if ((value-Math.Truncate(value/1000000000000)*1000000000000)>0)
				{
					retorno=retorno+" "+convierteNumeroEnteroALetras(value-Math.Truncate(value/1000000000000)*1000000000000);
				};
			};

			return retorno;
		}

		/// <summary>
		/// Runs the entry-date, cycle and signer loaders in that order and stops at the first one
		/// that fails; each shows its own message.
		/// </summary>
		private bool cargaDatos_Base()
		{
			if (!cargaDatosBase_Ingreso())
			{
				return false;
			}
			else if (!cargaDatosBase_Ciclos())
			{
				return false;
			}
			else if (!cargaDatosBase_Autoridades())
			{
				return false;
			}
			else
			{
				return true;
			};
		}

		/// <summary>
		/// Reads the first row of dbo.Facultad: the faculty id, the name in uppercase with dashes
		/// turned into spaces, the SEP key, the motto, and the server date, which becomes
		/// FECHA_ACTUAL in legal prose. The calculation facade is created here because it needs the
		/// faculty id. With no row, the chain stops before anything uses the facade.
		/// </summary>
		private bool cargaDatosBase_Facultad()
		{
			string txt_consulta_facultad=
				" SELECT " +
				"    id_dependencia, nombre, clave_facultad, lema_facultad, CONVERT(VARCHAR, GETDATE(), 103) AS fecha_actual " +
				" FROM " +
				"    dbo.Facultad ";
			DataTable datos_facultad=new DataTable();
			consultaDatos(ref datos_facultad, txt_consulta_facultad);

			if (datos_facultad.Rows.Count>0)
			{
				ID_FACULTAD=datos_facultad.Rows[0]["id_dependencia"].ToString();
				NOMBRE_FACULTAD=datos_facultad.Rows[0]["nombre"].ToString().Trim().ToUpper().Replace("-", " ");
				CLAVE_SEP=datos_facultad.Rows[0]["clave_facultad"].ToString().Trim().ToUpper();
				LEMA_FACULTAD=datos_facultad.Rows[0]["lema_facultad"].ToString().Trim().ToUpper();
				FECHA_ACTUAL=formateaFecha_Larga(DateTime.Parse(datos_facultad.Rows[0]["fecha_actual"].ToString().Trim().ToUpper()));
                this._calcularFacade = new CalcularFacade(this.CADENA_CONEXION, ID_FACULTAD);
			}
			else
			{
				MessageBox.Show("No se han encontrado datos de la Facultad", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
				
				return false;
			};

			return true;
		}

		/// <summary>
		/// Builds the entry cycle key from the generation as 'G-(G+1)'. The course start of that
		/// key's S1 row becomes FECHA_INGRESO; if there is no such row, the chain stops.
		/// </summary>
		private bool cargaDatosBase_Ingreso()
		{
			string txt_consulta_ingreso=
				" SELECT " +
				"    CONVERT(VARCHAR, inicio_cursos, 103) AS inicio_cursos " +
				" FROM " +
				"    dbo.CiclosEscolares " +
				" WHERE " +
				"    (periodo = 'S1') AND (clave_ciclo_escolar = '" + GENERACION + "-" + (GENERACION + 1) +"') ";
			DataTable datos_ingreso=new DataTable();
			consultaDatos(ref datos_ingreso, txt_consulta_ingreso);

			if (datos_ingreso.Rows.Count>0)
			{
				FECHA_INGRESO=formateaFecha_Media(datos_ingreso.Rows[0]["inicio_cursos"].ToString().Trim());
			}
			else
			{
				MessageBox.Show("No se han encontrado datos del Ciclo Escolar en que ingreso " + GENERO_EL + " " + GENERO_ALUMNO, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

				return false;
			};

			return true;
		}

		/// <summary>
		/// Finds the period whose span includes today and decides which period counts as current.
		/// Depending on the options, it also finds the previous Kardex period and calculates the
		/// previous and current averages. Finally it reads the current period's dates and vacation
		/// texts. Missing cycle rows stop the chain; failed average calculations leave the
		/// one-space markers.
		/// </summary>
		private bool cargaDatosBase_Ciclos()
		{
			// The ORDER BY maps VE and IV to 'A' and S1, S2 and AN to 'B', so when a winter or
			// summer period overlaps a regular one, row 0 is the special period.
			string txt_consulta=
				" SELECT " +
				"    TOP (100) PERCENT lema_semestre, clave_ciclo_escolar, periodo, CONVERT(VARCHAR, fin_cursos, 103) AS fin_cursos, CONVERT(VARCHAR, inicio_cursos, 103) " +
				"           AS inicio_cursos, CONVERT(varchar, inicio_periodo_vacacional_fin_cursos, 103) AS inicio_periodo_vacacional, CONVERT(varchar, " +
				"           fin_periodo_vacacional_fin_cursos, 103) AS fin_periodo_vacacional " +
				" FROM " +
				"    dbo.CiclosEscolares " +
				" WHERE " +
				"    (CONVERT(VARCHAR, inicio_cursos, 111) <= CONVERT(VARCHAR, GETDATE(), 111)) AND (CONVERT(VARCHAR, fin_periodo_vacacional_fin_cursos, 111) >= CONVERT(VARCHAR, GETDATE(), 111)) " +
				" ORDER BY REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(periodo, 'VE', 'A'), 'IV', 'A'), 'S1', 'B'), 'S2', 'B'), 'AN', 'B') ";
			DataTable resultado=new DataTable();
			consultaDatos(ref resultado, txt_consulta);
				
			if (resultado.Rows.Count>0)
			{
				LEMA_SEMESTRE=resultado.Rows[0]["lema_semestre"].ToString().Trim();
				CLAVE_CICLO_ESCOLAR_ESP=resultado.Rows[0]["clave_ciclo_escolar"].ToString().Trim();
				PERIODO_ESP=resultado.Rows[0]["periodo"].ToString().Trim();
				INICIO_SEMESTRE_ESP=formateaFecha_Media(resultado.Rows[0]["inicio_cursos"].ToString().Trim());
				TERMINO_SEMESTRE_ESP=formateaFecha_Media(resultado.Rows[0]["fin_cursos"].ToString().Trim());
				INICIO_VACACIONES_ESP=formateaFecha_Media(resultado.Rows[0]["inicio_periodo_vacacional"].ToString().Trim());
				TERMINO_VACACIONES_ESP=formateaFecha_Media(resultado.Rows[0]["fin_periodo_vacacional"].ToString().Trim());

				// If the student is enrolled in that winter or summer period, it becomes the
				// current period. Otherwise IV maps to S1 and VE to S2, so the student is reported
				// against the regular semester of the same cycle key.
				CICLO_ESPECIAL_CURSANDO=obtenCicloEspecialCursando();
				if (CICLO_ESPECIAL_CURSANDO!="")
				{
					CLAVE_CICLO_ESCOLAR_ACT=CLAVE_CICLO_ESCOLAR_ESP;
					PERIODO_ACT=PERIODO_ESP;
				}
				else
				{
					CLAVE_CICLO_ESCOLAR_ACT=CLAVE_CICLO_ESCOLAR_ESP;
					PERIODO_ACT=PERIODO_ESP=="IV" ? "S1" : PERIODO_ESP=="VE" ? "S2" : PERIODO_ESP;
				};

				// Needed for the previous average and also for 'COMPLETO ANTERIOR', because
				// cargaDatos_Calificaciones starts from CLAVE_CICLO_ESCOLAR_ANT.
				if (OPCION_CONSTANCIA.promedio_anterior || OPCION_CONSTANCIA.calificaciones=="COMPLETO ANTERIOR")
				{
					// Period codes become sortable letters (AN=A, S1=B, IV=C, S2=D, VE=E) appended
					// to the cycle key, so 'YYYY-ZZZZD' sorts after 'YYYY-ZZZZB'. The query takes
					// the highest Kardex key strictly below the current one. An unknown current
					// period maps to 'F', which places every period of the same cycle key below
					// it.
					string valor=PERIODO_ACT=="AN" ? "A" : PERIODO_ACT=="S1" ? "B" : PERIODO_ACT=="IV" ? "C" : PERIODO_ACT=="S2" ? "D" : PERIODO_ACT=="VE" ? "E" : "F";
					string txt_consulta_antes=
						" SELECT " +
						"     TOP (1) clave_ciclo_escolar, periodo " +
						" FROM " +
						"     dbo.Kardex " +
						" WHERE " +
						"     (clave_unica = " + CLAVE_UNICA + ") AND (clave_ciclo_escolar + REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(periodo, 'AN', 'A'), 'S1', 'B'), 'IV', 'C'), 'S2', 'D'), 'VE', 'E') < @ciclo_periodo) " +
						" ORDER BY clave_ciclo_escolar + REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(periodo, 'AN', 'A'), 'S1', 'B'), 'IV', 'C'), 'S2', 'D'), 'VE', 'E') DESC ";
					DataTable datos_antes=new DataTable();
					consultaDatos(ref datos_antes, txt_consulta_antes, new SqlParameter("@ciclo_periodo", CLAVE_CICLO_ESCOLAR_ACT + valor));	

					if (datos_antes.Rows.Count>0)
					{
						CLAVE_CICLO_ESCOLAR_ANT=datos_antes.Rows[0]["clave_ciclo_escolar"].ToString();
						PERIODO_ANT=datos_antes.Rows[0]["periodo"].ToString();

						try
						{
							// Builds a cycle object from the previous key and code and calculates
							// the general average for it. Any exception leaves the one-space
							// marker, which hides the section.
							var cicloEscolar = this._ciclosEscolaresFacade.Crear(this.CLAVE_CICLO_ESCOLAR_ANT, this.PERIODO_ANT);

							var alumnoPromedios = this._calcularFacade.CalculaPromedioxPeriodo(CLAVE_UNICA, CLAVE_CARRERA, CLAVE_PLAN_ESTUDIOS, GENERACION, CLAVE_AREA_ESPECIALIZACION, cicloEscolar, false);
							PROMEDIO_ANTERIOR = alumnoPromedios.PromediosAlumno.General.Resultado.ToString();
						}
						catch
						{
							PROMEDIO_ANTERIOR=" ";
						};
					};
				};

				if (OPCION_CONSTANCIA.promedio_actual)
				{
					try
					{
						// The current average uses _cicloEscolar from Load, not
						// CLAVE_CICLO_ESCOLAR_ACT and PERIODO_ACT.
						var alumnoPromedios = this._calcularFacade.CalculaPromedioxPeriodo(CLAVE_UNICA, CLAVE_CARRERA, CLAVE_PLAN_ESTUDIOS, GENERACION, CLAVE_AREA_ESPECIALIZACION, this._cicloEscolar, false);
						PROMEDIO_ACTUAL = alumnoPromedios.PromediosAlumno.General.Resultado.ToString();
					}
					catch
					{
						PROMEDIO_ACTUAL=" ";
					};
				};
			}
			else
			{
				MessageBox.Show("No se han encontrado datos del Ciclo Escolar actual", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

				return false;
			};

			// Second query: the dates of the chosen current period, looked up by its cycle key and
			// period concatenated, such as 'YYYY-ZZZZS1'.
			string txt_consulta1=
				"SELECT " +
				"   TOP (100) PERCENT clave_ciclo_escolar, periodo, CONVERT(VARCHAR, inicio_cursos, 103) AS inicio_cursos, CONVERT(VARCHAR, fin_cursos, 103) AS fin_cursos, " +
				"        CONVERT(VARCHAR, inicio_periodo_vacacional, 103) AS inicio_periodo_vacacional, CONVERT(VARCHAR, fin_periodo_vacacional, 103) AS fin_periodo_vacacional, " +
				"        CONVERT(VARCHAR, inicio_periodo_vacacional_fin_cursos, 103) AS inicio_periodo_vacacional_fin_cursos, CONVERT(VARCHAR, fin_periodo_vacacional_fin_cursos, 103) AS fin_periodo_vacacional_fin_cursos " +
				"FROM " +
				"   dbo.CiclosEscolares " +
				"WHERE " +
				"   (clave_ciclo_escolar + periodo = @ciclo_periodo) ";
			DataTable resultado1=new DataTable();
			consultaDatos(ref resultado1, txt_consulta1, new SqlParameter("@ciclo_periodo", CLAVE_CICLO_ESCOLAR_ACT + PERIODO_ACT));

			if (resultado1.Rows.Count>0)
			{
				INICIO_SEMESTRE_ACT=formateaFecha_Media(resultado1.Rows[0]["inicio_cursos"].ToString());
				TERMINO_SEMESTRE_ACT=formateaFecha_Media(resultado1.Rows[0]["fin_cursos"].ToString());
				// INICIO_VACACIONES_ACT holds the full in-term vacation sentence and
				// TERMINO_VACACIONES_ACT the end-of-course one; each is empty when its option is
				// off.
				INICIO_VACACIONES_ACT=OPCION_CONSTANCIA.vigencia_vacacional ? "Vigencia en el tiempo vacacional: del "+formateaFecha_Media(resultado1.Rows[0]["inicio_periodo_vacacional"].ToString())+" al "+formateaFecha_Media(resultado1.Rows[0]["fin_periodo_vacacional"].ToString())+". " : "";
				TERMINO_VACACIONES_ACT=OPCION_CONSTANCIA.vigencia_vacacional_fc ? "El periodo vacacional de Fin de Cursos es del "+formateaFecha_Media(resultado1.Rows[0]["inicio_periodo_vacacional_fin_cursos"].ToString())+" al "+formateaFecha_Media(resultado1.Rows[0]["fin_periodo_vacacional_fin_cursos"].ToString())+"." : "";
			}
			else
			{
				MessageBox.Show("No se han encontrado datos de los Ciclos Escolares necesarios", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

				return false;
			};

			return true;
		}

		/// <summary>
		/// Returns ' (CURSO DE INVIERNO)' or ' (CURSO DE VERANO)' when today's period is IV or VE
		/// and the student has an AlumnosInscripciones row for it; otherwise returns an empty
		/// string. The leading space lets the result be appended directly after the semester text.
		/// </summary>
		private string obtenCicloEspecialCursando()
		{
			if (PERIODO_ESP=="IV" || PERIODO_ESP=="VE")
			{
				string txt_consulta=
					" SELECT " +
					"    TOP (1) clave_unica, clave_ciclo_escolar, periodo " +
					" FROM " +
					"    dbo.AlumnosInscripciones " +
					" WHERE " +
					"    (clave_ciclo_escolar = @clave_ciclo_escolar) AND (periodo = @periodo) AND (clave_unica = "+CLAVE_UNICA.ToString()+") ";
				DataTable datos=new DataTable();
				consultaDatos(ref datos, txt_consulta, new SqlParameter("@clave_ciclo_escolar", CLAVE_CICLO_ESCOLAR_ESP), new SqlParameter("@periodo", PERIODO_ESP));

				if (datos.Rows.Count>0)
				{
					if (PERIODO_ESP=="IV")
					{
						return " (CURSO DE INVIERNO)";
					}
					else
					{
						return " (CURSO DE VERANO)";
					};
				};
			};

			return "";
		}

		/// <summary>
		/// Picks the authority position for the given appearance number. The grade of the student's
		/// active career selects the FirmasXCostancia row: posgrado 0 for grade 'L', 1 for any
		/// other grade. With no active career or no matching row, faculties 019 and 020 fall back
		/// to position 7 and all others to 9.
		/// </summary>
		private string obtenAutoridadQueFirma(string numero_aparicion)
		{
			string clave="";

			string txt_consulta=
				" SELECT " +
				"   clave_grado " +
				" FROM " +
				"   dbo.AlumnosCarreras " +
				" WHERE " +
				"   (clave_unica = "+CLAVE_UNICA.ToString()+") AND (clave_carrera = @clave_carrera) AND (clave_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") AND (generacion = "+GENERACION.ToString()+") AND (activo = 1)";
			DataTable datos=new DataTable();
			consultaDatos(ref datos, txt_consulta, new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));
				
			if (datos.Rows.Count>0)
			{
				// posgrado is compared through ISNULL(..., 0), so a NULL flag counts as 0.
				string corresponde_posgrado= datos.Rows[0]["clave_grado"].ToString().ToUpper()=="L" ? "0" : "1";
				string txt_consulta1=
					" SELECT " +
					"   id_autoridad_cargo " +
					" FROM " +
					"   dbo.FirmasXCostancia " +
					" WHERE " +
					"   (id_constancia = "+ID_CONSTANCIA+") AND (numero_aparicion = "+numero_aparicion+") AND " +
					"         (ISNULL(CONVERT(INT, posgrado), 0) = "+corresponde_posgrado+") ";
				DataTable datos1=new DataTable();
				consultaDatos(ref datos1, txt_consulta1);

				if (datos1.Rows.Count>0)
				{
					clave=datos1.Rows[0]["id_autoridad_cargo"].ToString();
				}
				else
				{
					clave=ID_FACULTAD == "019" || ID_FACULTAD =="020" ? "7" : "9";
				};
			}
			else
			{
                clave = ID_FACULTAD == "019" || ID_FACULTAD == "020" ? "7" : "9";
			};

			return clave;
		}

		/// <summary>
		/// Loads the position assignments in force today (start ≤ today ≤ end) and builds the first
		/// signer's title, the name with its abbreviation as a prefix, and the gendered EL/LA QUE
		/// SUSCRIBE. clave1 is fixed at "0"; the query also matches it, and the block further down
		/// checks it before reading a second signer.
		/// </summary>
		private bool cargaDatosBase_Autoridades()
		{
			string clave=obtenAutoridadQueFirma("1"); // Solo una autoridad
			string clave1="0"; // Ninguna autoridad

			string txt_consulta_autoridades=
				" SELECT " +
				"    dbo.AutoridadesCargos.id_autoridad_cargo, dbo.AutoridadesCargos.nombre_autoridad_cargo, dbo.AutoridadesXCargos.rpe_profesor, " +
				"           dbo.Profesores.nombre + ' ' + dbo.Profesores.apellido_paterno + ' ' + dbo.Profesores.apellido_materno AS nombre, dbo.Profesores.abreviatura, " +
				"           dbo.Profesores.sexo " +
				" FROM " +
				"     dbo.AutoridadesXCargos INNER JOIN " +
				"           dbo.AutoridadesCargos ON dbo.AutoridadesXCargos.id_autoridad_cargo = dbo.AutoridadesCargos.id_autoridad_cargo INNER JOIN " +
				"           dbo.Profesores ON dbo.AutoridadesXCargos.rpe_profesor = dbo.Profesores.rpe_profesor " +
				" WHERE " +
				"    (CONVERT(VARCHAR, dbo.AutoridadesXCargos.fecha_inicio, 111) <= CONVERT(VARCHAR, GETDATE(), 111)) AND (CONVERT(VARCHAR, " +
				"           dbo.AutoridadesXCargos.fecha_termino, 111) >= CONVERT(VARCHAR, GETDATE(), 111)) AND (dbo.AutoridadesCargos.id_autoridad_cargo = " + clave + " OR " +
				"           dbo.AutoridadesCargos.id_autoridad_cargo = " + clave1 + ") ";
			DataTable autoridades=new DataTable();
			consultaDatos(ref autoridades, txt_consulta_autoridades);

			// Several people may hold the position within the window; the first matching row is
			// used.
			DataRow[] datos=autoridades.Select("id_autoridad_cargo = "+clave+" ");
			if (datos.Length!=0)
			{
				CARGO_AUTORIDAD1=datos[0]["nombre_autoridad_cargo"].ToString().Trim().ToUpper();

				// For a woman, only SECRETARIO is changed to SECRETARIA in the first signer's
				// title.
				if (datos[0]["sexo"].ToString().ToUpper()=="F")
				{
					CARGO_AUTORIDAD1=CARGO_AUTORIDAD1.Replace("SECRETARIO", "SECRETARIA");
					GENERO_EL_QUE_SUSCRIBE="LA QUE SUSCRIBE";
				}
				else GENERO_EL_QUE_SUSCRIBE="EL QUE SUSCRIBE";

				NOMBRE_AUTORIDAD1=datos[0]["nombre"].ToString().Trim().ToUpper();
				string abreviatura=datos[0]["abreviatura"].ToString().Trim().ToUpper();
				if (abreviatura!="")
				{
					NOMBRE_AUTORIDAD1=abreviatura+" "+NOMBRE_AUTORIDAD1;
				};
			}
			else
			{
				MessageBox.Show("No se han encontrado datos de las Autoridades que deben autorizar ésta Constancia", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
				
				return false;
			};

			if (clave1!="0")
			{
				// Second signer: the abbreviation follows the name after a comma, unlike the first
				// signer's prefix.
				DataRow[] datos2=autoridades.Select("id_autoridad_cargo = "+clave1);
				if (datos2.Length!=0)
				{
					CARGO_AUTORIDAD2=datos2[0]["nombre_autoridad_cargo"].ToString().Trim().ToUpper();
					if (datos2[0]["sexo"].ToString().ToUpper()=="F")
					{
						CARGO_AUTORIDAD2.Replace("SECRETARIO", "SECRETARIA").Replace("JEFE", "JEFA").Replace("DIRECTOR", "DIRECTORA").Replace("COORDINADOR", "COORDINADORA").Replace("ADMINISTRADOR", "ADMINISTRADORA");
					};

					NOMBRE_AUTORIDAD2=datos2[0]["nombre"].ToString().Trim().ToUpper();
					string abreviatura=datos2[0]["abreviatura"].ToString().Trim().ToUpper();
					if (abreviatura!="")
					{
						NOMBRE_AUTORIDAD2=NOMBRE_AUTORIDAD2+", "+abreviatura;
					};
				}
				else
				{
					MessageBox.Show("No se han encontrado los datos de todas las Autoridades que deben autorizar ésta Constancia", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
					
					return false;
				};
			};

			return true;
		}

		/// <summary>
		/// Fills student-level fields for the chosen options: semester and approved count from
		/// AlumnosDatosFacultad, the general average, and for ex-students the administrative status
		/// with the entry and exit periods. In certificate mode it also loads the career wording
		/// and the minimum passing grade, marks whether the plan is current, and leaves the
		/// coverage wording to certificadoGlobal_o_Parcial.
		/// </summary>
		private bool cargaDatos_Alumno()
		{
			if (OPCION_CONSTANCIA.inscrito || OPCION_CONSTANCIA.calificaciones=="COMO CERTIFICADO")
			{
				string txt_consulta_datos=
					" SELECT " +
					"     semestre_actual, materias_aprobadas " +
					" FROM         dbo.AlumnosDatosFacultad " +
					" WHERE     (clave_unica = "+CLAVE_UNICA.ToString()+") AND (clave_carrera = @clave_carrera) AND (clave_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") AND (generacion = "+GENERACION.ToString()+") ";
				DataTable datos_alumno=new DataTable();
				consultaDatos(ref datos_alumno, txt_consulta_datos, new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));

				if (datos_alumno.Rows.Count>0)
				{
					int semestre_actual=Convert.ToInt32(datos_alumno.Rows[0]["semestre_actual"].ToString());
					// A non-positive semester only shows a warning. The method continues, and
					// semestreEnLetra turns 0 into 'Semestre Curso Básico' and any value outside 0
					// to 15 into empty text.
					if (!(semestre_actual>0))
					{
						MessageBox.Show("No se ha podido determinar si el cálculo del SEMESTRE ACTUAL del alumno es correcto. Favor de revisar.", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
					};
					if (OPCION_CONSTANCIA.inscrito)
					{
						// For example, semester 3 with a summer enrolment gives 'Tercer Semestre
						// (CURSO DE VERANO)'.
						SEMESTRE_ACTUAL_CURSA=semestreEnLetra(semestre_actual)+CICLO_ESPECIAL_CURSANDO;
					};
					if (OPCION_CONSTANCIA.calificaciones=="COMO CERTIFICADO")
					{
						MATERIAS_APROBADAS=datos_alumno.Rows[0]["materias_aprobadas"].ToString();
					};
				}
				else
				{
					MessageBox.Show("No se han encontrado datos completos " + GENERO_DEL + " " + GENERO_ALUMNO, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

					return false;
				};
			};

			if (OPCION_CONSTANCIA.calificaciones=="COMO CERTIFICADO")
			{
				// In certificate mode the average comes from the calculation facade, rounded to
				// two decimals away from zero. certificadoGlobal_o_Parcial later replaces it with
				// promedio_certificado spelled out when its query returns a row.
				AlumnoResult result = this._calcularFacade.CalculaDatosFacultad(CLAVE_UNICA, CLAVE_CARRERA, CLAVE_PLAN_ESTUDIOS, GENERACION, CLAVE_AREA_ESPECIALIZACION, this._cicloEscolar);
				PROMEDIO_GENERAL = Math.Round(result.PromediosAlumno.General.Resultado, 2, MidpointRounding.AwayFromZero).ToString();
				PROMEDIO_GENERAL = formateaPromedio(PROMEDIO_GENERAL);
			}
			else if (OPCION_CONSTANCIA.promedio_general)
			{
				string txt_consulta_promedio=
					" SELECT promedio " +
					" FROM dbo.AlumnosDatosFacultad " +
					" WHERE (clave_unica = "+CLAVE_UNICA.ToString()+") AND (clave_carrera = @clave_carrera) AND (clave_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") AND (generacion = "+GENERACION.ToString()+") ";
				DataTable datos_promedio=new DataTable();
				consultaDatos(ref datos_promedio, txt_consulta_promedio, new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));

				if (datos_promedio.Rows.Count>0)
				{
					// Otherwise the stored promedio is used; if no row is found, PROMEDIO_GENERAL
					// stays empty.
					PROMEDIO_GENERAL = formateaPromedio(datos_promedio.Rows[0]["promedio"].ToString());
				};
			};

			// Ex-student branch: joins the career record, its status and the Kardex, giving one
			// row per distinct cycle and period.
			if (!OPCION_CONSTANCIA.inscrito)
			{
				string txt_consulta=
					" SELECT " +
					"     TOP (100) PERCENT dbo.Estatus.nombre AS estatus, dbo.Kardex.clave_ciclo_escolar, dbo.Kardex.periodo " +
					" FROM " +
					"     dbo.AlumnosCarreras INNER JOIN " +
					"           dbo.Estatus ON dbo.AlumnosCarreras.clave_estatus = dbo.Estatus.clave_estatus INNER JOIN " +
					"           dbo.Kardex ON dbo.AlumnosCarreras.clave_unica = dbo.Kardex.clave_unica AND dbo.AlumnosCarreras.clave_carrera = dbo.Kardex.cve_carrera AND " +
					"           dbo.AlumnosCarreras.clave_plan_estudios = dbo.Kardex.cve_plan_estudios " +
					" WHERE " +
					"     (dbo.AlumnosCarreras.clave_unica = "+CLAVE_UNICA.ToString()+") AND (dbo.AlumnosCarreras.generacion = "+GENERACION.ToString()+") AND (dbo.AlumnosCarreras.clave_carrera = @clave_carrera) AND " +
					"           (dbo.AlumnosCarreras.clave_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") " +
					" GROUP BY " +
					"     dbo.Estatus.nombre, dbo.Kardex.clave_ciclo_escolar, dbo.Kardex.periodo " +
					" ORDER BY " +
					"     dbo.Kardex.clave_ciclo_escolar DESC, REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(dbo.Kardex.periodo, 'AN', 'A'), 'S1', 'B'), 'IV', 'C'), 'S2', 'D'), 'VE', 'E') DESC ";
				DataTable resultado=new DataTable();
				consultaDatos(ref resultado, txt_consulta, new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));

				if (resultado.Rows.Count>0)
				{
					GENERO_ESTATUS_ADMIN=resultado.Rows[0]["estatus"].ToString().Trim();

					if (SEXO=="F")
					{
						// Feminizes the status words listed here; any other status stays as
						// stored.
						GENERO_ESTATUS_ADMIN=GENERO_ESTATUS_ADMIN.Replace("Inscrito", "Inscrita").Replace("INSCRITO", "INSCRITA").Replace("Graduado", "Graduada").Replace("Egresado", "Egresada").Replace("Titulado", "Titulada");
						GENERO_INSCRITO="Inscrita";
						GENERO_AL_MISMO="a la misma";
					}
					else
					{
						GENERO_INSCRITO="Inscrito";
						GENERO_AL_MISMO="al mismo";
					};

					// Rows are ordered by cycle key, then period, both descending. The last row is
					// therefore the earliest period (entry) and the first row the latest (exit).
					// Within one cycle key the order is VE, S2, IV, S1, AN.
					PERIODO_INGRESO=obtenDescripcionSemestre(resultado.Rows[resultado.Rows.Count-1]["periodo"].ToString(), resultado.Rows[resultado.Rows.Count-1]["clave_ciclo_escolar"].ToString());
					PERIODO_EGRESO=obtenDescripcionSemestre(resultado.Rows[0]["periodo"].ToString(), resultado.Rows[0]["clave_ciclo_escolar"].ToString());
				}
				else
				{
					MessageBox.Show("No se han encontrado los datos completos " + GENERO_DEL + " " + GENERO_ALUMNO, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

					return false;
				};
			};

			if (OPCION_CONSTANCIA.calificaciones=="COMO CERTIFICADO")
			{
				// Neither helper can fail; a missing row keeps the defaults.
				cargaDatosComplementariosCertificado();
				cargaMinimaAprobatoriaCertificado();

				string txt_consulta_plan=
					" SELECT " +
					"    TOP (1) clave_plan_estudios " +
					" FROM         PlanesEstudios " +
					" WHERE        (clave_carrera = @clave_carrera) " +
					" ORDER BY " +
					"    clave_plan_estudios DESC ";
				DataTable plan_actual=new DataTable();
				consultaDatos(ref plan_actual, txt_consulta_plan, new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));

				if (plan_actual.Rows.Count>0)
				{
					// 'Vigente' when the student's plan is the career's highest-numbered plan,
					// otherwise the plan number itself.
					if (plan_actual.Rows[0]["clave_plan_estudios"].ToString()==CLAVE_PLAN_ESTUDIOS.ToString())
					{
						PLAN_EST_CERT="Vigente";
					}
					else
					{
						PLAN_EST_CERT=CLAVE_PLAN_ESTUDIOS.ToString();
					}					
				}
				else
				{
					MessageBox.Show("No se han encontrado datos del Plan de Estudios Actual", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

					return false;
				};

				if (!certificadoGlobal_o_Parcial())
				{
					return false;
				};
			};

			return true;
		}

		/// <summary>
		/// Decides whether the approved subjects cover the plan or the current semester
		/// 'ÍNTEGRAMENTE' or 'PARCIALMENTE'. Subjects are complete when no obligatory-type subject
		/// up to the current level and no Kardex 'R' optional subject remains without an 'A'
		/// record. Credits are complete when obligatory and optional credits both reach the plan's
		/// requirement, or when the plan has no credits or is modality 2. The method also sets the
		/// approved count in words, the credits phrase and the spelled certificate average.
		/// </summary>
		private bool certificadoGlobal_o_Parcial()
		{
			bool CUBRE_INTEGRAMENTE_MATERIAS = false;
			bool ES_ULTIMO_PERIODO = false;
			bool CUBRE_INTEGRAMENTE_CREDITOS = false;

			// The query texts embed the student key values, so they are rebuilt on each call.
			defineConsultas();

			DataTable estatus=new DataTable();
			// These adapters are filled directly, not through consultaDatos, so a database error
			// here is not turned into an empty table.
			SqlDataAdapter sqldataadapter=new SqlDataAdapter(TXT_SALDOS, CADENA_CONEXION);
			sqldataadapter.SelectCommand.Parameters.AddWithValue("@clave_carrera", CLAVE_CARRERA ?? "");
			sqldataadapter.Fill(estatus);
			
			if (estatus.Rows.Count > 0)
			{
				string semestre_actual=estatus.Rows[0]["semestre_actual"].ToString();
				string total_periodos=estatus.Rows[0]["total_periodos"].ToString();
				// Replaces the approved count that cargaDatos_Alumno read earlier.
				MATERIAS_APROBADAS=estatus.Rows[0]["materias_aprobadas"].ToString();
				MATERIAS_APROBADAS_CON_LETRA=materiasConLetra(MATERIAS_APROBADAS);
				PROMEDIO_GENERAL=promedioCertificadoConLetra(estatus.Rows[0]["promedio_certificado"].ToString());

				DataTable materias_obligatorias = new DataTable();
				// The '~' becomes the current level, so obligatory-type subjects with nivel up to
				// that level are expected.
				TXT_MAT_OBLIG = TXT_MAT_OBLIG.Replace("~", semestre_actual);
				SqlDataAdapter sqldataadapter1 = new SqlDataAdapter(TXT_MAT_OBLIG, CADENA_CONEXION);
				sqldataadapter1.SelectCommand.Parameters.AddWithValue("@clave_carrera", CLAVE_CARRERA ?? "");
				sqldataadapter1.Fill(materias_obligatorias);

				// Optional subjects are checked only when no obligatory subject is pending.
				if (materias_obligatorias.Rows.Count == 0)
				{
					DataTable materias_optativas=new DataTable();
					SqlDataAdapter sqldataadapter2=new SqlDataAdapter(TXT_MAT_OPTA, CADENA_CONEXION);
					sqldataadapter2.SelectCommand.Parameters.AddWithValue("@clave_carrera", CLAVE_CARRERA ?? "");
					sqldataadapter2.Fill(materias_optativas);

					if (materias_optativas.Rows.Count==0)
					{
						CUBRE_INTEGRAMENTE_MATERIAS=true;
					};
				};

				// Both values are text from the same query. total_periodos is the part of
				// orden_niveles after its first '-', so '1-10' gives '10'.
				if (semestre_actual==total_periodos)
				{
					ES_ULTIMO_PERIODO=true;
				};

				int creditos_obligatorios_aprobados=0;
				int creditos_obligatorios_necesarios=0;
				int creditos_optativos_aprobados=0;
				int creditos_optativos_necesarios=0;
				int creditos_aprobados_total=0;

				// Credits are ignored when the plan has zero total credits or modality 2.
				// Otherwise, 280 obligatory and 20 optional credits give 'que corresponden a 300
				// créditos,', and credits count as complete only if 280 and 20 each meet their
				// requirement.
				if (estatus.Rows[0]["TotalCreditos"].ToString()=="0" || estatus.Rows[0]["id_modalidad_planestudios"].ToString()=="2")
				{
					QUE_CORRESPONDEN_A_N_CREDITOS="";
					CUBRE_INTEGRAMENTE_CREDITOS=true;
				}
				else
				{
					creditos_obligatorios_aprobados=Convert.ToInt32(estatus.Rows[0]["creditos_obligatorios_aprobados"].ToString());
					creditos_obligatorios_necesarios=Convert.ToInt32(estatus.Rows[0]["creditos_obligatorios_necesarios"].ToString());

					creditos_optativos_aprobados=Convert.ToInt32(estatus.Rows[0]["creditos_optativos_aprobados"].ToString());
					creditos_optativos_necesarios=Convert.ToInt32(estatus.Rows[0]["creditos_optativos_necesarios"].ToString());

					creditos_aprobados_total=creditos_obligatorios_aprobados+creditos_optativos_aprobados;

					QUE_CORRESPONDEN_A_N_CREDITOS="que corresponden a "+creditos_aprobados_total.ToString()+" créditos,";

					if (creditos_obligatorios_aprobados >= creditos_obligatorios_necesarios && creditos_optativos_aprobados >= creditos_optativos_necesarios)
					{
						CUBRE_INTEGRAMENTE_CREDITOS=true;
					};
				};
					
				// In the last period, full coverage of the plan needs both subjects and credits.
				// In earlier periods, outside faculty 020, the semester is named and only subjects
				// count, as in 'PARCIALMENTE el quinto semestre (de 10)'. Faculty 020 always gets
				// 'PARCIALMENTE' for the whole plan.
				if (ES_ULTIMO_PERIODO)
				{
					if (CUBRE_INTEGRAMENTE_MATERIAS && CUBRE_INTEGRAMENTE_CREDITOS)
					{
						CUBREN_EL_SEMESTRE="ÍNTEGRAMENTE";
					}
					else
					{
						CUBREN_EL_SEMESTRE="PARCIALMENTE";
					};

					EL_PLAN_DE_ESTUDIOS="el Plan de Estudios";
				}
				else
				{
					if (ID_FACULTAD!="020")
					{
						if (CUBRE_INTEGRAMENTE_MATERIAS)
						{
							CUBREN_EL_SEMESTRE="ÍNTEGRAMENTE el "+obtenNSemestre(Convert.ToInt32(semestre_actual))+" semestre (de "+total_periodos+")";
						}
						else
						{
							CUBREN_EL_SEMESTRE="PARCIALMENTE el "+obtenNSemestre(Convert.ToInt32(semestre_actual))+" semestre (de "+total_periodos+")";
						};

						EL_PLAN_DE_ESTUDIOS="del Plan de Estudios";
					}
					else
					{
						CUBREN_EL_SEMESTRE="PARCIALMENTE";
						EL_PLAN_DE_ESTUDIOS="el Plan de Estudios";
					};
				};
			}
			else
			{
				MessageBox.Show("No se han podido encontrar los datos completos " + GENERO_DEL + " " + GENERO_ALUMNO, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

				return false;
			};

			return true;
		}

		/// <summary>
		/// Abbreviated Spanish ordinals for 1 to 15 ('1er.', '2do.', ...); any other number gives
		/// an empty string.
		/// </summary>
		private string obten_Nvo_Semestre(int n)
		{
			if (n==1) return "1er.";
			else if (n==2) return "2do.";
			else if (n==3) return "3er.";
			else if (n==4) return "4to.";
			else if (n==5) return "5to.";
			else if (n==6) return "6to.";
			else if (n==7) return "7mo.";
			else if (n==8) return "8vo.";
			else if (n==9) return "9no.";
			else if (n==10) return "10mo.";
			else if (n==11) return "11vo.";
			else if (n==12) return "12vo.";
			else if (n==13) return "13vo.";
			else if (n==14) return "14vo.";
			else if (n==15) return "15vo.";

			return "";
		}

		/// <summary>
		/// Spelled lowercase ordinal for 1 to 15, used in the semester coverage phrase; other
		/// numbers give empty text.
		/// </summary>
		private string obtenNSemestre(int n)
		{
			if (n==1) return "primer";
			else if (n==2) return "segundo";
			else if (n==3) return "tercer";
			else if (n==4) return "cuarto";
			else if (n==5) return "quinto";
			else if (n==6) return "sexto";
			else if (n==7) return "séptimo";
			else if (n==8) return "octavo";
			else if (n==9) return "noveno";
			else if (n==10) return "décimo";
			else if (n==11) return "onceavo";
			else if (n==12) return "doceavo";
			else if (n==13) return "treceavo";
			else if (n==14) return "catorceavo";
			else if (n==15) return "quinceavo";

			return "";
		}

		/// <summary>
		/// Formats a count as 'N (words)', with the Numalet text in lowercase; text that does not
		/// parse counts as 0.
		/// </summary>
		private string materiasConLetra(string materias)
		{
			int i = 0;
			int.TryParse(materias, out i);

			Numalet n=new Numalet();
			n.ApocoparUnoParteEntera=true;
			return i.ToString() + " ("+n.ToCustomCardinal(i).ToLower()+")";
		}

		/// <summary>
		/// Spells a certificate average with the integer part and the two decimal digits written
		/// separately. '8.5' becomes '8.50 (ocho.cincuenta)', '8.05' becomes '8.05 (ocho.cero
		/// cinco)' and '9' becomes '9.00 (nueve.cero)'. Only the text before the first space is
		/// used, and empty input returns empty text.
		/// </summary>
		private string promedioCertificadoConLetra(string promedio)
		{
			// En algunos países, como en España, se utiliza la coma para separar la unidad de los decimales. En Bolivia, México y EEUU utilizan el punto.
            // En nuestro caso vamos a utilizar el punto.

			promedio=promedio.Trim().Split(new Char[] {' '})[0].Replace(",", ".");

			if (promedio=="")
				return "";

			// Invariant culture keeps the dot as the decimal separator; a token that is not a
			// number makes decimal.Parse throw.
			decimal numero = decimal.Parse(promedio, CultureInfo.InvariantCulture);
			string totalText=numero.ToString("0.00", CultureInfo.InvariantCulture);

			string[] datos=totalText.Split(new char[] {'.'});
			string resultado=totalText + " ("+convierteNumeroEnteroALetras(Convert.ToDouble(datos[0])).ToLower();
			
			if (Convert.ToInt16(datos[1])==0)
			{
				resultado=resultado + ".cero";
			}
			else
			{
				if (datos[1][0].ToString()=="0")
				{
					resultado=resultado + ".cero " + convierteNumeroEnteroALetras(Convert.ToDouble(datos[1][1].ToString())).ToLower();
				}
				else
				{
					resultado=resultado + "." + convierteNumeroEnteroALetras(Convert.ToDouble(datos[1])).ToLower();
				};
			};

			return resultado + ")";
		}

		/// <summary>
		/// Reads the career name and grade for the certificate. The CROSS JOIN returns a row only
		/// when both the career and the student exist. The grade selects the connector placed
		/// before the name; with no row, the form's career name and 'a la Carrera de' are used.
		/// </summary>
		private void cargaDatosComplementariosCertificado()
		{
			string txt_consulta=
				" SELECT       Carreras.nombre, Alumnos.sexo, Carreras.clave_grado " +
				" FROM         Carreras CROSS JOIN " +
				"              Alumnos " +
				" WHERE        (Carreras.clave_carrera = @clave_carrera) AND (Alumnos.clave_unica = "+CLAVE_UNICA.ToString()+") ";
			DataTable resultado=new DataTable();
			consultaDatos(ref resultado, txt_consulta, new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));

			if (resultado.Rows.Count>0)
			{
				NOMBRE_CARRERA_CERTIFICADO=resultado.Rows[0]["nombre"].ToString().ToUpper();
				string clave_grado=resultado.Rows[0]["clave_grado"].ToString().Trim().ToUpper();

				if (clave_grado=="T") // Técnico
					LA_CARRERA_DE="al Programa de";
				else if (clave_grado=="L") // Licenciatura
					LA_CARRERA_DE="a la Carrera de";
				else if (clave_grado=="E" || clave_grado=="M") // Especialidad o Maestría
					LA_CARRERA_DE="a la";
				else
					LA_CARRERA_DE="al";
			}
			else
			{
				NOMBRE_CARRERA_CERTIFICADO=NOMBRE_CARRERA.ToUpper();
				LA_CARRERA_DE="a la Carrera de";
			};
		}

		/// <summary>
		/// Builds the minimum passing grade text in SQL: a digit followed by '.' is replaced by its
		/// word, and '.0' is removed, so a value that converts to '6.0' gives '6.0 (SEIS)'. With no
		/// row, the default is kept.
		/// </summary>
		private void cargaMinimaAprobatoriaCertificado()
		{
			string txt_consulta=
				" SELECT      CONVERT(VARCHAR, minima_aprobatoria) + ' (' + REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(CONVERT(VARCHAR,minima_aprobatoria), '0.', 'CERO.'), '1.', 'UNO.'), '2.', 'DOS.'), '3.', 'TRES.'), '4.', 'CUATRO.'), '5.', 'CINCO.'), '6.', 'SEIS.'), '7.', 'SIETE.'), '8.', 'OCHO.'), '9.', 'NUEVE.'), '10.', 'DIEZ.'), '.0', '') + ')' AS minima_aprobatoria "+
				" FROM        dbo.PlanesEstudios "+
				" WHERE       (clave_carrera = @clave_carrera) AND(clave_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") ";
			DataTable resultado=new DataTable();
			consultaDatos(ref resultado, txt_consulta, new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));

			if (resultado.Rows.Count>0)
			{
				MINIMA_APROBATORIA=resultado.Rows[0]["minima_aprobatoria"].ToString();
			};
		}

		/// <summary>
		/// For each distinct Kardex period of the student, counts the distinct subjects and the 'A'
		/// rows, and takes their difference, floored at zero, as the failed count. For example, 7
		/// distinct subjects with 5 'A' rows give 7, 5 and 2 on that period's line. The trailing
		/// CRLF is trimmed from each column; without the option the fields keep their one-space
		/// value.
		/// </summary>
		private bool cargaDatos_ResumenMateriasCursadas()
		{
			if (OPCION_CONSTANCIA.resumen_materias_cursadas)
			{
				// Each column restarts empty so the one-space default does not precede the first
				// line.
				PER_MAT_CUR=TOT_MAT_CUR=APR_MAT_CUR=REP_MAT_CUR="";

				// Periods are listed by cycle key, then period within the cycle (AN, S1, IV, S2, VE).
				string txt_consulta=
					" SELECT " +
					"    TOP (100) PERCENT clave_ciclo_escolar, periodo " +
					" FROM " +
					"    dbo.Kardex " +
					" WHERE " +
					"    (clave_unica = " + CLAVE_UNICA + ") " +
					" GROUP BY " +
					"    clave_ciclo_escolar, periodo " +
					" ORDER BY " +
					"    clave_ciclo_escolar, REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(periodo, 'AN', 'A'), 'S1', 'B'), 'IV', 'C'), 'S2', 'D'), 'VE', 'E') ";
				DataTable semestres=new DataTable();
				consultaDatos(ref semestres, txt_consulta);

				for (int i=0;i<semestres.Rows.Count;i++)
				{
					// GROUP BY clave_materia counts each subject once per period, even when it has
					// several Kardex rows; the 'A' query below counts rows, not distinct subjects.
					string txt_consulta1=
						" SELECT " +
						"     TOP (100) PERCENT clave_ciclo_escolar, periodo, clave_materia " +
						" FROM " +
						"     dbo.Kardex " +
						" WHERE " +
						"     (clave_unica = " + CLAVE_UNICA + ") " +
						" GROUP BY " +
						"     clave_ciclo_escolar, periodo, clave_materia " +
						" HAVING " +
						"     (clave_ciclo_escolar = @clave_ciclo_escolar) AND (periodo = @periodo) ";
					DataTable totales=new DataTable();
					consultaDatos(ref totales, txt_consulta1, new SqlParameter("@clave_ciclo_escolar", semestres.Rows[i]["clave_ciclo_escolar"].ToString()), new SqlParameter("@periodo", semestres.Rows[i]["periodo"].ToString()));

					string txt_consulta2=
						" SELECT " +
						"    TOP (100) PERCENT clave_ciclo_escolar, periodo, clave_materia " +
						" FROM " +
						"    dbo.Kardex " +
						" WHERE " +
						"    (clave_unica = " + CLAVE_UNICA + ") AND (clave_ciclo_escolar = @clave_ciclo_escolar) AND (periodo = @periodo) AND (estado_materia = 'A') ";
					DataTable aprobadas=new DataTable();
					consultaDatos(ref aprobadas, txt_consulta2, new SqlParameter("@clave_ciclo_escolar", semestres.Rows[i]["clave_ciclo_escolar"].ToString()), new SqlParameter("@periodo", semestres.Rows[i]["periodo"].ToString()));

					int repetidas=totales.Rows.Count-aprobadas.Rows.Count;
					if (repetidas<0)
					{
						repetidas=0;
					};

					PER_MAT_CUR=PER_MAT_CUR+obtenDescPeriodo(semestres.Rows[i]["clave_ciclo_escolar"].ToString(), semestres.Rows[i]["periodo"].ToString()) + "\r\n";
					TOT_MAT_CUR=TOT_MAT_CUR+totales.Rows.Count.ToString() + "\r\n";
					APR_MAT_CUR=APR_MAT_CUR+aprobadas.Rows.Count.ToString() + "\r\n";
					REP_MAT_CUR=REP_MAT_CUR+repetidas.ToString() + "\r\n";
				};

				PER_MAT_CUR=PER_MAT_CUR.TrimEnd(new char[] {'\r', '\n'});
				TOT_MAT_CUR=TOT_MAT_CUR.TrimEnd(new char[] {'\r', '\n'});
				APR_MAT_CUR=APR_MAT_CUR.TrimEnd(new char[] {'\r', '\n'});
				REP_MAT_CUR=REP_MAT_CUR.TrimEnd(new char[] {'\r', '\n'});
			};

			return true;
		}

		/// <summary>
		/// Translates the grades mode into the two cycle/period pairs of the grades subreport.
		/// 'TODAS POR PERIODO' passes '%' for all four values. 'COMPLETO ANTERIOR' uses the
		/// previous period and the one before it, with '~' when there is none. Certificate mode
		/// leaves the one-space values. Any other non-empty text is read as a nine-character cycle
		/// key, one separator and a period code, with '~' for the second pair.
		/// </summary>
		private bool cargaDatos_Calificaciones()
		{
			if (OPCION_CONSTANCIA.calificaciones=="TODAS POR PERIODO")
			{
				CLAVE_CICLO_ESCOLAR1_CAL=PERIODO1_CAL=CLAVE_CICLO_ESCOLAR2_CAL=PERIODO2_CAL="%";
			}
			else if (OPCION_CONSTANCIA.calificaciones=="COMPLETO ANTERIOR")
			{
				CLAVE_CICLO_ESCOLAR1_CAL=CLAVE_CICLO_ESCOLAR_ANT;
				PERIODO1_CAL=PERIODO_ANT;
				// Same letter ordering as in cargaDatosBase_Ciclos, now measured from the previous
				// period.
				string valor=PERIODO_ANT=="AN" ? "A" : PERIODO_ANT=="S1" ? "B" : PERIODO_ANT=="IV" ? "C" : PERIODO_ANT=="S2" ? "D" : PERIODO_ANT=="VE" ? "E" : "F";
				string txt_consulta=
				" SELECT " +
				"     TOP (1) clave_ciclo_escolar, periodo " +
				" FROM " +
				"     dbo.Kardex " +
				" WHERE " +
				"     (clave_unica = " + CLAVE_UNICA + ") AND (clave_ciclo_escolar + REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(periodo, 'AN', 'A'), 'S1', 'B'), 'IV', 'C'), 'S2', 'D'), 'VE', 'E') < @ciclo_periodo) " +
				" ORDER BY clave_ciclo_escolar + REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(periodo, 'AN', 'A'), 'S1', 'B'), 'IV', 'C'), 'S2', 'D'), 'VE', 'E') DESC ";
				DataTable datos=new DataTable();
				consultaDatos(ref datos, txt_consulta, new SqlParameter("@ciclo_periodo", CLAVE_CICLO_ESCOLAR_ANT + valor));
				if (datos.Rows.Count>0)
				{
					CLAVE_CICLO_ESCOLAR2_CAL=datos.Rows[0]["clave_ciclo_escolar"].ToString();
					PERIODO2_CAL=datos.Rows[0]["periodo"].ToString();
				}
				else
				{
					CLAVE_CICLO_ESCOLAR2_CAL="~";
					PERIODO2_CAL="~";
				};
			}
			else if (OPCION_CONSTANCIA.calificaciones=="COMO CERTIFICADO")
			{
			}
			else if (OPCION_CONSTANCIA.calificaciones!="")
			{
				CLAVE_CICLO_ESCOLAR1_CAL=OPCION_CONSTANCIA.calificaciones.Substring(0,9);
				PERIODO1_CAL=OPCION_CONSTANCIA.calificaciones.Substring(10);
				CLAVE_CICLO_ESCOLAR2_CAL=PERIODO2_CAL="~";
			};

			return true;
		}

		/// <summary>
		/// Builds the six schedule columns for the current period from enrolment rows with
		/// id_edo_inscripcion 1 in groups with status 1 or 2. Rows of the same subject and group
		/// are collected into '~'-separated day, hour and room lists, which are flushed through
		/// agregaDescripcionHorario whenever the group changes and once after the loop. No rows
		/// stop the chain.
		/// </summary>
		private bool cargaDatos_Horario()
		{
			if (OPCION_CONSTANCIA.horario)
			{
				HOR_NUM=HOR_GPO=HOR_MAT=HOR_DIA=HOR_HRS=HOR_SAL="";

				string txt_consulta=
					" SELECT " +
					"    TOP (100) PERCENT dbo.ProfesoresMateriasHorario.clave_materia, dbo.Materias.clave_habitat, dbo.ProfesoresMateriasHorario.clave_grupo, " +
					"           dbo.Materias.numero_examenes, dbo.Materias.Nombre_Materia_Constancias AS nombre, dbo.ProfesoresMateriasHorario.dias, dbo.ProfesoresMateriasHorario.hora_inicio, " +
					"           dbo.ProfesoresMateriasHorario.hora_final, dbo.ProfesoresMateriasHorario.clave_salon, dbo.Materias.nivel " +
					" FROM " +
					"    dbo.ProfesoresMateriasHorario INNER JOIN " +
					"           dbo.Materias ON dbo.ProfesoresMateriasHorario.clave_materia = dbo.Materias.clave_materia INNER JOIN " +
					"           dbo.AlumnosInscripciones ON dbo.ProfesoresMateriasHorario.clave_ciclo_escolar = dbo.AlumnosInscripciones.clave_ciclo_escolar AND " +
					"           dbo.ProfesoresMateriasHorario.periodo = dbo.AlumnosInscripciones.periodo AND " +
					"           dbo.ProfesoresMateriasHorario.clave_materia = dbo.AlumnosInscripciones.clave_materia AND " +
					"           dbo.ProfesoresMateriasHorario.clave_grupo = dbo.AlumnosInscripciones.clave_grupo " +
					" WHERE " +
					"    (dbo.ProfesoresMateriasHorario.clave_materia_estatus IN (1, 2)) AND (dbo.AlumnosInscripciones.clave_ciclo_escolar = @clave_ciclo_escolar) AND " +
					"           (dbo.AlumnosInscripciones.periodo = @periodo) AND (dbo.AlumnosInscripciones.clave_unica = "+CLAVE_UNICA.ToString()+") AND (dbo.AlumnosInscripciones.id_edo_inscripcion = 1) AND " +
					"           (dbo.AlumnosInscripciones.cve_carrera = @clave_carrera) AND (dbo.AlumnosInscripciones.cve_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") AND (dbo.AlumnosInscripciones.generacion = "+GENERACION.ToString()+") " +
					" ORDER BY " +
					"    dbo.Materias.nombre, dbo.Materias.clave_habitat, dbo.ProfesoresMateriasHorario.clave_grupo ";
				DataTable resultado=new DataTable();
				// The current period comes from cargaDatosBase_Ciclos, so a winter or summer
				// schedule appears only when the student is enrolled in that period.
				consultaDatos(ref resultado, txt_consulta, new SqlParameter("@clave_ciclo_escolar", CLAVE_CICLO_ESCOLAR_ACT), new SqlParameter("@periodo", PERIODO_ACT), new SqlParameter("@clave_carrera", CLAVE_CARRERA ?? ""));

				if (resultado.Rows.Count>0)
				{
					bool nombre_mat_doble_renglon=false;
					string g_clave_materia_grupo="";
					string g_dias="";
					string g_horas="";
					string g_salones="";
					string nombre_materia="";

					// n numbers the groups from 1. A new number, group label and subject name are
					// written only when the subject-group key changes.
					for (int i=0, n=1;i<resultado.Rows.Count;i++)
					{
						if (g_clave_materia_grupo!=resultado.Rows[i]["clave_materia"].ToString()+"-"+resultado.Rows[i]["clave_grupo"].ToString())
						{
							// Flushes the previous group's lists before starting the next group;
							// on the first row the lists are empty and nothing is written.
							agregaDescripcionHorario(ref g_dias, ref g_horas, ref g_salones, nombre_mat_doble_renglon);

							HOR_NUM=HOR_NUM+n++.ToString()+".\r\n";
							HOR_GPO=HOR_GPO+resultado.Rows[i]["clave_habitat"].ToString()+"-"+resultado.Rows[i]["clave_grupo"].ToString()+"\r\n";
							nombre_materia=resultado.Rows[i]["nombre"].ToString();
							// The flag set here is read when this group is flushed, at the next
							// change or after the loop.
							acomodaNombreMateria(ref nombre_materia, ref nombre_mat_doble_renglon);
							HOR_MAT=HOR_MAT+nombre_materia+"\r\n";

							g_clave_materia_grupo=resultado.Rows[i]["clave_materia"].ToString()+"-"+resultado.Rows[i]["clave_grupo"].ToString();
						};
						// Each row adds one entry to each list, for example days '135', hours
						// '07:00 - 09:00' and room 'A1'.
						g_dias=g_dias+resultado.Rows[i]["dias"].ToString()+"~";
						g_horas=g_horas+resultado.Rows[i]["hora_inicio"].ToString()+" - "+resultado.Rows[i]["hora_final"].ToString()+"~";
						g_salones=g_salones+resultado.Rows[i]["clave_salon"].ToString()+"~";
					};

					agregaDescripcionHorario(ref g_dias, ref g_horas, ref g_salones, nombre_mat_doble_renglon);
				}
				else
				{
					MessageBox.Show("No se han podido encontrar los datos de la Inscipción " + GENERO_DEL + " " + GENERO_ALUMNO, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

					return false;
				};
			};

			return true;
		}

		/// <summary>
		/// Prints through the viewer, then records the certificate unless it was already recorded
		/// from this form or the receipt is "~".
		/// </summary>
		private void buttonImprimir_Click(object sender, EventArgs e)
		{
			crystalReportViewerReporte.PrintReport();

			if (!CONSTANCIA_CONTABILIZADA && NO_RECIBO!="~")
			{
				insertaNumeroDeReciboDePago();
			};
		}

		private void buttonMostrarPrimerPagina_Click(object sender, EventArgs e)
		{
			crystalReportViewerReporte.ShowFirstPage();
		}

		private void buttonMostrarPaginaAnterior_Click(object sender, EventArgs e)
		{
			crystalReportViewerReporte.ShowPreviousPage();
		}

		private void buttonMostrarPaginaSiguiente_Click(object sender, EventArgs e)
		{
			crystalReportViewerReporte.ShowNextPage();
		}

		private void buttonMostrarUltimaPagina_Click(object sender, EventArgs e)
		{
			crystalReportViewerReporte.ShowLastPage();
		}

		/// <summary>
		/// Records the issued certificate in ConstanciasEmitidasPorAlumno under the current cycle
		/// from Load, with a text listing the chosen options (trailing ', ' removed) and the
		/// receipt number. The id is one more than the highest id stored for that cycle and period,
		/// or 1 when there is none. Success sets CONSTANCIA_CONTABILIZADA; a failed insert only
		/// shows a message, so the next print tries again.
		/// </summary>
		private void insertaNumeroDeReciboDePago()
		{
			string descripcion="";

			descripcion+=OPCION_CONSTANCIA.inscrito ? "Alumno Inscrito, " : "Ex Alumno, ";
			descripcion+=OPCION_CONSTANCIA.condicion_academica ? "Condición Académica, " : "";
			descripcion+=OPCION_CONSTANCIA.promedio_general ? "Promedio General, " : "";
			descripcion+=OPCION_CONSTANCIA.promedio_anterior ? "Promedio Anterior, " : "";
			descripcion+=OPCION_CONSTANCIA.promedio_actual ? "Promedio Actual, " : "";
			descripcion+=OPCION_CONSTANCIA.horario ? "Horario, " : "";
			descripcion+=OPCION_CONSTANCIA.vigencia_vacacional ? "Vigencia en tiempo vacacional, " : "";
			descripcion+=OPCION_CONSTANCIA.vigencia_vacacional_fc ? "Periodo vacacional de final de cursos, " : "";

			if (OPCION_CONSTANCIA.calificaciones=="")
			{
				descripcion+="";
			}
			else
			{
				// A specific cycle-and-period selection is recognised by an underscore.
				if (OPCION_CONSTANCIA.calificaciones.Contains("_"))
				{
					descripcion+="Calificaciones por periodo "+OPCION_CONSTANCIA.calificaciones+", ";
				}
				else
				{
					if (OPCION_CONSTANCIA.calificaciones=="COMPLETO ANTERIOR")
					{
						descripcion+="Calificaciones del ciclo completo anterior, ";
					}
					else
					{
						if (OPCION_CONSTANCIA.calificaciones=="TODAS POR PERIODO")
						{
							descripcion+="Todas las calificaciones ordenadas por periodo, ";
						}
						else
						{
							if (OPCION_CONSTANCIA.calificaciones=="COMO CERTIFICADO")
							{
								descripcion+="Todas las calificaciones ordenadas por fecha (como Certificado), ";
							}
							else
							{
								descripcion+="";
							};
						};
					};
				};
			};

			descripcion+=OPCION_CONSTANCIA.fotografia ? "Fotografía, " : "";
			descripcion+=OPCION_CONSTANCIA.resumen_materias_cursadas ? "Resumen de materias cursadas, " : "";

			descripcion=descripcion.TrimEnd(new char[] {' ', ','});

			DataTable datos_max=ejecutaConsulta(
				"SELECT TOP(1) id_constancia_emitida FROM ConstanciasEmitidasPorAlumno WHERE clave_ciclo_escolar = @clave_ciclo_escolar AND periodo = @periodo ORDER BY id_constancia_emitida DESC",
				new SqlParameter("@clave_ciclo_escolar", this._cicloEscolar.Ciclo), new SqlParameter("@periodo", this._cicloEscolar.Periodo)
			);

			int num=datos_max.Rows.Count==0 ? 1 : Convert.ToInt32(datos_max.Rows[0]["id_constancia_emitida"].ToString()) + 1;

			string txt_consulta_inserta=
				" INSERT INTO dbo.ConstanciasEmitidasPorAlumno" +
				"(id_constancia_emitida, clave_ciclo_escolar, periodo, clave_unica, id_tipo_constancia, detalle, fecha, numero_recibo) " +
				" VALUES(" + num + ", @clave_ciclo_escolar, @periodo, " + CLAVE_UNICA + ", 1, @detalle, GETDATE(), @numero_recibo" +
				"); ";
			try
			{
				ejecutaConsulta(txt_consulta_inserta,
					new SqlParameter("@clave_ciclo_escolar", this._cicloEscolar.Ciclo), new SqlParameter("@periodo", this._cicloEscolar.Periodo),
					new SqlParameter("@detalle", descripcion), new SqlParameter("@numero_recibo", NO_RECIBO));

				MessageBox.Show("Se ha contabilizado esta constancia para el alumno "+NOMBRE_ALUMNO+" con el número de recibo: "+NO_RECIBO+".", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Information);
				CONSTANCIA_CONTABILIZADA=true;
			}
			catch
			{
				MessageBox.Show("Ha ocurrido un error y no se ha podido contabilizar el número de recibo de pago", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
			};
		}

		/// <summary>
		/// The clock acts as a busy flag: while it is visible, printing, paging and export are
		/// unavailable.
		/// </summary>
		private void pictureBoxReloj_VisibleChanged(object sender, EventArgs e)
		{
			buttonImprimir.Enabled=!pictureBoxReloj.Visible;
			buttonMostrarPrimerPagina.Enabled=!pictureBoxReloj.Visible;
			buttonMostrarPaginaAnterior.Enabled=!pictureBoxReloj.Visible;
			buttonMostrarPaginaSiguiente.Enabled=!pictureBoxReloj.Visible;
			buttonMostrarUltimaPagina.Enabled=!pictureBoxReloj.Visible;
			pictureBoxDescargar.Visible=!pictureBoxReloj.Visible;
		}

		/// <summary>
		/// Hands focus to the description label whenever this button would receive it.
		/// </summary>
		private void buttonMostrarUltimaPagina_Enter(object sender, EventArgs e)
		{
			labelDescripcion.Focus();
		}

		/// <summary>
		/// Same focus hand-off as the other navigation buttons.
		/// </summary>
		private void buttonMostrarPaginaSiguiente_Enter(object sender, EventArgs e)
		{
			labelDescripcion.Focus();
		}

		/// <summary>
		/// Same focus hand-off as the other navigation buttons.
		/// </summary>
		private void buttonMostrarPaginaAnterior_Enter(object sender, EventArgs e)
		{
			labelDescripcion.Focus();
		}

		/// <summary>
		/// Same focus hand-off as the other navigation buttons.
		/// </summary>
		private void buttonMostrarPrimerPagina_Enter(object sender, EventArgs e)
		{
			labelDescripcion.Focus();
		}

		/// <summary>
		/// Uses the viewer's built-in export on the report currently loaded.
		/// </summary>
		private void pictureBoxDescargar_Click(object sender, EventArgs e)
		{
			crystalReportViewerReporte.ExportReport();
		}

		/// <summary>
		/// Same focus hand-off for the print button.
		/// </summary>
		private void buttonImprimir_Enter(object sender, EventArgs e)
		{
			labelDescripcion.Focus();
		}

		/// <summary>
		/// Splits a subject name longer than 50 characters into two CRLF lines at the last space at
		/// or before index 50, and sets the flag. Shorter names, and long names with no space in
		/// positions 1 to 50, stay on one line with the flag false.
		/// </summary>
		private void acomodaNombreMateria(ref string nombre_materia, ref bool nombre_mat_doble_renglon)
		{
			nombre_mat_doble_renglon=false;

			if (nombre_materia.Length>50)
			{
				for(int i=50;i>0;i--)
				{
					if (nombre_materia[i].ToString()==" ")
					{
						// TrimStart with an empty array removes leading white space, so the second
						// line does not begin with the space at the break.
						nombre_materia=nombre_materia.Substring(0, i)+"\r\n"+nombre_materia.Substring(i).TrimStart(new Char[] {});
						nombre_mat_doble_renglon=true;
						break;
					};
				};
			};
		}

		/// <summary>
		/// Turns one group's collected lists into schedule text and appends it to the day, hour and
		/// room columns. Empty lists mean no group is pending, and nothing is written. The lists
		/// are then cleared for the next group.
		/// </summary>
		private void agregaDescripcionHorario(ref string g_dias, ref string g_horas, ref string g_salones, bool nombre_mat_doble_renglon)
		{
			if (g_dias!="")
			{
				acomodaHorario(ref g_dias, ref g_horas, ref g_salones);

				HOR_DIA=HOR_DIA+g_dias+"\r\n";
				HOR_HRS=HOR_HRS+g_horas+"\r\n";
				HOR_SAL=HOR_SAL+g_salones+"\r\n";

				// A two-line name with a one-line schedule needs one blank line added to the other
				// five columns. When the schedule already spans several lines,
				// armaDescripcionEnPartes has padded HOR_MAT, so its trailing newlines are cut
				// back to one and the name's second line takes the first padding row.
				if (nombre_mat_doble_renglon)
				{
					if(!g_dias.Contains("\r\n"))
					{
						HOR_NUM+="\r\n";
						HOR_GPO+="\r\n";
						HOR_DIA+="\r\n";
						HOR_HRS+="\r\n";
						HOR_SAL+="\r\n";
					}
					else 
					{
						HOR_MAT=HOR_MAT.TrimEnd(new Char[] {'\r', '\n'})+"\r\n";
					}
				};

				g_dias=g_horas=g_salones=""; // Inicializa para el siguiente grupo
			};
		}

		/// <summary>
		/// Adds the average in words: '8.75' becomes '8.75 (ocho punto setenta y cinco)' and '9'
		/// becomes '9 (nueve)'. The decimal part is spelled as a whole number, and text with a dot
		/// but an empty side keeps 'cero'.
		/// </summary>
		private string formateaPromedio(string promedio)
		{
			string decimales="cero";

			if (promedio.Contains("."))
			{
				string[] tmpStrs=promedio.Split(new Char[] {'.'});
				if (tmpStrs[0]!="" && tmpStrs[1]!="")
				{
					decimales = convierteNumeroEnteroALetras(double.Parse(tmpStrs[0])) + " punto " + convierteNumeroEnteroALetras(double.Parse(tmpStrs[1]));
				};
			}
			else
			{
				decimales=convierteNumeroEnteroALetras(double.Parse(promedio));
			};

			return promedio.Trim() + " ("+decimales.ToLower()+")";
		}

		/// <summary>
		/// Converts a semester number into title-case words, with 0 giving 'Semestre Curso Básico'.
		/// Numbers outside 0 to 15 give empty text, and faculty 009 gets 'Año' instead of
		/// 'Semestre'.
		/// </summary>
		private string semestreEnLetra(int semestre)
		{
			string semestreEnLetra="";

			switch (semestre)
			{
				case 0:
					semestreEnLetra="Semestre Curso Básico";
					break;
				case 1:
					semestreEnLetra="Primer Semestre";
					break;
				case 2:
					semestreEnLetra="Segundo Semestre";
					break;
				case 3:
					semestreEnLetra="Tercer Semestre";
					break;
				case 4:
					semestreEnLetra="Cuarto Semestre";
					break;
				case 5:
					semestreEnLetra="Quinto Semestre";
					break;
				case 6:
					semestreEnLetra="Sexto Semestre";
					break;
				case 7:
					semestreEnLetra="Séptimo Semestre";
					break;
				case 8:
					semestreEnLetra="Octavo Semestre";
					break;
				case 9:
					semestreEnLetra="Noveno Semestre";
					break;
				case 10:
					semestreEnLetra="Décimo Semestre";
					break;
				case 11:
					semestreEnLetra="Onceavo Semestre";
					break;
				case 12:
					semestreEnLetra="Doceavo Semestre";
					break;
				case 13:
					semestreEnLetra="Treceavo Semestre";
					break;
				case 14:
					semestreEnLetra="Catorceavo Semestre";
					break;
				case 15:
					semestreEnLetra="Quinceavo Semestre";
					break;
			};

			if (ID_FACULTAD=="009") semestreEnLetra=semestreEnLetra.Replace("Semestre", "Año");

			return semestreEnLetra;
		}

		/// <summary>
		/// Lowercase prose for an entry or exit period: S1 and IV use the first year of the cycle
		/// key, S2 and VE the second, and AN only the first year, so ('S1', 'YYYY-ZZZZ') gives
		/// 'agosto - diciembre del YYYY'.
		/// </summary>
		private string obtenDescripcionSemestre(string periodo, string clave_ciclo_escolar)
		{
			return periodo=="S1" ? "agosto - diciembre del "+clave_ciclo_escolar.Substring(0,4) : periodo=="IV" ? "invierno del "+clave_ciclo_escolar.Substring(0,4) : periodo=="S2" ? "enero - junio del "+clave_ciclo_escolar.Substring(5) : periodo=="VE" ? "verano del "+clave_ciclo_escolar.Substring(5) : periodo=="AN" ? clave_ciclo_escolar.Substring(0,4) : "";
		}

		private void defineConsultas()
		{
			TXT_MAT_OBLIG=
				"(SELECT " +
				"   clave_materia " +
				" FROM " +
				"   dbo.MateriasxPlanEstudio " +
				" WHERE " +
				"   (clave_tipo IN ('1', '3', '4', '6', '7', '9')) AND (clave_carrera = @clave_carrera) AND " +
				"		(clave_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") AND (Clave_Area_Especializacion = "+CLAVE_AREA_ESPECIALIZACION.ToString()+") AND " +
				"             (nivel <= ~) " +
				" UNION " +
				"   SELECT " +
				"       dbo.Materias.clave_materia " +
				"   FROM " +
				"       dbo.Materias INNER JOIN " +
				"             dbo.AlumnosCarreras INNER JOIN " +
				"             dbo.Kardex ON dbo.AlumnosCarreras.clave_unica = dbo.Kardex.clave_unica AND dbo.AlumnosCarreras.clave_carrera = dbo.Kardex.cve_carrera AND " +
				"             dbo.AlumnosCarreras.clave_plan_estudios = dbo.Kardex.cve_plan_estudios AND dbo.AlumnosCarreras.generacion = dbo.Kardex.generacion INNER JOIN " +
				"             dbo.AlumnosDatosFacultad ON dbo.AlumnosCarreras.clave_unica = dbo.AlumnosDatosFacultad.clave_unica AND dbo.AlumnosCarreras.clave_carrera = dbo.AlumnosDatosFacultad.clave_carrera AND " +
				"             dbo.AlumnosCarreras.clave_plan_estudios = dbo.AlumnosDatosFacultad.clave_plan_estudios AND dbo.AlumnosCarreras.generacion = dbo.AlumnosDatosFacultad.generacion ON " +
				"             dbo.Materias.clave_materia = dbo.Kardex.clave_materia INNER JOIN " +
				"             dbo.MateriasxPlanEstudio ON dbo.Kardex.cve_carrera = dbo.MateriasxPlanEstudio.clave_carrera AND dbo.Kardex.clave_materia = dbo.MateriasxPlanEstudio.clave_materia AND " +
				"             dbo.Kardex.cve_plan_estudios = dbo.MateriasxPlanEstudio.clave_plan_estudios AND dbo.AlumnosCarreras.Clave_area_especializacion = dbo.MateriasxPlanEstudio.Clave_Area_Especializacion AND " +
				"             dbo.AlumnosDatosFacultad.semestre_actual >= dbo.MateriasxPlanEstudio.nivel " +
				"   WHERE " +
				"       (dbo.Kardex.estado_materia = 'R') AND (dbo.AlumnosCarreras.clave_unica = " + CLAVE_UNICA.ToString() + ") AND (dbo.AlumnosCarreras.clave_carrera = @clave_carrera) AND (dbo.AlumnosCarreras.clave_plan_estudios = " + CLAVE_PLAN_ESTUDIOS.ToString() + ") AND " +
				"              (dbo.AlumnosCarreras.Clave_area_especializacion = " + CLAVE_AREA_ESPECIALIZACION.ToString() + ") AND (dbo.MateriasxPlanEstudio.clave_tipo " +
				"              IN ('1', '3', '4', '6', '7', '9'))) " +
				" EXCEPT " +
				" SELECT " +
				"    dbo.Materias.clave_materia " +
				" FROM " +
				"    dbo.Materias INNER JOIN " +
				"           dbo.AlumnosCarreras INNER JOIN " +
				"           dbo.Kardex ON dbo.AlumnosCarreras.clave_unica = dbo.Kardex.clave_unica AND dbo.AlumnosCarreras.clave_carrera = dbo.Kardex.cve_carrera AND " +
				"           dbo.AlumnosCarreras.clave_plan_estudios = dbo.Kardex.cve_plan_estudios INNER JOIN " +
				"           dbo.AlumnosDatosFacultad ON dbo.AlumnosCarreras.clave_unica = dbo.AlumnosDatosFacultad.clave_unica AND dbo.AlumnosCarreras.clave_carrera = dbo.AlumnosDatosFacultad.clave_carrera AND " +
				"           dbo.AlumnosCarreras.clave_plan_estudios = dbo.AlumnosDatosFacultad.clave_plan_estudios ON dbo.Materias.clave_materia = dbo.Kardex.clave_materia INNER JOIN " +
				"           dbo.MateriasxPlanEstudio ON dbo.Kardex.cve_carrera = dbo.MateriasxPlanEstudio.clave_carrera AND dbo.Kardex.clave_materia = dbo.MateriasxPlanEstudio.clave_materia AND " +
				"           dbo.Kardex.cve_plan_estudios = dbo.MateriasxPlanEstudio.clave_plan_estudios AND dbo.AlumnosCarreras.Clave_area_especializacion = dbo.MateriasxPlanEstudio.Clave_Area_Especializacion AND " +
				"           dbo.AlumnosDatosFacultad.semestre_actual >= dbo.MateriasxPlanEstudio.nivel " +
				" WHERE " +
				"    (dbo.Kardex.estado_materia = 'A') AND (dbo.AlumnosCarreras.clave_unica = " + CLAVE_UNICA.ToString() + ") AND (dbo.AlumnosCarreras.clave_carrera = @clave_carrera) AND " +
				"           (dbo.AlumnosCarreras.clave_plan_estudios = " + CLAVE_PLAN_ESTUDIOS.ToString() + ") AND (dbo.AlumnosCarreras.Clave_area_especializacion = " + CLAVE_AREA_ESPECIALIZACION.ToString() + ") AND " +
				"           (dbo.MateriasxPlanEstudio.clave_tipo " +
				"           IN ('1', '3', '4', '6', '7', '9')) ";
			TXT_MAT_OPTA=
				" SELECT " +
				"   dbo.Materias.clave_materia " +
				" FROM " +
				"   dbo.Kardex INNER JOIN " +
				"         dbo.Materias ON dbo.Kardex.clave_materia = dbo.Materias.clave_materia INNER JOIN " +
				"         dbo.AlumnosDatosFacultad ON dbo.Kardex.clave_unica = dbo.AlumnosDatosFacultad.clave_unica AND dbo.Kardex.cve_plan_estudios = dbo.AlumnosDatosFacultad.clave_plan_estudios AND " +
				"         dbo.Kardex.cve_carrera = dbo.AlumnosDatosFacultad.clave_carrera AND dbo.Kardex.generacion = dbo.AlumnosDatosFacultad.generacion INNER JOIN " +
				"         dbo.MateriasxPlanEstudio ON dbo.Kardex.clave_materia = dbo.MateriasxPlanEstudio.clave_materia AND dbo.Kardex.cve_plan_estudios = dbo.MateriasxPlanEstudio.clave_plan_estudios AND " +
				"         dbo.Kardex.cve_carrera = dbo.MateriasxPlanEstudio.clave_carrera AND dbo.AlumnosDatosFacultad.semestre_actual >= dbo.MateriasxPlanEstudio.nivel " +
				" WHERE " +
				" (dbo.Kardex.estado_materia = 'R') AND (dbo.Kardex.clave_unica = " + CLAVE_UNICA.ToString() + ") AND (dbo.Kardex.cve_carrera = @clave_carrera) AND " +
				"		(dbo.Kardex.cve_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") AND (dbo.MateriasxPlanEstudio.clave_tipo = '2') " +
				" EXCEPT " +
				" SELECT " +
				" dbo.Materias.clave_materia " +
				" FROM " +
				"         dbo.Kardex INNER JOIN " +
				"         dbo.Materias ON dbo.Kardex.clave_materia = dbo.Materias.clave_materia INNER JOIN " +
				"         dbo.AlumnosDatosFacultad ON dbo.Kardex.clave_unica = dbo.AlumnosDatosFacultad.clave_unica AND dbo.Kardex.cve_plan_estudios = dbo.AlumnosDatosFacultad.clave_plan_estudios AND " +
				"         dbo.Kardex.cve_carrera = dbo.AlumnosDatosFacultad.clave_carrera AND dbo.Kardex.generacion = dbo.AlumnosDatosFacultad.generacion INNER JOIN " +
				"         dbo.MateriasxPlanEstudio ON dbo.Kardex.clave_materia = dbo.MateriasxPlanEstudio.clave_materia AND dbo.Kardex.cve_plan_estudios = dbo.MateriasxPlanEstudio.clave_plan_estudios AND " +
				"         dbo.Kardex.cve_carrera = dbo.MateriasxPlanEstudio.clave_carrera AND dbo.AlumnosDatosFacultad.semestre_actual >= dbo.MateriasxPlanEstudio.nivel " +
				" WHERE " +
				" (dbo.Kardex.estado_materia = 'A') AND (dbo.Kardex.clave_unica = " + CLAVE_UNICA.ToString() + ") AND (dbo.Kardex.cve_carrera = @clave_carrera) AND " +
				"		(dbo.Kardex.cve_plan_estudios = "+CLAVE_PLAN_ESTUDIOS.ToString()+") AND (dbo.MateriasxPlanEstudio.clave_tipo = '2') ";
			TXT_SALDOS=
				" SELECT " +
				"     dbo.AlumnosDatosFacultad.semestre_actual, SUBSTRING(dbo.PlanesEstudios.orden_niveles, CHARINDEX('-', dbo.PlanesEstudios.orden_niveles) + 1, " +
				"             LEN(dbo.PlanesEstudios.orden_niveles) - CHARINDEX('-', dbo.PlanesEstudios.orden_niveles)) AS total_periodos, " +
				"             dbo.AlumnosDatosFacultad.creditos_aprobados - dbo.AlumnosDatosFacultad.creditos_optativos_pasados AS creditos_obligatorios_aprobados, " +
				"             dbo.PlanesEstudios.CreditosObligatorios AS creditos_obligatorios_necesarios, " +
				"             dbo.AlumnosDatosFacultad.creditos_optativos_pasados AS creditos_optativos_aprobados, " +
				"             dbo.PlanesEstudios.CreditosOptativosCursar AS creditos_optativos_necesarios, " +
				"             dbo.AlumnosDatosFacultad.materias_aprobadas_obligatorias AS creditos_obligatorios_aprobadosB, " +
				"             dbo.AlumnosDatosFacultad.materias_aprobadas - dbo.AlumnosDatosFacultad.materias_aprobadas_obligatorias AS creditos_optativos_aprobadosB, " +
				"             dbo.PlanesEstudios.TotalCreditos, dbo.AlumnosDatosFacultad.promedio_certificado, dbo.AlumnosDatosFacultad.promedio_ponderado, dbo.Facultad.id_dependencia, dbo.PlanesEstudios.id_modalidad_planestudios, " +
				"             dbo.AlumnosDatosFacultad.materias_aprobadas " +
				" FROM " +
				"       dbo.AlumnosDatosFacultad INNER JOIN " +
				"             dbo.PlanesEstudios ON dbo.AlumnosDatosFacultad.clave_plan_estudios = dbo.PlanesEstudios.clave_plan_estudios AND " +
				"             dbo.AlumnosDatosFacultad.clave_carrera = dbo.PlanesEstudios.clave_carrera " +
				" CROSS JOIN Facultad " +
				" WHERE " +
				"    (dbo.AlumnosDatosFacultad.clave_unica = " + CLAVE_UNICA.ToString() + ") AND (dbo.AlumnosDatosFacultad.clave_carrera = @clave_carrera) AND (dbo.AlumnosDatosFacultad.generacion = " + GENERACION.ToString() + ") AND " +
				"           (dbo.AlumnosDatosFacultad.clave_plan_estudios = " + CLAVE_PLAN_ESTUDIOS.ToString() + ") AND (dbo.PlanesEstudios.Area_Especializacion = " + CLAVE_AREA_ESPECIALIZACION.ToString() + ") ";
		}

		/// <summary>
		/// Converts one group's '~'-joined lists into merged schedule lines. Each entry becomes one
		/// slot per hour per day, consecutive hours in the same room merge into blocks, and days
		/// with identical blocks share one line. Each side of the hour text is read as a number
		/// after ':' becomes '.', so '07:00 - 09:00' gives slots 7 and 8.
		/// </summary>
		public void acomodaHorario(ref string dias, ref string horario, ref string salon)
		{
			string[] registroD=dias.Trim(new Char[] {'~'}).Split(new Char[] {'~'});
			string[] registroH=horario.Trim(new Char[] {'~'}).Split(new Char[] {'~'});
			string[] registroS=salon.Trim(new Char[] {'~'}).Split(new Char[] {'~'});

			ArrayList ldias=new ArrayList();
			ArrayList ldiasGpos=new ArrayList();

			creaListasHorario(ref ldias, ref ldiasGpos);

			for (int i=0;i<registroD.Length;i++)
			{
                // The three lists are parallel: entry i of the days, hours and rooms comes from
                // the same query row.
                armaHorario(ref ldias, registroD[i], (int)Convert.ToDecimal(registroH[i].Split(new Char[] { '-' })[0].Trim().Replace(':', '.')), (int)Convert.ToDecimal(registroH[i].Split(new Char[] { '-' })[1].Trim().Replace(':', '.')), registroS[i]);
			};

			armaHorarioGpos(ldias, ref ldiasGpos);

			armaDescripcionEnPartes(ldiasGpos, ref dias, ref horario, ref salon);
		}

		/// <summary>
		/// For each day from Monday (0) to Saturday (5) and each of its blocks, finds the same
		/// block on later days and blanks those copies so they are not printed again. It then
		/// writes one line with the days, the hours with ':00' added and the room: '07~09~A1' on
		/// Monday and Wednesday gives 'Lun. Mié. ', '07:00-09:00' and 'A1'. Finally it drops the
		/// last CRLF and adds one blank line to HOR_NUM, HOR_GPO and HOR_MAT for each extra
		/// schedule line.
		/// </summary>
		private void armaDescripcionEnPartes(ArrayList ldiasGpos, ref string Dias, ref string Horario, ref string Salon)
		{
			Dias="";
			Horario="";
			Salon="";

			for (int h=0;h<6;h++)
			{
				ArrayList horGpo=(ArrayList)ldiasGpos[h];

				for (int fila=0;fila<horGpo.Count;fila++)
				{
					if (horGpo[fila].ToString()!="")
					{
						string f=h.ToString();

						for (int i=h+1;i<6;i++)
						{
							ArrayList temporal=(ArrayList)ldiasGpos[i];

							for (int j=0;j<temporal.Count;j++)
							{
								if (horGpo[fila].ToString()==temporal[j].ToString())
								{
									f=f+i.ToString();
									temporal[j]="";
									ldiasGpos[i]=temporal;
								}
							}
						};

						string[] datos=horGpo[fila].ToString().Split(new Char[] {'~'});

						// Digits are replaced from 5 down to 0; the replacement words contain no
						// digits, so the order does not affect the result.
						Dias=Dias+f.Replace("5", "Sáb. ").Replace("4", "Vie. ").Replace("3", "Jue. ").Replace("2", "Mié. ").Replace("1", "Mar. ").Replace("0", "Lun. ")+"\r\n";
						Horario=Horario+datos[0]+":00-"+datos[1]+":00\r\n";
						Salon=Salon+datos[2]+"\r\n";
					}
				}
			};

			Dias=Dias.Substring(0, Dias.Length-2);
			Horario=Horario.Substring(0, Horario.Length-2);
			Salon=Salon.Substring(0, Salon.Length-2);
			int nRenglones=Dias.Replace("\r\n", "~").Split(new Char[] {'~'}).Length;

			for (int i=1;i<nRenglones;i++)
			{
				HOR_NUM+="\r\n";
				HOR_GPO+="\r\n";
				HOR_MAT+="\r\n";
			}
		}

		/// <summary>
		/// For each day, sorts the 'HH~room' slots (hours are zero-padded, so text order matches
		/// numeric order) and merges runs of consecutive hours in the same room into
		/// 'start~end~room' blocks, where end is the last hour plus one. Slots 07, 08 and 10 in
		/// room A1 give '07~09~A1' and '10~11~A1'. xHorarfin holds the room of the current run.
		/// </summary>
		private void armaHorarioGpos(ArrayList ldias, ref ArrayList ldiasGpos)
		{
			ArrayList temporalGpos=new ArrayList();

			for (int i=0;i<6;i++)
			{
				ArrayList reg=(ArrayList)ldias[i];

				if (reg.Count>0)
				{
					reg.Sort();

					string xHorarini="";
					string xHorarfin="";
					int h=0;

					for (int j=0;j<reg.Count;j++)
					{
						string[] datos=reg[j].ToString().Split(new Char[] {'~'});

						if (xHorarini=="")
						{
							xHorarini=datos[0];
							xHorarfin=datos[1];
							h=Convert.ToInt32(datos[0]);
						}
						else
						{
							if (xHorarfin==datos[1] && h+1==Convert.ToInt32(datos[0]))
							{
								h=Convert.ToInt32(datos[0]);
							}
							else
							{
								temporalGpos=(ArrayList)ldiasGpos[i];
								temporalGpos.Add(xHorarini+"~"+(h+1).ToString().PadLeft(2, '0')+"~"+xHorarfin);
								ldiasGpos[i]=temporalGpos;
								xHorarini=datos[0];
								xHorarfin=datos[1];
								h=Convert.ToInt32(datos[0]);
							}
						}
					};

					temporalGpos=(ArrayList)ldiasGpos[i];
					temporalGpos.Add(xHorarini+"~"+(h+1).ToString().PadLeft(2, '0')+"~"+xHorarfin);
					ldiasGpos[i]=temporalGpos;
				}
			}
		}

		/// <summary>
		/// Adds one 'HH~room' slot for each hour from inicio up to but not including termino, for
		/// each day digit in dias; digit 1 maps to index 0 (Monday) and 6 to index 5 (Saturday).
		/// </summary>
		private void armaHorario(ref ArrayList ldias, string dias, int inicio, int termino, string salon)
		{
			dias=dias.Trim();

			for (int j=0;j<dias.Length;j++)
			{
				int dia=Convert.ToInt32(dias[j].ToString())-1;

				for (int h=inicio;h<termino;h++)
				{
					ArrayList temporal=(ArrayList)ldias[dia];
					temporal.Add(h.ToString().PadLeft(2, '0')+"~"+salon);
					ldias[dia]=temporal;
				}
			}
		}

		/// <summary>
		/// Creates the six per-day lists, Monday to Saturday, once for slots and once for merged
		/// blocks.
		/// </summary>
		private void creaListasHorario(ref ArrayList ldias, ref ArrayList ldiasGpos)
		{
			for (int i=0;i<6;i++)
			{
				ArrayList reg1=new ArrayList();
				ldias.Add(reg1);

				ArrayList reg2=new ArrayList();
				ldiasGpos.Add(reg2);
			}
		}

		/// <summary>
		/// Moves focus to the label so the caret never stays in the title box.
		/// </summary>
		private void textBoxTUTULO_Enter(object sender, EventArgs e)
		{
			labelDescripcion.Focus();
		}
	};
}
