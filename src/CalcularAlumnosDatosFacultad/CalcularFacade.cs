using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Calcular_Ciclo_Periodo;

namespace CalcularAlumnosDatosFacultad
{
	/// <summary>
	/// Academic calculations over dbo.Kardex for one student's career, plan and generation.
	/// Query errors reach the caller.
	/// </summary>
	public class CalcularFacade
	{
		string CADENA_CONEXION = "";
		/// <summary>
		/// Faculty "009" counts its levels in years instead of semesters.
		/// </summary>
		string ID_FACULTAD = "";

		const string LLAVE_KARDEX=
			" (k.clave_unica = @clave_unica) AND (k.cve_carrera = @clave_carrera) AND (k.cve_plan_estudios = @clave_plan_estudios) AND (k.generacion = @generacion) ";
		const string LLAVE_DATOS=
			" (clave_unica = @clave_unica) AND (clave_carrera = @clave_carrera) AND (clave_plan_estudios = @clave_plan_estudios) AND (generacion = @generacion) ";

		public CalcularFacade(string cadenaConexion, string idFacultad)
		{
			CADENA_CONEXION=cadenaConexion;
			ID_FACULTAD=idFacultad;
		}

		/// <summary>
		/// Computes the student's current level, approved subjects, credits and averages up to
		/// ciclo, and writes them into the student's dbo.AlumnosDatosFacultad row (inserted when
		/// missing). The returned general average is the plain mean of the approved grades.
		/// </summary>
		public AlumnoResult CalculaDatosFacultad(long claveUnica, string claveCarrera, short clavePlanEstudios, short generacion, short claveAreaEspecializacion, CicloEscolar ciclo)
		{
			// clave_tipo '2' marks an optional subject; every other type is obligatory.
			DataTable aprobadas=ejecutaConsulta(
				" SELECT k.clave_materia, k.calificacion, m.clave_tipo, m.creditos " +
				" FROM dbo.Kardex k LEFT JOIN dbo.MateriasxPlanEstudio m ON m.clave_carrera = k.cve_carrera AND m.clave_plan_estudios = k.cve_plan_estudios AND " +
				"        m.clave_materia = k.clave_materia AND m.Clave_Area_Especializacion = @clave_area_especializacion " +
				" WHERE" + LLAVE_KARDEX + "AND (k.estado_materia = 'A') " +
				" ORDER BY k.clave_ciclo_escolar, k.periodo ",
				parametros(claveUnica, claveCarrera, clavePlanEstudios, generacion, new SqlParameter("@clave_area_especializacion", claveAreaEspecializacion)));

			ArrayList materias=new ArrayList();
			int obligatorias=0;
			int creditos=0;
			int creditos_optativos=0;
			decimal suma=0;
			decimal suma_ponderada=0;

			foreach (DataRow fila in aprobadas.Rows)
			{
				// A subject approved twice counts once, with its first grade.
				if (materias.Contains(fila["clave_materia"].ToString()))
				{
					continue;
				};
				materias.Add(fila["clave_materia"].ToString());

				// A subject missing from the plan's area has no type and no credits: it counts as
				// approved and in the averages, but neither as obligatory nor in the credits.
				decimal calificacion=Convert.ToDecimal(fila["calificacion"]);
				int creditos_materia=fila["creditos"]==DBNull.Value ? 0 : Convert.ToInt32(fila["creditos"]);
				string tipo=fila["clave_tipo"].ToString().Trim();

				suma+=calificacion;
				suma_ponderada+=calificacion*creditos_materia;
				creditos+=creditos_materia;

				if (tipo=="2")
				{
					creditos_optativos+=creditos_materia;
				}
				else if (tipo!="")
				{
					obligatorias++;
				};
			};

			decimal promedio=materias.Count>0 ? redondea(suma/materias.Count) : 0;
			decimal promedio_ponderado=creditos>0 ? redondea(suma_ponderada/creditos) : 0;

			// Levels run from the generation's entry to ciclo: S1 (and IV) is the odd semester of
			// its school year, S2 (and VE) the even one. Annual plans and faculty "009" count
			// years.
			int anios=Convert.ToInt32(ciclo.Ciclo.Substring(0, 4))-generacion;
			int semestre_actual=ciclo.Periodo=="AN" || ID_FACULTAD=="009" ? anios+1 : 2*anios+(ciclo.Periodo=="S2" || ciclo.Periodo=="VE" ? 2 : 1);

			DataTable existe=ejecutaConsulta(" SELECT clave_unica FROM dbo.AlumnosDatosFacultad WHERE" + LLAVE_DATOS, parametros(claveUnica, claveCarrera, clavePlanEstudios, generacion));

			string txt_consulta=existe.Rows.Count>0 ?
				" UPDATE dbo.AlumnosDatosFacultad SET semestre_actual = @semestre_actual, materias_aprobadas = @materias_aprobadas, " +
				"        materias_aprobadas_obligatorias = @materias_aprobadas_obligatorias, creditos_aprobados = @creditos_aprobados, " +
				"        creditos_optativos_pasados = @creditos_optativos_pasados, promedio = @promedio, promedio_certificado = @promedio_certificado, " +
				"        promedio_ponderado = @promedio_ponderado " +
				" WHERE" + LLAVE_DATOS :
				" INSERT INTO dbo.AlumnosDatosFacultad (clave_unica, clave_carrera, clave_plan_estudios, generacion, semestre_actual, materias_aprobadas, " +
				"        materias_aprobadas_obligatorias, creditos_aprobados, creditos_optativos_pasados, promedio, promedio_certificado, promedio_ponderado) " +
				" VALUES (@clave_unica, @clave_carrera, @clave_plan_estudios, @generacion, @semestre_actual, @materias_aprobadas, " +
				"        @materias_aprobadas_obligatorias, @creditos_aprobados, @creditos_optativos_pasados, @promedio, @promedio_certificado, @promedio_ponderado) ";

			ejecutaConsulta(txt_consulta, parametros(claveUnica, claveCarrera, clavePlanEstudios, generacion,
				new SqlParameter("@semestre_actual", semestre_actual), new SqlParameter("@materias_aprobadas", materias.Count),
				new SqlParameter("@materias_aprobadas_obligatorias", obligatorias), new SqlParameter("@creditos_aprobados", creditos),
				new SqlParameter("@creditos_optativos_pasados", creditos_optativos), new SqlParameter("@promedio", promedio),
				new SqlParameter("@promedio_certificado", promedio), new SqlParameter("@promedio_ponderado", promedio_ponderado)));

			return new AlumnoResult(promedio);
		}

