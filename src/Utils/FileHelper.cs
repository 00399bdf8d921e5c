using System;

namespace Calbelia.Pen.Utils
{
	public class FileHelper
	{
		/// <summary>
		/// Returns the file name ending in the extension, which is appended when it is missing.
		/// </summary>
		public static string CheckExtension(string fileName, string extension)
		{
			if (fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
			{
				return fileName;
			}
			return fileName + extension;
		}
	}
}
