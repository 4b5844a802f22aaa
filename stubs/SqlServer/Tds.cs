// SQL Server stand-in (a small TDS server that runs the project's T-SQL on PostgreSQL): TDS 7.4 packets and tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using NpgsqlTypes;

namespace SqlServer
{
	/// <summary>A TDS TYPE_INFO (type code, length or maximum length, precision, scale) and a column name.</summary>
	class Col
	{
		public byte T, P, S;
		public int Len;
		public string Nombre;
		public Col(byte t, int len, byte p = 0, byte s = 0) { T = t; Len = len; P = p; S = s; }
		public bool Texto => T is 0xE7 or 0xEF or 0xA7 or 0xAF;
		/// <summary>This type if the stand-in can write it, otherwise NVARCHAR.</summary>
		public Col Escribible() => T is 0x26 or 0x68 or 0x6D or 0x6F or 0x6A or 0x6C || Texto ? this : new Col(0xE7, 8000);
	}

	/// <summary>A variable of a request: an RPC parameter, or a value that a SELECT @x = ... assigned.</summary>
	class Var
	{
		public string Nombre;
		public object V;
		public NpgsqlDbType? T;
		public Col C;
		public bool Salida;
		public int Ord;
	}

	/// <summary>The tokens of one answer (little-endian).</summary>
	class Salida : MemoryStream
	{
		public static readonly byte[] Colacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		public static Encoding Cp1252 => Encoding.GetEncoding(1252);
		static readonly DateTime Base = new(1900, 1, 1);
		/// <summary>Position of the status of the last DONE written, to clear its MORE bit at the end.</summary>
		public int UltimoDone = -1;

		public void B(params byte[] b) => Write(b);
		public void U16(int v) { WriteByte((byte)v); WriteByte((byte)(v >> 8)); }
		public void I32(int v) => Write(BitConverter.GetBytes(v));
		public void I64(long v) => Write(BitConverter.GetBytes(v));
		public void BVar(string s) { WriteByte((byte)s.Length); Write(Encoding.Unicode.GetBytes(s)); }
		public void USVar(string s) { U16(s.Length); Write(Encoding.Unicode.GetBytes(s)); }

		/// <summary>Starts a token with a 16-bit length; Cierra fills the length in.</summary>
		public int Abre(byte token) { WriteByte(token); U16(0); return (int)Position; }
		public void Cierra(int p) { int n = (int)Position - p; GetBuffer()[p - 2] = (byte)n; GetBuffer()[p - 1] = (byte)(n >> 8); }

		public void Done(byte token, int estado, int cmd, long filas) { WriteByte(token); UltimoDone = (int)Position; U16(estado); U16(cmd); I64(filas); }

		public void Error(int numero, string msg)
		{
			int p = Abre(0xAA);
			I32(numero); B(1, 16); USVar(msg); BVar("SIAE"); BVar(""); I32(1);
			Cierra(p);
			Done(0xFD, 2, 0, 0);
		}

		public void Tipo(Col c)
		{
			WriteByte(c.T);
			if (c.T is 0x6A or 0x6C) B(17, c.P, c.S);
			else if (c.Texto) { U16(c.Len); Write(Colacion); }
			else WriteByte((byte)c.Len);
		}

