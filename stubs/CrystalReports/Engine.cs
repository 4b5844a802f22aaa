// Plain stand-in for the Crystal Reports runtime: the report document and its parts, read from a text layout.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using CrystalDecisions.Shared;

[assembly: InternalsVisibleTo("Constancias_SIAE_AlumnoInscrito.Tests")]

namespace CrystalDecisions.CrystalReports.Engine
{
	/// <summary>A report (or subreport) loaded from a layout file; see Load for the format.</summary>
	public class ReportDocument
	{
		internal string Name = "";
		internal string Login = "";
		internal string Query;
		internal readonly Dictionary<string, object> Parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public Database Database { get; private set; } = new Database();
		public Subreports Subreports { get; private set; } = new Subreports();
		public ReportDefinition ReportDefinition { get; private set; } = new ReportDefinition();

		/// <summary>
		/// Reads a layout: lines starting with '#' are comments, lines starting with '@' are directives
		/// (@report, @tables, @login, @query, @section, @text, @subreport, @rows), any other line is text of
		/// the current section (or of the current query). Backslashes in the path are folder separators.
		/// </summary>
		public void Load(string path)
		{
			Database = new Database();
			Subreports = new Subreports();
			ReportDefinition = new ReportDefinition();
			Parameters.Clear();
			ReportDocument report = null;
			Section section = null;
			bool inQuery = false;
			foreach (string line in File.ReadAllLines(path.Replace('\\', Path.DirectorySeparatorChar), Encoding.UTF8))
			{
				if (line.StartsWith("#"))
					continue;
				if (!line.StartsWith("@"))
				{
					if (section != null)
						section.Items.Add(line);
					else if (inQuery)
						report.Query += "\n" + line;
					continue;
				}
				int space = line.IndexOf(' ');
				string key = space < 0 ? line : line.Substring(0, space);
				string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
				if (key == "@report")
				{
					report = report == null ? this : new ReportDocument();
					report.Name = arg;
					if (report != this)
						Subreports.List.Add(report);
					section = null;
					inQuery = false;
				}
				else if (report == null)
					throw new FormatException(path + ": " + key + " before @report");
				else if (key == "@tables")
				{
					foreach (string table in arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
						report.Database.Tables.List.Add(new Table { Name = table });
				}
				else if (key == "@login")
					report.Login = arg;
				else if (key == "@query")
				{
					report.Query = arg;
					inQuery = true;
					section = null;
				}
				else if (key == "@section")
				{
					section = new Section { Name = arg };
					report.ReportDefinition.Sections.List.Add(section);
				}
				else if (section == null)
					throw new FormatException(path + ": " + key + " outside a section");
				else if (key == "@text")
				{
					TextObject text = TextObject.Parse(arg);
					section.Items.Add(text);
					report.ReportDefinition.ReportObjects.List.Add(text);
				}
				else if (key == "@subreport" || key == "@rows")
					section.Items.Add(new Slot { Rows = key == "@rows", Text = arg });
				else
					throw new FormatException(path + ": unknown directive " + key);
			}
			foreach (ReportDocument each in new List<ReportDocument>(Subreports.List) { this })
				foreach (Section s in each.ReportDefinition.Sections.List)
				{
					while (s.Items.Count > 0 && s.Items[s.Items.Count - 1] as string == "")
						s.Items.RemoveAt(s.Items.Count - 1);
					s.Height = 240 * Math.Max(1, s.Items.Count);
					foreach (object item in s.Items)
						if (item is Slot slot && !slot.Rows)
							each.Subreports.Get(slot.Text);
				}
		}

		public void SetParameterValue(string name, object value)
		{
			Parameters[name] = value;
		}

		public void SetParameterValue(string name, object value, string subreportName)
		{
			Subreports.Get(subreportName).Parameters[name] = value;
		}

		/// <summary>The whole report as text: the sections that are not suppressed, in order.</summary>
		internal string RenderText()
		{
			var lines = new List<string>();
			Renderer.Render(this, lines);
			return string.Join("\r\n", lines);
		}
	}

	/// <summary>A subreport's place in a section (Rows false) or the line printed per query row (Rows true).</summary>
	internal class Slot
	{
		internal bool Rows;
		internal string Text;
	}

