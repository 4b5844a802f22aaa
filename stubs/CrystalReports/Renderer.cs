// Plain stand-in for the Crystal Reports runtime: renders a report as lines of text, running subreport queries.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace CrystalDecisions.CrystalReports.Engine
{
	internal static class Renderer
	{
		/// <summary>Text lines longer than this are wrapped at a space (column lines and query rows are not).</summary>
		internal const int Width = 100;

		/// <summary>{@PARAMETER} or {column}, with an optional width: negative pads on the right, positive on the left.</summary>
		static readonly Regex Field = new Regex(@"\{(@?\w+)(?:,(-?\d+))?\}");

		internal static void Render(ReportDocument report, List<string> output)
		{
			Func<string, string> parameter = key => Value(report, key, null);
			foreach (Section section in report.ReportDefinition.Sections.List)
			{
				if (section.SectionFormat.EnableSuppress)
					continue;
				foreach (object item in section.Items)
				{
					var text = item as TextObject;
					var slot = item as Slot;
					if (text != null)
						foreach (string line in Lines(text.Text))
							AddLine(line, parameter, output);
					else if (slot == null)
						AddLine((string)item, parameter, output);
					else if (slot.Rows)
						AddRows(report, slot.Text, output);
					else
						Render(report.Subreports.Get(slot.Text), output);
				}
			}
		}

		/// <summary>A parameter's value ("@name") or a column's ("name"), as text; null when there is none.</summary>
		static string Value(ReportDocument report, string key, Dictionary<string, object> row)
		{
			object value;
			if (!(key.StartsWith("@") ? report.Parameters : row ?? new Dictionary<string, object>()).TryGetValue(key, out value))
				return null;
			if (value == null || value is DBNull)
				return "";
			var formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
		}

		static string[] Lines(string text)
		{
			return (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		}

		/// <summary>
		/// Fills a line's fields. When some value has several lines, the line is printed once per value line with
		/// every field padded to its widest line, so values set side by side stand as columns. A field without a
		/// value is left as written.
		/// </summary>
		static void AddLine(string template, Func<string, string> lookup, List<string> output, bool wrap = true)
		{
			MatchCollection fields = Field.Matches(template);
			var values = new string[fields.Count][];
			int rows = 1;
			for (int i = 0; i < fields.Count; i++)
			{
				string value = lookup(fields[i].Groups[1].Value);
				values[i] = value == null ? new[] { fields[i].Value } : Lines(value);
				rows = Math.Max(rows, values[i].Length);
			}
			for (int r = 0; r < rows; r++)
			{
				var line = new StringBuilder();
				int position = 0;
				for (int i = 0; i < fields.Count; i++)
				{
					Match field = fields[i];
					string literal = template.Substring(position, field.Index - position);
					line.Append(r == 0 ? literal : new string(' ', literal.Length));
					int align = field.Groups[2].Success ? int.Parse(field.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
					int width = Math.Abs(align);
					if (rows > 1)
						foreach (string v in values[i])
							width = Math.Max(width, v.Length);
					string cell = r < values[i].Length ? values[i][r] : "";
					line.Append(align > 0 ? cell.PadLeft(width) : cell.PadRight(width));
					position = field.Index + field.Length;
				}
				line.Append(r == 0 ? template.Substring(position) : "");
				if (rows > 1 || !wrap)
					output.Add(line.ToString().TrimEnd());
				else
					Wrap(line.ToString().TrimEnd(), output);
			}
		}

		static void Wrap(string line, List<string> output)
		{
			while (line.Length > Width)
			{
				int cut = line.LastIndexOf(' ', Width);
				if (cut <= 0)
					cut = Width;
				output.Add(line.Substring(0, cut).TrimEnd());
				line = line.Substring(cut).TrimStart();
			}
			output.Add(line);
		}

		/// <summary>
		/// Runs the report's query on the server and database applied to its first table, with the layout's login
		/// and the report's parameters that the query names; prints the template once per row. A failure prints
		/// one line with its message.
		/// </summary>
		static void AddRows(ReportDocument report, string template, List<string> output)
		{
			if (string.IsNullOrEmpty(report.Query))
				return;
			try
			{
				var builder = new SqlConnectionStringBuilder(report.Login);
				if (report.Database.Tables.Count > 0)
				{
					builder.DataSource = report.Database.Tables[0].Info.ConnectionInfo.ServerName;
					builder.InitialCatalog = report.Database.Tables[0].Info.ConnectionInfo.DatabaseName;
				}
				using (var connection = new SqlConnection(builder.ConnectionString))
				using (var command = new SqlCommand(report.Query, connection))
				{
					foreach (KeyValuePair<string, object> p in report.Parameters)
						if (Regex.IsMatch(report.Query, Regex.Escape(p.Key) + @"\b", RegexOptions.IgnoreCase))
							command.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
					connection.Open();
					using (SqlDataReader reader = command.ExecuteReader())
						while (reader.Read())
						{
							var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
							for (int i = 0; i < reader.FieldCount; i++)
								row[reader.GetName(i)] = reader.GetValue(i);
							AddLine(template, key => Value(report, key, row), output, false);
						}
				}
			}
			catch (Exception ex)
			{
				output.Add("[Error al leer los datos de " + report.Name + ": " + ex.Message.Replace("\r", " ").Replace("\n", " ") + "]");
			}
		}
	}
}
