using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using Calbelia.Pen.Document;

namespace Calbelia.Pen.DocumentRenderer
{
	/// <summary>
	/// Building the renderer from pen documents, and merging them
	/// </summary>
	public partial class LDocumentRenderer
	{
		/// <summary>
		/// Set the drawing area size of the document
		/// </summary>
		public Size DocumentDrawingAreaSize
		{
			set
			{
				m_DocumentDrawingAreaSize = value;
			}
		}

		/// <summary>
		/// Init an empty document
		/// </summary>
		private void InitDocument()
		{
			m_Layers = new LLayers();
			m_StrokeCount = 0;
			m_FirstStrokeIdOfEachLayer = new Int32[0];
			m_ScaleFactor = 1;
			m_SelectedRegion = new Region(new RectangleF(0, 0, 0, 0));
			m_LastSelectedRegion = new Region();
			m_SelectionRectBrush = new SolidBrush(Color.FromArgb(64, Color.RoyalBlue));
			m_Matrix = new Matrix();
			AllowSelectionChanged = true;

			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary>
		/// Show the ink of a pen document
		/// </summary>
		/// <param name="penDocument">The document</param>
		public void BuildImage(LDocument penDocument)
		{
			InitDocument();
			m_document = penDocument;

			LDocArea drawingArea = penDocument.Paper.Areas["drawing"];
			for (int l = 0; l < penDocument.Layers.Count; l++)
			{
				AddLayer(l.ToString());
				foreach (LDocStroke docStroke in penDocument.Layers[l].GetStrokes("drawing"))
				{
					LStroke stroke = AddStroke(l, docStroke.XCoords, docStroke.YCoords, docStroke.Forces);
					stroke.Duration = docStroke.Duration;
					stroke.StartS = docStroke.StartS;
					stroke.StartMS = docStroke.StartMS;

					if (! m_StrokeLineStyle && stroke.GraphicsPath.PointCount > 1)
					{
						// A curve through the points replaces the straight segments, and the
						// hit-test region is rebuilt on it. A single dot has no curve.
						PointF[] points = stroke.GraphicsPath.PathPoints;
						stroke.GraphicsPath.Reset();
						stroke.GraphicsPath.AddCurve(points, m_Tension);
						stroke.WidenPenWidth = stroke.WidenPenWidth;
					}
				}
			}

			ShowPage(new Size(drawingArea.Width, drawingArea.Height));
		}

		/// <summary>
		/// Set the page to the drawing area, grown to the strokes out of it, and fit it to the width
		/// </summary>
		private void ShowPage(Size drawingAreaSize)
		{
			DocumentDrawingAreaSize = drawingAreaSize;
			DocumentWidth = drawingAreaSize.Width;
			DocumentHeight = drawingAreaSize.Height;
			RotationAngle = RotationAngleEnum.Angle_0;

			CheckForStrokesOutOfDrawingAreaBounds();
			// The grown page is the document's size, so that a turn and a clone keep it
			DocumentWidth = OriginalWidth;
			DocumentHeight = OriginalHeight;
			LDocumentRenderer_SizeChanged(this, EventArgs.Empty);
			Invalidate();
		}

		/// <summary>
		/// Merge the ink of the renderers on top of each other's into this one, and save it as a pen document
		/// </summary>
		/// <param name="penDocRenderers">The renderers of the documents to merge</param>
		/// <param name="deleteOriginalDocs">As input: Do you want to delete the original documents after merging.
		/// <br>As output: true=> all documents were deleted
		/// <br>false=> some or none of the original documents were deleted.</param>
		/// <param name="showPreview">False: save under the default name
		/// <br>True: show the merge preview and ask for the file name</param>
		/// <returns>Null on success. Otherwise returns an error description</returns>
		private string Merge(LDocumentRenderer[] penDocRenderers, ref bool deleteOriginalDocs, bool showPreview)
		{
			InitDocument();

			// The page is large enough for each of the documents
			Size pageSize = new Size(0, 0);
			foreach (LDocumentRenderer source in penDocRenderers)
			{
				Size sourceSize = source.m_DocumentDrawingAreaSize;
				pageSize.Width = Math.Max(pageSize.Width, sourceSize.Width);
				pageSize.Height = Math.Max(pageSize.Height, sourceSize.Height);

				for (int l = 0; l < source.Layers.Count; l++)
				{
					AddLayer(source.Layers[l].LayerName);
					for (int s = 0; s < source.Layers[l].Strokes.Count; s++)
					{
						LStroke sourceStroke = source.Layers[l].Strokes[s];
						LStroke stroke = AddStroke(Layers.Count - 1, sourceStroke.XCoords, sourceStroke.YCoords, sourceStroke.Forces);
						stroke.Duration = sourceStroke.Duration;
						stroke.StartS = sourceStroke.StartS;
						stroke.StartMS = sourceStroke.StartMS;
					}
				}
			}
			ShowPage(pageSize);

			// Without preview, the document goes to the name that the dialog proposes
			string fileName;
			using (LSaveMergedDocDlg saveDlg = new LSaveMergedDocDlg(showPreview ? GetImageAsMetafile(165, 180, SelectionStyle.AllStrokes, ImageBounds.Bounds, RotationAngleEnum.Angle_0) : null))
			{
				if (showPreview)
				{
					saveDlg.DeleteOriginal = deleteOriginalDocs;
					if (saveDlg.ShowDialog(this) != DialogResult.OK)
					{
						return "The merge was cancelled: no document was saved.";
					}
					deleteOriginalDocs = saveDlg.DeleteOriginal;
				}
				fileName = saveDlg.FileName;
			}

			try
			{
				BuildDocument(SelectionStyle.AllStrokes).Save(fileName);
			}
			catch (Exception ex)
			{
				return "The merged document could not be saved: " + ex.Message;
			}

			if (deleteOriginalDocs)
			{
				foreach (LDocumentRenderer source in penDocRenderers)
				{
					try
					{
						File.Delete(source.Document.FileName);
					}
					catch
					{
						// A source without a file of its own, or one that can't be deleted
						deleteOriginalDocs = false;
					}
				}
			}

			return null;
		}
	}
}
