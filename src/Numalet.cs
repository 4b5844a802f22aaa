using System;

namespace Constancias_SIAE_AlumnoInscrito
{
	/// <summary>
	/// Spanish cardinal numbers in lower-case words with their accents: 16 gives "dieciséis",
	/// 101 "ciento uno", 1999 "mil novecientos noventa y nueve" and 2026 "dos mil veintiséis".
	/// </summary>
	public class Numalet
	{
		static readonly string[] UNIDADES={ "", "uno", "dos", "tres", "cuatro", "cinco", "seis", "siete", "ocho", "nueve",
			"diez", "once", "doce", "trece", "catorce", "quince", "dieciséis", "diecisiete", "dieciocho", "diecinueve",
			"veinte", "veintiuno", "veintidós", "veintitrés", "veinticuatro", "veinticinco", "veintiséis", "veintisiete", "veintiocho", "veintinueve" };
		static readonly string[] DECENAS={ "", "", "", "treinta", "cuarenta", "cincuenta", "sesenta", "setenta", "ochenta", "noventa" };
		static readonly string[] CENTENAS={ "", "ciento", "doscientos", "trescientos", "cuatrocientos", "quinientos", "seiscientos", "setecientos", "ochocientos", "novecientos" };

		/// <summary>
		/// When true, a final "uno" is shortened as before a noun: 1 gives "un", 21 "veintiún"
		/// and 31 "treinta y un".
		/// </summary>
		public bool ApocoparUnoParteEntera { get; set; }

		public string ToCustomCardinal(int numero)
		{
			string texto;

			if (numero==0)
			{
				texto="cero";
			}
			else if (numero<0)
			{
				texto="menos "+enLetras(-(long)numero);
			}
			else
			{
				texto=enLetras(numero);
			};

			return ApocoparUnoParteEntera ? apocopa(texto) : texto;
		}

		/// <summary>
		/// Words for a positive number; 0 gives "". Before "mil" and "millones" the last "uno" is
		/// always shortened: 21000 gives "veintiún mil".
		/// </summary>
		private string enLetras(long numero)
		{
			string texto;

			if (numero>=1000000)
			{
				texto=numero<2000000 ? "un millón" : apocopa(enLetras(numero/1000000))+" millones";
				texto+=" "+enLetras(numero%1000000);
			}
			else if (numero>=1000)
			{
				texto=numero<2000 ? "mil" : apocopa(enLetras(numero/1000))+" mil";
				texto+=" "+enLetras(numero%1000);
			}
			else if (numero==100)
			{
				texto="cien";
			}
			else
			{
				long resto=numero%100;
				texto=CENTENAS[numero/100];

				if (resto>=30)
				{
					texto+=" "+DECENAS[resto/10]+(resto%10>0 ? " y "+UNIDADES[resto%10] : "");
				}
				else
				{
					texto+=" "+UNIDADES[resto];
				};
			};

			return texto.Trim();
		}

		private string apocopa(string texto)
		{
			if (texto.EndsWith("veintiuno", StringComparison.Ordinal))
			{
				return texto.Substring(0, texto.Length-9)+"veintiún";
			}
			else if (texto.EndsWith("uno", StringComparison.Ordinal))
			{
				return texto.Substring(0, texto.Length-3)+"un";
			};

			return texto;
		}
	};
}
