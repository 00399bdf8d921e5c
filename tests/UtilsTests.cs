/*
 * xUnit tests for file-name extension handling, the stroke width used by metafile export and the
 * bitmap resolution chosen in the resolution dialog. The two rendering tests put a per-user
 * setting in place, check the effect through a renderer, and always delete the setting in a
 * finally block so later tests start without it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

using Calbelia.Pen.Utils;

namespace Calbelia.Pen.DocumentRenderer.Tests
{
	public class UtilsTests
	{
		[Fact]
		public void CheckExtensionAppendsOnlyAMissingExtension()
		{
			// The extension check ignores case, so an existing ".PEN" is kept as it is.
			Assert.Equal("/tmp/Merged.PEN", FileHelper.CheckExtension("/tmp/Merged.PEN", ".pen"));
			Assert.Equal("/tmp/Merged.pen", FileHelper.CheckExtension("/tmp/Merged", ".pen"));
		}

		[Fact]
		public void ExportDrawsWithTheStoredStrokesWidth()
		{
			using (PenFiles files = new PenFiles())
			{
				LDocumentRenderer renderer = PenFiles.Show(files.Write("a.pen", "", "", new string[] { "100 300;100 100" }));
				LRegManager.RegValue regValue;
				// Both fields are assigned so the struct local is definitely assigned before it is
				// passed by ref.
				regValue.dw = 0;
				regValue.sz = "20.5";
				LRegManager.GetSetValue(LRegManager.RegEnum.STROKES_WIDTH, LRegManager.RegOpEnum.SET_VALUE, ref regValue);
				try
				{
					Metafile cropped = renderer.GetImageAsMetafile(1f, LDocumentRenderer.SelectionStyle.AllStrokes,
						LDocumentRenderer.ImageBounds.Crop, LDocumentRenderer.RotationAngleEnum.Angle_0);

					// A 200-long horizontal stroke drawn 20.5 wide, whatever the culture's decimal separator.
					Assert.InRange(cropped.Height, 20, 21);
				}
				finally
				{
					DeleteSetting("STROKES_WIDTH");
				}
			}
		}

		[Fact]
		public void AlwaysUseTheResolutionStoresItForBitmaps()
		{
			// Clearing first means the resolution read back can only come from this test's OK
			// click.
			DeleteSetting("LAST_BITMAP_RESOLUTION");
			ImageResolutionDlg dialog = new ImageResolutionDlg();
			// The combo box, check box and OK handler are private, so they are reached by
			// reflection.
			BindingFlags field = BindingFlags.Instance | BindingFlags.NonPublic;
			((ComboBox)typeof(ImageResolutionDlg).GetField("m_cbResolution", field).GetValue(dialog)).SelectedIndex = 2;
			((CheckBox)typeof(ImageResolutionDlg).GetField("m_cbAlways", field).GetValue(dialog)).Checked = true;
			// Should the resolution dialog open after all, it is closed, and it answers 72.
			Timer closer = new Timer();
			closer.Interval = 3000;
			closer.Tick += delegate { closer.Stop(); Form.ActiveForm.Close(); };
			try
			{
				// Invokes the OK handler as a click with no sender; index 2 with "always" checked
				// is expected to give 300.
				typeof(ImageResolutionDlg).GetMethod("m_bOk_Click", field).Invoke(dialog, new object[] { null, EventArgs.Empty });
				closer.Start();

				Assert.Equal(300f, new LDocumentRenderer().BitmapResolution);
			}
			finally
			{
				closer.Stop();
				DeleteSetting("LAST_BITMAP_RESOLUTION");
			}
		}

		private static void DeleteSetting(string name)
		{
			// CreateSubKey opens the key, or creates it if absent, and passing false lets
			// DeleteValue skip a value that is not there.
			using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(@"Software\Calbelia\Pen"))
			{
				settings.DeleteValue(name, false);
			}
		}
	}
}
