/*
 * Keeps the strokes of one layer in insertion order and builds new strokes stamped with that
 * layer's ID.
 */
using System;
using System.Drawing;
using System.Collections;

namespace Calbelia.Pen.DocumentRenderer
{
	public class LStrokes
	{
		protected ArrayList		m_Strokes;
		protected int			m_LayerID;

		public LStroke this[int idx]
		{
			get
			{
				if(idx > -1 && idx < m_Strokes.Count)
					return (LStroke)m_Strokes[idx];

				throw new ArgumentOutOfRangeException("Invalid index");
			}

			set
			{
				// Setting an existing index replaces that stroke, setting index Count appends, and
				// any other index throws. With 3 strokes, this[3] adds a fourth and this[5]
				// throws.
				if(idx > -1 && idx < m_Strokes.Count)
					m_Strokes[idx] = value;
				else
				if(idx == m_Strokes.Count)
					m_Strokes.Add(value);
				else 
				{
					throw new ArgumentOutOfRangeException("Invalid index");
				}
			}
		}

		public int Count
		{
			get{ return m_Strokes.Count;}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="layerID"></param>
		internal LStrokes(int layerID)
		{
			m_LayerID = layerID;
			m_Strokes = new ArrayList(20);
		}

		internal LStroke AddStroke(int strokeID, float[] xCoord, float[] yCoord, byte[] forces)
		{
			LStroke		s;
			s = new LStroke(m_LayerID ,strokeID, xCoord, yCoord, forces);
			this[Count] = s;
			return s;
		}
	}
}
