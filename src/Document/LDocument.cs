using System;
using System.Xml;

namespace Calbelia.Pen.Document
{
	public class DocumentConst
	{
		/// <summary>
		/// Format of the preview image kept in a document
		/// </summary>
		public enum PreviewFormat
		{
			ENHANCED_METAFILE
		}
	}

	/// <summary>
	/// A pen document, kept as a plain XML file:
	/// <code>
	/// &lt;PenDocument managed="false"&gt;
	///   &lt;Image format="ENHANCED_METAFILE"&gt;(base64)&lt;/Image&gt;
	///   &lt;Paper page="1"&gt;&lt;Area name="drawing" x="0" y="0" width="400" height="300" type="drawing" /&gt;&lt;/Paper&gt;
	///   &lt;Attachment file="/path/page2.pen" /&gt;
	///   &lt;Layers&gt;&lt;Layer&gt;&lt;Area name="drawing"&gt;
	///     &lt;Stroke duration="120" startS="3" startMS="250" x="10 20.5" y="10 15" forces="40 60" /&gt;
	///   &lt;/Area&gt;&lt;/Layer&gt;&lt;/Layers&gt;
	/// &lt;/PenDocument&gt;
	/// </code>
	/// </summary>
	public class LDocument
	{
		private XmlDocument m_Xml = new XmlDocument();
		private string m_FileName;

		/// <summary>
		/// A new empty document
		/// </summary>
		public LDocument()
		{
			m_Xml.LoadXml("<PenDocument><Image /><Paper /><Layers /></PenDocument>");
		}

		/// <summary>
		/// Loads the document of that file, and keeps its name.
		/// </summary>
		public LDocument(string fileName)
		{
			m_Xml.Load(fileName);
			m_FileName = fileName;
		}

		public void Save(string fileName)
		{
			m_Xml.Save(fileName);
		}

		/// <summary>
		/// The file the document was loaded from, or null
		/// </summary>
		public string FileName
		{
			get { return m_FileName; }
		}

		public bool IsManaged
		{
			set { m_Xml.DocumentElement.SetAttribute("managed", XmlConvert.ToString(value)); }
		}

		public LDocImage Image
		{
			get { return new LDocImage(m_Xml.DocumentElement["Image"]); }
		}

		public LDocPaper Paper
		{
			get { return new LDocPaper(m_Xml.DocumentElement["Paper"]); }
		}

		public LDocLayers Layers
		{
			get { return new LDocLayers(m_Xml.DocumentElement["Layers"]); }
		}

		/// <summary>
		/// The files attached to the document, such as its other pages
		/// </summary>
		public string[] AttachedFileList
		{
			get
			{
				XmlNodeList files = m_Xml.DocumentElement.SelectNodes("Attachment/@file");
				string[] fileList = new string[files.Count];
				for (int i = 0; i < fileList.Length; i++)
				{
					fileList[i] = files[i].Value;
				}
				return fileList;
			}
		}
	}

	public class LDocImage
	{
		private XmlElement m_Element;

		internal LDocImage(XmlElement element)
		{
			m_Element = element;
		}

		public DocumentConst.PreviewFormat Format
		{
			set { m_Element.SetAttribute("format", value.ToString()); }
		}

		public byte[] BinaryContent
		{
			set { m_Element.InnerText = Convert.ToBase64String(value); }
		}
	}

	public class LDocPaper
	{
		private XmlElement m_Element;

		internal LDocPaper(XmlElement element)
		{
			m_Element = element;
		}

		/// <summary>
		/// The page number, 0 when the document has none
		/// </summary>
		public int Page
		{
			get
			{
				string page = m_Element.GetAttribute("page");
				return (page.Length == 0) ? 0 : XmlConvert.ToInt32(page);
			}
		}

		public LDocAreas Areas
		{
			get { return new LDocAreas(m_Element); }
		}
	}

	public class LDocAreas
	{
		private XmlElement m_Element;

		internal LDocAreas(XmlElement element)
		{
			m_Element = element;
		}

