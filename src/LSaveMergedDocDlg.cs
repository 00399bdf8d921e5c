/*
 * Shows a preview image in a modal dialog and lets the user pick the path for a merged .pen
 * document, and choose whether to delete the original. The constructor fills the path box with a
 * default name. The box is read-only, so within this class it changes only through the FileName
 * setter, which the Browse button uses after a save dialog. The OK and Cancel buttons close the
 * form with their DialogResult, and callers then read FileName and DeleteOriginal.
 */
using System;
using System.Drawing;
using System.IO;

using Calbelia.Pen.Utils;

namespace Calbelia.Pen.DocumentRenderer
{
	/// <summary>
	/// Summary description for SaveMergedDocDlg.
	/// </summary>
	public class LSaveMergedDocDlg : Calbelia.Pen.Utils.LioDialog
	{
		private System.Windows.Forms.PictureBox m_pbThumbnail;
		private System.Windows.Forms.Label m_StFileName;
		private System.Windows.Forms.Button m_ButtonBrowse;
		private System.Windows.Forms.TextBox m_TbFileName;
		private System.Windows.Forms.Button m_ButtoOk;
		private System.Windows.Forms.Button m_ButtonCancel;
		private System.Windows.Forms.CheckBox m_CbDelOrigDoc;
		private System.Windows.Forms.ToolTip m_ToolTip;
		private System.Windows.Forms.Label m_lExplaination;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public LSaveMergedDocDlg(Image preview)
		{
			LResManager.SetCurrentCulture();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon = LResManager.GetCommonIcon( LResManager.IconEnum.CalbeliaPen );
			Text = LResManager.GetString(UIPackage.DocumentRenderer,"SaveMergeDocDlgTitle");

			m_pbThumbnail.Image = preview;
			try
			{
				// Path.Combine or the resource lookup can throw, which sends control to the
				// fallback folder below.
				FileName  = System.IO.Path.Combine(System.Environment.CurrentDirectory,LResManager.GetString(UIPackage.DocumentRenderer,"MergedDocumentDefaultName") + ".pen");
			}
			catch
			{
				// Plain concatenation inserts no separator, so the folder path must already end
				// with one.
				FileName = LRegManager.GetSpecialFolderPath(LRegManager.SpecialFolderPathEnum.MyPenDocument)
					+LResManager.GetString(UIPackage.DocumentRenderer,"MergedDocumentDefaultName")+".pen";
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
		#region Public Attributes

		public string FileName 
		{ 
			get{return m_TbFileName.Text;}
			set
			{
				m_TbFileName.Text = value; 

				// For an 8-character path, Select(7, 7) starts at the last character; TextBox
				// clamps the length, so only that character is selected and the caret sits at the
				// end. Paths of two characters or fewer skip this.
				if(value.Length > 2)
				{
					m_TbFileName.Select(value.Length - 1,value.Length - 1);
				}
			}
		}

		public bool DeleteOriginal
		{
			get{return m_CbDelOrigDoc.Checked;}
			set{m_CbDelOrigDoc.Checked = value;}
		}

		#endregion Public Attributes
	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LSaveMergedDocDlg));
			this.m_pbThumbnail = new System.Windows.Forms.PictureBox();
			this.m_ButtoOk = new System.Windows.Forms.Button();
			this.m_ButtonCancel = new System.Windows.Forms.Button();
			this.m_ButtonBrowse = new System.Windows.Forms.Button();
			this.m_TbFileName = new System.Windows.Forms.TextBox();
			this.m_StFileName = new System.Windows.Forms.Label();
			this.m_CbDelOrigDoc = new System.Windows.Forms.CheckBox();
			this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.m_lExplaination = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_pbThumbnail
			// 
			this.m_pbThumbnail.AccessibleDescription = ((string)(resources.GetObject("m_pbThumbnail.AccessibleDescription")));
			this.m_pbThumbnail.AccessibleName = ((string)(resources.GetObject("m_pbThumbnail.AccessibleName")));
			this.m_pbThumbnail.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_pbThumbnail.Anchor")));
			this.m_pbThumbnail.BackColor = System.Drawing.SystemColors.Control;
			this.m_pbThumbnail.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_pbThumbnail.BackgroundImage")));
			this.m_pbThumbnail.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_pbThumbnail.Dock")));
			this.m_pbThumbnail.Enabled = ((bool)(resources.GetObject("m_pbThumbnail.Enabled")));
			this.m_pbThumbnail.Font = ((System.Drawing.Font)(resources.GetObject("m_pbThumbnail.Font")));
			this.m_pbThumbnail.Image = ((System.Drawing.Image)(resources.GetObject("m_pbThumbnail.Image")));
			this.m_pbThumbnail.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_pbThumbnail.ImeMode")));
			this.m_pbThumbnail.Location = ((System.Drawing.Point)(resources.GetObject("m_pbThumbnail.Location")));
			this.m_pbThumbnail.Name = "m_pbThumbnail";
			this.m_pbThumbnail.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_pbThumbnail.RightToLeft")));
			this.m_pbThumbnail.Size = ((System.Drawing.Size)(resources.GetObject("m_pbThumbnail.Size")));
			this.m_pbThumbnail.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("m_pbThumbnail.SizeMode")));
			this.m_pbThumbnail.TabIndex = ((int)(resources.GetObject("m_pbThumbnail.TabIndex")));
			this.m_pbThumbnail.TabStop = false;
			this.m_pbThumbnail.Text = resources.GetString("m_pbThumbnail.Text");
			this.m_ToolTip.SetToolTip(this.m_pbThumbnail, resources.GetString("m_pbThumbnail.ToolTip"));
			this.m_pbThumbnail.Visible = ((bool)(resources.GetObject("m_pbThumbnail.Visible")));
			// 
			// m_ButtoOk
			// 
			this.m_ButtoOk.AccessibleDescription = ((string)(resources.GetObject("m_ButtoOk.AccessibleDescription")));
			this.m_ButtoOk.AccessibleName = ((string)(resources.GetObject("m_ButtoOk.AccessibleName")));
			this.m_ButtoOk.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_ButtoOk.Anchor")));
			this.m_ButtoOk.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_ButtoOk.BackgroundImage")));
			this.m_ButtoOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_ButtoOk.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_ButtoOk.Dock")));
			this.m_ButtoOk.Enabled = ((bool)(resources.GetObject("m_ButtoOk.Enabled")));
			this.m_ButtoOk.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_ButtoOk.FlatStyle")));
			this.m_ButtoOk.Font = ((System.Drawing.Font)(resources.GetObject("m_ButtoOk.Font")));
			this.m_ButtoOk.Image = ((System.Drawing.Image)(resources.GetObject("m_ButtoOk.Image")));
			this.m_ButtoOk.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_ButtoOk.ImageAlign")));
			this.m_ButtoOk.ImageIndex = ((int)(resources.GetObject("m_ButtoOk.ImageIndex")));
			this.m_ButtoOk.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_ButtoOk.ImeMode")));
			this.m_ButtoOk.Location = ((System.Drawing.Point)(resources.GetObject("m_ButtoOk.Location")));
			this.m_ButtoOk.Name = "m_ButtoOk";
			this.m_ButtoOk.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_ButtoOk.RightToLeft")));
			this.m_ButtoOk.Size = ((System.Drawing.Size)(resources.GetObject("m_ButtoOk.Size")));
			this.m_ButtoOk.TabIndex = ((int)(resources.GetObject("m_ButtoOk.TabIndex")));
			this.m_ButtoOk.Text = resources.GetString("m_ButtoOk.Text");
			this.m_ButtoOk.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_ButtoOk.TextAlign")));
			this.m_ToolTip.SetToolTip(this.m_ButtoOk, resources.GetString("m_ButtoOk.ToolTip"));
			this.m_ButtoOk.Visible = ((bool)(resources.GetObject("m_ButtoOk.Visible")));
			// 
			// m_ButtonCancel
			// 
			this.m_ButtonCancel.AccessibleDescription = ((string)(resources.GetObject("m_ButtonCancel.AccessibleDescription")));
			this.m_ButtonCancel.AccessibleName = ((string)(resources.GetObject("m_ButtonCancel.AccessibleName")));
			this.m_ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_ButtonCancel.Anchor")));
			this.m_ButtonCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_ButtonCancel.BackgroundImage")));
			this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_ButtonCancel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_ButtonCancel.Dock")));
			this.m_ButtonCancel.Enabled = ((bool)(resources.GetObject("m_ButtonCancel.Enabled")));
			this.m_ButtonCancel.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_ButtonCancel.FlatStyle")));
			this.m_ButtonCancel.Font = ((System.Drawing.Font)(resources.GetObject("m_ButtonCancel.Font")));
			this.m_ButtonCancel.Image = ((System.Drawing.Image)(resources.GetObject("m_ButtonCancel.Image")));
			this.m_ButtonCancel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_ButtonCancel.ImageAlign")));
			this.m_ButtonCancel.ImageIndex = ((int)(resources.GetObject("m_ButtonCancel.ImageIndex")));
			this.m_ButtonCancel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_ButtonCancel.ImeMode")));
			this.m_ButtonCancel.Location = ((System.Drawing.Point)(resources.GetObject("m_ButtonCancel.Location")));
			this.m_ButtonCancel.Name = "m_ButtonCancel";
			this.m_ButtonCancel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_ButtonCancel.RightToLeft")));
			this.m_ButtonCancel.Size = ((System.Drawing.Size)(resources.GetObject("m_ButtonCancel.Size")));
			this.m_ButtonCancel.TabIndex = ((int)(resources.GetObject("m_ButtonCancel.TabIndex")));
			this.m_ButtonCancel.Text = resources.GetString("m_ButtonCancel.Text");
			this.m_ButtonCancel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_ButtonCancel.TextAlign")));
			this.m_ToolTip.SetToolTip(this.m_ButtonCancel, resources.GetString("m_ButtonCancel.ToolTip"));
			this.m_ButtonCancel.Visible = ((bool)(resources.GetObject("m_ButtonCancel.Visible")));
			// 
			// m_ButtonBrowse
			// 
			this.m_ButtonBrowse.AccessibleDescription = ((string)(resources.GetObject("m_ButtonBrowse.AccessibleDescription")));
			this.m_ButtonBrowse.AccessibleName = ((string)(resources.GetObject("m_ButtonBrowse.AccessibleName")));
			this.m_ButtonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_ButtonBrowse.Anchor")));
			this.m_ButtonBrowse.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_ButtonBrowse.BackgroundImage")));
			this.m_ButtonBrowse.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_ButtonBrowse.Dock")));
			this.m_ButtonBrowse.Enabled = ((bool)(resources.GetObject("m_ButtonBrowse.Enabled")));
			this.m_ButtonBrowse.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_ButtonBrowse.FlatStyle")));
			this.m_ButtonBrowse.Font = ((System.Drawing.Font)(resources.GetObject("m_ButtonBrowse.Font")));
			this.m_ButtonBrowse.Image = ((System.Drawing.Image)(resources.GetObject("m_ButtonBrowse.Image")));
			this.m_ButtonBrowse.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_ButtonBrowse.ImageAlign")));
			this.m_ButtonBrowse.ImageIndex = ((int)(resources.GetObject("m_ButtonBrowse.ImageIndex")));
			this.m_ButtonBrowse.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_ButtonBrowse.ImeMode")));
			this.m_ButtonBrowse.Location = ((System.Drawing.Point)(resources.GetObject("m_ButtonBrowse.Location")));
			this.m_ButtonBrowse.Name = "m_ButtonBrowse";
			this.m_ButtonBrowse.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_ButtonBrowse.RightToLeft")));
			this.m_ButtonBrowse.Size = ((System.Drawing.Size)(resources.GetObject("m_ButtonBrowse.Size")));
			this.m_ButtonBrowse.TabIndex = ((int)(resources.GetObject("m_ButtonBrowse.TabIndex")));
			this.m_ButtonBrowse.Text = resources.GetString("m_ButtonBrowse.Text");
			this.m_ButtonBrowse.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_ButtonBrowse.TextAlign")));
			this.m_ToolTip.SetToolTip(this.m_ButtonBrowse, resources.GetString("m_ButtonBrowse.ToolTip"));
			this.m_ButtonBrowse.Visible = ((bool)(resources.GetObject("m_ButtonBrowse.Visible")));
			this.m_ButtonBrowse.Click += new System.EventHandler(this.m_ButtonBrowse_Click);
			// 
			// m_TbFileName
			// 
			this.m_TbFileName.AccessibleDescription = ((string)(resources.GetObject("m_TbFileName.AccessibleDescription")));
			this.m_TbFileName.AccessibleName = ((string)(resources.GetObject("m_TbFileName.AccessibleName")));
			this.m_TbFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_TbFileName.Anchor")));
			this.m_TbFileName.AutoSize = ((bool)(resources.GetObject("m_TbFileName.AutoSize")));
			this.m_TbFileName.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_TbFileName.BackgroundImage")));
			this.m_TbFileName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_TbFileName.Dock")));
			this.m_TbFileName.Enabled = ((bool)(resources.GetObject("m_TbFileName.Enabled")));
			this.m_TbFileName.Font = ((System.Drawing.Font)(resources.GetObject("m_TbFileName.Font")));
			this.m_TbFileName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_TbFileName.ImeMode")));
			this.m_TbFileName.Location = ((System.Drawing.Point)(resources.GetObject("m_TbFileName.Location")));
			this.m_TbFileName.MaxLength = ((int)(resources.GetObject("m_TbFileName.MaxLength")));
			this.m_TbFileName.Multiline = ((bool)(resources.GetObject("m_TbFileName.Multiline")));
			this.m_TbFileName.Name = "m_TbFileName";
			this.m_TbFileName.PasswordChar = ((char)(resources.GetObject("m_TbFileName.PasswordChar")));
			this.m_TbFileName.ReadOnly = true;
			this.m_TbFileName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_TbFileName.RightToLeft")));
			this.m_TbFileName.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("m_TbFileName.ScrollBars")));
			this.m_TbFileName.Size = ((System.Drawing.Size)(resources.GetObject("m_TbFileName.Size")));
			this.m_TbFileName.TabIndex = ((int)(resources.GetObject("m_TbFileName.TabIndex")));
			this.m_TbFileName.Text = resources.GetString("m_TbFileName.Text");
			this.m_TbFileName.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_TbFileName.TextAlign")));
			this.m_ToolTip.SetToolTip(this.m_TbFileName, resources.GetString("m_TbFileName.ToolTip"));
			this.m_TbFileName.Visible = ((bool)(resources.GetObject("m_TbFileName.Visible")));
			this.m_TbFileName.WordWrap = ((bool)(resources.GetObject("m_TbFileName.WordWrap")));
			// 
			// m_StFileName
			// 
			this.m_StFileName.AccessibleDescription = ((string)(resources.GetObject("m_StFileName.AccessibleDescription")));
			this.m_StFileName.AccessibleName = ((string)(resources.GetObject("m_StFileName.AccessibleName")));
			this.m_StFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_StFileName.Anchor")));
			this.m_StFileName.AutoSize = ((bool)(resources.GetObject("m_StFileName.AutoSize")));
			this.m_StFileName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_StFileName.Dock")));
			this.m_StFileName.Enabled = ((bool)(resources.GetObject("m_StFileName.Enabled")));
			this.m_StFileName.Font = ((System.Drawing.Font)(resources.GetObject("m_StFileName.Font")));
			this.m_StFileName.Image = ((System.Drawing.Image)(resources.GetObject("m_StFileName.Image")));
			this.m_StFileName.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_StFileName.ImageAlign")));
			this.m_StFileName.ImageIndex = ((int)(resources.GetObject("m_StFileName.ImageIndex")));
			this.m_StFileName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_StFileName.ImeMode")));
			this.m_StFileName.Location = ((System.Drawing.Point)(resources.GetObject("m_StFileName.Location")));
			this.m_StFileName.Name = "m_StFileName";
			this.m_StFileName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_StFileName.RightToLeft")));
			this.m_StFileName.Size = ((System.Drawing.Size)(resources.GetObject("m_StFileName.Size")));
			this.m_StFileName.TabIndex = ((int)(resources.GetObject("m_StFileName.TabIndex")));
			this.m_StFileName.Text = resources.GetString("m_StFileName.Text");
			this.m_StFileName.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_StFileName.TextAlign")));
			this.m_ToolTip.SetToolTip(this.m_StFileName, resources.GetString("m_StFileName.ToolTip"));
			this.m_StFileName.Visible = ((bool)(resources.GetObject("m_StFileName.Visible")));
			this.m_StFileName.Click += new System.EventHandler(this.m_StFileName_Click);
			// 
			// m_CbDelOrigDoc
			// 
			this.m_CbDelOrigDoc.AccessibleDescription = ((string)(resources.GetObject("m_CbDelOrigDoc.AccessibleDescription")));
			this.m_CbDelOrigDoc.AccessibleName = ((string)(resources.GetObject("m_CbDelOrigDoc.AccessibleName")));
			this.m_CbDelOrigDoc.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_CbDelOrigDoc.Anchor")));
			this.m_CbDelOrigDoc.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_CbDelOrigDoc.Appearance")));
			this.m_CbDelOrigDoc.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_CbDelOrigDoc.BackgroundImage")));
			this.m_CbDelOrigDoc.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_CbDelOrigDoc.CheckAlign")));
			this.m_CbDelOrigDoc.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_CbDelOrigDoc.Dock")));
			this.m_CbDelOrigDoc.Enabled = ((bool)(resources.GetObject("m_CbDelOrigDoc.Enabled")));
			this.m_CbDelOrigDoc.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_CbDelOrigDoc.FlatStyle")));
			this.m_CbDelOrigDoc.Font = ((System.Drawing.Font)(resources.GetObject("m_CbDelOrigDoc.Font")));
			this.m_CbDelOrigDoc.Image = ((System.Drawing.Image)(resources.GetObject("m_CbDelOrigDoc.Image")));
			this.m_CbDelOrigDoc.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_CbDelOrigDoc.ImageAlign")));
			this.m_CbDelOrigDoc.ImageIndex = ((int)(resources.GetObject("m_CbDelOrigDoc.ImageIndex")));
			this.m_CbDelOrigDoc.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_CbDelOrigDoc.ImeMode")));
			this.m_CbDelOrigDoc.Location = ((System.Drawing.Point)(resources.GetObject("m_CbDelOrigDoc.Location")));
			this.m_CbDelOrigDoc.Name = "m_CbDelOrigDoc";
			this.m_CbDelOrigDoc.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_CbDelOrigDoc.RightToLeft")));
			this.m_CbDelOrigDoc.Size = ((System.Drawing.Size)(resources.GetObject("m_CbDelOrigDoc.Size")));
			this.m_CbDelOrigDoc.TabIndex = ((int)(resources.GetObject("m_CbDelOrigDoc.TabIndex")));
			this.m_CbDelOrigDoc.Text = resources.GetString("m_CbDelOrigDoc.Text");
			this.m_CbDelOrigDoc.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_CbDelOrigDoc.TextAlign")));
			this.m_ToolTip.SetToolTip(this.m_CbDelOrigDoc, resources.GetString("m_CbDelOrigDoc.ToolTip"));
			this.m_CbDelOrigDoc.Visible = ((bool)(resources.GetObject("m_CbDelOrigDoc.Visible")));
			// 
			// m_lExplaination
			// 
			this.m_lExplaination.AccessibleDescription = ((string)(resources.GetObject("m_lExplaination.AccessibleDescription")));
			this.m_lExplaination.AccessibleName = ((string)(resources.GetObject("m_lExplaination.AccessibleName")));
			this.m_lExplaination.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_lExplaination.Anchor")));
			this.m_lExplaination.AutoSize = ((bool)(resources.GetObject("m_lExplaination.AutoSize")));
			this.m_lExplaination.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_lExplaination.Dock")));
			this.m_lExplaination.Enabled = ((bool)(resources.GetObject("m_lExplaination.Enabled")));
			this.m_lExplaination.Font = ((System.Drawing.Font)(resources.GetObject("m_lExplaination.Font")));
			this.m_lExplaination.Image = ((System.Drawing.Image)(resources.GetObject("m_lExplaination.Image")));
			this.m_lExplaination.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_lExplaination.ImageAlign")));
			this.m_lExplaination.ImageIndex = ((int)(resources.GetObject("m_lExplaination.ImageIndex")));
			this.m_lExplaination.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_lExplaination.ImeMode")));
			this.m_lExplaination.Location = ((System.Drawing.Point)(resources.GetObject("m_lExplaination.Location")));
			this.m_lExplaination.Name = "m_lExplaination";
			this.m_lExplaination.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_lExplaination.RightToLeft")));
			this.m_lExplaination.Size = ((System.Drawing.Size)(resources.GetObject("m_lExplaination.Size")));
			this.m_lExplaination.TabIndex = ((int)(resources.GetObject("m_lExplaination.TabIndex")));
			this.m_lExplaination.Text = resources.GetString("m_lExplaination.Text");
			this.m_lExplaination.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_lExplaination.TextAlign")));
			this.m_ToolTip.SetToolTip(this.m_lExplaination, resources.GetString("m_lExplaination.ToolTip"));
			this.m_lExplaination.Visible = ((bool)(resources.GetObject("m_lExplaination.Visible")));
			// 
			// LSaveMergedDocDlg
			// 
			this.AcceptButton = this.m_ButtoOk;
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("$this.Anchor")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.m_ButtonCancel;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_lExplaination,
																		  this.m_CbDelOrigDoc,
																		  this.m_ButtonBrowse,
																		  this.m_TbFileName,
																		  this.m_StFileName,
																		  this.m_ButtonCancel,
																		  this.m_ButtoOk,
																		  this.m_pbThumbnail});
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
			this.Name = "LSaveMergedDocDlg";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.m_ToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.ResumeLayout(false);

		}
		#endregion

		private void m_ButtonBrowse_Click(object sender, System.EventArgs e)
		{
			// Null means the save dialog was cancelled or the extension check threw, and the
			// current path is kept either way.
			string fileName = Browse(FileName);

			if(fileName != null)
			{
				FileName = fileName;
			}
			m_ButtoOk.Focus();
		}

		/// <summary>
		/// Returns the chosen path passed through FileHelper.CheckExtension with ".pen", or null.
		/// </summary>
		private string Browse(string fileName)
		{
			// We ask for the file name
			string szFileName = null;
			System.Windows.Forms.SaveFileDialog fileDlg = new System.Windows.Forms.SaveFileDialog();

			// Builds a single filter entry shaped "Description (*.pen)|*.pen".
			string filter = LResManager.GetString(UIPackage.Common,"PenDocumentFileFilter");
			filter += " (*";
			filter += ".pen";
			filter += ")|*";
			filter += ".pen";
			fileDlg.Filter = filter;
			fileDlg.DefaultExt = ".pen";
			fileDlg.Title = LResManager.GetString(UIPackage.DocumentRenderer,"SaveMergeDocDlgTitle");

			try 
			{
				// FileInfo throws on an empty or malformed path; the catch then seeds only a
				// default file name with no starting folder.
				FileInfo fi = new FileInfo(fileName);
				fileDlg.FileName = fileName;	
				if(fi.Directory.Exists)
					fileDlg.InitialDirectory = fi.DirectoryName;
			}
			catch
			{
				// Uses a literal name when the resource lookup returns null.
				fileDlg.FileName =	LResManager.GetString(UIPackage.DocumentRenderer,"MergedDocumentDefaultName") != null ? LResManager.GetString(UIPackage.DocumentRenderer,"MergedDocumentDefaultName") + ".pen" : "MergeDocument.pen";
			}

			if(fileDlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					szFileName = FileHelper.CheckExtension(fileDlg.FileName,".pen");
				}
				catch
				{
				}
			}
			fileDlg.Dispose();
			return szFileName;			
		}


		private void m_StFileName_Click(object sender, System.EventArgs e)
		{
	
		}


	}
}
