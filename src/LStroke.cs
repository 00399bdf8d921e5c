/*
 * Holds one pen stroke as parallel x and y coordinate arrays with per-point force bytes, and turns
 * the points into a polyline GraphicsPath for drawing. Two round-capped pens, normal and
 * selection, are built from their brushes and a width clamped to a minimum. A widened outline of
 * the path is kept as a Region and rebuilt whenever the widen width is set. The constructor has to
 * create the minimum width and the brushes first, then the pens, then the widen width, because
 * each setter reads what the earlier steps made.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;

namespace Calbelia.Pen.DocumentRenderer
{
	public class LStroke
	{
		protected int strokeID;

		protected int		m_LayerID;
		protected int		m_StrokeID;

		/// <summary>
		/// render selected strokes differently
		/// </summary>		
		protected bool		m_Selected;
		public bool Selected
		{
			get{return m_Selected;}
			set{m_Selected = value;}
		}	

		/// <summary>
		/// render selected strokes differently
		/// </summary>
		protected bool		m_LatestlySelected;
		public bool LatestlySelected
		{
			get{return m_LatestlySelected;}
			set{m_LatestlySelected = value;}
		}	

		protected System.Drawing.Pen		m_NormalPen;
		protected float		m_NormalPenWidth;
		protected Brush		m_NormalBrush;
		public System.Drawing.Pen NormalPen
		{
			get{return m_NormalPen;}
			set{m_NormalPen=value;}
		}

		protected System.Drawing.Pen		m_SelectionPen;
		protected float		m_SelectionPenWidth;
		protected Brush		m_SelectionBrush;
		public System.Drawing.Pen SelectionPen
		{
			get{return m_SelectionPen;}
			set{m_SelectionPen=value;}
		}	

		protected float		m_WidenPenWidth;

		protected int		m_StartS;
		protected int		m_StartMS;
		protected int		m_Duration;

		protected float[]	m_xCoord;
		protected float[]	m_yCoord;
		private GraphicsPath	m_gp;		// our graphics path to render
		public GraphicsPath GraphicsPath
		{
			get{return m_gp;}
		}

		protected byte[]	m_Forces;
		public byte[] Forces
		{
			get{return m_Forces;}
			set{m_Forces = value;}
		}

		protected Region m_Region;

		private float			PEN_MIN_WIDTH;

		/// <summary>
		/// Constructor: a stroke through the points, drawn in black, selected in blue
		/// </summary>
		public LStroke(int layerID, int strokeID, float[] xCoord, float[] yCoord, byte[] forces)
		{
			m_LayerID = layerID;
			m_StrokeID = strokeID;
			// The arrays are kept by reference. xCoord sets the point count, so yCoord must be at
			// least as long or the loop throws.
			m_xCoord = xCoord;
			m_yCoord = yCoord;
			m_Forces = forces;

			PointF[] points = new PointF[xCoord.Length];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = new PointF(xCoord[i], yCoord[i]);
			}
			// The path is built only once, here, so later changes to the arrays returned by
			// XCoords or YCoords move neither the drawn path nor its region.
			m_gp = new GraphicsPath();
			m_gp.AddLines(points);

			// This must be set before the width setters below, which clamp against it. The brushes
			// must exist first as well, because each width setter builds its pen from its brush.
			PEN_MIN_WIDTH = 0.4f;
			m_NormalBrush = new SolidBrush(Color.Black);
			m_SelectionBrush = new SolidBrush(Color.Blue);
			NormalPenWidth = PEN_MIN_WIDTH;
			SelectionPenWidth = PEN_MIN_WIDTH;
			// This is set last because its setter calls SetRegion, which copies the caps of
			// NormalPen.
			WidenPenWidth = 2;
		}

		public int StrokeID
		{
			get{return m_StrokeID;}
		}

		public Brush NormalBrush
		{
			get{ return m_NormalBrush; }
			set
			{
				m_NormalBrush	= value;
				// The current pen is updated in place, so the new brush takes effect and the width
				// stays the same.
				m_NormalPen.Brush	= m_NormalBrush;
			}
		}
		public Brush SelectionBrush
		{
			get{ return m_SelectionBrush; }
			set
			{
				m_SelectionBrush	= value;
				m_SelectionPen.Brush= m_SelectionBrush;
			}
		}
		public float NormalPenWidth
		{
			get{return m_NormalPenWidth;}
			set
			{
				// Widths below the minimum are raised to it, so 0.1 becomes 0.4. A new
				// round-capped pen is made on every set.
				if(value < PEN_MIN_WIDTH)
					m_NormalPenWidth = PEN_MIN_WIDTH;
				else
					m_NormalPenWidth = value;

				m_NormalPen  = new System.Drawing.Pen(m_NormalBrush, m_NormalPenWidth);
				m_NormalPen.StartCap = LineCap.Round;
				m_NormalPen.EndCap = LineCap.Round;
				m_NormalPen.LineJoin = LineJoin.Round;
			}
		}
		public float SelectionPenWidth
		{
			get{return m_SelectionPenWidth;}
			set
			{
				if(value < PEN_MIN_WIDTH)
					m_SelectionPenWidth = PEN_MIN_WIDTH;
				else
					m_SelectionPenWidth = value;

				m_SelectionPen = new System.Drawing.Pen(m_SelectionBrush, m_SelectionPenWidth);
				m_SelectionPen.StartCap = LineCap.Round;
				m_SelectionPen.EndCap = LineCap.Round;
				m_SelectionPen.LineJoin = LineJoin.Round;
			}
		}
		public Region Region
		{
			get{return m_Region;}
		}
		public int StartS
		{
			get{return m_StartS;}
			set{m_StartS = value;}
		}
		public int StartMS
		{
			get{return m_StartMS;}
			set{m_StartMS = value;}
		}
		public int Duration
		{
			get{return m_Duration;}
			set{m_Duration = value;}
		}
		public float WidenPenWidth
		{
			get{return m_WidenPenWidth;}
			set
			{
				m_WidenPenWidth  = value;
				SetRegion();
			}
		}
		public float[] XCoords
		{
			get{return m_xCoord;}
		}
		public float[] YCoords
		{
			get{return m_yCoord;}
		}	
		/// <summary>
		/// set up the region
		/// </summary>
		private void SetRegion()
		{
			// The region starts empty, so a stroke with fewer than two distinct points matches no
			// hit test. The region it replaces is released.
			if(m_Region != null)
				m_Region.Dispose();
			m_Region = new Region();
			m_Region.MakeEmpty();

			ArrayList	al;
			PointF[]	paf;
			PointF  	ptf;

			al = new ArrayList(m_gp.PathPoints);
			// Drops consecutive duplicate points. After index i+1 is removed, i steps back so the
			// same point is compared with its new neighbour, and A,A,A,B becomes A,B.
			for(int i=0; i<al.Count-1; i++)
			{
				ptf = (PointF)al[i];
				if((PointF)al[i+1] == ptf)
					al.RemoveAt(i--+1);
			}

			// A single point or an empty path can't be widened, so the region stays empty.
			if(al.Count < 2)
				return;

			paf = new PointF[al.Count];
			al.CopyTo(0, paf, 0, paf.Length);

			GraphicsPath gpw;
			gpw = new GraphicsPath();
			gpw.AddLines(paf);

			System.Drawing.Pen		pen;
			pen = new System.Drawing.Pen(System.Drawing.Color.Red, m_WidenPenWidth);
			pen.StartCap = NormalPen.StartCap;
			pen.EndCap = NormalPen.EndCap;
			// The caps follow the normal pen, round by default, and the joins are beveled. With
			// the default width of 2 the outline reaches one unit on each side of the line.
			pen.LineJoin = LineJoin.Bevel;
			gpw.Widen(pen);
			pen.Dispose();

			// The empty region made above is released before the widened outline replaces it.
			m_Region.Dispose();
			m_Region = new Region(gpw);
			gpw.Dispose();
		}
	}
}
