/*
 * Subclasses override Accept and move btnOk and btnCancel below their own fields, as UserForm
 * does.
 */
using System.Windows.Forms;

namespace FENLEREN.Security.WinUI
{
	/// <summary>
	/// The base of the dialogs that MainForm opens: OK (تائيد) and Cancel (انصراف), right to
	/// left. OK closes the dialog only when Accept has done its work.
	/// </summary>
	public class DialogForm : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Button btnOk;
		protected System.Windows.Forms.Button btnCancel;

		public DialogForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(96, 72);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 24);
			this.btnOk.TabIndex = 20;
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
			this.btnCancel.TabIndex = 21;
			this.btnCancel.Text = "انصراف";
			// 
			// DialogForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 104);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogForm";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}

		/// <summary>Does the dialog's work; false keeps it open.</summary>
		protected virtual bool Accept()
		{
			return true;
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Cancel needs no handler because its DialogResult closes the modal dialog, while OK
			// sets DialogResult only after Accept returns true.
			if (Accept())
				this.DialogResult = DialogResult.OK;
		}
	}
}
