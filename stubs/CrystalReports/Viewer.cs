// Plain stand-in for the Crystal Reports viewer: shows the rendered report as text pages, prints to a folder, exports.
//
// The stand-in as a whole (Engine.cs, Renderer.cs, Shared.cs, Viewer.cs) offers only what FormAlumnoInscrito
// uses. ReportDocument.Load reads the plain-text layout described in Constancia_AlumnoInscrito.rpt; the
// viewer cuts its rendered text into pages of LinesPerPage lines. PrintReport writes the pages to a new file in
// the folder named by the environment variable CRYSTAL_IMPRESORA (the working folder by default), one form
// feed between pages; ExportReport asks for a file name and writes the text there.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms
{
	public enum ToolPanelViewType
	{
		None
	}

	public class CrystalReportViewer : UserControl
	{
		internal const int LinesPerPage = 50;
		static readonly Encoding Utf8 = new UTF8Encoding(false);

		readonly TextBox box;
		object reportSource;

		/// <summary>The text of each page, in order.</summary>
		internal readonly List<string> Pages = new List<string>();
		/// <summary>The page shown, from 0.</summary>
		internal int PageIndex;

		public CrystalReportViewer()
		{
			box = new TextBox
			{
				Multiline = true,
				ReadOnly = true,
				WordWrap = false,
				ScrollBars = ScrollBars.Both,
				Dock = DockStyle.Fill,
				BackColor = Color.White,
				TabStop = false,
				Font = new Font(FontFamily.GenericMonospace, 9f)
			};
			Controls.Add(box);
			// The real viewer draws its pages inside a margin; the form's buttons (27 pixels high) lie over it.
			Padding = new Padding(0, 27, 0, 0);
		}

		public int ActiveViewIndex { get; set; }
		public bool DisplayStatusBar { get; set; }
		public bool DisplayToolbar { get; set; }
		public string SelectionFormula { get; set; }
		public string ViewTimeSelectionFormula { get; set; }
		public bool ShowCloseButton { get; set; }
		public bool ShowExportButton { get; set; }
		public bool ShowGotoPageButton { get; set; }
		public bool ShowGroupTreeButton { get; set; }
		public bool ShowPageNavigateButtons { get; set; }
		public bool ShowParameterPanelButton { get; set; }
		public bool ShowPrintButton { get; set; }
		public bool ShowRefreshButton { get; set; }
		public bool ShowTextSearchButton { get; set; }
		public bool ShowZoomButton { get; set; }
		public ToolPanelViewType ToolPanelView { get; set; }

		/// <summary>Setting a ReportDocument renders it and shows its first page.</summary>
		public object ReportSource
		{
			get { return reportSource; }
			set
			{
				reportSource = value;
				Pages.Clear();
				var report = value as ReportDocument;
				string[] lines = (report == null ? "" : report.RenderText()).Split(new[] { "\r\n" }, StringSplitOptions.None);
				for (int i = 0; i < lines.Length; i += LinesPerPage)
					Pages.Add(string.Join("\r\n", lines, i, Math.Min(LinesPerPage, lines.Length - i)));
				ShowPage(0);
			}
		}

		/// <summary>The text of all pages.</summary>
		internal string ReportText { get { return string.Join("\r\n", Pages); } }

		/// <summary>Percent of the normal text size (values under 25, the real viewer's fit modes, give 100).</summary>
		public void Zoom(int zoomLevel)
		{
			box.Font = new Font(FontFamily.GenericMonospace, 9f * (zoomLevel < 25 ? 100 : zoomLevel) / 100f);
		}

		public void ShowFirstPage() { ShowPage(0); }
		public void ShowPreviousPage() { ShowPage(PageIndex - 1); }
		public void ShowNextPage() { ShowPage(PageIndex + 1); }
		public void ShowLastPage() { ShowPage(Pages.Count - 1); }

		void ShowPage(int index)
		{
			PageIndex = Math.Max(0, Math.Min(index, Pages.Count - 1));
			box.Text = Pages.Count == 0 ? "" : Pages[PageIndex];
		}

		/// <summary>The printer's stand-in: writes the pages, a form feed between them, to a new file.</summary>
		public void PrintReport()
		{
			if (Pages.Count == 0)
				return;
			string folder = Environment.GetEnvironmentVariable("CRYSTAL_IMPRESORA");
			if (string.IsNullOrEmpty(folder))
				folder = Directory.GetCurrentDirectory();
			Directory.CreateDirectory(folder);
			string stem = Path.Combine(folder, "Impresion_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture));
			string path = stem + ".txt";
			for (int n = 2; File.Exists(path); n++)
				path = stem + "_" + n + ".txt";
			File.WriteAllText(path, string.Join("\r\n\f", Pages) + "\r\n", Utf8);
		}

		/// <summary>Asks for a file name and writes the report's text there.</summary>
		public void ExportReport()
		{
			using (var dialog = new SaveFileDialog())
			{
				dialog.Title = "Exportar reporte";
				dialog.Filter = "Texto (*.txt)|*.txt|Todos los archivos (*.*)|*.*";
				dialog.FileName = "Constancia.txt";
				dialog.InitialDirectory = Directory.GetCurrentDirectory();
				Form owner = FindForm();
				if ((owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog()) == DialogResult.OK)
					File.WriteAllText(dialog.FileName, ReportText, Utf8);
			}
		}
	}
}