	public class Database
	{
		internal Database() { }
		public Tables Tables { get; } = new Tables();
	}

	public class Tables
	{
		internal readonly List<Table> List = new List<Table>();
		internal Tables() { }
		public int Count { get { return List.Count; } }
		public Table this[int index] { get { return List[index]; } }
	}

	public class Table
	{
		internal string Name;
		internal TableLogOnInfo Info = new TableLogOnInfo();
		internal Table() { }
		/// <summary>A copy of the table's logon; change it and give it back with ApplyLogOnInfo.</summary>
		public TableLogOnInfo LogOnInfo { get { return Info.Copy(); } }
		public void ApplyLogOnInfo(TableLogOnInfo logOnInfo) { Info = logOnInfo.Copy(); }
	}

	public class Subreports
	{
		internal readonly List<ReportDocument> List = new List<ReportDocument>();
		internal Subreports() { }
		public int Count { get { return List.Count; } }
		public ReportDocument this[int index] { get { return List[index]; } }

		internal ReportDocument Get(string name)
		{
			ReportDocument found = List.Find(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
			if (found == null)
				throw new ArgumentException("No subreport named " + name);
			return found;
		}
	}

	public class ReportDefinition
	{
		internal ReportDefinition() { }
		public Sections Sections { get; } = new Sections();
		public ReportObjects ReportObjects { get; } = new ReportObjects();
	}

	public class Sections
	{
		internal readonly List<Section> List = new List<Section>();
		internal Sections() { }
		public Section this[int index] { get { return List[index]; } }

		public Section this[string name]
		{
			get
			{
				Section found = List.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
				if (found == null)
					throw new ArgumentException("No section named " + name);
				return found;
			}
		}
	}

	public class Section
	{
		internal string Name;
		/// <summary>Text lines (string), text objects, subreport places and row lines (Slot), in order.</summary>
		internal readonly List<object> Items = new List<object>();
		internal Section() { }
		public SectionFormat SectionFormat { get; } = new SectionFormat();
		/// <summary>In twips; kept, not used by the text rendering.</summary>
		public int Height { get; set; }
	}

	public class SectionFormat
	{
		internal SectionFormat() { }
		public bool EnableSuppress { get; set; }
	}

	public class ReportObjects
	{
		internal readonly List<ReportObject> List = new List<ReportObject>();
		internal ReportObjects() { }
		/// <summary>The object of that name, or null.</summary>
		public ReportObject this[string name]
		{
			get { return List.Find(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase)); }
		}
	}

	public abstract class ReportObject
	{
		internal string Name;
		internal ReportObject() { }
	}

	public class TextObject : ReportObject
	{
		string family = "Arial";
		float size = 10;
		FontStyle style = FontStyle.Regular;
		Font font;

		internal TextObject() { }
		public string Text { get; set; }
		public int Height { get; set; }
		public ObjectFormat ObjectFormat { get; } = new ObjectFormat();
		public Font Font { get { return font ?? (font = new Font(family, size, style)); } }
		public void ApplyFont(Font font) { this.font = font; }

		/// <summary>Reads "Name [family] [size [style]] = text", where \n in the text is a new line.</summary>
		internal static TextObject Parse(string arg)
		{
			int equals = arg.IndexOf(" = ", StringComparison.Ordinal);
			string[] head = (equals < 0 ? arg : arg.Substring(0, equals)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var text = new TextObject { Name = head[0], Text = equals < 0 ? "" : arg.Substring(equals + 3).Replace("\\n", "\n") };
			// The family is every word before the first number, the size that number, the style the word after it.
			int k = 1;
			float size = 10;
			while (k < head.Length && !float.TryParse(head[k], NumberStyles.Float, CultureInfo.InvariantCulture, out size))
				k++;
			if (k > 1)
				text.family = string.Join(" ", head, 1, k - 1);
			text.size = k < head.Length ? size : 10;
			if (k + 1 < head.Length)
				text.style = (FontStyle)Enum.Parse(typeof(FontStyle), head[k + 1], true);
			text.Height = 240 * text.Text.Split('\n').Length;
			return text;
		}
	}

	public class ObjectFormat
	{
		internal ObjectFormat() { }
		public bool EnableCanGrow { get; set; }
		public bool EnableKeepTogether { get; set; }
	}
}