		public void Valor(Col c, object v)
		{
			if (c.Texto)
			{
				if (v == null) { if (c.Len == 0xFFFF) I64(-1); else U16(0xFFFF); return; }
				string s = v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				byte[] b = c.T is 0xE7 or 0xEF ? Encoding.Unicode.GetBytes(s) : Cp1252.GetBytes(s);
				if (c.Len != 0xFFFF) { U16(b.Length); Write(b); return; }
				I64(b.Length);
				if (b.Length > 0) { I32(b.Length); Write(b); }
				I32(0);
				return;
			}
			if (v == null) { WriteByte(0); return; }
			switch (c.T)
			{
				case 0x26: WriteByte((byte)c.Len); Write(BitConverter.GetBytes(Convert.ToInt64(v)), 0, c.Len); break;
				case 0x68: B(1, (byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
				case 0x6D:
					WriteByte((byte)c.Len);
					Write(c.Len == 4 ? BitConverter.GetBytes(Convert.ToSingle(v)) : BitConverter.GetBytes(Convert.ToDouble(v)));
					break;
				case 0x6F:
					var t = Convert.ToDateTime(v);
					WriteByte(8); I32((t.Date - Base).Days); I32((int)Math.Round((t - t.Date).Ticks * 3 / 100000.0));
					break;
				default:
					// NUMERICN/DECIMALN: sign and a 16-byte magnitude at the column's scale, rounded half away from zero.
					decimal x = Convert.ToDecimal(v);
					int[] g = decimal.GetBits(x);
					int sc = (g[3] >> 16) & 0xFF;
					var m = new BigInteger((uint)g[0]) | new BigInteger((uint)g[1]) << 32 | new BigInteger((uint)g[2]) << 64;
					m = sc > c.S ? (m + 5 * BigInteger.Pow(10, sc - c.S - 1)) / BigInteger.Pow(10, sc - c.S) : m * BigInteger.Pow(10, c.S - sc);
					var b = new byte[16];
					m.ToByteArray(true).Take(16).ToArray().CopyTo(b, 0);
					B(17, (byte)(x < 0 ? 0 : 1));
					Write(b);
					break;
			}
		}
	}

	/// <summary>One client connection: PRELOGIN, LOGIN7, SQL batches, RPCs and attentions.</summary>
	class Conexion
	{
		static readonly byte[] Prelogin = { 0, 0, 0x0B, 0, 6, 1, 0, 0x11, 0, 1, 0xFF, 0x0D, 0, 0x10, 0, 0, 0, 2 };
		readonly TcpClient cli;
		readonly NetworkStream s;
		Ejecutor ex;
		byte num;

		public Conexion(TcpClient c) { cli = c; s = c.GetStream(); }

		public void Atiende()
		{
			try
			{
				while (true)
				{
					byte tipo = Lee(out byte[] d);
					var w = new Salida();
					try
					{
						if (tipo == 0x12) w.Write(Prelogin);
						else if (tipo == 0x10) { if (!Login(w)) { Envia(w); return; } }
						else if (tipo == 0x01) Lote(w, d);
						else if (tipo == 0x03) Rpc(w, d);
						else w.Done(0xFD, tipo == 6 ? 0x20 : 0, 0, 0);
					}
					catch (Exception e) when (e is not IOException)
					{
						Console.Error.WriteLine("error: " + e);
						w = new Salida();
						// Every failure is reported as error 50000 with the exception's message.
						// It does not carry the number and state SQL Server would give for that
						// error.
						w.Error(50000, e.Message);
					}
					Envia(w);
				}
			}
			catch (Exception e) when (e is IOException or EndOfStreamException or SocketException or ObjectDisposedException) { }
			finally
			{
				ex?.Dispose();
				cli.Close();
			}
		}

		byte Lee(out byte[] d)
		{
			var m = new MemoryStream();
			var h = new byte[8];
			do
			{
				s.ReadExactly(h);
				var b = new byte[(h[2] << 8 | h[3]) - 8];
				s.ReadExactly(b);
				m.Write(b);
			}
			while ((h[1] & 1) == 0);
			d = m.ToArray();
			return h[0];
		}

		void Envia(Salida w)
		{
			byte[] b = w.ToArray();
			int p = 0;
			do
			{
				int n = Math.Min(b.Length - p, 8000 - 8);
				s.Write(new byte[] { 4, (byte)(p + n == b.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++num, 0 });
				s.Write(b, p, n);
				p += n;
			}
			while (p < b.Length);
		}

		/// <summary>
		/// Any LOGIN7 is accepted, since the packet's user, password and database are never read.
		/// Login fails only when Ejecutor's constructor throws. SQL Server checks the credentials
		/// and answers a bad login with error 18456.
		/// </summary>
		bool Login(Salida w)
		{
			try { ex = new Ejecutor(); }
			catch (Exception e) { w.Error(18456, "Login failed: " + e.Message); return false; }
			int p = w.Abre(0xE3); w.B(7, 5); w.Write(Salida.Colacion); w.WriteByte(0); w.Cierra(p);
			p = w.Abre(0xE3); w.WriteByte(4); w.BVar("8000"); w.BVar("4096"); w.Cierra(p);
			p = w.Abre(0xAD); w.B(1, 0x74, 0, 0, 4); w.BVar("Microsoft SQL Server"); w.B(0x0D, 0, 0x10, 0); w.Cierra(p);
			w.Done(0xFD, 0, 0, 0);
			return true;
		}

		/// <summary>Ends an answer: the last DONE loses its MORE bit, or an empty DONE is added.</summary>
		static void Fin(Salida w)
		{
			if (w.UltimoDone < 0) w.Done(0xFD, 0, 0, 0);
			else w.GetBuffer()[w.UltimoDone] &= 0xFE;
		}

		void Lote(Salida w, byte[] d)
		{
			int h = BitConverter.ToInt32(d, 0);
			ex.W = w;
			if (ex.Lote(Encoding.Unicode.GetString(d, h, d.Length - h), new(StringComparer.OrdinalIgnoreCase), false)) Fin(w);
		}

		/// <summary>sp_executesql (statement, declarations, values) or a stored procedure by name; output
		/// parameters come back as RETURNVALUE, named and typed as the client sent them.</summary>
		void Rpc(Salida w, byte[] d)
		{
			int p = BitConverter.ToInt32(d, 0), n = U16(d, ref p);
			string nombre;
			// Only procedure id 10, sp_executesql, is recognised; any other id becomes the name
			// "?". SQL Server also runs its other special procedures by id, such as sp_prepare and
			// sp_execute.
			if (n == 0xFFFF) nombre = U16(d, ref p) == 10 ? "sp_executesql" : "?";
			else { nombre = Encoding.Unicode.GetString(d, p, n * 2); p += n * 2; }
			p += 2;
			var lista = new List<Var>();
			while (p < d.Length && d[p] is not (0x80 or 0xFF))
			{
				var v = new Var { Ord = lista.Count };
				n = d[p++];
				v.Nombre = Encoding.Unicode.GetString(d, p, n * 2);
				p += n * 2;
				v.Salida = (d[p++] & 1) != 0;
				v.C = LeeTipo(d, ref p);
				v.V = LeeValor(d, ref p, v.C);
				v.T = TipoPg(v.C);
				lista.Add(v);
			}
			bool sp = nombre.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase);
			string sql = sp ? (string)lista[0].V : Ejecutor.Cuerpo(nombre);
			if (sql == null) { w.Error(2812, $"Could not find stored procedure '{nombre}'."); return; }
			var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
			foreach (var v in lista.Skip(sp ? 2 : 0)) vars[v.Nombre] = v;
			ex.W = w;
			if (!ex.Lote(sql, vars, true)) return;
			w.WriteByte(0x79);
			w.I32(0);
			foreach (var v in lista.Where(v => v.Salida))
			{
				var c = v.C.Escribible();
				w.WriteByte(0xAC); w.U16(v.Ord); w.BVar(v.Nombre); w.WriteByte(1); w.I32(0); w.U16(9);
				w.Tipo(c);
				w.Valor(c, v.V);
			}
			w.Done(0xFE, 0, 0, 0);
		}

		static int U16(byte[] d, ref int p) { p += 2; return d[p - 2] | d[p - 1] << 8; }
		static int I32(byte[] d, ref int p) { p += 4; return BitConverter.ToInt32(d, p - 4); }

		static Col LeeTipo(byte[] d, ref int p)
		{
			byte t = d[p++];
			switch (t)
			{
				case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24: return new Col(t, d[p++]);
				case 0x6A: case 0x6C: p += 3; return new Col(t, d[p - 3], d[p - 2], d[p - 1]);
				case 0xE7: case 0xEF: case 0xA7: case 0xAF: { var c = new Col(t, U16(d, ref p)); p += 5; return c; }
				case 0xA5: case 0xAD: return new Col(t, U16(d, ref p));
				case 0x63: case 0x23: { var c = new Col(t, I32(d, ref p)); p += 5; return c; }
				case 0x22: return new Col(t, I32(d, ref p));
				case 0x28: return new Col(t, 3);
				case 0x29: case 0x2A: case 0x2B: return new Col(t, 0, 0, d[p++]);
			}
			// Types not listed fail here with NotSupportedException, for example xml, sql_variant
			// or table-valued parameters, while SQL Server accepts them.
			throw new NotSupportedException($"TDS type 0x{t:X2}");
		}

		static object LeeValor(byte[] d, ref int p, Col c)
		{
			byte[] b;
			if (c.T is 0x63 or 0x23 or 0x22)
			{
				int n = I32(d, ref p);
				if (n < 0) return null;
				b = d[p..(p += n)];
			}
			else if (c.Texto || c.T is 0xA5 or 0xAD)
			{
				if (c.Len == 0xFFFF)
				{
					// PLP: total length, then chunks until a zero-length one.
					if (BitConverter.ToInt64(d, p) == -1) { p += 8; return null; }
					var m = new MemoryStream();
					for (p += 8; ;) { int n = I32(d, ref p); if (n == 0) break; m.Write(d, p, n); p += n; }
					b = m.ToArray();
				}
				else
				{
					int n = U16(d, ref p);
					if (n == 0xFFFF) return null;
					b = d[p..(p += n)];
				}
			}
			else
			{
				int n = d[p++];
				if (n == 0) return null;
				b = d[p..(p += n)];
			}
			switch (c.T)
			{
				case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(b).TrimEnd(c.T == 0xEF ? ' ' : '\0');
				case 0xA7: case 0xAF: case 0x23: return Salida.Cp1252.GetString(b).TrimEnd(c.T == 0xAF ? ' ' : '\0');
				case 0xA5: case 0xAD: case 0x22: return b;
				case 0x26: return b.Length switch { 1 => (short)b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
				case 0x68: return b[0] != 0;
				case 0x6D: return b.Length == 4 ? (double)BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
				case 0x6A: case 0x6C:
					var g = new byte[16];
					Array.Copy(b, 1, g, 0, b.Length - 1);
					return new decimal(BitConverter.ToInt32(g, 0), BitConverter.ToInt32(g, 4), BitConverter.ToInt32(g, 8), b[0] == 0, c.S);
				case 0x6E: return (b.Length == 4 ? BitConverter.ToInt32(b) : (long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m;
				case 0x6F:
					return b.Length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
						: new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * 100000.0 / 3));
				case 0x24: return new Guid(b);
			}
			// DATE, TIME, DATETIME2, DATETIMEOFFSET: time in units of 10^-scale s, then days since 0001-01-01.
			int tl = c.T == 0x28 ? 0 : c.S <= 2 ? 3 : c.S <= 4 ? 4 : 5;
			long u = 0;
			for (int i = tl - 1; i >= 0; i--) u = u << 8 | b[i];
			var hora = TimeSpan.FromTicks(u * (long)Math.Pow(10, 7 - c.S));
			if (c.T == 0x29) return hora;
			return new DateTime(1, 1, 1).AddDays(b[tl] | b[tl + 1] << 8 | b[tl + 2] << 16) + hora;
		}

		static NpgsqlDbType TipoPg(Col c) => c.T switch
		{
			0x26 => c.Len switch { 1 or 2 => NpgsqlDbType.Smallint, 4 => NpgsqlDbType.Integer, _ => NpgsqlDbType.Bigint },
			0x68 => NpgsqlDbType.Boolean,
			0x6D => NpgsqlDbType.Double,
			0x6A or 0x6C or 0x6E => NpgsqlDbType.Numeric,
			0x6F or 0x2A or 0x2B => NpgsqlDbType.Timestamp,
			0x28 => NpgsqlDbType.Date,
			0x29 => NpgsqlDbType.Time,
			0x24 => NpgsqlDbType.Uuid,
			0xA5 or 0xAD or 0x22 => NpgsqlDbType.Bytea,
			// Strings go as untyped literals, so PostgreSQL converts them as SQL Server would.
			_ => NpgsqlDbType.Unknown,
		};
	}
}
