using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Calbelia.Pen;
using Calbelia.Pen.Document;
using Calbelia.Pen.Utils;

namespace Calbelia.Pen.DocumentRenderer
{
	public partial class LDocumentRenderer : System.Windows.Forms.UserControl
	{
		#region Private enumerations ---------------------------------------------------------------

		/// <summary>
		/// Image crop management
		/// </summary>
		public enum ImageBounds 
		{ 
			Bounds, 
			/// <summary>
			/// When an image is saved after cropping a selection, it is cropped to the smallest size
			/// </summary>
			Crop 
		};

		/// <summary>
		/// Rotation angle enumeration
		/// </summary>
		public enum RotationAngleEnum 
		{ 
			Angle_0 = 0, 
			Angle_90 = 90, 
			Angle_180 = 180, 
			Angle_270 = 270 
		};

		/// <summary>
		/// Selection style
		/// </summary>
		public enum SelectionStyle 
		{ 
			AllStrokes, 
			SelectedStrokes, 
			NotSelectedStrokes, 
			StrokesFromLastSynchro, 
			StrokesNotFromLastSynchro 
		}

		/// <summary>
		/// Selection type
		/// </summary>
		public enum SelectionType 
		{ 
			None, 
			All, 
			Rectangle, 
			Point,
			Inverse, 
			Undo, 
			LastSynchro,
			/// <summary>
			/// Annotation replay
			/// </summary>
			Trackbar,
			/// <summary>
			/// Update an H-Smoothing change for example
			/// </summary>
			Refresh
		}
		/// <summary>
		/// The way to select stroke when using rectangle selection tool
		/// </summary>
		public enum RectangleSelectionModeEnum
		{
			Contain,			
			Intersect
		};

		#endregion

		#region Private Members --------------------------------------------------------------------

		// Open the clipboard
		[DllImport("User32.dll")]
		public static extern int OpenClipboard(IntPtr hWndNewOwner);

		[DllImport("User32.dll")]
		// Close the clipboard
		public static extern void CloseClipboard();

		[DllImport("User32.dll")]
		//Empty the clipboard
		public static extern void EmptyClipboard();

		[DllImport("User32.dll")]
		//Put new data into clipboard
		public static extern IntPtr SetClipboardData(int format, IntPtr handle);

		//Reserve memory space
		[DllImport("Kernel32.dll")]
		public static extern IntPtr GlobalAlloc(uint flag, int size);

		//Free the memory data
		[DllImport("Kernel32.dll")]
		public static extern IntPtr GlobalFree(IntPtr hMem);

		[DllImport("gdi32.dll")]
		public static extern uint GetPixel(IntPtr hDC, int XPos, int YPos);
		

		/// <summary>
        /// Layers
		/// </summary>
		protected LLayers m_Layers;

		/// <summary>
		/// Scale factor
		/// </summary>
		protected float m_ScaleFactor;

		/// <summary>
		/// Ratio (width / height)
		/// </summary>
		protected float m_Ratio;

		/// <summary>
		/// Stroke line style
		/// </summary>
		private bool m_StrokeLineStyle = true;

		/// <summary>
		/// Tension
		/// </summary>
		public float m_Tension = 0.5f;

		/// <summary>
		/// Components container
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Smoothing mode
		/// </summary>
		protected SmoothingMode m_SmoothingMode;

		/// <summary>
		/// Smoothing mode backup
		/// </summary>
		protected SmoothingMode m_SmoothingModeBackup;

		/// <summary>
		/// Rectangle selection mode
		/// </summary>
		protected RectangleSelectionModeEnum m_RectangleSelectionMode;

		/// <summary>
		/// The selection point
		/// </summary>
		protected Point m_SelectionPoint;

		/// <summary>
		/// The selection rectangle brush
		/// </summary>
		protected Brush m_SelectionRectBrush;

		/// <summary>
		/// The selected region's brush
		/// </summary>
		private Brush m_SelectionBrush;
		private Brush m_NormalBrush;

		/// <summary>
		/// Selected region
		/// </summary>
		protected Region m_SelectedRegion;

		/// <summary>
		/// Selected region when selection was last changed
		/// </summary>
		protected Region m_LastSelectedRegion;

		/// <summary>
		/// New selection is started ?
		/// </summary>
		protected bool m_bNewSelection;

		/// <summary>
		/// Original image width
		/// </summary>
		protected int m_OriginalWidth;

		/// <summary>
		/// The original image height
		/// </summary>
		protected int m_OriginalHeight;

		/// <summary>
		/// Image width
		/// </summary>
		private int m_DocumentWidth;

		/// <summary>
		/// Image height
		/// </summary>
		private int m_DocumentHeight;

		/// <summary>
		/// X offset of eventually strokes out of drawing area.
		/// </summary>
		private float m_overDAOffsetX;

		/// <summary>
		/// Y offset of eventually strokes out of drawing area.
		/// </summary>
		private float m_overDAOffsetY;

		/// <summary>
		/// The drawing size of the document
		/// </summary>
		private Size m_DocumentDrawingAreaSize;

		/// <summary>
		/// Matrix
		/// </summary>
		protected Matrix m_Matrix;

		/// <summary>
		/// Rotation angle
		/// </summary>
		protected RotationAngleEnum m_RotationAngle;

		/// <summary>
		/// Jpeg quality
		/// </summary>
		private long m_JpegQuality;

		/// <summary>
		/// Min strokeID to select in trackbar
		/// </summary>
		protected int m_MinStrokeID;

		/// <summary>
		/// Max strokeID to select in trackbar
		/// </summary>
		protected int m_MaxStrokeID;

		/// <summary>
		/// FirstStrokeIdOfEachLayer
		/// </summary>
		protected int[] m_FirstStrokeIdOfEachLayer;

		/// <summary>
		/// Stroke count
		/// </summary>
		protected Int32 m_StrokeCount;

		/// <summary>
		/// CTRL key pressed (multi selection)
		/// </summary>
		protected Keys m_KeyPressed;

		/// <summary>
		/// The PrintDocument object to manage Pen document printing
		/// </summary>
		private PrintDocument m_PenPrintDoc;

		/// <summary>
		/// A PrintPreviewDialod object to preview the document
		/// </summary>
		private PrintPreviewDialog m_PrintPreviewDlg;

		/// <summary>
		/// A PageSetupDialog object to manage document printing parameters
		/// </summary>
		private PageSetupDialog m_PenPageSetupDlg;

		/// <summary>
		/// The Document
		/// </summary>
		Calbelia.Pen.Document.LDocument m_document;

		/// <summary>
		/// Is this document in protected mode and therefore, selection changes can or not be done
		/// </summary>
		private bool m_allowSelectionChanged;

		#endregion

		#region Private Properties -----------------------------------------------------------------
 
		/// <summary>
		/// Bool that allows OnLButtonUp events handling
		/// </summary>
		private bool m_enableLButtonUpMsg = false;

		#endregion

		#region Protected Attributes ---------------------------------------------------------------

		/// <summary>
		/// There is selection changed
		/// </summary>
		public event SelectionChangeEventHandler OnSelectionChangeEventArgs;

		/// <summary>
		/// Delegate for selection change event
		/// </summary>
		public delegate void SelectionChangeEventHandler(Object source, SelectionChangeEventArgs e);

		#endregion

		#region Overriden Methods ---------------------------------------------------------------

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		/// <summary>
		/// Public constructor
		/// </summary>
		public LDocumentRenderer()
		{
			LResManager.SetCurrentCulture();

			InitializeComponent();
			InitDocument();
		}

		#region Public Properties ------------------------------------------------------------------
		
		/// <summary>
		/// Set or get the Document
		/// </summary>
		public LDocument Document
		{
			get
			{
				return m_document;
			}

			set
			{
				m_document = value;
			}
		}

		/// <summary>
		/// Set or get the PenLayer
		/// </summary>
		public LLayers Layers
		{
			get
			{
				return m_Layers;
			}

			set
			{
				m_Layers = value.Clone();
			}
		}

		/// <summary>
		/// Set or get the stroke count
		/// </summary>
		public Int32 StrokeCount
		{
			get
			{
				return m_StrokeCount;
			}

			set
			{
				m_StrokeCount = value;
			}
		}

		/// <summary>
		/// Set or get the stroke count
		/// </summary>
		public Int32[] FirstStrokeIdOfEachLayer
		{
			get
			{
				return GetFirstStrokeIdOfEachLayer();
			}

			set
			{
				m_FirstStrokeIdOfEachLayer = new Int32[value.Length];
				value.CopyTo(m_FirstStrokeIdOfEachLayer, 0);
			}
		}

		/// <summary>
		/// Set or get the scale factor
		/// </summary>
		public float ScaleFactor
		{
			get
			{
				return m_ScaleFactor;
			}

			set
			{				
				bool w98 = (Environment.OSVersion.ToString().IndexOf("Windows 98") !=-1);

				// The scale is capped at 4 on Windows 98 and 8 elsewhere. A request of 10 stores
				// 8, and values below the cap are kept unchanged, including zero or negative ones.
				m_ScaleFactor = Math.Min(value, w98 ? 4 : 8);
			}
		}

		/// <summary>
		/// Set or get the smoothing mode
		/// </summary>
		public SmoothingMode SmoothingMode
		{
			get
			{
				return m_SmoothingMode;
			}

			set
			{
				m_SmoothingMode = value;
			}
		}
		
		/// <summary>
		/// Set the smoothing mode
		/// </summary>
		public SmoothingMode SmoothingModeBackup
		{
			set
			{
				m_SmoothingModeBackup = value;
			}
		}

		/// <summary>
		/// Set when a new selection is made
		/// </summary>
		public bool NewSelection
		{
			set
			{
				m_bNewSelection = value;
			}
		}

		/// <summary>
		/// Set the selection rectangle
		/// </summary>
		public RectangleF SelectionRectangle
		{
			set
			{
				if (AllowSelectionChanged)
				{
                    if (m_bNewSelection)
					{
						// The region is saved only on the first rectangle of a new selection
						// gesture. Later drags of the same gesture leave m_LastSelectedRegion
						// untouched until ShowSelection sets m_bNewSelection again.
						m_LastSelectedRegion = m_SelectedRegion.Clone();
						m_bNewSelection = false;
					}
					
					Region oldRegion = m_SelectedRegion;
					
					m_SelectedRegion = new Region(value);
					
					// After Xor, oldRegion holds only the area that differs between the old and
					// new rectangles. Only that band is repainted, not the whole control.
					oldRegion.Xor(m_SelectedRegion);
					
					// Invalidate the screen
					Invalidate(oldRegion);
				}
			}
		}

		/// <summary>
		/// Set or get the selected region
		/// </summary>
		public Region SelectedRegion
		{
			set
			{
				m_SelectedRegion = value.Clone();
			}

			get
			{
				return m_SelectedRegion;
			}
		}

		/// <summary>
		/// Set or get the last selected region
		/// </summary>
		public Region LastSelectedRegion
		{
			set
			{
				m_LastSelectedRegion = value.Clone();
			}

			get
			{
				return m_LastSelectedRegion;
			}
		}

		/// <summary>
		/// Set or get the allow selection change flag
		/// </summary>
		public bool AllowSelectionChanged
		{
			set
			{
				m_allowSelectionChanged = value;
			}

			get
			{
				return m_allowSelectionChanged;
			}
		}

		/// <summary>
		/// Set or get the rectangle selection mode
		/// </summary>
		public RectangleSelectionModeEnum RectangleSelectionMode
		{
			set
			{
				m_RectangleSelectionMode = value;
			}

			get
			{
				return m_RectangleSelectionMode;
			}
		}

