// Stand-in for the maker's message framework FENLEREN.Infra.UI.Messages, which this repository
// lacks and no registry serves: it hands on to System.Windows.Forms.MessageBox, right to left.
using System.Windows.Forms;

namespace FENLEREN.Infra.UI.Messages
{
	public class MessageBox
	{
		public static DialogResult ShowMessage(string text)
		{
			return ShowMessage(text, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1,
				MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
		}
	}
}