		public void Add(string name, int x, int y, int width, int height, string type)
		{
			XmlElement area = m_Element.OwnerDocument.CreateElement("Area");
			area.SetAttribute("name", name);
			area.SetAttribute("x", XmlConvert.ToString(x));
			area.SetAttribute("y", XmlConvert.ToString(y));
			area.SetAttribute("width", XmlConvert.ToString(width));
			area.SetAttribute("height", XmlConvert.ToString(height));
			area.SetAttribute("type", type);
			m_Element.AppendChild(area);
		}

		/// <summary>
		/// The area of that name, or null
		/// </summary>
		public LDocArea this[string name]
		{
			get
			{
				XmlElement area = FindArea(m_Element, name);
				return (area == null) ? null : new LDocArea(area);
			}
		}

		internal static XmlElement FindArea(XmlElement parent, string name)
		{
			foreach (XmlElement area in parent.SelectNodes("Area"))
			{
				if (area.GetAttribute("name") == name)
				{
					return area;
				}
			}
			return null;
		}
	}

	public class LDocArea
	{
		private XmlElement m_Element;

		internal LDocArea(XmlElement element)
		{
			m_Element = element;
		}

		public int Width
		{
			get { return XmlConvert.ToInt32(m_Element.GetAttribute("width")); }
		}

		public int Height
		{
			get { return XmlConvert.ToInt32(m_Element.GetAttribute("height")); }
		}
	}

	public class LDocLayers
	{
		private XmlElement m_Element;

		internal LDocLayers(XmlElement element)
		{
			m_Element = element;
		}

		/// <summary>
		/// Adds an empty layer and returns its index.
		/// </summary>
		public int Add()
		{
			m_Element.AppendChild(m_Element.OwnerDocument.CreateElement("Layer"));
			return Count - 1;
		}

		public int Count
		{
			get { return m_Element.SelectNodes("Layer").Count; }
		}

		public LDocLayer this[int idx]
		{
			get { return new LDocLayer((XmlElement)m_Element.SelectNodes("Layer")[idx]); }
		}
	}

	public class LDocLayer
	{
		private XmlElement m_Element;

		internal LDocLayer(XmlElement element)
		{
			m_Element = element;
		}

		/// <summary>
		/// The layer's strokes in that area, in their order; none when the layer has no such area.
		/// </summary>
		public LDocStroke[] GetStrokes(string areaName)
		{
			XmlElement area = LDocAreas.FindArea(m_Element, areaName);
			XmlNodeList strokeNodes = (area == null) ? null : area.SelectNodes("Stroke");
			LDocStroke[] strokes = new LDocStroke[(area == null) ? 0 : strokeNodes.Count];
			for (int i = 0; i < strokes.Length; i++)
			{
				strokes[i] = new LDocStroke((XmlElement)strokeNodes[i]);
			}
			return strokes;
		}

		internal void AddArea(XmlElement area)
		{
			m_Element.AppendChild(m_Element.OwnerDocument.ImportNode(area, true));
		}
	}

	/// <summary>
	/// One stroke of a document: its timing, and its points with their pressures.
	/// </summary>
	public class LDocStroke
	{
		private XmlElement m_Element;

		internal LDocStroke(XmlElement element)
		{
			m_Element = element;
		}

		public int Duration
		{
			get { return XmlConvert.ToInt32(m_Element.GetAttribute("duration")); }
		}

		public int StartS
		{
			get { return XmlConvert.ToInt32(m_Element.GetAttribute("startS")); }
		}

		public int StartMS
		{
			get { return XmlConvert.ToInt32(m_Element.GetAttribute("startMS")); }
		}

		public float[] XCoords
		{
			get { return Array.ConvertAll(Values("x"), XmlConvert.ToSingle); }
		}

		public float[] YCoords
		{
			get { return Array.ConvertAll(Values("y"), XmlConvert.ToSingle); }
		}

		public byte[] Forces
		{
			get { return Array.ConvertAll(Values("forces"), XmlConvert.ToByte); }
		}

		private string[] Values(string name)
		{
			return m_Element.GetAttribute(name).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
