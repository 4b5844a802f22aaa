namespace Constancias_SIAE_AlumnoInscrito.Properties
{
	/// <summary>
	/// Strongly typed access to the images in Resources.resx.
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan==null)
				{
					resourceMan=new global::System.Resources.ResourceManager("Constancias_SIAE_AlumnoInscrito.Properties.Resources", typeof(Resources).Assembly);
				};
				return resourceMan;
			}
		}

		internal static global::System.Drawing.Bitmap RELOJ
		{
			get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("RELOJ"); }
		}

		internal static global::System.Drawing.Bitmap descargar
		{
			get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("descargar"); }
		}
	}
}
