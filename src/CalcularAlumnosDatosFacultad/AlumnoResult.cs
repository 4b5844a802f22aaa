/*
 * Holds one student's general average in three nested read-only objects; the AlumnoResult
 * constructor builds the whole chain from that single decimal.
 */
namespace CalcularAlumnosDatosFacultad
{
	/// <summary>
	/// What a calculation returns for one student: the form reads
	/// PromediosAlumno.General.Resultado.
	/// </summary>
	public class AlumnoResult
	{
		public PromediosAlumno PromediosAlumno { get; private set; }

		public AlumnoResult(decimal promedioGeneral)
		{
			PromediosAlumno=new PromediosAlumno(promedioGeneral);
		}
	};

	public class PromediosAlumno
	{
		public Promedio General { get; private set; }

		public PromediosAlumno(decimal promedioGeneral)
		{
			General=new Promedio(promedioGeneral);
		}
	};

	public class Promedio
	{
		public decimal Resultado { get; private set; }

		/// <summary>
		/// Resultado is set only here and stored as given, with no rounding or range check.
		/// </summary>
		public Promedio(decimal resultado)
		{
			Resultado=resultado;
		}
	};
}