		/// <summary>
		/// Get the selection point
		/// </summary>
		public Point SelectionPoint
		{
			get
			{
				return m_SelectionPoint;
			}
		}								

		/// <summary>
		/// Set or get the original width
		/// </summary>
		public int OriginalWidth
		{
			get
			{
				return m_OriginalWidth;
			}

			set
			{
				if (value > 0)
				{
					m_OriginalWidth = value;

					// The ratio is recomputed from both sides. While OriginalHeight is still 0 the
					// float division yields infinity rather than throwing.
					m_Ratio = (float) OriginalWidth / OriginalHeight;
				}
				else
				{
					throw new Exception("The width must be greater than zero");
				}
			}
		}

		/// <summary>
		/// Set or get the original height
		/// </summary>
		public int OriginalHeight
		{
			get
			{
				return m_OriginalHeight;
			}

			set
			{
				if (value > 0)
				{
					m_OriginalHeight = value;

					m_Ratio = (float) OriginalWidth / OriginalHeight;
				}
				else
				{
					throw new Exception("The height must be greater than zero");
				}
			}
		}

		/// <summary>
		/// Set or get the document width
		/// </summary>
		public int DocumentWidth
		{
			set
			{
				m_DocumentWidth = value;
			}
		}

		/// <summary>
		/// Set or get the Document height
		/// </summary>
		public int DocumentHeight
		{
			set
			{
				m_DocumentHeight = value;
			}
		}

		/// <summary>
		/// Set the x offset of eventually strokes out of drawing area.
		/// </summary>
		public float OverDAOffsetX
		{
			set
			{
				m_overDAOffsetX = value;
			}
		}

		/// <summary>
		/// Set the y offset of eventually strokes out of drawing area.
		/// </summary>
		public float OverDAOffsetY
		{
			set
			{
				m_overDAOffsetY = value;
			}
		}

		/// <summary>
		/// Set the last key pressed
		/// </summary>
		public Keys KeyPressed
		{
			set
			{
				m_KeyPressed = value;
			}
		}

		/// <summary>
		/// Set the stroke line style
		/// </summary>
		public bool StrokeLineStyle
		{
			set
			{
				m_StrokeLineStyle = value;
			}
		}

		/// <summary>
		/// Set or get the tension
		/// </summary>
		public float Tension
		{
			set
			{
				m_Tension = value;
			}
			get
			{
				return m_Tension;
			}
		}

		/// <summary>
		/// Get the ratio (width / height)
		/// </summary>
		public float Ratio
		{
			get
			{
				return m_Ratio;
			}
		}

		/// <summary>
		/// Set or get the matrix
		/// </summary>
		public Matrix Matrix
		{
			set
			{
				m_Matrix = value.Clone();
			}

			get
			{
				return m_Matrix;
			}
		}

		/// <summary>
		/// Set or get the rotation angle
		/// </summary>
		public RotationAngleEnum RotationAngle
		{
			set
			{
				switch (value)
				{
					case RotationAngleEnum.Angle_90:
					case RotationAngleEnum.Angle_270:
						// At 90° and 270° the page is portrait/landscape swapped. These setters
						// throw if DocumentWidth or DocumentHeight was never set to a positive
						// value. DocumentWidth and DocumentHeight must therefore be assigned
						// before RotationAngle.
						OriginalWidth = m_DocumentHeight;
						OriginalHeight = m_DocumentWidth;
						break;

					case RotationAngleEnum.Angle_0:
					case RotationAngleEnum.Angle_180:
						OriginalWidth = m_DocumentWidth;
						OriginalHeight = m_DocumentHeight;
						break;
				}

				m_RotationAngle = value;
			}

			get
			{
				return m_RotationAngle;
			}
		}

		/// <summary>
		/// Set or get the Min StrokeID
		/// </summary>
		public int MinStrokeID
		{
			set
			{
				m_MinStrokeID = value;
			}

			get
			{
				return m_MinStrokeID;
			}
		}

		/// <summary>
		/// Set or get the Max StrokeID
		/// </summary>
		public int MaxStrokeID
		{
			set
			{
				m_MaxStrokeID = value;
			}

			get
			{
				return m_MaxStrokeID;
			}
		}

