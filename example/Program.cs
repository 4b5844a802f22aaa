using System;
using System.Windows.Forms;

using Constancias_SIAE_AlumnoInscrito;

namespace Ejemplo
{
	/// <summary>
	/// Does the calling program's part: opens FormAlumnoInscrito with the arguments of its
	/// constructor, in its order, taken from the command line (booleans as true/false).
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] a)
		{
			Application.EnableVisualStyles();
			Application.Run(new FormAlumnoInscrito(a[0], bool.Parse(a[1]), bool.Parse(a[2]), bool.Parse(a[3]), bool.Parse(a[4]),
				bool.Parse(a[5]), bool.Parse(a[6]), bool.Parse(a[7]), bool.Parse(a[8]), a[9], bool.Parse(a[10]),
				bool.Parse(a[11]), long.Parse(a[12]), a[13], a[14], short.Parse(a[15]), a[16], a[17], a[18],
				a[19], short.Parse(a[20])));
		}
	}
}
