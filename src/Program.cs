using System;
using System.Windows.Forms;
using FENLEREN.Infra.Common.Security;
using MessageBox = FENLEREN.Infra.UI.Messages.MessageBox;

namespace FENLEREN.Security.WinUI
{
	public class Program
	{
		/// <summary>
		/// Logs in the user named by the first argument, with the second as the password (empty
		/// where it is left out), and opens the main window; a failed login ends the program.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			if (args.Length == 0)
				MessageBox.ShowMessage("نام کاربر وارد نشده است");
			else if (!SecurityContext.Login(args[0], args.Length > 1 ? args[1] : ""))
				MessageBox.ShowMessage("نام کاربر يا رمز عبور نادرست است يا کاربر غيرفعال است");
			else
				Application.Run(new MainForm());
		}
	}
}