		/// <summary>
		/// Return true if there is no stroke
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// A document whose layers hold no stroke is empty too.
				for (int l = 0; l < m_Layers.Count; l++)
				{
					if (! m_Layers[l].IsEmpty)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Return true if there is at least one selected stroke
		/// </summary>
		public bool IsThereSelectedStrokes
		{
			get
			{
				for (int l = 0; l < m_Layers.Count; l++)
				{
					for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
					{
						if (m_Layers[l].Strokes[s].Selected)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Return true if there is a partial selection 
		/// (There is at least one selected and one non-selected stroke)
		/// </summary>
		public bool IsTherePartialSelection
		{
			get
			{
				bool foundSelectedStrokes = false;
				bool foundNotSelectedStrokes = false;

				for (int l = 0; l < m_Layers.Count; l++)
				{
					for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
					{
						if (m_Layers[l].Strokes[s].Selected)
						{
							foundSelectedStrokes = true;
						}
						else
						{
							foundNotSelectedStrokes = true;
						}
					}
				}

				// True only when both kinds were found. An empty document gives false.
				if (foundSelectedStrokes)
				{
					return foundNotSelectedStrokes;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Return true if the document has several layers
		/// </summary>
		public bool IsMultiLayer
		{
			get
			{
				return (m_Layers.Count > 1);
			}
		}

		/// <summary>
		/// Return the selected strokes size
		/// </summary>
		public SizeF SelectionBoundSize
		{
			get
			{
				RectangleF boundsRectangle = GetStrokesBounds(SelectionStyle.SelectedStrokes);
					
				return new SizeF(boundsRectangle.Width, boundsRectangle.Height);
			}
		}

		/// <summary>
		/// Return the all strokes rectangle bounds
		/// </summary>
		public RectangleF StrokesBound
		{
			get
			{
				return GetStrokesBounds(SelectionStyle.AllStrokes);
			}
		}

		/// <summary>
		/// Return the selected strokes rectangle bounds
		/// </summary>
		public RectangleF SelectedStrokesBound
		{
			get
			{
				return GetStrokesBounds(SelectionStyle.SelectedStrokes);
			}
		}

		/// <summary>
		/// Float between 1 and 100
		/// </summary>
		public long JpegQuality
		{
			set
			{
				long myQuality = value;
				
				// Values above 100 become 100, and negatives become 1. Zero is kept as 0.
				if (myQuality > 100)
				{
					myQuality = 100;
				}
				else if (myQuality < 0)
				{
					myQuality = 1;
				}

				m_JpegQuality = myQuality;
			}
			
			get
			{
				return m_JpegQuality;
			}
		}

		/// <summary>
		/// Float > 0 (dpi)
		/// </summary>
		public float BitmapResolution
		{
			get
			{
				// The default is 72 dpi when the registry has no value.
				int nResolution = 72;
				try
				{
					// Use the previous BMP resolution
					LRegManager.GetValue(LRegManager.RegEnum.LAST_BITMAP_RESOLUTION,
						ref nResolution, true);
				}
				catch
				{
					// A registry read failure is treated like an unset value, which opens the
					// resolution dialog.
					nResolution = 0;
				}

				// This getter can show a modal dialog, so reading BitmapResolution is not
				// side-effect free.
				if (nResolution == 0)
				{
					// Open resolution dialog box if there is no bitmap resolution set in registry
					ImageResolutionDlg irdlg = new ImageResolutionDlg();					
					irdlg.ShowDialog(this);
					nResolution = (int)irdlg.Resolution;
				}

				return nResolution;
			}
		}

		/// <summary>
		/// Get or set the selection rectangle's brush
		/// </summary>
		public Brush SelectionRectBrush
		{			
			get
			{				
				return m_SelectionRectBrush;
			}

			set
			{
				m_SelectionRectBrush = value;
			}
		}

		/// <summary>
		/// Get the unselected strokes, and set its brush
		/// </summary>
		public Brush NormalBrush
		{
			
			get
			{				
				return m_NormalBrush;
			}

			set
			{
				Region oldRegion = new Region();
				// Start from an empty region so the union covers exactly the strokes recoloured,
				// and only those are invalidated.
				oldRegion.MakeEmpty();
				m_NormalBrush = value;
                LStroke currentStroke = null;

				for (int j = 0; j < Layers.Count; j++)
				{
					for (int i = 0; i < Layers[j].Strokes.Count; i++)
					{
						currentStroke = Layers[j].Strokes[i];

                        currentStroke.NormalBrush = value;

						oldRegion.Union(currentStroke.Region);
					}
				}

				this.Invalidate(oldRegion);
				
			}
		}
		/// <summary>
		/// Get the selected strokes and set its brush
		/// </summary>
		public Brush SelectionBrush
		{
			
			get
			{				
				return m_SelectionBrush;
			}

			set
			{
				Region oldRegion = new Region();
				oldRegion.MakeEmpty();
				m_SelectionBrush = value;
                LStroke currentStroke = null;

				for (int j = 0; j < Layers.Count; j++)
				{
					for (int i = 0; i < Layers[j].Strokes.Count; i++)
					{
						currentStroke = Layers[j].Strokes[i];

                        currentStroke.SelectionBrush = value;

						oldRegion.Union(currentStroke.Region);
					}
				}

				this.Invalidate(oldRegion);
			}
		}

		#endregion

		#region Private Methods --------------------------------------------------------------------

        private void CheckForStrokesOutOfDrawingAreaBounds()
        {
            // Use StrokeBoundsRectangle
            // Check if there is strokes out of drawing area.
            RectangleF strokesBounds = GetStrokesBounds(SelectionStyle.AllStrokes, true);

            // Strokes that extend left of or above the page give a negative bound. Its magnitude
            // becomes the offset. For example, strokesBounds.X = -12 gives an offset of 12.
            m_overDAOffsetX = (strokesBounds.X < 0) ? Math.Abs(strokesBounds.X) : 0;
            m_overDAOffsetY = (strokesBounds.Y < 0) ? Math.Abs(strokesBounds.Y) : 0;

            // The page is first grown to reach the furthest stroke edge. Convert.ToInt32 rounds to
            // the nearest integer, so an edge at 820.5 gives 820 (banker's rounding).
            OriginalWidth = (OriginalWidth < strokesBounds.X + strokesBounds.Width) ? Convert.ToInt32(strokesBounds.X + strokesBounds.Width) : OriginalWidth;
            OriginalHeight = (OriginalHeight < strokesBounds.Y + strokesBounds.Height) ? Convert.ToInt32(strokesBounds.Y + strokesBounds.Height) : OriginalHeight;
           
            // When an offset exists, the page grows by the offset and every path is translated by
            // it. After this, no stroke sits at a negative coordinate. Each call moves the paths
            // again, so running this twice shifts them twice.
            if ((m_overDAOffsetX != 0) | (m_overDAOffsetY != 0))
            {
                OriginalWidth = OriginalWidth + Convert.ToInt32(m_overDAOffsetX);
                OriginalHeight = OriginalHeight + Convert.ToInt32(m_overDAOffsetY);

                LStroke currentStroke = null;
                Matrix trans = new Matrix();
                trans.Translate(m_overDAOffsetX, m_overDAOffsetY, MatrixOrder.Append);

                for (int l = 0; l < Layers.Count; l++)
                {
                    for (int s = 0; s < Layers[l].Strokes.Count; s++)
                    {
                        currentStroke = Layers[l].Strokes[s];
                        currentStroke.GraphicsPath.Transform(trans);
                    }
                }
            }
        }
        
		#region BuildDocument

		/// <summary>
		/// Build a LDocument
		/// </summary>
		/// <returns>return the Ldocument</returns>

		public LDocument BuildDocument(SelectionStyle selectionStyle)
		{			
			LDocument penDoc = new LDocument();

			penDoc.IsManaged = false;

			// Saving image
			byte[] binaryImage;
			// The preview embedded in the document is fitted into 165 by 180 units with the same
			// selection filter as the ink.
			penDoc.Image.Format = GetImageAsBinary(165, 180, out binaryImage, selectionStyle);
			penDoc.Image.BinaryContent = binaryImage;
			
			// Saving paper
			penDoc.Paper.Areas.Add("drawing", 
				0 , 
				0 , 
				m_DocumentDrawingAreaSize.Width , 
				m_DocumentDrawingAreaSize.Height , 
				"drawing");

			// Saving ink 
			LStroke currentStroke = null;
			// A layer is added to the output only once one of its strokes passes the filter.
			// Source layers left empty by the filter do not appear in the built document.
			bool newLayer = true;
			int layerIndex = -1;
			

			for (int l = 0; l < Layers.Count; l++)
			{
				newLayer = true;
				layerIndex = -1;
				Calbelia.Pen.Document.AreaWriter drawingArea = new Calbelia.Pen.Document.AreaWriter("drawing");

				for (int s = 0; s < Layers[l].Strokes.Count; s++)
				{
					currentStroke = Layers[l].Strokes[s];

					switch(selectionStyle)
					{
						case SelectionStyle.NotSelectedStrokes:
							if (currentStroke.Selected)
							{
								continue;
							}
							break;

						case SelectionStyle.SelectedStrokes:
							if (! currentStroke.Selected)
							{
								continue;
							}
							break;

						case SelectionStyle.StrokesFromLastSynchro:
							// The last entry is the first stroke ID of the last non-background
							// layer with strokes, taken to mark the last synchronisation. Stroke
							// IDs below it belong to earlier synchronisations. If no such layer
							// exists the array is empty and the index throws.
							if (currentStroke.StrokeID < GetFirstStrokeIdOfEachLayer()[GetFirstStrokeIdOfEachLayer().Length - 1])
							{
								continue;
							}
							break;

						case SelectionStyle.StrokesNotFromLastSynchro:
							if (currentStroke.StrokeID >= GetFirstStrokeIdOfEachLayer()[GetFirstStrokeIdOfEachLayer().Length - 1])
							{
								continue;
							}
							break;
					}

					if (newLayer)
					{
						layerIndex = penDoc.Layers.Add();

						newLayer = false;
					}

					drawingArea.AddStroke(
						currentStroke.Duration,
						currentStroke.StartS,
						currentStroke.StartMS,
						currentStroke.XCoords,
						currentStroke.YCoords,
						currentStroke.Forces);
				}

				if (layerIndex != -1)
				{					
					drawingArea.Add(penDoc.Layers[layerIndex]);
				}
			}

			return penDoc;
		}

		#endregion
		 
		/// <summary>
		/// Clone the LDocumentRenderer class
		/// </summary>
		/// <returns>return a cloned LDocumentRenderer</returns>
		public LDocumentRenderer Clone()
		{
			// A fresh renderer runs its own InitDocument. The loop below fills it stroke by
			// stroke, and the copied stroke timing keeps replay data.
			LDocumentRenderer clone = new LDocumentRenderer();

			for (int l = 0; l < Layers.Count; l++)
			{
				clone.Layers.AddLayer(Layers[l].LayerName);
				for (int s = 0;s< Layers[l].Strokes.Count ;s++)
				{
					clone.AddStroke(
						l, 
						Layers[l].Strokes[s].XCoords, 
						Layers[l].Strokes[s].YCoords, 
						Layers[l].Strokes[s].Forces);

					clone.Layers[l].Strokes[s].Duration = Layers[l].Strokes[s].Duration;
					clone.Layers[l].Strokes[s].StartMS = Layers[l].Strokes[s].StartMS;
					clone.Layers[l].Strokes[s].StartS = Layers[l].Strokes[s].StartS;
				}
			}

			clone.Document = m_document;
			// The Layers setter stores a clone of this renderer's layers. That clone replaces the
			// layers the loop above built in the copy.
			clone.Layers = m_Layers;
			clone.ScaleFactor = m_ScaleFactor;
			clone.SmoothingMode = m_SmoothingMode;
			clone.SmoothingModeBackup = m_SmoothingModeBackup;
			clone.SelectedRegion = m_SelectedRegion;
			clone.LastSelectedRegion = m_LastSelectedRegion;			
			clone.m_SelectionPoint = m_SelectionPoint;
			clone.SelectionRectBrush = m_SelectionRectBrush;

			// The brush setters walk every stroke and invalidate. They are skipped when the source
			// brush is null, because the setters assign to each stroke.
			if (m_SelectionBrush != null)
			{
				clone.SelectionBrush = m_SelectionBrush;
			}

            if (m_NormalBrush != null)
            {
                clone.NormalBrush = m_NormalBrush;
            }

			clone.NewSelection = m_bNewSelection;
			clone.OriginalWidth = m_OriginalWidth;
			clone.OriginalHeight = m_OriginalHeight;
			clone.DocumentWidth = m_DocumentWidth;
			clone.DocumentHeight = m_DocumentHeight;
			clone.OverDAOffsetX = m_overDAOffsetX;
			clone.OverDAOffsetY = m_overDAOffsetY;
			clone.DocumentDrawingAreaSize = m_DocumentDrawingAreaSize;
			// The RotationAngle setter recomputes OriginalWidth and OriginalHeight from
			// DocumentWidth and DocumentHeight. It must stay after those assignments, and it
			// overrides the two Original values copied just above.
			clone.RotationAngle = m_RotationAngle;
			clone.Matrix = m_Matrix;
			clone.KeyPressed = m_KeyPressed;
			
			clone.MinStrokeID = m_MinStrokeID;
			clone.MaxStrokeID = m_MaxStrokeID;
			clone.FirstStrokeIdOfEachLayer = m_FirstStrokeIdOfEachLayer;

			clone.RectangleSelectionMode = m_RectangleSelectionMode;
			clone.JpegQuality = m_JpegQuality;

			clone.Size = new Size(Size.Width, Size.Height);
			clone.AllowSelectionChanged = AllowSelectionChanged;  
			clone.StrokeLineStyle = m_StrokeLineStyle;
			clone.Tension = m_Tension;

			clone.SetStyle(ControlStyles.DoubleBuffer, GetStyle(ControlStyles.DoubleBuffer));
			clone.SetStyle(ControlStyles.UserPaint, GetStyle(ControlStyles.UserPaint));
			clone.SetStyle(ControlStyles.AllPaintingInWmPaint, GetStyle(ControlStyles.AllPaintingInWmPaint));

			return clone;
		}

		/// <summary>
		/// Reset the Document and delete al layer, stroke exept the first one who can't be delete
		/// </summary>
		public void Reset()
		{
			// Init a new document
			InitDocument();

			// Invalidate the render window
			Invalidate();
		}

		/// <summary>
		/// Merge two or more Pen documents on top of each other's
		/// </summary>
		/// <param name="penDocFileNames">An array of full path names of the pen documents to merge</param>
		/// <param name="deleteOriginalDocs">As input: Do you want to delete the original documents after merging.
		/// <br>As output: true=> all documents were deleted
		/// <br>false=> some or none of the original documents were deleted.</param>
		/// <returns>Null on success. Otherwise returns an error description</returns>
		public string Merge(string[] penDocFileNames, ref bool deleteOriginalDocs)
		{
			// By default, show merge preview
			return Merge(penDocFileNames, ref deleteOriginalDocs, true);
		}

		/// <summary>
		/// Merge two or more Pen documents on top of each other's
		/// </summary>
		/// <param name="penDocFileNames">An array of full path names of the pen documents to merge</param>
		/// <param name="deleteOriginalDocs">As input: Do you want to delete the original documents after merging.
		/// <br>As output: true=> all documents were deleted
		/// <br>false=> some or none of the original documents were deleted.</param>
		/// <param name="showPreview">False: Do not show preview
		/// <br>True: Show merge preview</param>
		/// <returns>Null on success. Otherwise returns an error description</returns>
		public string Merge(string[] penDocFileNames, ref bool deleteOriginalDocs, bool showPreview)
		{
			// Merge the specified pen docs, layer by layer
			LDocumentRenderer[] renderers = new LDocumentRenderer[penDocFileNames.Length];
			for (int i = 0; i < renderers.Length; i++)
			{
				// Each file is loaded into its own renderer before the merge. An exception from
				// any file stops the merge before anything is combined.
				LDocument penDoc = new LDocument(penDocFileNames[i]);
				renderers[i] = new LDocumentRenderer();

				try
				{
					renderers[i].BuildImage(penDoc);
				}
				catch (Exception ex)
				{
					// Rethrow the exception to the caller
					throw ex;
				}
			}

			// Delegate to the private merge function
			return Merge(renderers, ref deleteOriginalDocs, showPreview);
		}

		/// <summary>
		/// Merge two or more Pen documents on top of each other's
		/// </summary>
		/// <param name="penDocuments">An array of Pen documents to merge</param>
		/// <param name="deleteOriginalDocs">As input: Do you want to delete the original documents after merging.
		/// <br>As output: true=> all documents were deleted
		/// <br>false=> some or none of the original documents were deleted.</param>
		/// <returns>Null on success. Otherwise returns an error description</returns>
		public string Merge(LDocument[] penDocuments, ref bool deleteOriginalDocs)
		{
			// By default, show merge preview
			return Merge(penDocuments, ref deleteOriginalDocs, true);
		}

		/// <summary>
		/// Merge two or more Pen documents on top of each other's
		/// </summary>
		/// <param name="penDocFileNames">An array of Pen documents to merge</param>
		/// <param name="deleteOriginalDocs">As input: Do you want to delete the original documents after merging.
		/// <br>As output: true=> all documents were deleted
		/// <br>false=> some or none of the original documents were deleted.</param>
		/// <param name="showPreview">False: Do not show preview
		/// <br>True: Show merge preview</param>
		/// <returns>Null on success. Otherwise returns an error description</returns>
		public string Merge(LDocument[] penDocuments, ref bool deleteOriginalDocs, bool showPreview)
		{
			// Merge the specified pen docs, layer by layer
			LDocumentRenderer[] renderers = new LDocumentRenderer[penDocuments.Length];
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i] = new LDocumentRenderer();
				try
				{
					renderers[i].BuildImage(penDocuments[i]);
				}
				catch (Exception ex)
				{
					// Rethrow the exception to the caller
					throw ex;
				}
			}

			// Delegate to the private merge function
			return Merge(renderers, ref deleteOriginalDocs, showPreview);
		}

		/// <summary>
		/// Merge two or more Pen documents on top of each other's
		/// </summary>
		/// <param name="penDocFileNames">An array of Pen documents to merge</param>
		/// <param name="deleteOriginalDocs">As input: Do you want to delete the original documents after merging.
		/// <br>As output: true=> all documents were deleted
		/// <br>false=> some or none of the original documents were deleted.</param>
		/// <returns>Null on success. Otherwise returns an error description</returns>
		public string Merge(LDocumentRenderer[] penDocRenderers, ref bool deleteOriginalDocs)
		{
			// By default, show merge preview
			return Merge(penDocRenderers, ref deleteOriginalDocs, true);
		}

		/// <summary>
		/// Add a new layer to the Layers collection
		/// </summary>
		/// <param name="layerName">The layerName</param>
		/// <returns>return the created layer</returns>
		public LLayer AddLayer(string layerName)
		{
			return m_Layers.AddLayer(layerName);
		}

		/// <summary>
		/// Add a new stroke
		/// </summary>
		/// <param name="layer">The layer number</param>
		/// <param name="xCoord">An array of X values of the points making the stroke</param>
		/// <param name="yCoord">An arrayof Y values of the points making the stroke</param>
		/// <param name="forces">An array of pressure of the points making the stroke</param>
		/// <returns></returns>
		public LStroke AddStroke(int layer, float[] xCoord, float[] yCoord, byte[] forces)
		{
			// Stroke IDs come from one counter shared by all layers. They increase in insertion
			// order, which is what the last-sync and trackbar ID comparisons rely on.
			LStroke stroke = m_Layers[layer].AddStroke(m_StrokeCount, xCoord, yCoord, forces);

			m_StrokeCount++;

			return stroke;
		}

		/// <summary>
		/// Set the normal and selection strokes width
		/// </summary>
		/// <param name="normalStrokesWidth">The normal strokes width</param>
		/// <param name="selectedStrokesWidth">The selected strokes width</param>
		/// <returns>return the old pen width</returns>
		public float SetStrokesWidth(float normalStrokesWidth, float selectedStrokesWidth)
		{
			LStroke currentStroke = null;

			float oldPenWidth = 0;

			try
			{
				// The first stroke of layer 0 serves as the sample for the current width. When
				// indexing throws ArgumentOutOfRangeException, 0.4 is returned and no stroke width
				// is changed.
				currentStroke = Layers[0].Strokes[0];

				oldPenWidth = currentStroke.SelectionPen.Width;
			}
			catch (System.ArgumentOutOfRangeException)
			{
				oldPenWidth = 0.4f;

				return oldPenWidth;
			}

			for (int l = 0; l < Layers.Count; l++)
			{
				for (int s = 0; s < Layers[l].Strokes.Count; s++)
				{
					currentStroke = Layers[l].Strokes[s];

					currentStroke.NormalPenWidth = normalStrokesWidth;

					currentStroke.SelectionPenWidth = selectedStrokesWidth;
				}
			}

			return oldPenWidth;
		}

		/// <summary>
		/// Get the stroke bounds which is not using the global shared matrix
		/// </summary>
		/// <param name="selectionStyle">Selection style</param>
		/// <returns></returns>
		public RectangleF GetStrokesBounds(SelectionStyle selectionStyle)
		{
			return GetStrokesBounds(selectionStyle, false);
		}

		/// <summary>
		/// Get the stroke bounds
		/// </summary>
		/// <param name="selectionStyle">Selection style</param>
		/// <param name="useMatrix">To specify if the global shared matrix have to be used</param>
		/// <returns></returns>
		public RectangleF GetStrokesBounds(SelectionStyle selectionStyle, bool useMatrix)
		{
			Matrix theMatrix;

			if (useMatrix)
			{
				// The cloned matrix holds the rotation and offsets of the last paint. Dividing out
				// the scale gives bounds in unscaled, rotated page units. For example, at scale 2
				// a stroke drawn at screen x 100 reports x 50.
				theMatrix = m_Matrix.Clone();
				theMatrix.Scale(1 / ScaleFactor, 1 / ScaleFactor, MatrixOrder.Append);
			}
			else
			{
				theMatrix = new Matrix (1, 0, 0, 1, 0, 0);
			}

			// X1 and Y1 start at float.MaxValue so the first stroke always replaces them.
			float X1 = float.MaxValue;
			float Y1 = float.MaxValue;
			// X2 and Y2 start at 0, not at a minimum value. A selection lying entirely at negative
			// coordinates therefore still reports a right or bottom edge of 0, which widens the
			// rectangle.
			float X2 = 0;
			float Y2 = 0;
			bool foundSomeStrokes = false;

			for (int l = 0; l < m_Layers.Count; l++)
			{
				for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
				{
					LStroke currentStroke = m_Layers[l].Strokes[s];
					RectangleF strokeBounds = new RectangleF();

					switch (selectionStyle)
					{
						case SelectionStyle.NotSelectedStrokes:
							if (currentStroke.Selected)
							{
								continue;
							}
							break;

						case SelectionStyle.SelectedStrokes:
							if (! currentStroke.Selected)
							{
								continue;
							}
							break;

						case SelectionStyle.StrokesFromLastSynchro:
							if (currentStroke.StrokeID < GetFirstStrokeIdOfEachLayer()[GetFirstStrokeIdOfEachLayer().Length - 1])
							{
								continue;
							}
							break;

						case SelectionStyle.StrokesNotFromLastSynchro:
							if (currentStroke.StrokeID >= GetFirstStrokeIdOfEachLayer()[GetFirstStrokeIdOfEachLayer().Length - 1])
							{
								continue;
							}
							break;
					}

					foundSomeStrokes = true;
					
					// Bounds include the selection pen width, so thicker pens give a larger crop.
					strokeBounds = currentStroke.GraphicsPath.GetBounds(theMatrix, currentStroke.SelectionPen);

					if (strokeBounds.Left < X1)
					{
						X1 = strokeBounds.Left;
					}
					if (strokeBounds.Top < Y1)
					{
						Y1 = strokeBounds.Top;
					}
					if (strokeBounds.Right > X2)
					{
						X2 = strokeBounds.Right;
					}
					if (strokeBounds.Bottom > Y2)
					{
						Y2 = strokeBounds.Bottom;
					}
				}
			}

			// When no stroke passes the filter, an all-zero rectangle is returned. Callers test it
			// with IsEmpty, as GetImage does to fall back to the full page.
			if (! foundSomeStrokes)
			{
				return new RectangleF(0, 0, 0, 0);
			}
			else
			{
				//Return the picture bounds
				return new RectangleF(X1, Y1, X2 - X1, Y2 - Y1);
			}
		}

		/// <summary>
		/// Get a copy of FirstStrokeIdOfEachLayer
		/// </summary>
		/// <returns></returns>
		private Int32[] GetFirstStrokeIdOfEachLayer()
		{
			// Layer 0 is skipped, so index 0 of the result is the first non-background layer.
			// Layers without strokes contribute nothing, so positions do not map one-to-one to
			// layer numbers.
			ArrayList l = new ArrayList (5);

			// m_FirstStrokeIdOfEachLayer[0] is always 0 cause layer 0 contains only background
			for (int i = 1; i < Layers.Count; i++)
			{
				if (Layers[i].Strokes.Count > 0)
				{
					l.Add (Layers[i].Strokes[0].StrokeID);
				}
			}

			Int32[] array = new Int32 [l.Count];
			l.CopyTo (0, array, 0, l.Count);

			return array;
		}

		#region Save

		/// <summary>
		/// Save the current image
		/// </summary>
		/// <param name="outputFileName">The file name to write in</param>
		/// <param name="imageFormat">The output file format. Refer to System.Drawing.Imaging.ImageFormat</param>
		public void Save(string outputFileName, ImageFormat imageFormat)
		{
			this.Save(outputFileName, imageFormat, 1);
		}

		/// <summary>
		/// Save the current image
		/// </summary>
		/// <param name="outputFileName"></param>
		/// <param name="imageFormat"></param>
		public void Save(string outputFileName, string imageFormat)
		{
			switch (imageFormat)
			{
				case "ej" : //jpeg
					Save(outputFileName, ImageFormat.Jpeg, 1);
					break;
				case "ee" : //metafile
					Save(outputFileName, ImageFormat.Emf, 1);
					break;
				case "eb": //bmp
					Save(outputFileName, ImageFormat.Bmp, 1);
					break;
			}
		}

		/// <summary>
		/// Save the current image
		/// </summary>
		/// <param name="outputFileName">The file name to write in</param>
		/// <param name="imageFormat">The output file format. Refer to System.Drawing.Imaging.ImageFormat</param>
		/// <param name="maxWidth">The max image width</param>
		/// <param name="maxHeight">The max image height</param>
		public void Save(string outputFileName, ImageFormat imageFormat, int maxWidth, int maxHeight, bool askForResolution)
		{
			// To fit, the scale is set by the width first and falls back to the height when the
			// height would reach the limit. With max 165x180 and a page of 800x600: 165/800 ≈
			// 0.206, and 0.206 × 600 ≈ 124 < 180, so the width governs.
			float scaleFactor = 1;

			scaleFactor = (float) maxWidth / (float) this.OriginalWidth;

			if (scaleFactor * this.OriginalHeight >= maxHeight)
			{
				scaleFactor = (float)maxHeight / (float)this.OriginalHeight;
			}

			this.Save(outputFileName, imageFormat, scaleFactor, askForResolution);
		}

		/// <summary>
		/// Save the current image
		/// </summary>
		/// <param name="outputFileName">The file name to write in</param>
		/// <param name="imageFormat">The output file format. Refer to System.Drawing.Imaging.ImageFormat</param>
		/// <param name="maxWidth">The max image width</param>
		/// <param name="maxHeight">The max image height</param>
		public void Save(string outputFileName, ImageFormat imageFormat, int maxWidth, int maxHeight)
		{
			this.Save(outputFileName, imageFormat, maxWidth, maxHeight, true);
		}

		/// <summary>
		/// Save the current image
		/// </summary>
		/// <param name="outputFileName">The file name to write in</param>
		/// <param name="imageFormat">The output file format. Refer to System.Drawing.Imaging.ImageFormat</param>
		/// <param name="scaleFactor">The scale factor</param>
		public void Save(string outputFileName, ImageFormat imageFormat, float scaleFactor)
		{
			this.Save(outputFileName, imageFormat, scaleFactor, true);
		}

		/// <summary>
		/// Save the current image
		/// </summary>
		/// <param name="outputFileName">The file name to write in</param>
		/// <param name="imageFormat">The output file format. Refer to System.Drawing.Imaging.ImageFormat</param>
		/// <param name="scaleFactor">The scale factor</param>
		public void Save(string outputFileName, ImageFormat imageFormat, float scaleFactor, bool askForResolution)
		{
			string fileName = outputFileName;
			try
			{
				FileInfo fi = new FileInfo(fileName); 

				// Any existing file is removed first. Any failure, including a missing file or a
				// locked file, is ignored here.
				fi.Delete();
			}
			catch {} //The file doesn't exist, we can continue

			if (imageFormat == ImageFormat.Emf)
			{
				// EMF export always crops to the selected strokes. GetImage selects all strokes
				// first when none are selected.
				Metafile img = (Metafile)(GetImage(scaleFactor, 
					imageFormat, 
					SelectionStyle.SelectedStrokes, 
					ImageBounds.Crop, 
					RotationAngle,
					askForResolution));

				Graphics g = this.CreateGraphics();
				IntPtr hdc = g.GetHdc();
				FileStream fs = null;

				try
				{
					// The output metafile is created against this control's device context, so the
					// control must have a window handle at this point.
					fs = new FileStream(outputFileName, FileMode.OpenOrCreate);

					Metafile ResultMetafile = new Metafile(fs,
						hdc,
						new Rectangle(0, 0, img.Width , img.Height),
						MetafileFrameUnit.Pixel,
						EmfType.EmfPlusDual);

					// The HDC must be released before Graphics.FromImage draws into the new
					// metafile. The catch path releases it only when this has not run.
					g.ReleaseHdc(hdc);
					hdc = IntPtr.Zero;
					g.Dispose();
			
					g = Graphics.FromImage(ResultMetafile);
					g.DrawImage(img, 0, 0);
					g.Dispose();
				
					fs.Close();
				}
				catch (Exception ex)
				{
					if (hdc != IntPtr.Zero)
					{
						g.ReleaseHdc( hdc );
					}
					g.Dispose();
					if (fs != null)
					{
						fs.Close();
					}
					throw ex;
				}
			}
			else if (imageFormat == ImageFormat.Bmp || imageFormat == ImageFormat.Jpeg || imageFormat == ImageFormat.Png)
			{
				Bitmap img = (Bitmap)(GetImage(	scaleFactor, 
												imageFormat, 
												SelectionStyle.SelectedStrokes, 
												ImageBounds.Crop, 
												RotationAngle,
												askForResolution));

				if (imageFormat == ImageFormat.Jpeg)
				{
					ImageCodecInfo encoderInfo;
					EncoderParameters encoderParameters;

					// When no JPEG encoder with that MIME type is installed, the plain Save
					// without quality settings is used.
					if (this.SetJpegEncoder(out encoderInfo, out encoderParameters) == true)
					{
						img.Save(fileName, encoderInfo, encoderParameters);
					}
					else
					{
						img.Save(fileName, imageFormat);
					}
				}
				else
				{
					img.Save(fileName, imageFormat);
				}
				img.Dispose();
			}
		}

		/// <summary>
		/// Init the encoder
		/// </summary>
		/// <param name="myImageCodecInfo"></param>
		/// <param name="myEncoderParameters"></param>
		/// <returns></returns>
		private	bool SetJpegEncoder(out ImageCodecInfo myImageCodecInfo , out EncoderParameters myEncoderParameters)
		{
			// Get an ImageCodecInfo object that represents the JPEG codec.
			bool retval = true;
			// A null codec makes the method return false. The parameters are still built either
			// way.
			myImageCodecInfo = GetEncoderInfo("image/jpeg");
			if (myImageCodecInfo == null) retval = false;

			// Create an Encoder object based on the GUID

			// for the Quality parameter category.
			Encoder myEncoder1 =
				Encoder.Quality;

			// for the Compression parameter category.
			Encoder myEncoder2 =
				Encoder.Compression;

			// for the Color Depth parameter category.
			Encoder myEncoder3 =
				Encoder.ColorDepth;

			// Create an EncoderParameters object.
			// An EncoderParameters object has an array of EncoderParameter
			// objects. In this case, there are three
			// EncoderParameter objects in the array.
			myEncoderParameters = new EncoderParameters(3);


			// Save the bitmap as a JPEG file with the configured quality level.
			EncoderParameter myEncoderParameter1 =
				new EncoderParameter(myEncoder1, m_JpegQuality);
			// Slots are filled as 0, 2, 1. All three of the EncoderParameters(3) entries end up
			// set, whatever the order.
			myEncoderParameters.Param[0] = myEncoderParameter1;

			EncoderParameter myEncoderParameter2 =
				new EncoderParameter(myEncoder2, (long)EncoderValue.CompressionLZW);
			myEncoderParameters.Param[2] = myEncoderParameter2;

			EncoderParameter myEncoderParameter3 =
				new EncoderParameter(myEncoder3, 24L);
			myEncoderParameters.Param[1] = myEncoderParameter3;

			return retval;
		}

		/// <summary>
		/// Retreive the encoding object
		/// </summary>
		/// <param name="mimeType"></param>
		/// <returns></returns>
		private static ImageCodecInfo GetEncoderInfo(String mimeType)
		{
			int j;
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
	
			for(j = 0; j < encoders.Length; ++j)
			{
				if(encoders[j].MimeType == mimeType)
					return encoders[j];
			}
			return null;
		}


		/// <summary>
		/// Print the drawing image (Metafile)
		/// </summary>
		/// <param name="verbose">Show/Not show verbose mode window</param>
		public void PrintImage(bool verbose)
		{
			//Define the printer dialog to use and launch it
			if (verbose)
			{
				PrintDialog printDialog = new PrintDialog();
				printDialog.Document = m_PenPrintDoc;
				if (DialogResult.OK != printDialog.ShowDialog(this))
				{
					return;
				}
			}
			//Then print
			try
			{
				if (m_PenPrintDoc.PrinterSettings.IsValid)
				{
					m_PenPrintDoc.Print();
				}
				else
				{
					MessageBox.Show(LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrint"), LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrintCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (Exception)
			{
				MessageBox.Show(LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrint"), LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrintCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Manages the page setup before any printing or print-preview
		/// </summary>
		public void PrintPageSetup()
		{
			try
			{
				m_PenPageSetupDlg.Document = m_PenPrintDoc;
				m_PenPageSetupDlg.ShowDialog(this);
			}
			catch
			{
				MessageBox.Show(LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrintPageSetup"), LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrintPageSetupCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Manages Pen document print preview
		/// </summary>
		public void PrintPreview()
		{
			try
			{
				if (m_PenPrintDoc.PrinterSettings.IsValid)
				{
					m_PrintPreviewDlg = new PrintPreviewDialog();
					m_PrintPreviewDlg.Document = m_PenPrintDoc;
					m_PrintPreviewDlg.ShowDialog(this);
				}
				else
				{
					MessageBox.Show(LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrintPreview"), LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrintPreviewCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch
			{
				MessageBox.Show(LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrintPreview"), LResManager.GetString(UIPackage.UI_MESSAGEBOX, "EMPrintPreviewCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// The PrintPage event in used to output image to printer
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="ev">The event arguments</param>
		private void m_PenPrintDoc_PrintPage(object sender, PrintPageEventArgs ev)
		{
			Metafile printImage;
			// When the selection fits inside the margins it prints at scale 1. Otherwise it is
			// fitted into the margin box keeping its aspect ratio.
			if ((ev.MarginBounds.Width > GetStrokesBounds(SelectionStyle.SelectedStrokes).Width) && (ev.MarginBounds.Height > GetStrokesBounds(SelectionStyle.SelectedStrokes).Height))
			{
				printImage = GetImageAsMetafile(1, 
					SelectionStyle.SelectedStrokes, 
					ImageBounds.Crop, 
					RotationAngleEnum.Angle_0);
			}
			else
			{// Resize printed image
				printImage = GetImageAsMetafile(ev.MarginBounds.Width, 
					ev.MarginBounds.Height, 
					SelectionStyle.SelectedStrokes, 
					ImageBounds.Crop, 
					RotationAngleEnum.Angle_0);
			}

			//Draw image
			ev.Graphics.DrawImage(printImage, ev.MarginBounds.X, ev.MarginBounds.Y, printImage.Width, printImage.Height);
			printImage.Dispose();
		}

		#endregion

		#region GetImageAsBinary

		/// <summary>
		/// Return the image as binary bytes, enhanced metafile format with all strokes
		/// </summary>
		/// <param name="maxWidth">The max image width</param>
		/// <param name="maxHeight">The max image height</param>
		/// <param name="binaryImage">The image as bytes as out parameter</param>
		/// <returns></returns>
		public DocumentConst.PreviewFormat GetImageAsBinary(int maxWidth, int maxHeight, out byte[] binaryImage)
		{
			return GetImageAsBinary(maxWidth, maxHeight, out binaryImage, SelectionStyle.AllStrokes);
		}

		/// <summary>
		/// Return the image as binary bytes, enhanced metafile format
		/// </summary>
		/// <param name="maxWidth">The max image width</param>
		/// <param name="maxHeight">The max image height</param>
		/// <param name="binaryContent">The image as bytes as out parameter</param>
		/// <param name="selectionStyle">The selection style</param>
		/// <returns></returns>
		public DocumentConst.PreviewFormat GetImageAsBinary(int maxWidth, int maxHeight, out byte[] binaryContent, SelectionStyle selectionStyle)
		{
			SelectionStyle paintSelectionStyle = SelectionStyle.AllStrokes;

			int imageWidth = 0;

			int imageHeight = 0;

			float scaleFactor = 1;

			//calculate image size
			scaleFactor = (float) maxWidth / (float) this.OriginalWidth;

			// The fit uses the same width-first rule as Save. For example, a page of 600x900 into
			// 165x180: 165/600 = 0.275, and 0.275 × 900 = 247.5 ≥ 180, so the scale becomes
			// 180/900 = 0.2.
			if (scaleFactor * this.OriginalHeight >= maxHeight)
			{
				scaleFactor = (float)maxHeight / (float)this.OriginalHeight;
			}

			imageWidth = (int)(m_OriginalWidth * scaleFactor);

			imageHeight = (int)(OriginalHeight * scaleFactor);

			paintSelectionStyle = selectionStyle;

			MemoryStream ms = new MemoryStream();
			Graphics g = this.CreateGraphics();
			IntPtr hdc = g.GetHdc();
			Metafile img = new Metafile (ms, 
				hdc,
				new RectangleF (0, 0, imageWidth, imageHeight),
				MetafileFrameUnit.Pixel,
				EmfType.EmfPlusDual);

			g.ReleaseHdc(hdc);
			g.Dispose();

			//Paint the preview
			g = 
				Graphics.FromImage(img);
			// The preview is always rendered unrotated, whatever the current view angle.
			PaintPenImage(ref g, scaleFactor, paintSelectionStyle,  RotationAngleEnum.Angle_0, 0, 0);
			g.Dispose();

			binaryContent = ms.ToArray();
			img.Dispose();

			return DocumentConst.PreviewFormat.ENHANCED_METAFILE;
		}

		#endregion

		#region GetImageAsMetafile

		/// <summary>
		/// Return the image as a metafile object
		/// </summary>
		/// <param name="scaleFactor">The scale factor</param>
		/// <param name="selectionStyle">The selection style refer to RenderVector.SelectionStyle</param>
		/// <param name="imageBounds">Bounds or Crop. Refer to RenderVector.ImageBounds</param>
		/// <param name="rotationAngle">The rotation angle. Refer to RenderVector.RotationAngle</param>
		/// <returns></returns>
		public Metafile GetImageAsMetafile(float scaleFactor, SelectionStyle selectionStyle, ImageBounds imageBounds, RotationAngleEnum rotationAngle)
		{
			return (Metafile)(GetImage(scaleFactor, ImageFormat.Emf, selectionStyle, imageBounds, rotationAngle));
		}

		/// <summary>
		/// Return the image as a metafile object
		/// </summary>
		/// <param name="maxWidth">The max image width</param>
		/// <param name="maxHeight">The max image height</param>
		/// <param name="selectionStyle">The selection style refer to RenderVector.SelectionStyle</param>
		/// <param name="imageBounds">Bounds or Crop. Refer to RenderVector.ImageBounds</param>
		/// <param name="rotationAngle">The rotation angle. Refer to RenderVector.RotationAngle</param>
		/// <returns></returns>
		public Metafile GetImageAsMetafile(int maxWidth, int maxHeight, SelectionStyle selectionStyle, ImageBounds imageBounds, RotationAngleEnum rotationAngle)
		{
			return (Metafile)(GetImage(maxWidth, maxHeight, ImageFormat.Emf, selectionStyle, imageBounds, rotationAngle));
		}

		#endregion

		#region GetImageAsBitmap

		/// <summary>
		/// Return the image as a bitmap object
		/// </summary>
		/// <param name="scaleFactor">The scale factor</param>
		/// <param name="selectionStyle">The selection style refer to RenderVector.SelectionStyle</param>
		/// <param name="imageBounds">Bounds or Crop. Refer to RenderVector.ImageBounds</param>
		/// <param name="rotationAngle">The rotation angle. Refer to RenderVector.RotationAngle</param>
		/// <returns></returns>
		public Bitmap GetImageAsBitmap(float scaleFactor, SelectionStyle selectionStyle, ImageBounds imageBounds, RotationAngleEnum rotationAngle)
		{
			return (Bitmap)(GetImage(scaleFactor, ImageFormat.Bmp, selectionStyle, imageBounds, rotationAngle));
		}

		/// <summary>
		/// Return the image as a bitmap object
		/// </summary>
		/// <param name="maxWidth">The max image width</param>
		/// <param name="maxHeight">The max image height</param>
		/// <param name="selectionStyle">The selection style refer to RenderVector.SelectionStyle</param>
		/// <param name="imageBounds">Bounds or Crop. Refer to RenderVector.ImageBounds</param>
		/// <param name="rotationAngle">The rotation angle. Refer to RenderVector.RotationAngle</param>
		/// <returns></returns>
		public Bitmap GetImageAsBitmap(int maxWidth, int maxHeight, SelectionStyle selectionStyle, ImageBounds imageBounds, RotationAngleEnum rotationAngle)
		{
			return (Bitmap)(GetImage(maxWidth, maxHeight, ImageFormat.Bmp, selectionStyle, imageBounds, rotationAngle));
		}

		#endregion

		/// <summary>
		/// Return an image of Pen Document in the specified format
		/// </summary>
		/// <param name="maxWidth">Max image width</param>
		/// <param name="maxHeight">Max image height</param>
		/// <param name="imageFormat">Image format</param>
		/// <param name="selectionStyle">Selection style</param>
		/// <param name="imageBounds">Image bounds</param>
		/// <param name="rotationAngle">Rotation angle</param>
		/// <returns></returns>
		private Image GetImage(int maxWidth, int maxHeight, ImageFormat imageFormat, SelectionStyle selectionStyle, ImageBounds imageBounds, RotationAngleEnum rotationAngle)
		{
			return GetImage(maxWidth, maxHeight, imageFormat, selectionStyle, imageBounds, rotationAngle, true);
		}

		/// <summary>
		/// Return an image of Pen Document in the specified format
		/// </summary>
		/// <param name="scaleFactor">Scale factor</param>
		/// <param name="imageFormat">Image format</param>
		/// <param name="selectionStyle">Selection style</param>
		/// <param name="imageBounds">Image bounds</param>
		/// <param name="rotationAngle">Rotation angle</param>
		/// <returns></returns>
		private Image GetImage(float scaleFactor, ImageFormat imageFormat, SelectionStyle selectionStyle, ImageBounds imageBounds, RotationAngleEnum rotationAngle)
		{
			return GetImage(scaleFactor, imageFormat, selectionStyle, imageBounds, rotationAngle, true);
		}

		/// <summary>
		/// Return an image of Pen Document in the specified format
		/// </summary>
		/// <param name="maxWidth">Max image width</param>
		/// <param name="maxHeight">Max image height</param>
		/// <param name="imageFormat">Image format</param>
		/// <param name="selectionStyle">Selection style</param>
		/// <param name="imageBounds">Image bounds</param>
		/// <param name="rotationAngle">Rotation angle</param>
		/// <returns></returns>
		private Image GetImage(int maxWidth, int maxHeight, ImageFormat imageFormat, SelectionStyle selectionStyle, ImageBounds imageBounds, RotationAngleEnum rotationAngle, bool askForResolution)
		{
			float scaleFactor = 1;

			scaleFactor = (float) maxWidth / (float) this.OriginalWidth;

			if (scaleFactor * this.OriginalHeight >= maxHeight)
			{
				scaleFactor = (float)maxHeight / (float)this.OriginalHeight;
			}

			return this.GetImage(scaleFactor, imageFormat, selectionStyle, imageBounds, rotationAngle, askForResolution);
		}

		/// <summary>
		/// Return an image of Pen Document in the specified format
		/// </summary>
		/// <param name="scaleFactor">Scale factor</param>
		/// <param name="imageFormat">Image format</param>
		/// <param name="selectionStyle">Selection style</param>
		/// <param name="imageBounds">Image bounds</param>
		/// <param name="rotationAngle">Rotation angle</param>
		/// <returns></returns>
		private Image GetImage(float scaleFactor, ImageFormat imageFormat, SelectionStyle selectionStyle, ImageBounds imageBounds, RotationAngleEnum rotationAngle, bool askForResolution)
		{
			Image image;
			SelectionStyle paintSelectionStyle = selectionStyle;
			int imageWidth = 0;
			int imageHeight = 0;

			// by default (for metafile)
			float resolution = 72;
			bool bShowAllStrokes = false;
			string sStrokesWidth = string.Empty;
			float fOldStrokesWidth = 0.4f;
			float fNewStrokesWidth = 1.6f;
			
			//set all strokes to be shown
			if (!IsThereSelectedStrokes)
			{

				//if not in AllowSelectionChanged mode
				//switch temporarily to this mode
				if (AllowSelectionChanged != true)
				{
					AllowSelectionChanged = true;
				}
				// With nothing selected, every stroke is selected temporarily so Crop and
				// SelectedStrokes cover the whole drawing. The selection is cleared again after
				// painting. AllowSelectionChanged stays true after this, because ShowSelection
				// does nothing while it is false.
				ShowSelection(SelectionType.All);
				bShowAllStrokes = true;
			}// end if

			//set the width for image exporting
			LRegManager.GetValue(LRegManager.RegEnum.STROKES_WIDTH, ref sStrokesWidth, true); // set strokes width
			try
			{
				fNewStrokesWidth = Convert.ToSingle( sStrokesWidth,  LResManager.InternalFormat); // force point separator to be US (Internal format)
			}
			catch
			{
			}// ignore format errors...

			// The widths in use before the export are kept so they can be restored at the end. The
			// same width is used for normal and selected strokes during the export. SetStrokesWidth
			// returns the selected strokes' width, so the normal strokes' one is read here.
			float fOldNormalStrokesWidth = (Layers.Count > 0 && Layers[0].Strokes.Count > 0) ? Layers[0].Strokes[0].NormalPenWidth : fOldStrokesWidth;
			fOldStrokesWidth = SetStrokesWidth(fNewStrokesWidth, fNewStrokesWidth);

			//calculate new bitmap size
			System.Drawing.RectangleF cropRect = new System.Drawing.Rectangle(0,0, 0, 0);

			if (imageBounds == ImageBounds.Crop)
			{
				// The crop rectangle uses the matrix of the last paint, so it is in the currently
				// displayed rotation at scale 1.
				cropRect = GetStrokesBounds(SelectionStyle.SelectedStrokes, true);

				if (! cropRect.IsEmpty)
				{
					imageWidth = (int)(cropRect.Width  * scaleFactor);
					imageHeight = (int)(cropRect.Height  * scaleFactor);
				}
				else
				{
					// When nothing lies in the crop, the full page size is used and all strokes
					// are drawn.
					imageWidth = (int)(m_OriginalWidth  * scaleFactor);
					imageHeight = (int)(OriginalHeight  * scaleFactor);
					paintSelectionStyle = SelectionStyle.AllStrokes;
				}
			}
			else
			{
				imageWidth = (int)(m_OriginalWidth  * scaleFactor);
				imageHeight = (int)(OriginalHeight  * scaleFactor);
			}
			

			//Build a render vector in a metafile and get it's graphics
			MemoryStream ms = new MemoryStream();
			Graphics g = this.CreateGraphics();
			IntPtr hdc = g.GetHdc();
			Metafile imgMetafile = new Metafile (ms, 
				hdc,
				new RectangleF (0, 0, imageWidth, imageHeight),
				MetafileFrameUnit.Pixel,
				EmfType.EmfPlusDual);

			g.ReleaseHdc(hdc);
			g.Dispose();

			Graphics gImg = Graphics.FromImage(imgMetafile);

			if (imageFormat != ImageFormat.Emf)
			{
				if (askForResolution == true)
				{
					try
					{
						// BitmapResolution may open a dialog. Any failure falls back to 72 dpi.
						resolution = BitmapResolution;
					}
					catch
					{
						resolution = 72;
					}
				}
				else
				{
					// Without asking, the metafile's own DPI is used, so the bitmap keeps the
					// metafile's pixel size.
					resolution = gImg.DpiX;
				}
			}

			//Paints the picture into the render vector
			PaintPenImage(ref gImg, scaleFactor, paintSelectionStyle,  rotationAngle, -cropRect.X, -cropRect.Y);
			if (bShowAllStrokes) //if UI was in normal selection mode
			{//restore the UI  strokes initial state
				ShowSelection(SelectionType.None);
			}

			float dpiX = gImg.DpiX;
			gImg.Dispose();

			image = imgMetafile;

			if (imageFormat != ImageFormat.Emf)
			{
				// Pixel size scales by resolution over screen DPI. For example, 300 dpi over 96
				// gives 3.125, so a 400-pixel-wide metafile becomes 1250 pixels.
				float scaleFct = resolution / dpiX;

				int resultImageWidth = Convert.ToInt32(imgMetafile.Width * scaleFct);
				int resultImageHeight = Convert.ToInt32(imgMetafile.Height * scaleFct);

				Bitmap resultImage = new Bitmap(resultImageWidth, resultImageHeight);
				gImg = Graphics.FromImage(resultImage);
				resultImage.SetResolution(resolution,resolution);
				gImg.DrawImage(imgMetafile, 0, 0, resultImageWidth, resultImageHeight);
			
				image = resultImage;
			
				gImg.Dispose();
				imgMetafile.Dispose();
				ms.Dispose();
			}

			//Restore previous stroke width
			SetStrokesWidth(fOldNormalStrokesWidth, fOldStrokesWidth);

			return image;
		}

		/// <summary>
		/// Copy the current selected image to clipboard
		/// </summary>
		public void CopyToClipBoard()
		{			
			Bitmap btmObj;
			Metafile metaFileObj;

			// GetImage repaints with scale 1 and the export offsets, which overwrites m_Matrix.
			// The saved matrix is restored between the two exports so that both are computed from
			// the on-screen transform.
			Matrix previousMatrix = m_Matrix.Clone();


			if (IsThereSelectedStrokes)
			{
				btmObj = (Bitmap)(GetImage(	1, 
					ImageFormat.Bmp, 
					SelectionStyle.SelectedStrokes, 
					ImageBounds.Crop, 
					RotationAngle,
					false));
				
				m_Matrix = previousMatrix;
				metaFileObj = (Metafile)(GetImage(	1, 
					ImageFormat.Emf, 
					SelectionStyle.SelectedStrokes, 
					ImageBounds.Crop, 
					RotationAngle,
					false));
			}
			else
			{
				// With no selection, everything is selected so the copy covers all strokes. It is
				// cleared after both images are built.
				ShowSelection(SelectionType.All);
			
				btmObj = (Bitmap)(GetImage(	1, 
					ImageFormat.Bmp, 
					SelectionStyle.SelectedStrokes, 
					ImageBounds.Crop, 
					RotationAngle,
					false));

				m_Matrix = previousMatrix;
				metaFileObj = (Metafile)(GetImage(	1, 
					ImageFormat.Emf, 
					SelectionStyle.SelectedStrokes, 
					ImageBounds.Crop, 
					RotationAngle,
					false));

				ShowSelection(SelectionType.None);
			}

			// This short pause separates image building from clipboard access.
			Thread.Sleep(100);
			#region Put Image to Clipboard

			// bug fix : avoid several programs to act on the clipboard toghether by calling
			// api function OpenClipboard...
			if (OpenClipboard(this.Handle) != 0)
			{
				EmptyClipboard();
				CloseClipboard();
			}
			
			DataObject dobj = new DataObject();
			dobj.SetData(DataFormats.Bitmap, true, btmObj);
			dobj.SetData(DataFormats.EnhancedMetafile, true, metaFileObj);
			// The second argument keeps the data on the clipboard after this process exits.
			Clipboard.SetDataObject(dobj, true);
			#endregion

			Thread.Sleep(100);
			#region Copy Emf to Clipboard
			// bug fix 1057 : Emf should be copied after dataobject's one to 
			// avoid Rich Text Editor ole replace paste the Bitmap instead of the Emf

			if (OpenClipboard(this.Handle) != 0)
			{
				// The native EMF handle is put on the clipboard directly under the raw format id.
				// This happens after the managed data object, per the note above.
				IntPtr hCBMeta = metaFileObj.GetHenhmetafile();

				SetClipboardData(14, hCBMeta);
				CloseClipboard();
			}
			#endregion

			// Both images are disposed after the clipboard calls.
			btmObj.Dispose();
			metaFileObj.Dispose();
		}

		/// <summary>
		/// To update the display
		/// </summary>
		/// <param name="selectionType">Selection type</param>
		public void ShowSelection(SelectionType selectionType)
		{
			// When changes are not allowed, nothing is selected. The flag is switched back on so
			// that the next call takes effect.
			if (AllowSelectionChanged == true)
			{
				try
				{
					// Each selection change restores the saved smoothing mode.
					m_SmoothingMode = m_SmoothingModeBackup;
					
					//New selection is to come
					m_bNewSelection = true;

					Region oldregion = new Region();
					oldregion.MakeEmpty();
										
					SelectionChangeEventArgs seArgs = new SelectionChangeEventArgs();
					LStroke currentStroke;
					RectangleF[] rectangleArray;

					switch (selectionType)
					{
						case SelectionType.Rectangle:
						// Get the selection ectangle
						rectangleArray = m_SelectedRegion.GetRegionScans(new Matrix (1, 0, 0, 1, 0, 0));
						
						for (int l = 0; l < m_Layers.Count; l++)
						{
							for (int i = 0; i < m_Layers[l].Strokes.Count; i++)
							{
								//To detect strokes selection every time, pen width has to be > 0
								currentStroke = m_Layers[l].Strokes[i];
								// A near-zero widen width keeps every stroke detectable by the
								// rectangle test even when its drawn width is tiny.
								currentStroke.WidenPenWidth = 0.001f;
							
								bool strokeInRect = true;

								// A stroke counts only when every scan rectangle of the selection
								// region fully contains its transformed bounds, or, in Intersect
								// mode, meets them.
								for (int iterator = 0; iterator < rectangleArray.Length; iterator++)
								{
									RectangleF currentRectangle = rectangleArray[iterator];
									RectangleF strokeBounds = currentStroke.GraphicsPath.GetBounds(m_Matrix, currentStroke.SelectionPen);

									//Strokes must be contained (or met in Intersect mode) to be taken into account when doing a rectangle selection
									if (m_RectangleSelectionMode == RectangleSelectionModeEnum.Intersect ? ! currentRectangle.IntersectsWith(strokeBounds) : ! currentRectangle.Contains(strokeBounds))
									{
										strokeInRect = false;
										break;
									}
								}

								//Handle selected stroke/not-selected stroke
								if (strokeInRect)
								{
									// LatestlySelected records the state before this change. A
									// stroke newly selected here gets false, so Undo can swap it
									// back.
									if (!currentStroke.Selected)
									{
										currentStroke.Selected = true;

										currentStroke.LatestlySelected = false;
									}
									else
									{
										currentStroke.LatestlySelected = true;									
									}
								}
								else
								{
									if (currentStroke.Selected)
									{
										// With Ctrl held, strokes outside the rectangle keep their
										// selection, so rectangles add to each other.
										if (m_KeyPressed == Keys.ControlKey)
										{
											currentStroke.LatestlySelected = true;										
										}
										else
										{
											currentStroke.Selected = false;

											currentStroke.LatestlySelected = true;																																										
										}
									}
									else
									{
										currentStroke.LatestlySelected = false;																			
									}
								}
							}
						}
						// Clearing the rectangle invalidates the area it covered.
						SelectionRectangle = new RectangleF(0, 0, 0, 0);
						break;

					case SelectionType.All:
						for (int l = 0; l < m_Layers.Count; l++)
						{
							for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
							{
								currentStroke = m_Layers[l].Strokes[s];
								if (! currentStroke.Selected)
								{
									currentStroke.Selected = true;

									currentStroke.LatestlySelected = false;
								}
								else
								{
									currentStroke.LatestlySelected = true;								
								}
							}
						}
						SelectionRectangle = new RectangleF(0, 0, 0, 0);
						m_LastSelectedRegion = new Region();
						break;

					case SelectionType.Inverse:
						for (int l = 0; l < m_Layers.Count; l++)
						{
							for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
							{
								currentStroke = m_Layers[l].Strokes[s];

								if (! currentStroke.Selected)
								{
									currentStroke.Selected = true;

									currentStroke.LatestlySelected = false;
								}
								else
								{
									currentStroke.Selected = false;

									currentStroke.LatestlySelected = true;											
								}
							}
						}
						SelectionRectangle = new RectangleF(0, 0, 0, 0);
						m_LastSelectedRegion = new Region();
						break;

					case SelectionType.None:
						for (int l = 0; l < m_Layers.Count; l++)
						{
							for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
							{
								currentStroke = m_Layers[l].Strokes[s];

								if (! currentStroke.Selected)
								{
									currentStroke.LatestlySelected = false;
								}
								else
								{
									currentStroke.Selected = false;

									currentStroke.LatestlySelected = true;											
								}
							}
						}
						SelectionRectangle = new RectangleF(0, 0, 0, 0);
						m_LastSelectedRegion = new Region();
						break;

					case SelectionType.Undo:

						bool oldSelection = false;

						for (int l = 0; l < m_Layers.Count; l++)
						{
							for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
							{
								currentStroke = m_Layers[l].Strokes[s];

								// Undo swaps Selected with LatestlySelected for every stroke where
								// they differ. Running Undo twice returns to the starting state.
								if (currentStroke.Selected != currentStroke.LatestlySelected)
								{
									oldSelection = currentStroke.Selected;

									currentStroke.Selected = currentStroke.LatestlySelected;

									currentStroke.LatestlySelected = oldSelection;

								}
							}
						}
						SelectionRectangle = new RectangleF(0, 0, 0, 0);
						m_LastSelectedRegion = new Region();
						break;

					case SelectionType.Point:
						rectangleArray = null;

						for (int l = 0; l < m_Layers.Count; l++)
						{
							for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
							{
								currentStroke = m_Layers[l].Strokes[s];

								// The widen width is in page units. Dividing by the scale keeps
								// the hit tolerance near 2 screen pixels; at scale 4 it is 0.5.
								currentStroke.WidenPenWidth = 2 / ScaleFactor;

								// The region scans are taken through the current view matrix, so
								// m_SelectionPoint is compared in screen coordinates.
								rectangleArray = currentStroke.Region.GetRegionScans(m_Matrix);

								bool strokeInPoint = false;

								for (int i = 0; i < rectangleArray.Length; i++)
								{
									RectangleF currentRectangle = rectangleArray[i];

									if (currentRectangle.Contains(m_SelectionPoint))
									{
										strokeInPoint = true;

										break;
									}											
								}

								if (strokeInPoint)
								{
									if (! currentStroke.Selected)
									{
										currentStroke.LatestlySelected = false;

										currentStroke.Selected = true;
									}
									else
									{
										// Clicking an already selected stroke deselects it only
										// with Ctrl held. Without Ctrl it stays selected.
										if (m_KeyPressed == Keys.ControlKey)
										{
											currentStroke.Selected = false;
										}

										currentStroke.LatestlySelected = true;
									}
								}
								else
								{
									// Without Ctrl, a click clears every stroke not under the
									// point. With Ctrl, those strokes are left as they were.
									if (m_KeyPressed != Keys.ControlKey)
									{
										if (! currentStroke.Selected)
										{
											currentStroke.LatestlySelected = false;
										}
										else
										{
											currentStroke.Selected = false;

											currentStroke.LatestlySelected = true;													
										}
									}
								}
							}
						}
						break;

					case SelectionType.LastSynchro:
						for (int l = 0; l < m_Layers.Count; l++)
						{
							for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
							{
								currentStroke = m_Layers[l].Strokes[s];
								// The last layer is treated as the last synchronisation. Its
								// strokes become selected and all others are cleared, while the
								// previous state is recorded for Undo.
								if (l == m_Layers.Count - 1)
								{
									currentStroke.LatestlySelected = currentStroke.Selected;

									currentStroke.Selected = true;
								}
								else
								{
									currentStroke.LatestlySelected = currentStroke.Selected;

									currentStroke.Selected = false;
								}
							}
						}
						SelectionRectangle = new RectangleF(0, 0, 0, 0);
						m_LastSelectedRegion = new Region();
						break;

					case SelectionType.Trackbar:
						for (int l = 0; l < m_Layers.Count; l++)
						{
							for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
							{
								currentStroke = m_Layers[l].Strokes[s];

								// The range is half-open, [MinStrokeID, MaxStrokeID). With Min 10
								// and Max 15, strokes 10 through 14 are selected. LatestlySelected
								// is not updated here, so Undo does not reverse a trackbar replay.
								if (currentStroke.StrokeID >= m_MinStrokeID &&
									currentStroke.StrokeID < m_MaxStrokeID)
								{
									if (! currentStroke.Selected)
									{
										currentStroke.Selected = true;
									}
								}
								else
								{
									if (currentStroke.Selected)
									{
										currentStroke.Selected = false;
									}
								}
							}
						}
						SelectionRectangle = new RectangleF(0, 0, 0, 0);
						m_LastSelectedRegion = new Region();
						break;

					case SelectionType.Refresh:
						SelectionRectangle = new RectangleF(0, 0, 0, 0);
						m_LastSelectedRegion = new Region();
						break;
					}
					
					// Fire event to update the selection size
					SizeF boundSize;
					// Listeners receive the size of the selected strokes' bounds, not the page
					// size.
					boundSize = new SizeF(SelectionBoundSize.Width, SelectionBoundSize.Height);
					if (OnSelectionChangeEventArgs != null)
					{
						seArgs.SelectionSize = boundSize;
					
						OnSelectionChangeEventArgs(this, seArgs);			
					}

					Invalidate();
				}
				catch (Exception)
				{
				}
			}
			else
			{
				AllowSelectionChanged = true;
			}

			// Try to reclaim memory
			GC.GetTotalMemory(true);
		}

		/// <summary>
		/// Get the RGB value
		/// </summary>
		/// <param name="rgb">value</param>
		/// <returns>byte</returns>
		public static byte GetRValue(uint Color)
		{
			// A GDI color value is laid out as 0x00BBGGRR, so the red byte is the lowest.
			return ((byte)Color);
		}

		/// <summary>
		/// Get the RGB value
		/// </summary>
		/// <param name="rgb">value</param>
		/// <returns>byte</returns>
		public static byte GetGValue(uint Color)
		{
			// The cast to ushort keeps the low 16 bits, and the shift then leaves the green byte.
			return ((byte)((ushort)(Color) >> 8 ));
		}

		/// <summary>
		/// Get the RGB value
		/// </summary>
		/// <param name="rgb">value</param>
		/// <returns>byte</returns>
		public static byte GetBValue(uint Color)
		{
			return ((byte)(Color >>16));
		}

		/// <summary>
		/// Return the color of a given point
		/// </summary>
		/// <param name="g">Graphics object to use for drawing</param>
		/// <param name="x">The x coordinate</param>
		/// <param name="y">The y coordinate</param>
		/// <returns></returns>
		public static Color ColorFromPoint(Graphics g, int x, int y)
		{
			IntPtr   hdc;
			uint     pixel;
		       
			hdc = g.GetHdc();
		    // The Graphics object must not be used between GetHdc and ReleaseHdc.
		    pixel = GetPixel(hdc, x, y);
		    byte r, gr, b;

		    r = LDocumentRenderer.GetRValue(pixel);
		    gr = LDocumentRenderer.GetGValue(pixel);
		    b = LDocumentRenderer.GetBValue(pixel);
			 
		    g.ReleaseHdc( hdc );
			 
			
			return Color.FromArgb(r, gr, b);
		}

		/// <summary>
		/// Paint the images
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LDocumentRenderer_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			//And paints strokes
			PaintPenImage(ref g, ScaleFactor, SelectionStyle.AllStrokes, RotationAngle, 0, 0);
		}

		/// <summary>
		/// Paint the PEN image
		/// </summary>
		/// <param name="dc">The output window device context</param>
		private void PaintPenImage(ref Graphics dc, float scaleFactor, SelectionStyle selectionStyle, RotationAngleEnum rotationAngle, float offsetX, float offsetY)
		{
			try
			{

				float matrixOffsetX = offsetX;
				float matrixOffsetY = offsetY;

				//Take into account the differences in width and height for 90 and 270 degrees rotations
				if (rotationAngle == RotationAngleEnum.Angle_90)
				{
					// At 90° the view swaps width and height, so rotating about the centre leaves
					// the content off by half the size difference. Integer division applies here:
					// with OriginalWidth 800 and OriginalHeight 600 both offsets grow by 100. The
					// RotationAngle setter has already swapped the two values, so they describe
					// the rotated page.
					matrixOffsetX += ((OriginalWidth - OriginalHeight)/2);
					matrixOffsetY += ((OriginalWidth - OriginalHeight)/2);
				}
				else if (rotationAngle == RotationAngleEnum.Angle_270)
				{
					// Mirror of the 90° case, shifting by the same half difference in the other
					// direction.
					matrixOffsetX -= ((OriginalWidth - OriginalHeight)/2);
					matrixOffsetY -= ((OriginalWidth - OriginalHeight)/2);
				}	

				// The matrix is rebuilt on every paint: rotate about the page centre, then
				// translate, then scale. Everything that reads m_Matrix later, such as hit
				// testing, GetStrokesBounds with useMatrix and the clipboard copy, sees the
				// transform of the last paint, including paints into export images.
				m_Matrix = new Matrix();

				// The pivot uses integer halves, so an odd size such as 801 pivots at 400, not
				// 400.5.
				PointF pivotPoint = new PointF((float)(OriginalWidth/2), (float)(OriginalHeight/2));
				m_Matrix.RotateAt((int)rotationAngle, pivotPoint, MatrixOrder.Append);

				m_Matrix.Translate(matrixOffsetX, matrixOffsetY, MatrixOrder.Append);

				m_Matrix.Scale(scaleFactor, scaleFactor, MatrixOrder.Append);
				//begins strokes drawing
				dc.Clear(this.BackColor);

                // This fill happens before dc.Transform is set, so the selection rectangle region
                // is drawn in untransformed device coordinates, not page coordinates.
                dc.FillRegion(m_SelectionRectBrush, m_SelectedRegion);

				try
				{
					// A transform that GDI+ rejects is ignored, and the strokes are then drawn
					// untransformed rather than aborting the paint.
					dc.Transform = m_Matrix;
				}
				catch
				{}
				dc.SmoothingMode = m_SmoothingMode;
				dc.PixelOffsetMode = PixelOffsetMode.HighQuality;	
				
				for (int l = 0; l < m_Layers.Count; l++)
				{
					for (int s = 0; s < m_Layers[l].Strokes.Count; s++)
					{
						LStroke currentStroke = m_Layers[l].Strokes[s];

						// Selected strokes always use the selection pen. For the last-sync styles,
						// stroke visibility depends only on whether the stroke's layer is the last
						// one.
						if (currentStroke.Selected)
						{
							switch (selectionStyle)
							{
								case SelectionStyle.SelectedStrokes:
									dc.DrawPath(currentStroke.SelectionPen, currentStroke.GraphicsPath);
									break;

								case SelectionStyle.AllStrokes:
									dc.DrawPath(currentStroke.SelectionPen, currentStroke.GraphicsPath);
									break;

								case SelectionStyle.StrokesFromLastSynchro:
									// This filter works by layer index, while BuildDocument and
									// GetStrokesBounds work by stroke ID against the first ID of
									// the last non-empty layer. The two agree only while the last
									// layer holds the last synchronisation.
									if (l == (m_Layers.Count - 1))
									{
										dc.DrawPath(currentStroke.SelectionPen, currentStroke.GraphicsPath);
									}
									break;

								case SelectionStyle.StrokesNotFromLastSynchro:
									if (l != (m_Layers.Count - 1))
									{
										dc.DrawPath(currentStroke.SelectionPen, currentStroke.GraphicsPath);
									}
									break;
							}
						}
						else
						{
							switch (selectionStyle)
							{
								case SelectionStyle.NotSelectedStrokes:
									// Unselected strokes are drawn with the selection pen in this
									// style. The exported image then shows them in the same look
									// as a normal selection export.
									dc.DrawPath(currentStroke.SelectionPen, currentStroke.GraphicsPath);
									break;

								case SelectionStyle.AllStrokes:
									dc.DrawPath(currentStroke.NormalPen, currentStroke.GraphicsPath);
									break;

								case SelectionStyle.StrokesFromLastSynchro:
									if (l == (m_Layers.Count - 1))
									{
										dc.DrawPath(currentStroke.SelectionPen, currentStroke.GraphicsPath);
									}
									break;

								case SelectionStyle.StrokesNotFromLastSynchro:
									if (l != (m_Layers.Count - 1))
									{
										dc.DrawPath(currentStroke.SelectionPen, currentStroke.GraphicsPath);
									}
									break;
							}						
						}

					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Allow or not OnLButtonUp messages from mouse to be issued
		/// </summary>
		public bool EnableLButtonUpMsg
		{
			set
			{
				m_enableLButtonUpMsg = value;
			}
		}


		#endregion

        private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LDocumentRenderer));
			this.m_PenPrintDoc = new System.Drawing.Printing.PrintDocument();
			this.m_PrintPreviewDlg = new System.Windows.Forms.PrintPreviewDialog();
			this.m_PenPageSetupDlg = new System.Windows.Forms.PageSetupDialog();
			// 
			// m_PenPrintDoc
			// 
			this.m_PenPrintDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.m_PenPrintDoc_PrintPage);
			// 
			// m_PrintPreviewDlg
			// 
			this.m_PrintPreviewDlg.AccessibleDescription = ((string)(resources.GetObject("m_PrintPreviewDlg.AccessibleDescription")));
			this.m_PrintPreviewDlg.AccessibleName = ((string)(resources.GetObject("m_PrintPreviewDlg.AccessibleName")));
			this.m_PrintPreviewDlg.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_PrintPreviewDlg.Anchor")));
			this.m_PrintPreviewDlg.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("m_PrintPreviewDlg.AutoScaleBaseSize")));
			this.m_PrintPreviewDlg.AutoScroll = ((bool)(resources.GetObject("m_PrintPreviewDlg.AutoScroll")));
			this.m_PrintPreviewDlg.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_PrintPreviewDlg.AutoScrollMargin")));
			this.m_PrintPreviewDlg.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_PrintPreviewDlg.AutoScrollMinSize")));
			this.m_PrintPreviewDlg.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_PrintPreviewDlg.BackgroundImage")));
			this.m_PrintPreviewDlg.ClientSize = ((System.Drawing.Size)(resources.GetObject("m_PrintPreviewDlg.ClientSize")));
			this.m_PrintPreviewDlg.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_PrintPreviewDlg.Dock")));
			this.m_PrintPreviewDlg.Enabled = ((bool)(resources.GetObject("m_PrintPreviewDlg.Enabled")));
			this.m_PrintPreviewDlg.Font = ((System.Drawing.Font)(resources.GetObject("m_PrintPreviewDlg.Font")));
			this.m_PrintPreviewDlg.Icon = ((System.Drawing.Icon)(resources.GetObject("m_PrintPreviewDlg.Icon")));
			this.m_PrintPreviewDlg.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_PrintPreviewDlg.ImeMode")));
			this.m_PrintPreviewDlg.Location = ((System.Drawing.Point)(resources.GetObject("m_PrintPreviewDlg.Location")));
			this.m_PrintPreviewDlg.MaximumSize = ((System.Drawing.Size)(resources.GetObject("m_PrintPreviewDlg.MaximumSize")));
			this.m_PrintPreviewDlg.MinimumSize = ((System.Drawing.Size)(resources.GetObject("m_PrintPreviewDlg.MinimumSize")));
			this.m_PrintPreviewDlg.Name = "m_PrintPreviewDlg";
			this.m_PrintPreviewDlg.Opacity = 1;
			this.m_PrintPreviewDlg.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_PrintPreviewDlg.RightToLeft")));
			this.m_PrintPreviewDlg.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("m_PrintPreviewDlg.StartPosition")));
			this.m_PrintPreviewDlg.Text = resources.GetString("m_PrintPreviewDlg.Text");
			this.m_PrintPreviewDlg.TransparencyKey = System.Drawing.Color.Empty;
			this.m_PrintPreviewDlg.UseAntiAlias = true;
			this.m_PrintPreviewDlg.Visible = ((bool)(resources.GetObject("m_PrintPreviewDlg.Visible")));
			// 
			// LDocumentRenderer
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("$this.Anchor")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("$this.Dock")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "LDocumentRenderer";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.TabIndex = ((int)(resources.GetObject("$this.TabIndex")));
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.SizeChanged += new System.EventHandler(this.LDocumentRenderer_SizeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.LDocumentRenderer_Paint);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LDocumentRenderer_KeyUp);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LDocumentRenderer_KeyDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.LDocumentRenderer_MouseUp);

		}

        /// <summary>
        /// Update the scale factor
        /// </summary>
	    private void LDocumentRenderer_SizeChanged(object sender, System.EventArgs e)
		{
			// The view is scaled so the page width fills the client width. For example, a
			// 400-pixel client over an 800-unit page gives 0.5. m_OriginalWidth must already be
			// nonzero, or the scale becomes infinite and is then capped.
			ScaleFactor = (float)this.ClientRectangle.Width / m_OriginalWidth;

			// A resize invalidates the saved selection region, because it was in screen
			// coordinates.
			m_LastSelectedRegion = new Region();
		}

		private void LDocumentRenderer_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Any key release resets the key state to a non-Ctrl value. Ctrl-based multi-selection
			// therefore lasts only while a key is held.
			m_KeyPressed = Keys.Space;
		}

		private void LDocumentRenderer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			m_KeyPressed = e.KeyCode;
		}

		private void LDocumentRenderer_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A left click selects the stroke under it, when the host allows it
			if (m_enableLButtonUpMsg && e.Button == MouseButtons.Left)
			{
				m_SelectionPoint = new Point(e.X, e.Y);
				ShowSelection(SelectionType.Point);
			}
		}
	}
}