		/// <summary>
		/// Mean of the student's kardex grades in ciclo, of the approved ones only when
		/// soloAprobadas is true. Throws when the period has no grades. The area is not used.
		/// </summary>
		public AlumnoResult CalculaPromedioxPeriodo(long claveUnica, string claveCarrera, short clavePlanEstudios, short generacion, short claveAreaEspecializacion, CicloEscolar ciclo, bool soloAprobadas)
		{
			DataTable calificaciones=ejecutaConsulta(
				" SELECT k.calificacion FROM dbo.Kardex k " +
				" WHERE" + LLAVE_KARDEX + "AND (k.clave_ciclo_escolar = @clave_ciclo_escolar) AND (k.periodo = @periodo) " +
				(soloAprobadas ? " AND (k.estado_materia = 'A') " : ""),
				parametros(claveUnica, claveCarrera, clavePlanEstudios, generacion, new SqlParameter("@clave_ciclo_escolar", ciclo.Ciclo), new SqlParameter("@periodo", ciclo.Periodo)));

			if (calificaciones.Rows.Count==0)
			{
				throw new Exception("No hay calificaciones del alumno en el periodo "+ciclo.Ciclo+" "+ciclo.Periodo);
			};

			decimal suma=0;
			foreach (DataRow fila in calificaciones.Rows)
			{
				suma+=Convert.ToDecimal(fila["calificacion"]);
			};

			return new AlumnoResult(redondea(suma/calificaciones.Rows.Count));
		}

		/// <summary>
		/// Two places, halves away from zero. Adding 0.00m keeps both places, so 8.5 gives 8.50
		/// like the stored averages.
		/// </summary>
		private decimal redondea(decimal valor)
		{
			return Math.Round(valor, 2, MidpointRounding.AwayFromZero)+0.00m;
		}

		/// <summary>
		/// The student's key parameters, fresh for each command, followed by otros.
		/// </summary>
		private SqlParameter[] parametros(long claveUnica, string claveCarrera, short clavePlanEstudios, short generacion, params SqlParameter[] otros)
		{
			ArrayList lista=new ArrayList();
			lista.Add(new SqlParameter("@clave_unica", claveUnica));
			lista.Add(new SqlParameter("@clave_carrera", claveCarrera ?? ""));
			lista.Add(new SqlParameter("@clave_plan_estudios", clavePlanEstudios));
			lista.Add(new SqlParameter("@generacion", generacion));
			lista.AddRange(otros);

			return (SqlParameter[])lista.ToArray(typeof(SqlParameter));
		}

		private DataTable ejecutaConsulta(string txt_consulta, params SqlParameter[] parametros)
		{
			return CiclosEscolaresFacade.ejecutaConsulta(CADENA_CONEXION, txt_consulta, parametros);
		}
	};
}
