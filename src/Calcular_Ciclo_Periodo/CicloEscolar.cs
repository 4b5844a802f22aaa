using System;

namespace Calcular_Ciclo_Periodo
{
	/// <summary>
	/// One period of dbo.CiclosEscolares: Ciclo is the cycle key ("2025-2026") and Periodo the
	/// period code (S1, S2 and AN are regular; IV is the winter course and VE the summer one).
	/// </summary>
	public class CicloEscolar
	{
		public string Ciclo { get; private set; }
		public string Periodo { get; private set; }
		public DateTime InicioCursos { get; private set; }

		public CicloEscolar(string ciclo, string periodo, DateTime inicioCursos)
		{
			Ciclo=ciclo;
			Periodo=periodo;
			InicioCursos=inicioCursos;
		}
	};

	/// <summary>
	/// The result of GetCicloEscolarActualYAnterior. CicloEscolarAnterior is null when no regular
	/// period started before the current one.
	/// </summary>
	public class CicloEscolarActualYAnterior
	{
		public CicloEscolar CicloEscolarActual { get; set; }
		public CicloEscolar CicloEscolarAnterior { get; set; }
	};
}
