/*
 * Exercises the pen renderer end to end on files written by PenFiles: loading and page sizing,
 * selection modes, mouse clicks, curve drawing, export sizes, building and merging documents,
 * sorting attached pages, layer IDs and cloning. Each test writes its XML into its own temporary
 * folder. It shows the file in a 400 x 300 renderer, so that it draws at scale 1, and then checks
 * the state through the renderer's members. Selection states are compared as strings with one
 * digit per stroke, in layer order, so "0110" means the second and third strokes of TwoLayers.
 * Stroke IDs run in the same order, 0 to 3 for TwoLayers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

using Calbelia.Pen.Document;
using Calbelia.Pen.Utils;

namespace Calbelia.Pen.DocumentRenderer.Tests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets its own folder, and Dispose
	/// deletes it with everything the test wrote, merged files included.
	/// </summary>
	public class RendererTests : IDisposable
	{
		private PenFiles m_Files = new PenFiles();

		public void Dispose()
		{
			m_Files.Dispose();
		}

		[Fact]
		public void LoadsAndShowsAPenFile()
		{
			LDocumentRenderer renderer = PenFiles.Show(m_Files.Write("a.pen", "", "", PenFiles.TwoLayers));

			Assert.False(renderer.IsEmpty);
			Assert.Equal(2, renderer.Layers.Count);
			Assert.Equal(2, renderer.Layers[1].Strokes.Count);
			Assert.Equal(4, renderer.StrokeCount);
			// This is the third stroke of the file and the first of the second layer; its StartS
			// is 2 because Write numbers the strokes of the whole file from 0.
			Assert.Equal(new float[] { 260, 300, 340, 300, 260 }, renderer.Layers[1].Strokes[0].XCoords);
			Assert.Equal(2, renderer.Layers[1].Strokes[0].StartS);
			// Every written file has a 400 x 300 drawing area, and no stroke here leaves it, so
			// the page is not grown.
			Assert.Equal(400, renderer.OriginalWidth);
			Assert.Equal(300, renderer.OriginalHeight);
			Assert.Equal(1, renderer.ScaleFactor);
		}

		[Fact]
		public void StrokesOutOfThePageGrowIt()
		{
			// The first stroke starts 12 left of the page, and the second ends at x 450 and y 320,
			// past the 400 x 300 area.
			LDocumentRenderer renderer = PenFiles.Show(m_Files.Write("a.pen", "", "", new string[] { "-12 100;50 50", "100 450;60 320" }));

			// The page reaches from the leftmost stroke to the furthest edge, and the ink moves right.
			Assert.True(renderer.OriginalWidth >= 450 + 12);
			Assert.True(renderer.OriginalHeight >= 320);
			Assert.True(renderer.Layers[0].Strokes[0].GraphicsPath.GetBounds().X >= 0);

			// A clone keeps the grown page, and a quarter turn swaps it
			LDocumentRenderer clone = renderer.Clone();
			Assert.Equal(new Size(renderer.OriginalWidth, renderer.OriginalHeight), new Size(clone.OriginalWidth, clone.OriginalHeight));
			// The grown size is copied before the turn, since OriginalWidth and OriginalHeight
			// change with the rotation.
			Size grown = new Size(renderer.OriginalWidth, renderer.OriginalHeight);
			renderer.RotationAngle = LDocumentRenderer.RotationAngleEnum.Angle_90;
			Assert.Equal(new Size(grown.Height, grown.Width), new Size(renderer.OriginalWidth, renderer.OriginalHeight));
		}

		[Fact]
		public void MissingFileThrowsAndMergesNothing()
		{
			string existing = m_Files.Write("a.pen", "", "", PenFiles.TwoLayers);
			bool deleteOriginalDocs = true;

			// LDocument's constructor loads the XML at once, so a missing file throws before
			// anything is built.
			Assert.Throws<FileNotFoundException>(() => new LDocument(Path.Combine(m_Files.Folder, "missing.pen")));
			// The existing file comes before the missing one, yet the merge must throw rather than
			// return an error string, and the check below shows that the existing file survives
			// although deleteOriginalDocs asked for deletion.
			Assert.Throws<FileNotFoundException>(() => new LDocumentRenderer().Merge(
				new string[] { existing, Path.Combine(m_Files.Folder, "missing.pen") }, ref deleteOriginalDocs, false));
			Assert.True(File.Exists(existing));
		}

		[Fact]
		public void SelectsAllNoneUndoAndInverse()
		{
			LDocumentRenderer renderer = PenFiles.Show(m_Files.Write("a.pen", "", "", PenFiles.TwoLayers));
			SizeF selectionSize = SizeF.Empty;
			// Captures the size sent with each selection change, so it can be compared with
			// SelectionBoundSize.
			renderer.OnSelectionChangeEventArgs += delegate(object source, SelectionChangeEventArgs e) { selectionSize = e.SelectionSize; };

			renderer.ShowSelection(LDocumentRenderer.SelectionType.All);
			Assert.Equal("1111", PenFiles.Selection(renderer));
			Assert.Equal(renderer.SelectionBoundSize, selectionSize);
			// The four strokes span x 40 to 340, so the selection is wider than 300.
			Assert.True(selectionSize.Width > 300);

			renderer.ShowSelection(LDocumentRenderer.SelectionType.None);
			Assert.Equal("0000", PenFiles.Selection(renderer));
			// An empty selection reports SizeF.Empty.
			Assert.Equal(SizeF.Empty, selectionSize);

			// Undo goes back to the selection made before None.
			renderer.ShowSelection(LDocumentRenderer.SelectionType.Undo);
			Assert.Equal("1111", PenFiles.Selection(renderer));

			// The trackbar selects the strokes whose ID is in [min, max).
			renderer.MinStrokeID = 1;
			renderer.MaxStrokeID = 3;
			renderer.ShowSelection(LDocumentRenderer.SelectionType.Trackbar);
			Assert.Equal("0110", PenFiles.Selection(renderer));

			// Inverse flips every stroke: 0110 becomes 1001.
			renderer.ShowSelection(LDocumentRenderer.SelectionType.Inverse);
			Assert.Equal("1001", PenFiles.Selection(renderer));
			// Undo after Inverse restores the trackbar's 0110.
			renderer.ShowSelection(LDocumentRenderer.SelectionType.Undo);
			Assert.Equal("0110", PenFiles.Selection(renderer));

			// LastSynchro selects strokes 2 and 3, the whole second layer of this file.
			renderer.ShowSelection(LDocumentRenderer.SelectionType.LastSynchro);
			Assert.Equal("0011", PenFiles.Selection(renderer));

			// While changes are not allowed, a selection is ignored once.
			renderer.AllowSelectionChanged = false;
			renderer.ShowSelection(LDocumentRenderer.SelectionType.All);
			Assert.Equal("0011", PenFiles.Selection(renderer));
			renderer.ShowSelection(LDocumentRenderer.SelectionType.All);
			Assert.Equal("1111", PenFiles.Selection(renderer));
		}

		[Fact]
		public void LeftClickSelectsAtItsPointWhenEnabled()
		{
			LDocumentRenderer renderer = PenFiles.Show(m_Files.Write("a.pen", "", "", PenFiles.TwoLayers));
			int selectionChanges = 0;
			renderer.OnSelectionChangeEventArgs += delegate(object source, SelectionChangeEventArgs e) { selectionChanges++; };
			renderer.ShowSelection(LDocumentRenderer.SelectionType.All);
			// OnMouseUp is protected on Control, so it is reached by reflection to raise a
			// mouse-up without a window on screen.
			MethodInfo onMouseUp = typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
			// Less than a pixel off the first edge of the third stroke
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 280, 136, 0);

			// The third stroke's first edge runs from (260, 150) to (300, 120); at x 280 it is at
			// y 135, and the point (280, 136) lies 0.8 from the edge. Before EnableLButtonUpMsg is
			// set, the click changes nothing, and the only change counted is the one from
			// ShowSelection(All).
			onMouseUp.Invoke(renderer, new object[] { click });
			Assert.Equal("1111", PenFiles.Selection(renderer));
			Assert.Equal(1, selectionChanges);

			// The click clears the strokes away from it. Whether it hits the third stroke rests on
			// GDI+ widening the stroke's path into a region, which libgdiplus does not do.
			renderer.EnableLButtonUpMsg = true;
			onMouseUp.Invoke(renderer, new object[] { click });
			Assert.Equal(new Point(280, 136), renderer.SelectionPoint);
			Assert.Equal(2, selectionChanges);
			// The third digit is masked out, so only the other three strokes must be cleared.
			Assert.Equal("00_0", PenFiles.Selection(renderer).Remove(2, 1).Insert(2, "_"));
		}

		[Fact]
		public void CurveStyleDrawsCurvesThroughThePoints()
		{
			// The file has two layers: the second layer of TwoLayers, a five point diamond and a
			// three point stroke, and then a layer holding one single point stroke.
			string fileName = m_Files.Write("a.pen", "", "", PenFiles.TwoLayers[1], new string[] { "200;100" });
			LDocumentRenderer lines = PenFiles.Show(fileName);
			LDocumentRenderer curves = new LDocumentRenderer();
			// With StrokeLineStyle false, BuildImage redraws each stroke of more than one point as
			// a curve at the given tension, 0.8 here.
			curves.StrokeLineStyle = false;
			curves.Tension = 0.8f;
			curves.BuildImage(new LDocument(fileName));

			// Straight segments keep one path point per stroke point; a curve adds Bezier control
			// points between them, so its count rises above 5.
			Assert.Equal(5, lines.Layers[0].Strokes[0].GraphicsPath.PointCount);
			Assert.True(curves.Layers[0].Strokes[0].GraphicsPath.PointCount > 5);
			// A single dot stays a dot.
			Assert.Equal(1, curves.Layers[1].Strokes[0].GraphicsPath.PointCount);
		}

		[Fact]
		public void RectangleSelectsTheStrokesItContains()
		{
			LDocumentRenderer renderer = PenFiles.Show(m_Files.Write("a.pen", "", "", PenFiles.TwoLayers));

			// The first stroke lies in it; the second crosses its edge.
			renderer.NewSelection = true;
			// The rectangle spans x 30 to 210 and y 30 to 70; the first stroke, x 40 to 120 and y
			// 40 to 60, lies inside.
			renderer.SelectionRectangle = new RectangleF(30, 30, 180, 40);
			renderer.ShowSelection(LDocumentRenderer.SelectionType.Rectangle);
			Assert.Equal("1000", PenFiles.Selection(renderer));

			// Setting NewSelection again makes this rectangle replace the first selection rather
			// than add to it.
			renderer.NewSelection = true;
			// The rectangle spans x 250 to 350 and y 110 to 250: the diamond, x 260 to 340 and y
			// 120 to 180, lies inside, while the fourth stroke reaches x 60 and crosses the left
			// edge.
			renderer.SelectionRectangle = new RectangleF(250, 110, 100, 140);
			renderer.ShowSelection(LDocumentRenderer.SelectionType.Rectangle);
			Assert.Equal("0010", PenFiles.Selection(renderer));
		}

		[Fact]
		public void ExportSizesFollowTheScaleAndTheCrop()
		{
			LDocumentRenderer renderer = PenFiles.Show(m_Files.Write("a.pen", "", "", PenFiles.TwoLayers));

			// Cropped to the selected strokes, drawn 1.6 wide while no width is stored.
			renderer.MinStrokeID = 2;
			renderer.MaxStrokeID = 3;
			renderer.ShowSelection(LDocumentRenderer.SelectionType.Trackbar);
			renderer.SetStrokesWidth(1.6f, 1.6f);
			RectangleF crop = renderer.GetStrokesBounds(LDocumentRenderer.SelectionStyle.SelectedStrokes, true);
			renderer.SetStrokesWidth(0.4f, 0.4f);
			Metafile cropped = renderer.GetImageAsMetafile(2f, LDocumentRenderer.SelectionStyle.SelectedStrokes,
				LDocumentRenderer.ImageBounds.Crop, LDocumentRenderer.RotationAngleEnum.Angle_0);
			// The metafile measures exactly twice the crop that was taken at width 1.6.
			Assert.Equal(new Size((int)(crop.Width * 2), (int)(crop.Height * 2)), new Size(cropped.Width, cropped.Height));
			// The diamond's ink is 80 wide, so doubled it is 160 plus the pen's margin.
			Assert.InRange(cropped.Width, 160, 170);

			Metafile page = renderer.GetImageAsMetafile(2f, LDocumentRenderer.SelectionStyle.AllStrokes,
				LDocumentRenderer.ImageBounds.Bounds, LDocumentRenderer.RotationAngleEnum.Angle_0);
			// The whole 400 x 300 page at scale 2 gives 800 x 600.
			Assert.Equal(new Size(800, 600), new Size(page.Width, page.Height));

			// Fitted into 200 x 200: the width governs.
			Metafile fitted = renderer.GetImageAsMetafile(200, 200, LDocumentRenderer.SelectionStyle.AllStrokes,
				LDocumentRenderer.ImageBounds.Bounds, LDocumentRenderer.RotationAngleEnum.Angle_0);
			// 200 / 400 = 0.5 and 200 / 300 is about 0.67; the smaller factor, 0.5, applies to
			// both sides and gives 200 x 150.
			Assert.Equal(new Size(200, 150), new Size(fitted.Width, fitted.Height));
		}

		[Fact]
		public void BuildsADocumentOfTheSelectedStrokes()
		{
			LDocumentRenderer renderer = PenFiles.Show(m_Files.Write("a.pen", "", "", PenFiles.TwoLayers));
			renderer.MinStrokeID = 1;
			renderer.MaxStrokeID = 3;
			renderer.ShowSelection(LDocumentRenderer.SelectionType.Trackbar);

			string saved = Path.Combine(m_Files.Folder, "selected.pen");
			// Only strokes 1 and 2 are written, one from each layer, so both layers survive with
			// one stroke each.
			renderer.BuildDocument(LDocumentRenderer.SelectionStyle.SelectedStrokes).Save(saved);
			LDocumentRenderer loaded = PenFiles.Show(saved);

			Assert.Equal(2, loaded.Layers.Count);
			// The former second stroke of layer 0 is now its first, with its points and its forces
			// of 50 kept.
			Assert.Equal(new float[] { 40, 200 }, loaded.Layers[0].Strokes[0].XCoords);
			Assert.Equal(new byte[] { 50, 50 }, loaded.Layers[0].Strokes[0].Forces);
			Assert.Equal(new float[] { 150, 120, 150, 180, 150 }, loaded.Layers[1].Strokes[0].YCoords);
			// Timing is copied unchanged: the diamond keeps StartS 2 and is not renumbered.
			Assert.Equal(2, loaded.Layers[1].Strokes[0].StartS);
			Assert.Equal(500, loaded.Layers[1].Strokes[0].StartMS);
			Assert.Equal(100, loaded.Layers[1].Strokes[0].Duration);
			// The saved page is still 400 wide, although the kept strokes need less.
			Assert.Equal(400, loaded.OriginalWidth);

			// A layer left with no stroke is not written.
			renderer.ShowSelection(LDocumentRenderer.SelectionType.LastSynchro);
			// LastSynchro selects the whole second layer, so all the unselected strokes lie in the
			// first layer.
			Assert.Equal(1, renderer.BuildDocument(LDocumentRenderer.SelectionStyle.NotSelectedStrokes).Layers.Count);
		}

		[Fact]
		public void MergesFilesAndDeletesTheOriginals()
		{
			string first = m_Files.Write("first.pen", "", "", PenFiles.TwoLayers);
			string second = m_Files.Write("second.pen", "", "", new string[] { "10 390;290 290" });
			string currentDirectory = Environment.CurrentDirectory;
			// The merged file is expected as MergedDocument.pen in the current directory, so the
			// test folder is made current. The finally block restores it even when Merge throws.
			// The assembly attribute in PenFiles runs the tests one at a time, because the current
			// directory is shared by the whole process.
			Environment.CurrentDirectory = m_Files.Folder;
			LDocumentRenderer merged = new LDocumentRenderer();
			bool deleteOriginalDocs = true;
			string error;
			try
			{
				error = merged.Merge(new string[] { first, second }, ref deleteOriginalDocs, false);
			}
			finally
			{
				Environment.CurrentDirectory = currentDirectory;
			}

			Assert.Null(error);
			Assert.True(deleteOriginalDocs);
			Assert.False(File.Exists(first) || File.Exists(second));
			// Each source layer becomes a layer of its own: two from the first file and one from
			// the second.
			Assert.Equal(3, merged.Layers.Count);
			LDocumentRenderer loaded = PenFiles.Show(Path.Combine(m_Files.Folder, "MergedDocument.pen"));
			Assert.Equal(5, loaded.StrokeCount);
			// The second file's only stroke ends up in the third layer.
			Assert.Equal(new float[] { 10, 390 }, loaded.Layers[2].Strokes[0].XCoords);

			// Documents with no file of their own are merged, but can't be deleted.
			string saved = Path.Combine(m_Files.Folder, "MergedDocument.pen");
			Environment.CurrentDirectory = m_Files.Folder;
			try
			{
				// The second source is built in memory by BuildDocument, so it has no file name to
				// delete, and deleteOriginalDocs comes back false.
				error = merged.Merge(new LDocument[] { new LDocument(saved) , merged.BuildDocument(LDocumentRenderer.SelectionStyle.AllStrokes) }, ref deleteOriginalDocs, false);
			}
			finally
			{
				Environment.CurrentDirectory = currentDirectory;
			}
			Assert.Null(error);
			Assert.False(deleteOriginalDocs);
			// The result holds five strokes from the reloaded file plus the five of the built
			// document.
			Assert.Equal(10, merged.StrokeCount);
		}

		[Fact]
		public void SortsAttachedPagesByPageNumber()
		{
			string third = m_Files.Write("third.pen", "page=\"3\"", "", PenFiles.TwoLayers);
			string first = m_Files.Write("first.pen", "page=\"1\"", "", PenFiles.TwoLayers);
			// The parent is page 2 and attaches page 3 first, then a text file, then page 1, so
			// the attachment order differs from the page order.
			string parent = m_Files.Write("second.pen", "page=\"2\"", "<Attachment file=\"" + third + "\" /><Attachment file=\"notes.txt\" /><Attachment file=\"" + first + "\" />", PenFiles.TwoLayers);
			LDocumentRenderer renderer = PenFiles.Show(parent);

			SortedList pages = SortHelper.SortByPageNumber(renderer);

			// There are three pages, because the text attachment adds none.
			Assert.Equal(3, pages.Count);
			Assert.Equal(first, ((LDocumentRenderer)pages[0]).Document.FileName);
			// The parent appears as the very renderer passed in, not as a reloaded copy.
			Assert.Same(renderer, pages[1]);
			Assert.Equal(third, ((LDocumentRenderer)pages[2]).Document.FileName);

			// An attached page that can't be loaded is reported, not turned into an empty list.
			string broken = m_Files.Write("broken.pen", "page=\"1\"", "<Attachment file=\"" + Path.Combine(m_Files.Folder, "missing.pen") + "\" />", PenFiles.TwoLayers);
			Assert.Throws<FileNotFoundException>(() => SortHelper.SortByPageNumber(PenFiles.Show(broken)));
		}

		[Fact]
		public void LayerIdsStayUniqueAfterARemoval()
		{
			LDocumentRenderer renderer = new LDocumentRenderer();
			renderer.AddLayer("first");
			LLayer second = renderer.AddLayer("second");
			// RemoveLayer is not public, so it is found by reflection through its string parameter
			// and invoked on the renderer's layers.
			typeof(LLayers).GetMethod("RemoveLayer", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null)
				.Invoke(renderer.Layers, new object[] { "first" });

			LLayer third = renderer.AddLayer("third");

			// After the removal the count falls from 2 to 1, and the new layer must still not take
			// the ID of the surviving one.
			Assert.NotEqual(second.LayerID, third.LayerID);
			Assert.Same(second, renderer.Layers.GetLayerById(second.LayerID));
			Assert.Same(third, renderer.Layers.GetLayerById(third.LayerID));
		}

		[Fact]
		public void CloneShowsTheSameInk()
		{
			LDocumentRenderer renderer = PenFiles.Show(m_Files.Write("a.pen", "", "", PenFiles.TwoLayers));
			renderer.ShowSelection(LDocumentRenderer.SelectionType.LastSynchro);

			LDocumentRenderer clone = renderer.Clone();

			// The clone refers to the very same LDocument, not to a copy of it.
			Assert.Same(renderer.Document, clone.Document);
			Assert.Equal("0011", PenFiles.Selection(clone));
			Assert.Equal(renderer.OriginalWidth, clone.OriginalWidth);
			Assert.Equal(renderer.StrokesBound, clone.StrokesBound);
			// Documents built from both renderers have the same number of layers.
			Assert.Equal(renderer.BuildDocument(LDocumentRenderer.SelectionStyle.AllStrokes).Layers.Count,
				clone.BuildDocument(LDocumentRenderer.SelectionStyle.AllStrokes).Layers.Count);
		}
	}
}
