using System;
using System.Data;
using System.Data.SqlClient;

namespace Calcular_Ciclo_Periodo
{
	/// <summary>
	/// Reads school periods from dbo.CiclosEscolares. Query errors reach the caller.
	/// </summary>
	public class CiclosEscolaresFacade
	{
		string CADENA_CONEXION = "";

		public CiclosEscolaresFacade(string cadenaConexion)
		{
			CADENA_CONEXION=cadenaConexion;
		}

		/// <summary>
		/// The current period is the latest one whose inicio_cursos is on or before fecha and not
		/// more than meses months before it: S1, S2 or AN, and also IV or VE when
		/// incluirEspeciales is true. The previous one is the regular period that started just
		/// before it. With no current period this throws.
		/// </summary>
		public CicloEscolarActualYAnterior GetCicloEscolarActualYAnterior(int meses, DateTime fecha, bool incluirEspeciales)
		{
			DataTable ciclos=ejecutaConsulta(
				" SELECT clave_ciclo_escolar, periodo, inicio_cursos FROM dbo.CiclosEscolares WHERE (inicio_cursos <= @fecha) ORDER BY inicio_cursos DESC ",
				new SqlParameter("@fecha", fecha.Date));

			CicloEscolarActualYAnterior resultado=new CicloEscolarActualYAnterior();
			DateTime limite=fecha.Date.AddMonths(-meses);

			// Rows come newest first, so the first match is the current period and the next
			// regular row after it is the previous one.
			foreach (DataRow fila in ciclos.Rows)
			{
				CicloEscolar ciclo=creaCiclo(fila);
				bool regular=ciclo.Periodo=="S1" || ciclo.Periodo=="S2" || ciclo.Periodo=="AN";

				if (resultado.CicloEscolarActual==null)
				{
					if (ciclo.InicioCursos>=limite && (regular || incluirEspeciales))
					{
						resultado.CicloEscolarActual=ciclo;
					};
				}
				else if (regular)
				{
					resultado.CicloEscolarAnterior=ciclo;
					break;
				};
			};

			if (resultado.CicloEscolarActual==null)
			{
				throw new Exception("No se ha encontrado el Ciclo Escolar actual para la fecha "+fecha.ToString("dd/MM/yyyy"));
			};

			return resultado;
		}

		/// <summary>
		/// Returns the period of that cycle key and period code; throws when there is none.
		/// </summary>
		public CicloEscolar Crear(string clave_ciclo_escolar, string periodo)
		{
			clave_ciclo_escolar=(clave_ciclo_escolar ?? "").Trim();
			periodo=(periodo ?? "").Trim();

			DataTable ciclos=ejecutaConsulta(
				" SELECT clave_ciclo_escolar, periodo, inicio_cursos FROM dbo.CiclosEscolares WHERE (clave_ciclo_escolar = @clave_ciclo_escolar) AND (periodo = @periodo) ",
				new SqlParameter("@clave_ciclo_escolar", clave_ciclo_escolar), new SqlParameter("@periodo", periodo));

			if (ciclos.Rows.Count==0)
			{
				throw new Exception("No se ha encontrado el Ciclo Escolar "+clave_ciclo_escolar+" "+periodo);
			};

			return creaCiclo(ciclos.Rows[0]);
		}

		private CicloEscolar creaCiclo(DataRow fila)
		{
			return new CicloEscolar(fila["clave_ciclo_escolar"].ToString().Trim(), fila["periodo"].ToString().Trim(), Convert.ToDateTime(fila["inicio_cursos"]));
		}

		private DataTable ejecutaConsulta(string txt_consulta, params SqlParameter[] parametros)
		{
			return ejecutaConsulta(CADENA_CONEXION, txt_consulta, parametros);
		}

		/// <summary>
		/// Shared with CalcularFacade. Fill also runs an UPDATE or an INSERT, which return no rows.
		/// </summary>
		internal static DataTable ejecutaConsulta(string cadena_conexion, string txt_consulta, params SqlParameter[] parametros)
		{
			DataTable tabla=new DataTable();
			SqlDataAdapter adapter=new SqlDataAdapter(txt_consulta, cadena_conexion);
			adapter.SelectCommand.Parameters.AddRange(parametros);
			adapter.Fill(tabla);
			adapter.Dispose();

			return tabla;
		}
	};
}
