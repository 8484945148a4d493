/*
 * Builds on EntityForm, giving it UserBFL and a UserTableBase, and adds a checked list of every
 * group. OnLoad fills the list in the order of _Roles' rows, so item i and row i name the same
 * group. Save relies on this to turn each checkbox into an added or deleted UserRoles row, which
 * it sends through UserRoleBFL after the base save.
 */
using System;
using System.Configuration;
using System.Data;
using FENLEREN.Data;
using FENLEREN.Security.BizFacadeLayer;
using FENLEREN.Security.Data.Base;

namespace FENLEREN.Security.WinUI
{
	/// <summary>
	/// Edits the user UserID, or with none makes a new one, and the groups the user belongs to;
	/// a permission the user inherits takes its value from these groups.
	/// </summary>
	public class UserForm : EntityForm
	{
		/// <summary>Whether the users' full names come from an external HR system (App.config's HasExternalHR).</summary>
		public static bool HasExternalHR = bool.Parse(ConfigurationManager.AppSettings["HasExternalHR"]);

		private System.Windows.Forms.Label lblFirstName;
		private System.Windows.Forms.TextBox txtFirstName;
		private System.Windows.Forms.Label lblLastName;
		private System.Windows.Forms.TextBox txtLastName;
		private System.Windows.Forms.CheckBox chkIsActive;
		private System.Windows.Forms.Label lblRoles;
		private System.Windows.Forms.CheckedListBox clbRoles;
		private DataTableBase _Roles;
		private DataTableBase _Memberships;

		public UserForm() : base(new UserBFL(), new UserTableBase())
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblFirstName = new System.Windows.Forms.Label();
			this.txtFirstName = new System.Windows.Forms.TextBox();
			this.lblLastName = new System.Windows.Forms.Label();
			this.txtLastName = new System.Windows.Forms.TextBox();
			this.chkIsActive = new System.Windows.Forms.CheckBox();
			this.lblRoles = new System.Windows.Forms.Label();
			this.clbRoles = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Text = "نام کاربر";
			// 
			// lblFirstName
			// 
			this.lblFirstName.Location = new System.Drawing.Point(226, 40);
			this.lblFirstName.Name = "lblFirstName";
			this.lblFirstName.Size = new System.Drawing.Size(86, 20);
			this.lblFirstName.TabIndex = 2;
			this.lblFirstName.Text = "نام";
			// 
			// txtFirstName
			// 
			this.txtFirstName.Location = new System.Drawing.Point(8, 40);
			this.txtFirstName.Name = "txtFirstName";
			this.txtFirstName.Size = new System.Drawing.Size(212, 20);
			this.txtFirstName.TabIndex = 3;
			this.txtFirstName.Tag = "FirstName";
			// 
			// lblLastName
			// 
			this.lblLastName.Location = new System.Drawing.Point(226, 68);
			this.lblLastName.Name = "lblLastName";
			this.lblLastName.Size = new System.Drawing.Size(86, 20);
			this.lblLastName.TabIndex = 4;
			this.lblLastName.Text = "نام خانوادگي";
			// 
			// txtLastName
			// 
			this.txtLastName.Location = new System.Drawing.Point(8, 68);
			this.txtLastName.Name = "txtLastName";
			this.txtLastName.Size = new System.Drawing.Size(212, 20);
			this.txtLastName.TabIndex = 5;
			this.txtLastName.Tag = "LastName";
			// 
			// chkIsActive
			// 
			this.chkIsActive.Checked = true;
			this.chkIsActive.Location = new System.Drawing.Point(8, 96);
			this.chkIsActive.Name = "chkIsActive";
			this.chkIsActive.Size = new System.Drawing.Size(212, 20);
			this.chkIsActive.TabIndex = 6;
			this.chkIsActive.Tag = "IsActive";
			this.chkIsActive.Text = "فعال";
			// 
			// lblRoles
			// 
			this.lblRoles.Location = new System.Drawing.Point(226, 124);
			this.lblRoles.Name = "lblRoles";
			this.lblRoles.Size = new System.Drawing.Size(86, 20);
			this.lblRoles.TabIndex = 7;
			this.lblRoles.Text = "گروهها";
			// 
			// clbRoles
			// 
			this.clbRoles.CheckOnClick = true;
			this.clbRoles.Location = new System.Drawing.Point(8, 124);
			this.clbRoles.Name = "clbRoles";
			this.clbRoles.Size = new System.Drawing.Size(212, 100);
			this.clbRoles.TabIndex = 8;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(96, 232);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(6, 232);
			// 
			// UserForm
			// 
			this.ClientSize = new System.Drawing.Size(320, 264);
			this.Controls.Remove(this.lblCaption);
			this.Controls.Remove(this.txtCaption);
			this.Controls.Add(this.lblFirstName);
			this.Controls.Add(this.txtFirstName);
			this.Controls.Add(this.lblLastName);
			this.Controls.Add(this.txtLastName);
			this.Controls.Add(this.chkIsActive);
			this.Controls.Add(this.lblRoles);
			this.Controls.Add(this.clbRoles);
			this.Name = "UserForm";
			this.Text = "کاربر";
			this.ResumeLayout(false);

		}

		public Identity UserID
		{
			get{return _ID;}
			set{_ID = value;}
		}

		/// <summary>Lists every group, checked where the user belongs to it.</summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_Roles = new RoleBFL().GetAll();
			// A user without an ID is new and has no memberships, so it gets an empty UserRoles
			// table; otherwise only the rows whose UserID equals the first value of _ID are
			// fetched.
			_Memberships = _ID == null ? new UserRoleTableBase()
				: new UserRoleBFL().GetByCriteria(Criteria.EqualCriteria(UserRoleTableBase.UserID.ColumnName, _ID.Columns[0].Value));
			foreach (DataRow role in _Roles.Rows)
				clbRoles.Items.Add(role[RoleTableBase.Caption.ColumnName], Memberships(role).Length > 0);
		}

		DataRow[] Memberships(DataRow role)
		{
			// For a role whose ID is 7 the filter is "RoleID = 7"; rows already marked deleted are
			// not returned.
			return _Memberships.Select(UserRoleTableBase.RoleID.ColumnName + " = " + role[RoleTableBase.ID.ColumnName]);
		}

		/// <summary>Saves the user, then adds the memberships checked and removes those unchecked.</summary>
		protected override void Save()
		{
			// The base save comes first, and the rows added below take the user's key from _ID.
			base.Save();
			for (int i = 0; i < _Roles.Rows.Count; i++)
			{
				DataRow[] memberships = Memberships(_Roles.Rows[i]);
				if (clbRoles.GetItemChecked(i) && memberships.Length == 0)
					_Memberships.Rows.Add(_ID.Columns[0].Value, _Roles.Rows[i][RoleTableBase.ID.ColumnName]);
				else if (!clbRoles.GetItemChecked(i) && memberships.Length > 0)
					memberships[0].Delete();
			}
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(_Memberships);
			new UserRoleBFL().UpdateBatch(dataSet);
		}
	}
}
