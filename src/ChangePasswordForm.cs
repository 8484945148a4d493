/*
 * Asks for a new password twice and, when both entries match, passes it with UserID to
 * UserBFL.ChangePassword; on a mismatch it shows a message, and Accept's false keeps the dialog
 * open.
 */
using FENLEREN.Data;
using FENLEREN.Security.BizFacadeLayer;
using MessageBox = FENLEREN.Infra.UI.Messages.MessageBox;

namespace FENLEREN.Security.WinUI
{
	/// <summary>Sets the password of the user UserID to the one entered twice.</summary>
	public class ChangePasswordForm : DialogForm
	{
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblConfirm;
		private System.Windows.Forms.TextBox txtConfirm;
		public Identity UserID;

		public ChangePasswordForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblConfirm = new System.Windows.Forms.Label();
			this.txtConfirm = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(226, 12);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(86, 20);
			this.lblPassword.TabIndex = 0;
			this.lblPassword.Text = "رمز عبور جديد";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(8, 12);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(212, 20);
			this.txtPassword.TabIndex = 1;
			// 
			// lblConfirm
			// 
			this.lblConfirm.Location = new System.Drawing.Point(226, 40);
			this.lblConfirm.Name = "lblConfirm";
			this.lblConfirm.Size = new System.Drawing.Size(86, 20);
			this.lblConfirm.TabIndex = 2;
			this.lblConfirm.Text = "تکرار رمز عبور";
			// 
			// txtConfirm
			// 
			this.txtConfirm.Location = new System.Drawing.Point(8, 40);
			this.txtConfirm.Name = "txtConfirm";
			this.txtConfirm.PasswordChar = '*';
			this.txtConfirm.Size = new System.Drawing.Size(212, 20);
			this.txtConfirm.TabIndex = 3;
			// 
			// ChangePasswordForm
			// 
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblConfirm);
			this.Controls.Add(this.txtConfirm);
			this.Name = "ChangePasswordForm";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.Text = "تغيير رمز عبور";
			this.ResumeLayout(false);

		}

		protected override bool Accept()
		{
			// Two different entries are refused and the dialog stays open.
			if (txtPassword.Text != txtConfirm.Text)
			{
				MessageBox.ShowMessage("رمز عبور و تکرار آن يکسان نيستند");
				return false;
			}
			// Two empty entries also match, so an empty password goes through here.
			new UserBFL().ChangePassword(UserID, txtPassword.Text);
			return true;
		}
	}
}
