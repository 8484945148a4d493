using System;
using System.Data;
using System.Windows.Forms;
using FENLEREN.Data;
using FENLEREN.Infra.Tiers.Interfaces;
using MessageBox = FENLEREN.Infra.UI.Messages.MessageBox;

namespace FENLEREN.Security.WinUI
{
	/// <summary>
	/// The base of the dialogs that edit one row, with Name and Caption: CategoryForm,
	/// PermissionForm, UserForm and RoleForm. Each control whose Tag names a column shows and
	/// edits that column. With no key set the dialog makes a new row; OK refuses an empty Name,
	/// saves the row through the facade and keeps its key.
	/// </summary>
	public class EntityForm : DialogForm
	{
		protected System.Windows.Forms.Label lblName;
		protected System.Windows.Forms.TextBox txtName;
		protected System.Windows.Forms.Label lblCaption;
		protected System.Windows.Forms.TextBox txtCaption;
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
			// EntityForm
			// 
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.txtCaption);
			this.Name = "EntityForm";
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

		protected override bool Accept()
		{
			// An empty name is refused and the dialog stays open.
			if (txtName.Text.Trim().Length == 0)
			{
				MessageBox.ShowMessage("نام را وارد کنيد");
				return false;
			}
			Save();
			return true;
		}
	}
}
