using System;
using System.Data;
using System.Windows.Forms;
using FENLEREN.Data;
using FENLEREN.Infra.Tiers.Interfaces;
using MessageBox = FENLEREN.Infra.UI.Messages.MessageBox;

namespace FENLEREN.Security.WinUI
{
	/// <summary>
	/// The base of the dialogs that edit one row: CategoryForm, PermissionForm, UserForm and
	/// RoleForm, with Name and Caption. Each control whose Tag names a column shows and edits that column. With no key
	/// set the dialog makes a new row; OK refuses an empty Name, saves the row through the facade
	/// and keeps its key.
	/// </summary>
	public class EntityForm : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Label lblName;
		protected System.Windows.Forms.TextBox txtName;
		protected System.Windows.Forms.Label lblCaption;
		protected System.Windows.Forms.TextBox txtCaption;
		protected System.Windows.Forms.Button btnOk;
		protected System.Windows.Forms.Button btnCancel;
		protected Identity _ID;
		protected DataRowBase _Row;
		IBusinessFacadeLayerBase _BFL;
		DataTableBase _NewTable;

		protected EntityForm(IBusinessFacadeLayerBase bfl, DataTableBase newTable)
		{
			InitializeComponent();
			_BFL = bfl;
			_NewTable = newTable;
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblCaption = new System.Windows.Forms.Label();
			this.txtCaption = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(226, 12);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(86, 20);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "نام";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(8, 12);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(212, 20);
			this.txtName.TabIndex = 1;
			this.txtName.Tag = "Name";
			// 
			// lblCaption
			// 
			this.lblCaption.Location = new System.Drawing.Point(226, 40);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(86, 20);
			this.lblCaption.TabIndex = 2;
			this.lblCaption.Text = "عنوان";
			// 
			// txtCaption
			// 
			this.txtCaption.Location = new System.Drawing.Point(8, 40);
			this.txtCaption.Name = "txtCaption";
			this.txtCaption.Size = new System.Drawing.Size(212, 20);
			this.txtCaption.TabIndex = 3;
			this.txtCaption.Tag = "Caption";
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
			// EntityForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 104);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.txtCaption);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EntityForm";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}

		/// <summary>Reads the row to edit, or makes a new one, and shows its columns.</summary>
		protected override void OnLoad(EventArgs e)
		{
			_Row = _ID == null ? (DataRowBase) _NewTable.NewRow() : _BFL.GetByID(_ID);
			foreach (Control control in Controls)
				if (control.Tag != null && _Row[(string) control.Tag] != DBNull.Value)
				{
					if (control is CheckBox)
						((CheckBox) control).Checked = (bool) _Row[(string) control.Tag];
					else
						control.Text = _Row[(string) control.Tag].ToString();
				}
			base.OnLoad(e);
		}

		/// <summary>Writes the shown columns into the row and saves it; a new row's key is read back.</summary>
		protected virtual void Save()
		{
			foreach (Control control in Controls)
				if (control.Tag != null)
					_Row[(string) control.Tag] = control is CheckBox ? (object) ((CheckBox) control).Checked : control.Text;
			if (_Row.RowState == DataRowState.Detached)
				_NewTable.Rows.Add(_Row);
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(_Row.Table);
			_BFL.UpdateBatch(dataSet);
			_ID = Identity.DiscoverPrimaryKey(_Row);
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// An empty name is refused and the dialog stays open.
			if (txtName.Text.Trim().Length == 0)
			{
				MessageBox.ShowMessage("نام را وارد کنيد");
				return;
			}
			Save();
			this.DialogResult = DialogResult.OK;
		}
	}
}
