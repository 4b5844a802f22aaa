/*
 * Exercises the constancia form end to end, one test per job, against the sample database. Each
 * test opens the form through Apoyo.Abre with an Opciones set, optionally a receipt number and an
 * action run while the form is shown. It then checks the returned Corrida: messages raised, plain
 * and laid-out text, hidden layout sections, and the form and report state. Data a test needs is
 * changed inside Apoyo.ConDatos, whose second statement restores the sample rows. The database and
 * the CRYSTAL_IMPRESORA variable are shared by all tests, so anything a test writes is undone in a
 * finally block or by a direct delete.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Xunit;

namespace Constancias_SIAE_AlumnoInscrito.Tests
{
	/// <summary>
	/// One test a job of the form, through the form as the example opens it, against the sample data.
	/// </summary>
	public class TrabajosTests
	{
		// Section indexes of the layout, as the form's Seccion enum numbers them.
		const int SinFoto=0, ConFoto=1, SeccionHorario=6, SeccionCalificaciones=7, Certificado=8, PromedioAnterior=11, SeccionPromedioActual=12, SeccionVacaciones=13;

		[Fact]
		public void AlumnoInscrito()
		{
			// Default Opciones give the enrolled-student constancia for student 245001; an empty
			// Mensajes means no error was reported while building it.
			Corrida c=Apoyo.Abre(new Opciones());

			Assert.Empty(c.Mensajes);
			Assert.Equal("ALUMNO INSCRITO", ((Control)Apoyo.Campo(c.Form, "textBoxTUTULO")).Text);
			foreach (string texto in new[] { "LA QUE SUSCRIBE, SECRETARIA GENERAL DE LA FACULTAD DE CIENCIAS EXACTAS", "JUAN PÉREZ GÓMEZ con clave única 245001",
				"es alumno Inscrito en el Tercer Semestre", "Ingeniería en Sistemas Computacionales, generación 24", "periodo escolar 2025-2026",
				"del 11 de Agosto del 2025 al 05 de Diciembre del 2025", "DRA. MARÍA LÓPEZ HERNÁNDEZ",
				"a los veinte días del mes de noviembre del año dos mil veinticinco" })
				Assert.Contains(texto, c.Plano);
			// With no schedule, grades or certificate job asked for, sections 4 and 5 are hidden
			// along with those three sections.
			Assert.True(c.Suprimida(4) && c.Suprimida(5) && c.Suprimida(SeccionHorario) && c.Suprimida(SeccionCalificaciones) && c.Suprimida(Certificado));
		}

		[Fact]
		public void CursoDeInvierno()
		{
			// The winter course running on the server's date: an enrolled student's semester names it
			// and its dates are the course's; without an enrolment in it the period stays S1.
			Apoyo.ConDatos("UPDATE dbo.CiclosEscolares SET inicio_cursos = '2025-11-10' WHERE clave_ciclo_escolar = '2025-2026' AND periodo = 'IV'",
				"UPDATE dbo.CiclosEscolares SET inicio_cursos = '2025-12-08' WHERE clave_ciclo_escolar = '2025-2026' AND periodo = 'IV'", () =>
				{
					// With period IV moved to start on 10 November but no enrolment in it, the
					// semester and dates are still those of S1.
					string s1=Apoyo.Abre(new Opciones()).Plano;
					Assert.Contains("Tercer Semestre de la carrera", s1);
					Assert.Contains("del 11 de Agosto del 2025 al 05 de Diciembre del 2025", s1);
					// The row enrols 245001 in period IV; its cleanup deletes every IV enrolment,
					// not only this one.
					Apoyo.ConDatos("INSERT INTO dbo.AlumnosInscripciones VALUES (245001, 'ISC', 2017, 2024, '2025-2026', 'IV', 4001, 1, 1)",
						"DELETE FROM dbo.AlumnosInscripciones WHERE periodo = 'IV'", () =>
						{
							string iv=Apoyo.Abre(new Opciones()).Plano;
							Assert.Contains("Tercer Semestre (CURSO DE INVIERNO) de la carrera", iv);
							// The range starts at the moved start of IV; the 9 January end comes
							// from the sample row, which this test leaves unchanged.
							Assert.Contains("del 10 de Noviembre del 2025 al 09 de Enero del 2026", iv);
						});
				});
		}

		[Fact]
		public void CondicionAcademica()
		{
			// condicion_alumno "I" is written as "Irregular" next to "Inscrito".
			Assert.Contains("Inscrito e Irregular en el", Apoyo.Abre(new Opciones { condicion=true, condicion_alumno="I" }).Plano);
		}

		[Fact]
		public void PromedioGeneral()
		{
			// The average appears both as a number and in words, here 8.17 as "ocho punto
			// diecisiete".
			Assert.Contains("8.17 (ocho punto diecisiete)", Apoyo.Abre(new Opciones { promedio_general=true }).Plano);
		}

		[Fact]
		public void PromedioAnteriorYSuAusencia()
		{
			Corrida c=Apoyo.Abre(new Opciones { promedio_anterior=true });
			Assert.False(c.Suprimida(PromedioAnterior));
			// The cleanup below also deletes AlumnosDatosFacultad rows for 245009, which the setup
			// never inserts, as FaltanDatos does after opening the form for other students.
			Assert.Contains("(ENE - JUN 2025): 7.88", c.Plano);

			// A student whose kardex starts in the current period has no previous average.
			Apoyo.ConDatos(
				"INSERT INTO dbo.AlumnosCarreras VALUES (245009, 'ISC', 2017, 2025, 0, 1, 'L', 1); " +
				"INSERT INTO dbo.Kardex VALUES (245009, 'ISC', 2017, 2025, '2025-2026', 'S1', 1001, 9.0, 'A')",
				"DELETE FROM dbo.Kardex WHERE clave_unica = 245009; DELETE FROM dbo.AlumnosCarreras WHERE clave_unica = 245009; " +
				"DELETE FROM dbo.AlumnosDatosFacultad WHERE clave_unica = 245009",
				() => Assert.True(Apoyo.Abre(new Opciones { promedio_anterior=true, clave_unica=245009, generacion="2025" }).Suprimida(PromedioAnterior)));
		}

		[Fact]
		public void PromedioActual()
		{
			Corrida c=Apoyo.Abre(new Opciones { promedio_actual=true });
			Assert.False(c.Suprimida(SeccionPromedioActual));
			// The current period AGO - DIC 2025 is labelled with its months and year before the
			// 6.75 average.
			Assert.Contains("(AGO - DIC 2025): 6.75", c.Plano);
		}

		[Fact]
		public void Horario()
		{
			Corrida c=Apoyo.Abre(new Opciones { horario=true });
			Assert.False(c.Suprimida(SeccionHorario));
			// Splitting on CRLF lets each assertion test one printed line of the laid-out text.
			string[] lineas=c.Texto.Split(new[] { "\r\n" }, StringSplitOptions.None);
			// One line per block of days, hours and room; a long name takes two lines.
			Assert.Contains(lineas, l => l.StartsWith("1.") && l.Contains("ISC-1") && l.Contains("ESTRUCTURAS DE DATOS") && l.Contains("Lun. Mié. Vie.") && l.Contains("07:00-09:00") && l.Contains("A1"));
			Assert.Contains(lineas, l => l.Contains("FÍSICA I") && l.Contains("Mar.") && l.Contains("07:00-09:00"));
			// The second block's line starts with the day, so it carries no number or subject
			// columns.
			Assert.Contains(lineas, l => l.Trim().StartsWith("Jue.") && l.Contains("07:00-08:00"));
			// The long lab name wraps: its first part shares a line with the Monday and Wednesday
			// block in L1.
			Assert.Contains(lineas, l => l.Contains("LABORATORIO DE BASES DE DATOS RELACIONALES Y NO") && l.Contains("Lun. Mié.") && l.Contains("L1"));
			// The rest of the name shares the next line with the Friday block in room L2.
			Assert.Contains(lineas, l => l.Contains("RELACIONALES PARA INGENIERÍA") && l.Contains("Vie.") && l.Contains("L2"));
		}

		[Fact]
		public void Vacaciones()
		{
			Corrida c=Apoyo.Abre(new Opciones { vigencia=true, vigencia_fc=true });
			Assert.False(c.Suprimida(SeccionVacaciones));
			// vigencia adds the vacation validity of 17 to 18 November, and vigencia_fc adds the
			// end-of-course vacation.
			Assert.Contains("Vigencia en el tiempo vacacional: del 17 de Noviembre del 2025 al 18 de Noviembre del 2025.", c.Plano);
			Assert.Contains("El periodo vacacional de Fin de Cursos es del 15 de Diciembre del 2025 al 07 de Enero del 2026.", c.Plano);
			// Without either option, section 13 is hidden.
			Assert.True(Apoyo.Abre(new Opciones()).Suprimida(SeccionVacaciones));
		}

		[Fact]
		public void Calificaciones()
		{
			// A value of cycle and period joined by an underscore picks one period: ESTRUCTURAS DE
			// DATOS is shown and the earlier CÁLCULO DIFERENCIAL is not.
			Corrida periodo=Apoyo.Abre(new Opciones { calificaciones="2025-2026_S1" });
			Assert.False(periodo.Suprimida(SeccionCalificaciones));
			Assert.Contains("ESTRUCTURAS DE DATOS", periodo.Texto);
			Assert.DoesNotContain("CÁLCULO DIFERENCIAL", periodo.Texto);

			// "TODAS POR PERIODO" takes every period, earlier ones included.
			Corrida todas=Apoyo.Abre(new Opciones { calificaciones="TODAS POR PERIODO" });
			Assert.Contains("CÁLCULO DIFERENCIAL", todas.Texto);
			Assert.Contains("ESTRUCTURAS DE DATOS", todas.Texto);

			// The previous period (S2) and the one before it (IV), not the first semester.
			Corrida anterior=Apoyo.Abre(new Opciones { calificaciones="COMPLETO ANTERIOR" });
			Assert.Contains("PROGRAMACIÓN II", anterior.Texto);
			// The pattern allows any whitespace between the cycle, period and subject columns.
			Assert.Matches(@"2024-2025\s+IV\s+ÁLGEBRA LINEAL", anterior.Texto);
			Assert.DoesNotContain("CÁLCULO DIFERENCIAL", anterior.Texto);
			Assert.DoesNotContain("ESTRUCTURAS DE DATOS", anterior.Texto);
		}

		[Fact]
		public void Fotografia()
		{
			Corrida con=Apoyo.Abre(new Opciones { fotografia=true });
			// The photo job swaps section 0 for section 1, which shows the student key after a
			// bar.
			Assert.True(con.Suprimida(SinFoto));
			Assert.False(con.Suprimida(ConFoto));
			Assert.Contains("| 245001", con.Texto);
			Corrida sin=Apoyo.Abre(new Opciones());
			Assert.True(sin.Suprimida(ConFoto) && !sin.Suprimida(SinFoto));
		}

		[Fact]
		public void ResumenDeMateriasCursadas()
		{
			string[] lineas=Apoyo.Abre(new Opciones { resumen=true }).Texto.Split(new[] { "\r\n" }, StringSplitOptions.None);
			// "AGO - DIC 2024" splits into four tokens, so Skip(4) leaves only that row's three
			// counts, 3, 2 and 1.
			Assert.Contains(lineas, l => l.StartsWith("AGO - DIC 2024") && l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(4).SequenceEqual(new[] { "3", "2", "1" }));
			// "INVIERNO 2024" is two tokens, so Skip(2) leaves its counts 1, 1 and 0.
			Assert.Contains(lineas, l => l.StartsWith("INVIERNO 2024") && l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(2).SequenceEqual(new[] { "1", "1", "0" }));
		}

		[Fact]
		public void ExAlumna()
		{
			Corrida c=Apoyo.Abre(Opciones.ExAlumna());
			Assert.Equal("EX ALUMNO", ((Control)Apoyo.Campo(c.Form, "textBoxTUTULO")).Text);
			// The ex-student layout hides section 3 and shows section 4.
			Assert.True(c.Suprimida(3) && !c.Suprimida(4));
			Assert.Contains("del periodo agosto - diciembre del 2024 al periodo enero - junio del 2025", c.Plano);
			Assert.Contains("Egresada", c.Texto);
			Assert.Contains("12 de Agosto del 2024", c.Texto);

			// A winter course in the entry cycle comes after its first semester, in the periods and in
			// the summary of courses.
			Opciones invierno=Opciones.ExAlumna();
			invierno.resumen=true;
			// A winter course row for 245002 in its entry cycle leaves the period range unchanged
			// but adds INVIERNO 2024 between AGO - DIC 2024 and ENE - JUN 2025 in the summary.
			Apoyo.ConDatos("INSERT INTO dbo.Kardex VALUES (245002, 'ISC', 2017, 2024, '2024-2025', 'IV', 2004, 9.0, 'A')",
				"DELETE FROM dbo.Kardex WHERE clave_unica = 245002 AND periodo = 'IV'", () =>
				{
					string plano=Apoyo.Abre(invierno).Plano;
					Assert.Contains("del periodo agosto - diciembre del 2024 al periodo enero - junio del 2025", plano);
					Assert.Contains("AGO - DIC 2024 3 3 0 INVIERNO 2024 1 1 0 ENE - JUN 2025", plano);
				});
		}

		[Fact]
		public void ComoCertificadoYKardexBloqueado()
		{
			Corrida c=Apoyo.Abre(new Opciones { calificaciones="COMO CERTIFICADO" });
			// "COMO CERTIFICADO" shows sections 5 and 8 and hides 3, 4 and the per-period grades
			// section 7.
			Assert.False(c.Suprimida(5) || c.Suprimida(Certificado));
			Assert.True(c.Suprimida(3) && c.Suprimida(4) && c.Suprimida(SeccionCalificaciones));
			foreach (string texto in new[] { "H A C E C O N S T A R :", "ampara 9 (nueve) materias, que corresponden a 74 créditos, las cuales cubren PARCIALMENTE el tercer semestre (de 10) del Plan de Estudios",
				"la mínima aprobatoria la de 6.0 (SEIS) puntos. Obteniendo un promedio general de: 8.17 (ocho.diecisiete).", "Plan de Estudios Vigente", "ESTRUCTURAS DE DATOS" })
				Assert.Contains(texto, c.Plano);

			// A subject approved twice blocks the certificate before the receipt is asked for.
			Apoyo.ConDatos(
				"INSERT INTO dbo.Kardex VALUES (245001, 'ISC', 2017, 2024, '2025-2026', 'S1', 1001, 9.0, 'A')",
				"DELETE FROM dbo.Kardex WHERE clave_unica = 245001 AND clave_ciclo_escolar = '2025-2026' AND clave_materia = 1001",
				() =>
				{
					// A null receipt is passed, yet the single message is the kardex
					// inconsistency, so the check runs first and no report is built.
					Corrida bloqueada=Apoyo.Abre(new Opciones { calificaciones="COMO CERTIFICADO" }, null);
					Assert.Null(bloqueada.Reporte);
					Assert.Contains("inconsistencias en el Kardex", Assert.Single(bloqueada.Mensajes));
				});
		}

		[Fact]
		public void NumeroDeRecibo()
		{
			Corrida con=Apoyo.Abre(new Opciones(), "R-777");
			Assert.Contains("R-777", con.Texto);
			// A given receipt is printed in the text, and the footer for it stays.
			Assert.False(con.SinRecibo);

			// With receipt "~", printing raises no message and records no row in
			// ConstanciasEmitidasPorAlumno. This relies on ImprimirContabilizaUnaVez emptying that
			// table.
			Corrida sin=Apoyo.Abre(new Opciones(), "~", x => Apoyo.Pulsa(x, "buttonImprimir"));
			Assert.False(sin.SinRecibo);
			Assert.Empty(sin.Mensajes);
			Assert.Empty(Apoyo.Consulta("SELECT id_constancia_emitida FROM dbo.ConstanciasEmitidasPorAlumno").Rows);

			// A null receipt leaves no report and disposes the form.
			Corrida cancelada=Apoyo.Abre(new Opciones(), null);
			Assert.Null(cancelada.Reporte);
			Assert.True(cancelada.Form.IsDisposed);

			// Faculty 011 asks no receipt for enrolment certificates: the receipt footer is hidden.
			Apoyo.ConDatos("UPDATE dbo.Facultad SET id_dependencia = '011'", "UPDATE dbo.Facultad SET id_dependencia = '005'", () =>
			{
				// With dependency 011, the same null receipt yields a constancia whose receipt
				// footer is hidden.
				Corrida sin_dialogo=Apoyo.Abre(new Opciones(), null);
				Assert.True(sin_dialogo.SinRecibo);
			});
		}

		[Fact]
		public void ImprimirContabilizaUnaVez()
		{
			// A fresh temp folder named in CRYSTAL_IMPRESORA receives one file per print, so two
			// presses give two files.
			string carpeta=Path.Combine(Path.GetTempPath(), "impresora-"+Guid.NewGuid());
			Directory.CreateDirectory(carpeta);
			Environment.SetEnvironmentVariable("CRYSTAL_IMPRESORA", carpeta);
			try
			{
				Corrida c=Apoyo.Abre(new Opciones { horario=true }, "R-555", x => { Apoyo.Pulsa(x, "buttonImprimir"); Apoyo.Pulsa(x, "buttonImprimir"); });

				Assert.Equal(2, Directory.GetFiles(carpeta).Length);
				// Whitespace runs are collapsed to single spaces so the name matches however the
				// printed file spaces it.
				Assert.Contains("JUAN PÉREZ GÓMEZ", System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(Directory.GetFiles(carpeta)[0]), @"\s+", " "));
				// Printed twice, but one message and one recorded row: the emission is counted
				// once, with the receipt, cycle, period, student and job list.
				Assert.Contains("R-555", Assert.Single(c.Mensajes));
				var fila=Assert.Single(Apoyo.Consulta("SELECT * FROM dbo.ConstanciasEmitidasPorAlumno").Rows.Cast<System.Data.DataRow>());
				Assert.Equal("R-555", fila["numero_recibo"]);
				Assert.Equal("2025-2026", fila["clave_ciclo_escolar"]);
				Assert.Equal("S1", fila["periodo"]);
				Assert.Equal(245001, fila["clave_unica"]);
				Assert.Equal("Alumno Inscrito, Horario", fila["detalle"]);
			}
			finally
			{
				// Clearing the variable and the table keeps later tests from printing to the
				// folder or finding this row.
				Environment.SetEnvironmentVariable("CRYSTAL_IMPRESORA", null);
				Apoyo.Consulta("DELETE FROM dbo.ConstanciasEmitidasPorAlumno");
			};
		}

		[Fact]
		public void NavegacionDePaginas()
		{
			// The action runs while the form is shown, so page indexes and the count are copied
			// out for checking after it closes.
			int[] vistas=new int[5];
			Apoyo.Abre(new Opciones { horario=true, calificaciones="TODAS POR PERIODO", resumen=true, promedio_general=true }, "R-1", c =>
			{
				var visor=Apoyo.Visor(c);
				Apoyo.Pulsa(c, "buttonMostrarUltimaPagina");
				vistas[0]=visor.PageIndex;
				Apoyo.Pulsa(c, "buttonMostrarPaginaAnterior");
				vistas[1]=visor.PageIndex;
				Apoyo.Pulsa(c, "buttonMostrarPrimerPagina");
				vistas[2]=visor.PageIndex;
				Apoyo.Pulsa(c, "buttonMostrarPaginaSiguiente");
				vistas[3]=visor.PageIndex;
				vistas[4]=visor.Pages.Count;
			});
			Assert.True(vistas[4]>=2);
			// For n pages, last, previous, first and next give n-1, n-2, 0 and 1; with 3 pages
			// that is 2, 1, 0, 1.
			Assert.Equal(new[] { vistas[4]-1, vistas[4]-2, 0, 1 }, vistas.Take(4));
		}

		[Fact]
		public void Exportar()
		{
			string archivo=Path.Combine(Path.GetTempPath(), "constancia-"+Guid.NewGuid()+".txt");
			// The download handler opens a modal save dialog; this Timer ticks on the UI thread
			// while that dialog runs its loop, polling every 100 ms.
			Timer dialogo=new Timer { Interval=100 };
			dialogo.Tick+=(s, e) =>
			{
				Form f=Application.OpenForms.Cast<Form>().LastOrDefault(x => x.GetType().Name=="DialogForm");
				// The dialog's file-name box is found by its default text "Constancia.txt"; once
				// replaced, later ticks find nothing and do nothing.
				ComboBox nombre=f==null ? null : Todos(f).OfType<ComboBox>().FirstOrDefault(x => x.Text=="Constancia.txt");
				if (nombre!=null)
				{
					nombre.Text=archivo;
					// The accept click is posted with BeginInvoke so it runs after this Tick
					// handler returns.
					f.BeginInvoke((Action)(() => f.AcceptButton.PerformClick()));
				};
			};
			// The private click handler is called by name; the timer stops once the dialog has
			// closed and the handler returns.
			Corrida c=Apoyo.Abre(new Opciones(), "R-2", x => { dialogo.Start(); Apoyo.Llama(x.Form, "pictureBoxDescargar_Click", x.Form, EventArgs.Empty); dialogo.Stop(); });
			// The exported file holds exactly the laid-out text.
			Assert.Equal(c.Texto, File.ReadAllText(archivo));
			File.Delete(archivo);
		}

		/// <summary>
		/// Yields every control below the parent depth-first, each parent before its children.
		/// </summary>
		static System.Collections.Generic.IEnumerable<Control> Todos(Control padre)
		{
			foreach (Control h in padre.Controls)
			{
				yield return h;
				foreach (Control n in Todos(h)) yield return n;
			};
		}

		[Fact]
		public void FaltanDatos()
		{
			// The cleanup re-inserts the single faculty row with dependency 005.
			Apoyo.ConDatos("DELETE FROM dbo.Facultad", "INSERT INTO dbo.Facultad VALUES ('005', 'Facultad de Ciencias-Exactas', '24MSU0005X', 'Ciencia y servicio')",
				() => Cerrada(Apoyo.Abre(new Opciones()), "No se han encontrado datos de la Facultad"));
			// Generation 2019 has no entry cycle data in the sample.
			Cerrada(Apoyo.Abre(new Opciones { generacion="2019" }), "No se han encontrado datos del Ciclo Escolar en que ingreso el alumno");
			// Removes the faculty-data rows left for generation 2019 after that run.
			Apoyo.Consulta("DELETE FROM dbo.AlumnosDatosFacultad WHERE generacion = 2019");
			// Ending every authority's term on 2025-01-01 leaves none to sign; the cleanup
			// restores 2027-12-31.
			Apoyo.ConDatos("UPDATE dbo.AutoridadesXCargos SET fecha_termino = '2025-01-01'", "UPDATE dbo.AutoridadesXCargos SET fecha_termino = '2027-12-31'",
				() => Cerrada(Apoyo.Abre(new Opciones()), "No se han encontrado datos de las Autoridades que deben autorizar ésta Constancia"));
			Opciones desconocida=Opciones.ExAlumna();
			desconocida.clave_unica=245099;
			Cerrada(Apoyo.Abre(desconocida), "No se han encontrado los datos completos de la alumna");
			Apoyo.Consulta("DELETE FROM dbo.AlumnosDatosFacultad WHERE clave_unica = 245099");

			// A layout that can't be loaded is told, and the form closes.
			string rpt=Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Constancia_AlumnoInscrito.rpt");
			// The layout file is moved aside and always moved back, so later tests can load it.
			File.Move(rpt, rpt+".aparte");
			try
			{
				bool mostrada=false;
				// The action never runs because the form is never shown; one message reports the
				// failure.
				Corrida sin_formato=Apoyo.Abre(new Opciones(), "R-100", x => mostrada=true);
				Assert.False(mostrada);
				Assert.StartsWith("No se pudo generar la Constancia.", Assert.Single(sin_formato.Mensajes));
			}
			finally
			{
				File.Move(rpt+".aparte", rpt);
			};
		}

		/// <summary>
		/// Checks a run ended early: no report, form disposed, and the expected text as the last
		/// message, so earlier messages don't fail it.
		/// </summary>
		static void Cerrada(Corrida c, string mensaje)
		{
			Assert.Null(c.Reporte);
			Assert.True(c.Form.IsDisposed);
			Assert.Equal(mensaje, c.Mensajes.Last());
		}
	}
}
