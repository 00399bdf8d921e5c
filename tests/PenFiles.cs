using System;
using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

using Calbelia.Pen.Document;
using Calbelia.Pen.DocumentRenderer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calbelia.Pen.DocumentRenderer.Tests
{
	/// <summary>
	/// Pen files for the tests, in a folder of their own.
	/// </summary>
	public class PenFiles : IDisposable
	{
		// Two layers: strokes 0 and 1 in the first, 2 and 3 in the second.
		public static readonly string[][] TwoLayers = new string[][] {
			new string[] { "40 80 120;60 40 60", "40 200;100 100" },
			new string[] { "260 300 340 300 260;150 120 150 180 150", "60 180 300;240 200 240" } };

		public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public PenFiles()
		{
			Directory.CreateDirectory(Folder);
		}

		public void Dispose()
		{
			Directory.Delete(Folder, true);
		}

		/// <summary>
		/// Writes a pen document of a 400 x 300 page. A stroke is "x1 x2 ...;y1 y2 ...", and the
		/// n-th stroke of the file starts at second n.
		/// </summary>
		public string Write(string name, string paperAttributes, string attachments, params string[][] layers)
		{
			StringBuilder xml = new StringBuilder("<PenDocument><Image /><Paper " + paperAttributes
				+ "><Area name=\"drawing\" x=\"0\" y=\"0\" width=\"400\" height=\"300\" type=\"drawing\" /></Paper>"
				+ attachments + "<Layers>");
			int startS = 0;
			foreach (string[] layer in layers)
			{
				xml.Append("<Layer><Area name=\"drawing\">");
				foreach (string stroke in layer)
				{
					string[] xy = stroke.Split(';');
					string forces = string.Join(" ", Array.ConvertAll(xy[0].Split(' '), x => "50"));
					xml.AppendFormat("<Stroke duration=\"100\" startS=\"{0}\" startMS=\"500\" x=\"{1}\" y=\"{2}\" forces=\"{3}\" />", startS++, xy[0], xy[1], forces);
				}
				xml.Append("</Area></Layer>");
			}
			string fileName = Path.Combine(Folder, name);
			File.WriteAllText(fileName, xml.Append("</Layers></PenDocument>").ToString());
			return fileName;
		}

		/// <summary>
		/// A renderer of the page's size, so that it shows at scale 1, showing that file.
		/// </summary>
		public static LDocumentRenderer Show(string fileName)
		{
			LDocumentRenderer renderer = new LDocumentRenderer();
			renderer.Size = new Size(400, 300);
			renderer.BuildImage(new LDocument(fileName));
			return renderer;
		}

		/// <summary>
		/// The selection state of every stroke, layer after layer: "1" selected, "0" not.
		/// </summary>
		public static string Selection(LDocumentRenderer renderer)
		{
			StringBuilder selection = new StringBuilder();
			for (int l = 0; l < renderer.Layers.Count; l++)
			{
				for (int s = 0; s < renderer.Layers[l].Strokes.Count; s++)
				{
					selection.Append(renderer.Layers[l].Strokes[s].Selected ? "1" : "0");
				}
			}
			return selection.ToString();
		}
	}
}
