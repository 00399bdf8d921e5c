/*
 * Holds three unrelated pieces: an event payload that carries a selection size, a modal dialog for
 * picking an image resolution, and a layer model. The dialog reads a stored resolution through
 * LRegManager when it is built, and writes the selected value back on OK only if its checkbox is
 * ticked. LLayers keeps an ordered list of LLayer objects, each owning a stroke collection tagged
 * with its ID. Layers can only be made through LLayers.AddLayer, because the constructors are
 * internal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

using Calbelia.Pen.Core;
using Calbelia.Pen.Utils;

namespace Calbelia.Pen.DocumentRenderer
{
	public class SelectionChangeEventArgs : EventArgs
	{
		private SizeF m_SelectionSize;

		/// <summary>
		/// Constructor
		/// </summary>
		public SelectionChangeEventArgs()
		{
		}

		public SizeF SelectionSize
		{
			get
			{
				return m_SelectionSize;
			}
			set
			{
				m_SelectionSize = value;
			}
		}
	}

	public class ImageResolutionDlg : LioDialog
	{
		private System.Windows.Forms.ComboBox m_cbResolution;
		private LQualityHelper m_cbhResolution;
		private System.Windows.Forms.Button m_bOk;
		private System.Windows.Forms.CheckBox m_cbAlways;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// The resolution choices offered in the combo box; the constructor falls back to 72 when
		/// nothing usable is stored.
		/// </summary>
		private uint[] Quality = new uint[]{72,150,300};
		private System.ComponentModel.Container components = null;

		public ImageResolutionDlg()
		{
			LResManager.SetCurrentCulture();

			InitializeComponent();

			this.Text = LResManager.GetString(UIPackage.FirstPage, "SetImageResolution");

			// The helper is handed the combo box by reference and then filled from Quality.
			m_cbhResolution = new LQualityHelper(ref m_cbResolution);
			m_cbhResolution.Fill(Quality);
			LRegManager.RegValue regValue;
			regValue.dw = 72;
			regValue.sz = "";
			// Preselects the stored resolution, or 72 when none is stored.
			LRegManager.GetValue(LRegManager.RegEnum.LAST_BITMAP_RESOLUTION, ref regValue.dw, true);
			m_cbhResolution.SetSelectedValue((uint)(regValue.dw == 0 ? 72 : regValue.dw));
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public float Resolution
		{
			// Reads the combo box through the helper and casts the selected value to float; it
			// relies on the constructor having created the helper.
			get{ return (float)m_cbhResolution.GetSelectedValue(); }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImageResolutionDlg));
			this.m_cbResolution = new System.Windows.Forms.ComboBox();
			this.m_bOk = new System.Windows.Forms.Button();
			this.m_cbAlways = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_cbResolution
			// 
			this.m_cbResolution.AccessibleDescription = ((string)(resources.GetObject("m_cbResolution.AccessibleDescription")));
			this.m_cbResolution.AccessibleName = ((string)(resources.GetObject("m_cbResolution.AccessibleName")));
			this.m_cbResolution.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_cbResolution.Anchor")));
			this.m_cbResolution.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_cbResolution.BackgroundImage")));
			this.m_cbResolution.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_cbResolution.Dock")));
			this.m_cbResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cbResolution.Enabled = ((bool)(resources.GetObject("m_cbResolution.Enabled")));
			this.m_cbResolution.Font = ((System.Drawing.Font)(resources.GetObject("m_cbResolution.Font")));
			this.m_cbResolution.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_cbResolution.ImeMode")));
			this.m_cbResolution.IntegralHeight = ((bool)(resources.GetObject("m_cbResolution.IntegralHeight")));
			this.m_cbResolution.ItemHeight = ((int)(resources.GetObject("m_cbResolution.ItemHeight")));
			this.m_cbResolution.Location = ((System.Drawing.Point)(resources.GetObject("m_cbResolution.Location")));
			this.m_cbResolution.MaxDropDownItems = ((int)(resources.GetObject("m_cbResolution.MaxDropDownItems")));
			this.m_cbResolution.MaxLength = ((int)(resources.GetObject("m_cbResolution.MaxLength")));
			this.m_cbResolution.Name = "m_cbResolution";
			this.m_cbResolution.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_cbResolution.RightToLeft")));
			this.m_cbResolution.Size = ((System.Drawing.Size)(resources.GetObject("m_cbResolution.Size")));
			this.m_cbResolution.TabIndex = ((int)(resources.GetObject("m_cbResolution.TabIndex")));
			this.m_cbResolution.Text = resources.GetString("m_cbResolution.Text");
			this.m_cbResolution.Visible = ((bool)(resources.GetObject("m_cbResolution.Visible")));
			// 
			// m_bOk
			// 
			this.m_bOk.AccessibleDescription = ((string)(resources.GetObject("m_bOk.AccessibleDescription")));
			this.m_bOk.AccessibleName = ((string)(resources.GetObject("m_bOk.AccessibleName")));
			this.m_bOk.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_bOk.Anchor")));
			this.m_bOk.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_bOk.BackgroundImage")));
			this.m_bOk.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_bOk.Dock")));
			this.m_bOk.Enabled = ((bool)(resources.GetObject("m_bOk.Enabled")));
			this.m_bOk.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_bOk.FlatStyle")));
			this.m_bOk.Font = ((System.Drawing.Font)(resources.GetObject("m_bOk.Font")));
			this.m_bOk.Image = ((System.Drawing.Image)(resources.GetObject("m_bOk.Image")));
			this.m_bOk.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_bOk.ImageAlign")));
			this.m_bOk.ImageIndex = ((int)(resources.GetObject("m_bOk.ImageIndex")));
			this.m_bOk.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_bOk.ImeMode")));
			this.m_bOk.Location = ((System.Drawing.Point)(resources.GetObject("m_bOk.Location")));
			this.m_bOk.Name = "m_bOk";
			this.m_bOk.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_bOk.RightToLeft")));
			this.m_bOk.Size = ((System.Drawing.Size)(resources.GetObject("m_bOk.Size")));
			this.m_bOk.TabIndex = ((int)(resources.GetObject("m_bOk.TabIndex")));
			this.m_bOk.Text = resources.GetString("m_bOk.Text");
			this.m_bOk.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_bOk.TextAlign")));
			this.m_bOk.Visible = ((bool)(resources.GetObject("m_bOk.Visible")));
			this.m_bOk.Click += new System.EventHandler(this.m_bOk_Click);
			// 
			// m_cbAlways
			// 
			this.m_cbAlways.AccessibleDescription = ((string)(resources.GetObject("m_cbAlways.AccessibleDescription")));
			this.m_cbAlways.AccessibleName = ((string)(resources.GetObject("m_cbAlways.AccessibleName")));
			this.m_cbAlways.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_cbAlways.Anchor")));
			this.m_cbAlways.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_cbAlways.Appearance")));
			this.m_cbAlways.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_cbAlways.BackgroundImage")));
			this.m_cbAlways.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbAlways.CheckAlign")));
			this.m_cbAlways.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_cbAlways.Dock")));
			this.m_cbAlways.Enabled = ((bool)(resources.GetObject("m_cbAlways.Enabled")));
			this.m_cbAlways.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_cbAlways.FlatStyle")));
			this.m_cbAlways.Font = ((System.Drawing.Font)(resources.GetObject("m_cbAlways.Font")));
			this.m_cbAlways.Image = ((System.Drawing.Image)(resources.GetObject("m_cbAlways.Image")));
			this.m_cbAlways.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbAlways.ImageAlign")));
			this.m_cbAlways.ImageIndex = ((int)(resources.GetObject("m_cbAlways.ImageIndex")));
			this.m_cbAlways.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_cbAlways.ImeMode")));
			this.m_cbAlways.Location = ((System.Drawing.Point)(resources.GetObject("m_cbAlways.Location")));
			this.m_cbAlways.Name = "m_cbAlways";
			this.m_cbAlways.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_cbAlways.RightToLeft")));
			this.m_cbAlways.Size = ((System.Drawing.Size)(resources.GetObject("m_cbAlways.Size")));
			this.m_cbAlways.TabIndex = ((int)(resources.GetObject("m_cbAlways.TabIndex")));
			this.m_cbAlways.Text = resources.GetString("m_cbAlways.Text");
			this.m_cbAlways.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbAlways.TextAlign")));
			this.m_cbAlways.Visible = ((bool)(resources.GetObject("m_cbAlways.Visible")));
			// 
			// label1
			// 
			this.label1.AccessibleDescription = ((string)(resources.GetObject("label1.AccessibleDescription")));
			this.label1.AccessibleName = ((string)(resources.GetObject("label1.AccessibleName")));
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
			this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
			this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Name = "label1";
			this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// ImageResolutionDlg
			// 
			this.AcceptButton = this.m_bOk;
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("$this.Anchor")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.m_cbAlways,
																		  this.m_bOk,
																		  this.m_cbResolution});
			this.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("$this.Dock")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "ImageResolutionDlg";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.TopMost = true;
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.ResumeLayout(false);

		}
		#endregion

		private void m_bOk_Click(object sender, EventArgs e)
		{
			// A value is stored only when the checkbox is ticked, and the constructor preselects
			// it next time; picking 300 stores 300.
			if(m_cbAlways.Checked)
			{
				LRegManager.RegValue regValue;
				regValue.dw = (int)Resolution;
				regValue.sz = "";
				LRegManager.GetSetValue(LRegManager.RegEnum.LAST_BITMAP_RESOLUTION, LRegManager.RegOpEnum.SET_VALUE, ref regValue);
			}
			// The result is set before Close so that a caller of ShowDialog sees OK and can then
			// read Resolution.
			DialogResult = 	DialogResult.OK;
			Close();
		}
	}

	public class LLayer
	{
		protected string m_LayerName;
		protected int m_LayerID;
		protected bool m_SelectedStrokesInside;
		protected LStrokes m_Strokes;

		public string LayerName
		{
			get { return m_LayerName; }
		}

		public int LayerID
		{
			get { return m_LayerID; }
		}

		public bool IsEmpty
		{
			get { return m_Strokes.Count == 0; }
		}

		public LStrokes Strokes
		{
			get { return m_Strokes; }
		}

		internal LLayer(string layerName, int layerID)
		{
			m_LayerName = layerName;
			m_LayerID = layerID;
			// The stroke collection is tagged with this layer's ID.
			m_Strokes = new LStrokes(LayerID);
		}

		internal LStroke AddStroke(int strokeID, float[] xCoord, float[] yCoord, byte[] forces)
		{
			return m_Strokes.AddStroke(strokeID, xCoord, yCoord, forces);
		}
	}

	public class LLayers
	{
		protected ArrayList m_Layers;

		public LLayer this[int idx]
		{
			get 
			{
				if(idx > -1 && idx < m_Layers.Count)
				{
					return (LLayer)m_Layers[idx];
				}
				else
				{
					throw new ArgumentOutOfRangeException("Invalid index");
				}
			}
			// An index equal to Count appends, which is how AddLayer adds a layer; any index past
			// that throws.
			set 
			{
				if(idx > -1 && idx < m_Layers.Count)
				{
					m_Layers[idx] = value;
				}
				else if(idx ==m_Layers.Count)
				{
					m_Layers.Add(value);
				}
				else
				{
					throw new ArgumentOutOfRangeException("Invalid index");
				}
			}
		}

		public LLayers Clone()
		{
			LLayers retVal = new LLayers();
			// Only the list is copied, so the clone shares its LLayer objects with this
			// collection.
			retVal.m_Layers = new ArrayList(m_Layers);
			return retVal;
		}

		public int Count
		{
			get { return m_Layers.Count; }
		}

		internal LLayers()
		{
			m_Layers = new ArrayList();
		}

		/// <summary>
		/// Names are not checked for uniqueness, so the first match wins; null means there is no
		/// match.
		/// </summary>
		public LLayer GetLayerByName(string layerName)
		{
			foreach(LLayer layer in m_Layers)
			{
				if(layer.LayerName == layerName)
				{
					return layer;
				}
			}
			return null;
		}
		
		public LLayer GetLayerById(int layerId)
		{
			foreach(LLayer layer in m_Layers)
			{
				if(layer.LayerID == layerId)
				{
					return layer;
				}
			}
			return null;
		}

		internal LLayer AddLayer(string layerName)
		{
			// The new layer's ID is one past the highest ID in use, so it stays unique after a
			// layer is removed; until then IDs match list positions.
			int layerID = 0;
			foreach(LLayer layer in m_Layers)
			{
				if(layer.LayerID >= layerID)
				{
					layerID = layer.LayerID + 1;
				}
			}
			// With IDs 0 and 2 left after ID 1 was removed, the loop yields 3.
			LLayer retLayer = new LLayer(layerName, layerID);
			this[Count] = retLayer;
			return retLayer;
		}

		internal void RemoveLayer(string layerName)
		{
			// Only the first layer with that name is removed; an unknown name changes nothing.
			for(int idx=0; idx< m_Layers.Count; idx++)
			{
				if(this[idx].LayerName == layerName)
				{
					m_Layers.RemoveAt(idx);
					return;
				}
			}
		}
		internal void RemoveLayer(int layerId)
		{
			for(int idx=0; idx< m_Layers.Count; idx++)
			{
				if(this[idx].LayerID == layerId)
				{
					m_Layers.RemoveAt(idx);
					return;
				}
			}
		}
	}
}
