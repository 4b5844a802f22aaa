// SQL Server stand-in (a small TDS server that runs the project's T-SQL on PostgreSQL): runs statements, writes results.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServer
{
	/// <summary>A PostgreSQL session that runs T-SQL batches and writes their answers as TDS tokens into W.</summary>
	class Ejecutor : IDisposable
	{
		/// <summary>The Npgsql connection string (setting SIAE_PG, with search path dbo).</summary>
		public static string Cadena;
		/// <summary>The date GETDATE() gives (setting SIAE_FECHA), with the machine's time of day; null: the machine's clock.</summary>
		public static DateTime? Fecha;
		/// <summary>Stored procedure bodies by name (without schema), kept from their CREATE PROCEDURE.</summary>
		static readonly ConcurrentDictionary<string, string> Procs = new(StringComparer.OrdinalIgnoreCase);

		/// <summary>What the stand-in needs in the database: schema dbo, '+' between strings, bit = int, and
		/// int into a bit (boolean) column.</summary>
		static readonly string[] Preparacion =
		{
			"CREATE SCHEMA IF NOT EXISTS dbo",
			"CREATE OR REPLACE FUNCTION dbo.tsql_concatena(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1 || $2'",
			"CREATE OPERATOR dbo.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = dbo.tsql_concatena)",
			"CREATE OR REPLACE FUNCTION dbo.tsql_igual(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = ($2 <> 0)'",
			"CREATE OPERATOR dbo.= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = dbo.tsql_igual)",
			"CREATE OR REPLACE FUNCTION dbo.tsql_distinto(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> ($2 <> 0)'",
			"CREATE OPERATOR dbo.<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = dbo.tsql_distinto)",
			"UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype",
		};

		readonly NpgsqlConnection pg;
		public Salida W = new();
		public string UltimoError;

		public Ejecutor()
		{
			pg = new NpgsqlConnection(Cadena);
			pg.Open();
		}

		public void Dispose() => pg.Dispose();

		/// <summary>Prepares the database; when loading, first drops what an earlier load left in dbo.</summary>
		public void Prepara(bool limpia)
		{
			foreach (var s in (limpia ? new[] { "DROP SCHEMA IF EXISTS dbo CASCADE" } : new string[0]).Concat(Preparacion))
				try { new NpgsqlCommand(s, pg).ExecuteNonQuery(); }
				catch (PostgresException e) { if (e.SqlState is not ("42723" or "42710")) Console.Error.WriteLine("warning: " + e.MessageText); }
		}

		public static string Cuerpo(string nombre) =>
			Procs.TryGetValue(nombre.Split('.')[^1].Trim('[', ']'), out var c) ? c : null;

		static string Ahora()
		{
			var n = DateTime.Now;
			if (Fecha != null) n = Fecha.Value + n.TimeOfDay;
			return "TIMESTAMP '" + n.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
		}

		/// <summary>Runs a batch (or a procedure body: rpc gives DONEINPROC tokens). On an error writes ERROR and
		/// a final DONE and returns false.</summary>
		public bool Lote(string sql, Dictionary<string, Var> vars, bool rpc)
		{
			string texto = sql;
			try
			{
				var pr = Traductor.Procedimiento(sql);
				if (pr != null) { Procs[pr.Value.Item1] = pr.Value.Item2; return true; }
				foreach (var s in Traductor.Traduce(sql, Ahora()))
				{
					texto = s.Sql;
					Ejecuta(s, vars, rpc);
				}
				return true;
			}
			catch (Exception e)
			{
				var p = e as PostgresException;
				int num = p?.SqlState switch { "42P01" => 208, "42703" => 207, "42601" => 102, "23505" => 2627, "42883" => 402, "22P02" => 245, _ => 50000 };
				UltimoError = p?.MessageText ?? e.Message;
				Console.Error.WriteLine($"error {num}: {UltimoError}\n  {texto}");
				W.Error(num, UltimoError);
				return false;
			}
		}

		void Ejecuta(Sentencia s, Dictionary<string, Var> vars, bool rpc)
		{
			using var cmd = new NpgsqlCommand(s.Sql, pg);
			foreach (var n in s.Params)
			{
				if (!vars.TryGetValue(n, out var v)) throw new InvalidOperationException($"Must declare the scalar variable \"{n}\".");
				var p = new NpgsqlParameter { Value = v.V ?? DBNull.Value };
				if (v.T != null) p.NpgsqlDbType = v.T.Value;
				cmd.Parameters.Add(p);
			}
			using var r = cmd.ExecuteReader();
			if (s.Asigna.Count > 0)
			{
				if (r.Read())
					for (int i = 0; i < s.Asigna.Count && i < r.FieldCount; i++)
					{
						if (!vars.TryGetValue(s.Asigna[i], out var v)) vars[s.Asigna[i]] = v = new Var { Nombre = s.Asigna[i] };
						v.V = r.IsDBNull(i) ? null : r.GetValue(i);
						v.T = null;
					}
				return;
			}
			byte tok = rpc ? (byte)0xFF : (byte)0xFD;
			if (r.FieldCount == 0)
			{
				int n = r.RecordsAffected;
				W.Done(tok, n >= 0 ? 0x11 : 1, 0, Math.Max(n, 0));
				return;
			}
			var filas = new List<object[]>();
			while (r.Read())
			{
				var f = new object[r.FieldCount];
				r.GetValues(f);
				for (int i = 0; i < f.Length; i++) if (f[i] is DBNull) f[i] = null;
				filas.Add(f);
			}
			var cols = Enumerable.Range(0, r.FieldCount).Select(i => Columna(r, i, filas, s)).ToArray();
			W.WriteByte(0x81);
			W.U16(cols.Length);
			foreach (var c in cols)
			{
				W.I32(0); W.U16(9); W.Tipo(c); W.BVar(c.Nombre);
			}
			foreach (var f in filas)
			{
				W.WriteByte(0xD1);
				for (int i = 0; i < cols.Length; i++) W.Valor(cols[i], f[i]);
			}
			W.Done(tok, 0x11, 0xC1, filas.Count);
		}

		/// <summary>The TDS type of a result column, from its PostgreSQL type (and, where that is open, its values).</summary>
		static Col Columna(NpgsqlDataReader r, int i, List<object[]> filas, Sentencia s)
		{
			Type t = r.GetFieldType(i);
			Col c;
			if (t == typeof(bool)) c = new Col(0x68, 1);
			else if (t == typeof(short) || t == typeof(byte)) c = new Col(0x26, 2);
			else if (t == typeof(int)) c = new Col(0x26, 4);
			// bigint comes from COUNT and SUM, which give int in SQL Server.
			else if (t == typeof(long)) c = new Col(0x26, filas.All(f => f[i] is null or (long and >= int.MinValue and <= int.MaxValue)) ? 4 : 8);
			else if (t == typeof(double) || t == typeof(float)) c = new Col(0x6D, 8);
			else if (t == typeof(DateTime)) c = new Col(0x6F, 8);
			else if (t == typeof(decimal))
			{
				// numeric(p,s) keeps its precision and scale; an open numeric (AVG, a division) gets the scale
				// of its values, at most 6, as SQL Server's AVG of a decimal.
				var m = Regex.Match(r.GetDataTypeName(i), @"\((\d+),(\d+)\)");
				c = m.Success ? new Col(0x6C, 17, byte.Parse(m.Groups[1].Value), byte.Parse(m.Groups[2].Value))
					: new Col(0x6C, 17, 38, (byte)filas.Select(f => f[i] is decimal x ? Math.Min(6, (decimal.GetBits(x)[3] >> 16) & 0xFF) : 0).DefaultIfEmpty(0).Max());
			}
			else c = new Col(0xE7, filas.Any(f => f[i] is string x && x.Length > 4000) ? 0xFFFF : 8000);
			string n = r.GetName(i);
			c.Nombre = n == "?column?" ? "" : s.Nombres.TryGetValue(n, out var o) || Traductor.Todos.TryGetValue(n, out o) ? o : n;
			return c;
		}
	}
}
