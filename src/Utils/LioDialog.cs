using System;

namespace Calbelia.Pen.Utils
{
	/// <summary>
	/// The Form that the product's dialogs derive from.
	/// </summary>
	public class LioDialog : System.Windows.Forms.Form
	{
	}
}
