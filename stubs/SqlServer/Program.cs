// SQL Server stand-in (a small TDS server that runs the project's T-SQL on PostgreSQL): settings, loading, listening.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace SqlServer
{
	/// <summary>
	/// Settings: SIAE_PUERTO (port on 127.0.0.1, default 14330), SIAE_PG (Npgsql connection string),
	/// SIAE_FECHA (yyyy-mm-dd: the date GETDATE() gives). "--cargar FILE..." first runs T-SQL files
	/// (batches separated by GO) on a clean schema dbo.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			string v(string n) => Environment.GetEnvironmentVariable(n) is { Length: > 0 } s ? s : null;
			int puerto = int.Parse(v("SIAE_PUERTO") ?? "14330");
			Ejecutor.Cadena = new NpgsqlConnectionStringBuilder(v("SIAE_PG") ?? "Host=127.0.0.1;Username=postgres;Database=postgres")
				{ SearchPath = "dbo,public" }.ConnectionString;
			if (v("SIAE_FECHA") is string f) Ejecutor.Fecha = DateTime.ParseExact(f, "yyyy-MM-dd", CultureInfo.InvariantCulture);
			bool cargar = args.Length > 0 && args[0] == "--cargar";
			using (var ex = new Ejecutor())
			{
				ex.Prepara(cargar);
				for (int i = 1; cargar && i < args.Length; i++)
					foreach (var lote in Regex.Split(File.ReadAllText(args[i]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
					{
						ex.W = new Salida();
						if (!ex.Lote(lote, new(StringComparer.OrdinalIgnoreCase), false))
						{
							Console.Error.WriteLine($"{args[i]}: {ex.UltimoError}");
							return 1;
						}
					}
			}
			var l = new TcpListener(IPAddress.Loopback, puerto);
			l.Start();
			Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{puerto}");
			while (true)
			{
				var c = l.AcceptTcpClient();
				new Thread(() => new Conexion(c).Atiende()) { IsBackground = true }.Start();
			}
		}
	}
}
