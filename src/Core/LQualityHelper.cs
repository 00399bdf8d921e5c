using System;
using System.Windows.Forms;

namespace Calbelia.Pen.Core
{
	/// <summary>
	/// Offers a list of quality values (such as resolutions) in a combo box.
	/// </summary>
	public class LQualityHelper
	{
		private ComboBox m_ComboBox;

		public LQualityHelper(ref ComboBox comboBox)
		{
			m_ComboBox = comboBox;
		}

		/// <summary>
		/// Fills the combo box with the values, in their order.
		/// </summary>
		public void Fill(uint[] values)
		{
			m_ComboBox.Items.Clear();
			foreach (uint value in values)
			{
				m_ComboBox.Items.Add(value);
			}
		}

		/// <summary>
		/// Selects the value, or nothing when the list does not hold it.
		/// </summary>
		public void SetSelectedValue(uint value)
		{
			m_ComboBox.SelectedIndex = m_ComboBox.Items.IndexOf(value);
		}

		public uint GetSelectedValue()
		{
			return (uint)m_ComboBox.SelectedItem;
		}
	}
}
