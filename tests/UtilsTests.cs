using System;
using System.Drawing;
using System.Drawing.Imaging;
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
					Registry.CurrentUser.OpenSubKey(@"Software\Calbelia\Pen", true).DeleteValue("STROKES_WIDTH");
				}
			}
		}
	}
}
