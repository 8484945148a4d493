using FENLEREN.Data;
using FENLEREN.Security.BizFacadeLayer;
using FENLEREN.Security.Data.Base;

namespace FENLEREN.Security.WinUI
{
	/// <summary>Edits the group RoleID, or with none makes a new one.</summary>
	public class RoleForm : EntityForm
	{
		public RoleForm() : base(new RoleBFL(), new RoleTableBase())
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			// 
			// RoleForm
			// 
			this.Name = "RoleForm";
			this.Text = "گروه";
		}

		public Identity RoleID
		{
			get{return _ID;}
			set{_ID = value;}
		}
	}
}
