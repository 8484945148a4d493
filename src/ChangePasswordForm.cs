using System;
using System.Windows.Forms;
using FENLEREN.Data;
using FENLEREN.Security.BizFacadeLayer;
using MessageBox = FENLEREN.Infra.UI.Messages.MessageBox;

namespace FENLEREN.Security.WinUI
{
	/// <summary>Sets the password of the user UserID to the one entered twice.</summary>
	public class ChangePasswordForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblConfirm;
		private System.Windows.Forms.TextBox txtConfirm;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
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
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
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
			// btnOk
			// 
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(96, 72);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 24);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "تائيد";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(6, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "انصراف";
			// 
			// ChangePasswordForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 104);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblConfirm);
			this.Controls.Add(this.txtConfirm);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangePasswordForm";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "تغيير رمز عبور";
			this.ResumeLayout(false);

		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Two different entries are refused and the dialog stays open.
			if (txtPassword.Text != txtConfirm.Text)
			{
				MessageBox.ShowMessage("رمز عبور و تکرار آن يکسان نيستند");
				return;
			}
			new UserBFL().ChangePassword(UserID, txtPassword.Text);
			this.DialogResult = DialogResult.OK;
		}
	}
}
