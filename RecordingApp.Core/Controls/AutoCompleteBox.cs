/*
 * The search box: an editable combo box whose typed text completes from its item list.
 */
using System.Windows.Controls;

namespace RecordingApp.Core.Controls
{
	public class AutoCompleteBox : ComboBox
	{
		public AutoCompleteBox()
		{
			IsEditable = true;
		}
	}
}
