using System;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Calbelia.Pen.Utils
{
	/// <summary>
	/// The string tables of the user interface, one for each package.
	/// </summary>
	public enum UIPackage
	{
		FirstPage,
		UI_MESSAGEBOX,
		DocumentRenderer,
		Common
	}

	/// <summary>
	/// Gives the product's strings and icons, embedded in this library.
	/// </summary>
	public class LResManager
	{
		/// <summary>
		/// The product's icons
		/// </summary>
		public enum IconEnum
		{
			CalbeliaPen
		}

		/// <summary>
		/// The format of numbers stored by the product: its decimal separator is a point.
		/// </summary>
		public static readonly NumberFormatInfo InternalFormat = CultureInfo.InvariantCulture.NumberFormat;

		/// <summary>
		/// The user interface takes the culture of the user's regional settings.
		/// </summary>
		public static void SetCurrentCulture()
		{
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
		}

		/// <summary>
		/// Returns the string of that key in the package's table, or null when it has none.
		/// </summary>
		public static string GetString(UIPackage package, string key)
		{
			ResourceManager resources = new ResourceManager("Calbelia.Pen.Utils." + package, typeof(LResManager).Assembly);
			return resources.GetString(key);
		}

		/// <summary>
		/// Returns one of the product's icons.
		/// </summary>
		public static Icon GetCommonIcon(IconEnum icon)
		{
			return new Icon(typeof(LResManager).Assembly.GetManifestResourceStream("Calbelia.Pen.Utils." + icon + ".ico"));
		}
	}
}
