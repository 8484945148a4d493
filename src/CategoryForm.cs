using System;
using FENLEREN.Data;
using FENLEREN.Security.BizFacadeLayer;
using FENLEREN.Security.Data.Base;

namespace FENLEREN.Security.WinUI
{
	/// <summary>
	/// Edits the category CategoryID, or with none makes a new one under ParentID, whose one
	/// column holds the parent's ID or DBNull for a top-level category.
	/// </summary>
	public class CategoryForm : EntityForm
	{
		public Identity ParentID;

		public CategoryForm() : base(new CategoryBFL(), new CategoryTableBase())
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			// 
			// CategoryForm
			// 
			this.Name = "CategoryForm";
			this.Text = "طبقه";
		}

		public Identity CategoryID
		{
			get{return _ID;}
			set{_ID = value;}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (_ID == null)
				_Row[ParentID.Columns[0].ColumnName] = ParentID.Columns[0].Value;
		}
	}
}
