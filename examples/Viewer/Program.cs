using System;
using System.Windows.Forms;

using Calbelia.Pen.Document;
using Calbelia.Pen.DocumentRenderer;

namespace Viewer
{
	/// <summary>
	/// Shows the ink of the pen document named on the command line; a click selects a stroke.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Form form = new Form();
			form.Text = args[0];
			form.ClientSize = new System.Drawing.Size(600, 450);

			LDocumentRenderer renderer = new LDocumentRenderer();
			renderer.Dock = DockStyle.Fill;
			renderer.EnableLButtonUpMsg = true;
			form.Controls.Add(renderer);
			renderer.BuildImage(new LDocument(args[0]));

			Application.Run(form);
		}
	}
}
