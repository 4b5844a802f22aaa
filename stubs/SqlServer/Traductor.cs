// SQL Server stand-in (a small TDS server that runs the project's T-SQL on PostgreSQL): T-SQL to PostgreSQL.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServer
{
	/// <summary>A token: K is 'i' identifier, 'q' quoted identifier, 's' string, 'p' @variable, 'w' space, 'o' other.</summary>
	record Tok(char K, string S)
	{
		public string L => S.ToLowerInvariant();
	}

	/// <summary>One PostgreSQL statement: its text, the variables behind $1, $2..., the variables a
	/// SELECT @x = ... assigns (one per column, in order) and the identifiers as the T-SQL wrote them.</summary>
	class Sentencia
	{
		public string Sql;
		public List<string> Params = new();
		public List<string> Asigna = new();
		public Dictionary<string, string> Nombres = new();
	}

	static class Traductor
	{
		/// <summary>Every identifier seen, by its lower-case form, as first written (for SELECT * column names).</summary>
		public static readonly ConcurrentDictionary<string, string> Todos = new();

		static readonly Dictionary<string, string> Tipos = new()
		{
			["datetime"] = "timestamp", ["datetime2"] = "timestamp", ["smalldatetime"] = "timestamp", ["bit"] = "boolean",
			["tinyint"] = "smallint", ["nvarchar"] = "varchar", ["nchar"] = "char", ["ntext"] = "text",
			["money"] = "numeric(19,4)", ["float"] = "float8", ["uniqueidentifier"] = "uuid",
		};
		static readonly Dictionary<string, string> Estilos = new()
		{
			["103"] = "DD/MM/YYYY", ["111"] = "YYYY/MM/DD", ["112"] = "YYYYMMDD", ["120"] = "YYYY-MM-DD HH24:MI:SS", ["108"] = "HH24:MI:SS",
		};

		public static List<Tok> Lexico(string s)
		{
			var l = new List<Tok>();
			for (int i = 0, j; i < s.Length; i = j)
			{
				char c = s[i], d = i + 1 < s.Length ? s[i + 1] : '\0';
				j = i + 1;
				bool id(int k) => k < s.Length && (char.IsLetterOrDigit(s[k]) || s[k] is '_' or '@' or '$' or '#');
				if (char.IsWhiteSpace(c) || c == '-' && d == '-' || c == '/' && d == '*')
				{
					if (c == '-') { j = s.IndexOf('\n', i); if (j < 0) j = s.Length; }
					else if (c == '/') { j = s.IndexOf("*/", i + 2); j = j < 0 ? s.Length : j + 2; }
					else while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
					if (l.Count == 0 || l[^1].K != 'w') l.Add(new Tok('w', " "));
					continue;
				}
				if (c == '\'' || c is 'N' or 'n' && d == '\'')
				{
					int a = c == '\'' ? i : i + 1;
					for (j = a + 1; j < s.Length; j++)
						if (s[j] == '\'') { if (j + 1 < s.Length && s[j + 1] == '\'') j++; else break; }
					j = Math.Min(j + 1, s.Length);
					l.Add(new Tok('s', s[a..j]));
				}
				else if (c == '[')
				{
					j = s.IndexOf(']', i);
					if (j < 0) j = s.Length;
					string n = s[(i + 1)..j++];
					l.Add(n.All(x => char.IsLetterOrDigit(x) || x == '_') ? new Tok('i', n) : new Tok('q', "\"" + n + "\""));
				}
				else if (c == '"') { j = s.IndexOf('"', i + 1) + 1; if (j == 0) j = s.Length; l.Add(new Tok('q', s[i..j])); }
				else if (c == '@' || char.IsLetter(c) || c == '_')
				{
					while (id(j)) j++;
					l.Add(new Tok(c == '@' ? 'p' : 'i', s[i..j]));
				}
				else if (char.IsDigit(c))
				{
					while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
					l.Add(new Tok('n', s[i..j]));
				}
				else
				{
					if (c is '<' or '>' or '!' && d is '=' or '>') j++;
					l.Add(new Tok('o', s[i..j]));
				}
			}
			return l;
		}

		/// <summary>Splits a batch at top-level semicolons and translates each statement. SET NOCOUNT and
		/// the like give nothing; SET @x = ... becomes an assigning SELECT.</summary>
		public static List<Sentencia> Traduce(string sql, string ahora)
		{
			var t = Lexico(sql);
			var r = new List<Sentencia>();
			for (int i = 0, a = 0, d = 0; i <= t.Count; i++)
			{
				if (i < t.Count)
				{
					// A batch is split only at top-level semicolons. SQL Server also separates
					// statements written one after another without them, but here those stay one
					// statement.
					if (t[i].S == "(") d++;
					else if (t[i].S == ")") d--;
					if (t[i].S != ";" || d != 0) continue;
				}
				var s = t.GetRange(a, i - a).SkipWhile(k => k.K == 'w').ToList();
				a = i + 1;
				if (s.Count == 0) continue;
				string p = s[0].L;
				if (p == "set" && s.Count > 2 && s[2].K == 'p') s[0] = new Tok('i', "SELECT");
				else if (p is "set" or "use" or "print" or "declare" or "go") continue;
				r.Add(new Tr(s, ahora).Hecha());
			}
			return r;
		}

		/// <summary>For CREATE [OR ALTER] PROCEDURE: the procedure's name (without schema) and its body
		/// without the outer BEGIN ... END. Otherwise null.</summary>
		public static (string, string)? Procedimiento(string sql)
		{
			var t = Lexico(sql);
			var s = Enumerable.Range(0, t.Count).Where(i => t[i].K != 'w').ToList();
			int j = s.Count > 3 && t[s[0]].L == "create" && t[s[1]].L == "or" ? 2 : 0;
			if (s.Count < 4 || t[s[j]].L is not ("create" or "alter") || t[s[j + 1]].L is not ("proc" or "procedure")) return null;
			j += 2;
			while (j + 2 < s.Count && t[s[j + 1]].S == ".") j += 2;
			string nombre = t[s[j]].S;
			while (j < s.Count && t[s[j]].L != "as") j++;
			int a = j + 1, b = s.Count - 1;
			if (a > b) return null;
			if (t[s[a]].L == "begin" && t[s[b]].L == "end") { a++; b--; }
			return (nombre, string.Concat(t.Skip(s[a]).Take(s[b] - s[a] + 1).Select(k => k.S)));
		}

		/// <summary>Translation of one statement.</summary>
		class Tr
		{
			readonly List<Tok> t;
			readonly string ahora;
			readonly Sentencia st = new();
			StringBuilder o = new();

			public Tr(List<Tok> t, string ahora) { this.t = t; this.ahora = ahora; }

			public Sentencia Hecha()
			{
				Ambito(0, t.Count);
				st.Sql = o.ToString().Trim();
				return st;
			}

			int Sig(int i) { do i++; while (i < t.Count && t[i].K == 'w'); return i; }
			string Ant(int i) { do i--; while (i >= 0 && t[i].K == 'w'); return i < 0 ? "" : t[i].L; }
			bool Es(int i, string s) => i < t.Count && t[i].S == s;
			int Cierra(int i)
			{
				for (int d = 0; i < t.Count; i++)
					if (t[i].S == "(") d++;
					else if (t[i].S == ")" && --d == 0) return i;
				return t.Count;
			}
			List<(int, int)> Args(int a, int b)
			{
				var r = new List<(int, int)>();
				for (int i = a, d = 0; i <= b; i++)
				{
					if (i == b || t[i].S == "," && d == 0) { r.Add((a, i)); a = i + 1; }
					else if (t[i].S == "(") d++;
					else if (t[i].S == ")") d--;
				}
				return r;
			}
			string Sub((int a, int b) r)
			{
				var g = o;
				o = new StringBuilder();
				Ambito(r.a, r.b);
				var s = o.ToString().Trim();
				o = g;
				return s;
			}

			/// <summary>Writes tokens [a, b): a parenthesis level. A TOP n found here becomes LIMIT n at its end.</summary>
			void Ambito(int a, int b)
			{
				string limite = null;
				for (int i = a; i < b; i++)
				{
					Tok k = t[i];
					string l = k.L;
					int n = Sig(i);
					if (k.S == "(")
					{
						int c = Cierra(i);
						o.Append('(');
						Ambito(i + 1, Math.Min(c, b));
						o.Append(')');
						i = c;
						continue;
					}
					if (k.K == 'p')
					{
						if (Es(n, "=") && Ant(i) is "select" or ",")
						{
							st.Asigna.Add(k.S);
							i = n;
							continue;
						}
						int x = st.Params.FindIndex(v => string.Equals(v, k.S, StringComparison.OrdinalIgnoreCase));
						if (x < 0) { st.Params.Add(k.S); x = st.Params.Count - 1; }
						o.Append('$').Append(x + 1);
						continue;
					}
					if (k.K != 'i') { o.Append(k.S); continue; }
					if (Ant(i) == "as") st.Nombres[l] = k.S;
					else st.Nombres.TryAdd(l, k.S);
					Todos.TryAdd(l, k.S);
					bool llamada = Es(n, "(");
					if (Es(i + 1, ".") && i + 3 < t.Count && t[i + 2].L == "dbo" && Es(i + 3, ".")) { i += 3; continue; }
					if (l == "dbo" && Es(i + 1, ".")) { i++; continue; }
					if (l == "getdate" && llamada) { o.Append(ahora); i = Cierra(n); continue; }
					if (l == "isnull" && llamada) { o.Append("COALESCE"); continue; }
					if (llamada && l is "convert" or "charindex" or "len")
					{
						int c = Cierra(n);
						var g = Args(n + 1, c);
						if (l == "charindex") o.Append($"strpos({Sub(g[1])}, {Sub(g[0])})");
						else if (l == "len") o.Append($"length(rtrim(CAST({Sub(g[0])} AS text)))");
						else
						{
							string tipo = Sub(g[0]), e = Sub(g[1]);
							// Only styles 103, 111, 112, 120 and 108 are known. For any other
							// style, CONVERT becomes a plain CAST that ignores the style, whereas
							// SQL Server formats by it.
							if (g.Count < 3 || !Estilos.TryGetValue(Sub(g[2]), out var f)) o.Append($"CAST({e} AS {tipo})");
							else if (tipo.StartsWith("timestamp") || tipo.StartsWith("date")) o.Append($"CAST(to_timestamp({e}, '{f}') AS timestamp)");
							else o.Append($"to_char({e}, '{f}')");
						}
						i = c;
						continue;
					}
					if (l == "top" && Ant(i) is "select" or "distinct" or "all")
					{
						int c = n;
						string v = Es(n, "(") ? Sub((n + 1, c = Cierra(n))) : Sub((n, n + 1));
						// With PERCENT, the keyword is skipped and no LIMIT is written, so every
						// row comes back. SQL Server returns only that percentage of the rows.
						if (Sig(c) < b && t[Sig(c)].L == "percent") c = Sig(c);
						else limite = v;
						i = c;
						continue;
					}
					if (l is "varchar" or "nvarchar" && llamada && Sig(n) < t.Count && t[Sig(n)].L == "max") { o.Append("text"); i = Cierra(n); continue; }
					o.Append(Tipos.TryGetValue(l, out var pg) ? pg : k.S);
				}
				if (limite != null) o.Append(" LIMIT ").Append(limite);
			}
		}
	}
}
