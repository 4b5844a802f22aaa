/*
 * Runs the calculation facades, the number-to-words converter, the inscription form's helpers and
 * the kardex stored procedure against the database behind Apoyo.Conexion, and compares their
 * results with fixed expected values. The calculation tests read their results back through Datos
 * from dbo.AlumnosDatosFacultad. So each read has to come after the calculation it checks. The
 * kardex test adds a row with Apoyo.ConDatos and also gives it a statement that deletes that row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using CalcularAlumnosDatosFacultad;
using Calcular_Ciclo_Periodo;
using Xunit;

namespace Constancias_SIAE_AlumnoInscrito.Tests
{
	/// <summary>
	/// The rules the jobs rest on: the calculations, the number words, the timetable grouping and
	/// the kardex procedure.
	/// </summary>
	public class ReglasTests
	{
		/// <summary>
		/// Shared by the tests that need a cycle with a known course start, 11 August 2025; the
		/// other tests build their cycles with DateTime.Today.
		/// </summary>
		static readonly CicloEscolar S1_2025=new CicloEscolar("2025-2026", "S1", new DateTime(2025, 8, 11));

		/// <summary>
		/// Takes the first row for that student in generation 2024, and throws when the calculation
		/// left no such row.
		/// </summary>
		static DataRow Datos(long clave_unica)
		{
			return Apoyo.Consulta("SELECT * FROM dbo.AlumnosDatosFacultad WHERE clave_unica = @c AND generacion = 2024", new SqlParameter("@c", clave_unica)).Rows[0];
		}

		[Fact]
		public void DatosFacultadContadosDelKardex()
		{
			AlumnoResult r=new CalcularFacade(Apoyo.Conexion, "005").CalculaDatosFacultad(245001, "ISC", 2017, 2024, 0, S1_2025);
			DataRow d=Datos(245001);

			// Approved: 9 subjects (one optional of 4 credits), 74 credits; the failed grades are left out.
			Assert.Equal(8.17m, r.PromediosAlumno.General.Resultado);
			// Each expected value pairs by position with a column name, and the values are
			// compared with Equals. So a column holding a decimal 3 would not match the boxed int
			// 3: the first five must come back as int and the last three as decimal.
			Assert.Equal(new object[] { 3, 9, 8, 74, 4, 8.17m, 8.17m, 8.12m },
				new[] { "semestre_actual", "materias_aprobadas", "materias_aprobadas_obligatorias", "creditos_aprobados", "creditos_optativos_pasados", "promedio", "promedio_certificado", "promedio_ponderado" }
					.Select(n => d[n]));
		}

		[Fact]
		public void SemestreActualPorPeriodoYFacultad()
		{
			int[] semestres=new int[4];
			CalcularFacade facultad=new CalcularFacade(Apoyo.Conexion, "005");
			// The same student is recalculated four times, and each semestre_actual is read before
			// the next call replaces it.
			facultad.CalculaDatosFacultad(245002, "ISC", 2017, 2024, 0, new CicloEscolar("2025-2026", "S2", DateTime.Today));
			semestres[0]=(int)Datos(245002)["semestre_actual"];
			facultad.CalculaDatosFacultad(245002, "ISC", 2017, 2024, 0, new CicloEscolar("2026-2027", "S1", DateTime.Today));
			semestres[1]=(int)Datos(245002)["semestre_actual"];
			facultad.CalculaDatosFacultad(245002, "ISC", 2017, 2024, 0, new CicloEscolar("2026-2027", "AN", DateTime.Today));
			semestres[2]=(int)Datos(245002)["semestre_actual"];
			new CalcularFacade(Apoyo.Conexion, "009").CalculaDatosFacultad(245002, "ISC", 2017, 2024, 0, new CicloEscolar("2026-2027", "S2", DateTime.Today));
			semestres[3]=(int)Datos(245002)["semestre_actual"];

			// Expected: 2025-2026 S2 gives 4, 2026-2027 S1 gives 5, 2026-2027 AN gives 3, and
			// 2026-2027 S2 under faculty "009" instead of "005" gives 3.
			Assert.Equal(new[] { 4, 5, 3, 3 }, semestres);
		}

		[Fact]
		public void PromedioPorPeriodo()
		{
			CalcularFacade f=new CalcularFacade(Apoyo.Conexion, "005");
			// The same student and period give 6.75 with the last flag false and 7.17 with it
			// true. A period with no graded record for the student (2025-2026 S2) makes the call
			// throw.
			Assert.Equal(6.75m, f.CalculaPromedioxPeriodo(245001, "ISC", 2017, 2024, 0, S1_2025, false).PromediosAlumno.General.Resultado);
			Assert.Equal(7.17m, f.CalculaPromedioxPeriodo(245001, "ISC", 2017, 2024, 0, S1_2025, true).PromediosAlumno.General.Resultado);
			Assert.Equal(7.88m, f.CalculaPromedioxPeriodo(245001, "ISC", 2017, 2024, 0, new CicloEscolar("2024-2025", "S2", DateTime.Today), false).PromediosAlumno.General.Resultado);
			Assert.ThrowsAny<Exception>(() => f.CalculaPromedioxPeriodo(245001, "ISC", 2017, 2024, 0, new CicloEscolar("2025-2026", "S2", DateTime.Today), false));
		}

		[Fact]
		public void SeleccionDePeriodos()
		{
			CiclosEscolaresFacade ciclos=new CiclosEscolaresFacade(Apoyo.Conexion);
			// With 20 November 2025 and false, the current period is 2025-2026 S1 and the one
			// before it is 2024-2025 S2.
			var regular=ciclos.GetCicloEscolarActualYAnterior(6, new DateTime(2025, 11, 20), false);
			Assert.Equal("2025-2026 S1", regular.CicloEscolarActual.Ciclo+" "+regular.CicloEscolarActual.Periodo);
			Assert.Equal("2024-2025 S2", regular.CicloEscolarAnterior.Ciclo+" "+regular.CicloEscolarAnterior.Periodo);

			// Winter and summer count only when asked for; a period begun over six months ago is none.
			Assert.Equal("IV", ciclos.GetCicloEscolarActualYAnterior(6, new DateTime(2025, 12, 10), true).CicloEscolarActual.Periodo);
			Assert.Equal("S1", ciclos.GetCicloEscolarActualYAnterior(6, new DateTime(2025, 12, 10), false).CicloEscolarActual.Periodo);
			Assert.ThrowsAny<Exception>(() => ciclos.GetCicloEscolarActualYAnterior(6, new DateTime(2025, 7, 20), false));

			// Crear looks up a known cycle's course start; an unknown cycle such as 2030-2031
			// throws.
			Assert.Equal(new DateTime(2025, 1, 13), ciclos.Crear("2024-2025", "S2").InicioCursos);
			Assert.ThrowsAny<Exception>(() => ciclos.Crear("2030-2031", "S1"));
		}

		[Fact]
		public void NumerosEnLetras()
		{
			Numalet n=new Numalet();
			// Each number pairs by position with its expected words, covering the irregular forms
			// 15, 16, 21, 22, 100 and 101 and the joined thousands 1999 and 2026.
			Assert.Equal(new[] { "cero", "uno", "quince", "dieciséis", "veintiuno", "veintidós", "treinta y uno", "cien", "ciento uno", "quinientos", "mil novecientos noventa y nueve", "dos mil veintiséis" },
				new[] { 0, 1, 15, 16, 21, 22, 31, 100, 101, 500, 1999, 2026 }.Select(n.ToCustomCardinal));
			// Once set, a final "uno" shortens to "un" (1, 21, 31), while 12 stays "doce".
			n.ApocoparUnoParteEntera=true;
			Assert.Equal(new[] { "un", "veintiún", "treinta y un", "doce" }, new[] { 1, 21, 31, 12 }.Select(n.ToCustomCardinal));
		}

		[Fact]
		public void ImporteEnLetrasDelFormulario()
		{
			FormAlumnoInscrito f=new FormAlumnoInscrito(Apoyo.Conexion, true, false, false, false, false, false, false, false, "", false, false, 1, "ISC", "2024", 2017, "X", "M", "X", "R", 0);
			Assert.Equal("DIECISÉIS", f.pasaNumeroEnLetras("16"));
			// Cents are written as a fraction, "CON 50/100". Text that is not a number gives an
			// empty string rather than an exception.
			Assert.Equal("MIL QUINIENTOS VEINTIDÓS CON 50/100", f.pasaNumeroEnLetras("1522.50"));
			Assert.Equal("DOS MIL", f.pasaNumeroEnLetras("2000"));
			Assert.Equal("", f.pasaNumeroEnLetras("doce"));
			f.Dispose();
		}

		[Fact]
		public void HorarioAgrupado()
		{
			FormAlumnoInscrito f=new FormAlumnoInscrito(Apoyo.Conexion, true, false, false, false, false, true, false, false, "", false, false, 1, "ISC", "2024", 2017, "X", "M", "X", "R", 0);
			// Consecutive hours in one room merge; the same block on several days is written once;
			// another room starts another line.
			string dias="1~1~3~5~", horas="07:00 - 08:00~08:00 - 09:00~07:00 - 09:00~07:00 - 09:00~", salones="A1~A1~A1~B2~";
			// The three strings are parallel '~'-terminated lists. Day 1 has 07-08 and 08-09 in
			// A1, which join to 07:00-09:00. Day 3 has the same block in A1, so it shares that
			// line as "Lun. Mié.". Day 5 is in B2 and opens a second line. Lines are joined with
			// "\r\n".
			f.acomodaHorario(ref dias, ref horas, ref salones);
			Assert.Equal("Lun. Mié. \r\nVie. ", dias);
			Assert.Equal("07:00-09:00\r\n07:00-09:00", horas);
			Assert.Equal("A1\r\nB2", salones);
			f.Dispose();
		}

		[Fact]
		public void ProcedimientoDelKardex()
		{
			// The result reads "Motivo Bloquear": 245001 is not blocked (0), and 245099 is blocked
			// with reason 1.
			Assert.Equal("0 False", Kardex(245001));
			Assert.Equal("1 True", Kardex(245099));
			// The DELETE matches exactly the row the INSERT adds (student 245002, cycle
			// 2025-2026). With that row present, the procedure gives reason 2.
			Apoyo.ConDatos(
				"INSERT INTO dbo.Kardex VALUES (245002, 'ISC', 2017, 2024, '2025-2026', 'S1', 2003, 7.0, 'A')",
				"DELETE FROM dbo.Kardex WHERE clave_unica = 245002 AND clave_ciclo_escolar = '2025-2026'",
				() => Assert.Equal("2 True", Kardex(245002)));
		}

		/// <summary>
		/// Runs the procedure with its five inputs and reads the two output parameters only after
		/// ExecuteNonQuery, because that is when their values are set.
		/// </summary>
		static string Kardex(decimal clave_unica)
		{
			using (SqlConnection cnn=new SqlConnection(Apoyo.Conexion))
			{
				cnn.Open();
				SqlCommand cmd=new SqlCommand("dbo.SIAE_Kardex_PuedeImprimirse", cnn) { CommandType=CommandType.StoredProcedure };
				cmd.Parameters.Add("@ClaveUnica", SqlDbType.Decimal).Value=clave_unica;
				cmd.Parameters.Add("@CveCarrera", SqlDbType.Char, 3).Value="ISC";
				cmd.Parameters.Add("@CvePlanEstudios", SqlDbType.Decimal).Value=2017m;
				cmd.Parameters.Add("@Generacion", SqlDbType.Decimal).Value=2024m;
				cmd.Parameters.Add("@ActivoAlumno", SqlDbType.Decimal).Value=1m;
				SqlParameter bloquear=cmd.Parameters.Add("@Bloquear", SqlDbType.Bit);
				bloquear.Direction=ParameterDirection.Output;
				SqlParameter motivo=cmd.Parameters.Add("@Motivo", SqlDbType.TinyInt);
				motivo.Direction=ParameterDirection.Output;
				cmd.ExecuteNonQuery();
				return motivo.Value+" "+bloquear.Value;
			};
		}
	}
}
