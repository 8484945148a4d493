using System;
using FENLEREN.Data;
using FENLEREN.Security.BizFacadeLayer;
using FENLEREN.Security.Data.Base;

namespace FENLEREN.Security.WinUI
{
	/// <summary>Edits the permission PermissionID, or with none makes a new one in the category CategoryID.</summary>
	public class PermissionForm : EntityForm
	{
		public long CategoryID;

		public PermissionForm() : base(new PermissionBFL(), new PermissionTableBase())
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			// 
			// PermissionForm
			// 
			this.Name = "PermissionForm";
			this.Text = "مجوز";
		}

		public Identity PermissionID
		{
			get{return _ID;}
			set{_ID = value;}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (_ID == null)
				_Row[PermissionTableBase.CategoryID.ColumnName] = CategoryID;
		}
	}
}
