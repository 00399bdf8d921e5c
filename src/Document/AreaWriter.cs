using System;
using System.Xml;

namespace Calbelia.Pen.Document
{
	/// <summary>
	/// Gathers strokes of one area, then writes them into a layer of a document.
	/// </summary>
	public class AreaWriter
	{
		private XmlElement m_Area;

		public AreaWriter(string areaName)
		{
			m_Area = new XmlDocument().CreateElement("Area");
			m_Area.SetAttribute("name", areaName);
		}

		public void AddStroke(int duration, int startS, int startMS, float[] xCoord, float[] yCoord, byte[] forces)
		{
			XmlElement stroke = m_Area.OwnerDocument.CreateElement("Stroke");
			stroke.SetAttribute("duration", XmlConvert.ToString(duration));
			stroke.SetAttribute("startS", XmlConvert.ToString(startS));
			stroke.SetAttribute("startMS", XmlConvert.ToString(startMS));
			stroke.SetAttribute("x", string.Join(" ", Array.ConvertAll(xCoord, XmlConvert.ToString)));
			stroke.SetAttribute("y", string.Join(" ", Array.ConvertAll(yCoord, XmlConvert.ToString)));
			stroke.SetAttribute("forces", string.Join(" ", Array.ConvertAll(forces, XmlConvert.ToString)));
			m_Area.AppendChild(stroke);
		}

		/// <summary>
		/// Writes the strokes gathered so far into the layer, under this area.
		/// </summary>
		public void Add(LDocLayer layer)
		{
			layer.AddArea(m_Area);
		}
	}
}
