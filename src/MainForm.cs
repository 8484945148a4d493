/*
 * Runs the main window of a security administration tool: a tree on the right lists users, roles
 * and a hierarchy of permission categories, and a list view beside it shows the children of the
 * selected tree node. Each tree node carries a TreeNodeData tag. Its Kind string drives most
 * handlers through switch statements, and its Row holds the database row fetched through the
 * business-facade classes. Children are loaded lazily: a group or category starts with one DUMMY
 * placeholder child, which is swapped for fetched rows on first expansion or display. Context-menu
 * commands open dialog forms, then patch the tree in place and redraw the list, while the back and
 * next toolbar buttons walk two stacks of previously shown nodes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using System.Data;

using FENLEREN.Data;
using FENLEREN.Infra.UI.Messages;
using FENLEREN.Infra.Common.Security;
using FENLEREN.Security.Data.Base;
using FENLEREN.Security.BizFacadeLayer;
using MessageBox = FENLEREN.Infra.UI.Messages.MessageBox;

namespace FENLEREN.Security.WinUI
{
	public class MainForm : System.Windows.Forms.Form
	{
		#region Private structure Members

		/// <summary>
		/// Kind strings stored in TreeNodeData.Kind; every switch in this form compares against
		/// these values, so a node's kind decides its menu items, list columns and load behaviour.
		/// </summary>
		const string ROLE_GROUP_NODE = "ROLESGROUP";
		const string USER_GROUP_NODE = "USERSGROUP";
		const string PERMIT_GROUP_NODE = "PERMITSGROUP";
		const string CATEGORY_NODE = "CATEGORY";
		const string PERMIT_NODE = "PERMIT";
		/// <summary>
		/// Placeholder child that gives an unloaded node an expand marker; the Load methods and
		/// ChildNodesLoaded read a single child of this kind as "children not fetched yet".
		/// </summary>
		const string DUMMY_NODE = "DUMMY";
		const string ROOT_NODE = "ROOT";
		const string ROLE_NODE = "ROLES";
		const string USER_NODE = "USERS";

		/// <summary>
		/// History of displayed tree nodes for the toolbar; ShowListViewItems pushes onto one of
		/// the two stacks, and ManageNavigateButtons enables the buttons from their counts.
		/// </summary>
		Stack _NextStack;
		Stack _BackStack;
		/// <summary>
		/// The tree node whose children the list view shows now; set at the end of
		/// ShowListViewItems and pushed onto a history stack when the next page is shown.
		/// </summary>
		System.Windows.Forms.TreeNode _CurrentPage;
		System.Windows.Forms.Panel panel1;
		System.Windows.Forms.ImageList imlToolbar;
		System.Windows.Forms.TreeView tvwMain;
		System.Windows.Forms.ContextMenu contextMenu;
		System.Windows.Forms.Splitter splitter1;
		System.Windows.Forms.Panel panel2;
		System.Windows.Forms.ListView lvwMain;
		System.Windows.Forms.MenuItem mnuNewCategory;
		System.Windows.Forms.MenuItem mnuEdit;
		System.Windows.Forms.MenuItem mnuDelete;
		System.Windows.Forms.MenuItem mnuNewUser;
		System.Windows.Forms.MenuItem mnuNewRole;
		System.Windows.Forms.MenuItem mnuRefresh;
		System.ComponentModel.IContainer components;
		/// <summary>
		/// Created once in FillTreeView and kept so that new users and roles can be added directly
		/// under their group node.
		/// </summary>
		System.Windows.Forms.TreeNode _RootNode;
		System.Windows.Forms.TreeNode _PermissionsGroupNode;
		System.Windows.Forms.TreeNode _RolesGroupNode;
		MenuItem mnuNewPermission;
		private System.Windows.Forms.ImageList imlLargeImages;
		private System.Windows.Forms.ImageList imlSmallImages;
		private System.Windows.Forms.ToolBarButton btnNext;
		private System.Windows.Forms.ToolBarButton btnExit;
		private System.Windows.Forms.ToolBar tbrMain;
		private System.Windows.Forms.ToolBarButton btnBack;
		private System.Windows.Forms.ToolBarButton btnView;
		private System.Windows.Forms.ContextMenu mnuView;
		private System.Windows.Forms.MenuItem mnuLargeIcon;
		private System.Windows.Forms.MenuItem mnuDetails;
		System.Windows.Forms.TreeNode _UsersGroupNode;
		private System.Windows.Forms.MenuItem mnuList;
		private System.Windows.Forms.ToolBarButton btnSep1;
		private System.Windows.Forms.StatusBar sbrMain;
		private System.Windows.Forms.StatusBarPanel sbpUser;
		private System.Windows.Forms.StatusBarPanel sbpEntryTime;
		private System.Windows.Forms.StatusBarPanel sbpFullName;
		private System.Windows.Forms.MenuItem mnuChangePwd;
		private System.Windows.Forms.MenuItem mnuClearPwd;
		private System.Windows.Forms.MenuItem mnuAssignPermit;
		private System.Windows.Forms.MenuItem mnuSmallIcon;

		#endregion
		#region Constructor && Destructor

		/// <summary>
		/// The stacks exist before MainForm_Load runs, which happens only when the form is shown
		/// and reads them through ManageNavigateButtons.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
			_NextStack = new Stack();
			_BackStack = new Stack();
		}

		/// <summary>
		/// Disposing the components container also releases the three image lists, which
		/// InitializeComponent created with that container.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the controls and wires their events; the list view fills panel1 while the
		/// splitter and tree dock to its right. Tree and list share contextMenu, so its Popup
		/// handler must work out which control is active. Toolbar buttons are told apart by their
		/// Tag strings, which tbrMain_ButtonClick switches on.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.sbrMain = new System.Windows.Forms.StatusBar();
			this.sbpFullName = new System.Windows.Forms.StatusBarPanel();
			this.sbpUser = new System.Windows.Forms.StatusBarPanel();
			this.sbpEntryTime = new System.Windows.Forms.StatusBarPanel();
			this.tbrMain = new System.Windows.Forms.ToolBar();
			this.btnBack = new System.Windows.Forms.ToolBarButton();
			this.btnNext = new System.Windows.Forms.ToolBarButton();
			this.btnView = new System.Windows.Forms.ToolBarButton();
			this.mnuView = new System.Windows.Forms.ContextMenu();
			this.mnuLargeIcon = new System.Windows.Forms.MenuItem();
			this.mnuDetails = new System.Windows.Forms.MenuItem();
			this.mnuSmallIcon = new System.Windows.Forms.MenuItem();
			this.mnuList = new System.Windows.Forms.MenuItem();
			this.btnSep1 = new System.Windows.Forms.ToolBarButton();
			this.btnExit = new System.Windows.Forms.ToolBarButton();
			this.imlToolbar = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lvwMain = new System.Windows.Forms.ListView();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.mnuNewCategory = new System.Windows.Forms.MenuItem();
			this.mnuNewUser = new System.Windows.Forms.MenuItem();
			this.mnuNewRole = new System.Windows.Forms.MenuItem();
			this.mnuNewPermission = new System.Windows.Forms.MenuItem();
			this.mnuEdit = new System.Windows.Forms.MenuItem();
			this.mnuDelete = new System.Windows.Forms.MenuItem();
			this.mnuRefresh = new System.Windows.Forms.MenuItem();
			this.mnuChangePwd = new System.Windows.Forms.MenuItem();
			this.mnuClearPwd = new System.Windows.Forms.MenuItem();
			this.imlLargeImages = new System.Windows.Forms.ImageList(this.components);
			this.imlSmallImages = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.tvwMain = new System.Windows.Forms.TreeView();
			this.mnuAssignPermit = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.sbpFullName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpUser)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpEntryTime)).BeginInit();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// sbrMain
			// 
			this.sbrMain.Location = new System.Drawing.Point(0, 370);
			this.sbrMain.Name = "sbrMain";
			this.sbrMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																					   this.sbpFullName,
																					   this.sbpUser,
																					   this.sbpEntryTime});
			this.sbrMain.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.sbrMain.ShowPanels = true;
			this.sbrMain.Size = new System.Drawing.Size(840, 22);
			this.sbrMain.TabIndex = 0;
			// 
			// sbpFullName
			// 
			this.sbpFullName.MinWidth = 150;
			this.sbpFullName.Width = 150;
			// 
			// sbpUser
			// 
			this.sbpUser.MinWidth = 150;
			this.sbpUser.Width = 150;
			// 
			// sbpEntryTime
			// 
			this.sbpEntryTime.MinWidth = 1000;
			this.sbpEntryTime.Width = 1000;
			// 
			// tbrMain
			// 
			this.tbrMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.btnBack,
																					   this.btnNext,
																					   this.btnView,
																					   this.btnSep1,
																					   this.btnExit});
			this.tbrMain.DropDownArrows = true;
			this.tbrMain.ImageList = this.imlToolbar;
			this.tbrMain.Location = new System.Drawing.Point(0, 0);
			this.tbrMain.Name = "tbrMain";
			this.tbrMain.ShowToolTips = true;
			this.tbrMain.Size = new System.Drawing.Size(840, 44);
			this.tbrMain.TabIndex = 3;
			this.tbrMain.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.tbrMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbrMain_ButtonClick);
			// 
			// btnBack
			// 
			this.btnBack.ImageIndex = 0;
			this.btnBack.Tag = "BACK";
			this.btnBack.Text = "قبلي";
			// 
			// btnNext
			// 
			this.btnNext.ImageIndex = 1;
			this.btnNext.Tag = "NEXT";
			this.btnNext.Text = "بعدي";
			// 
			// btnView
			// 
			this.btnView.DropDownMenu = this.mnuView;
			this.btnView.ImageIndex = 2;
			this.btnView.Tag = "VIEW";
			this.btnView.Text = "ديد";
			// 
			// mnuView
			// 
			this.mnuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuLargeIcon,
																					this.mnuDetails,
																					this.mnuSmallIcon,
																					this.mnuList});
			// 
			// mnuLargeIcon
			// 
			this.mnuLargeIcon.Index = 0;
			this.mnuLargeIcon.RadioCheck = true;
			this.mnuLargeIcon.Text = "نمايش بزرگ";
			this.mnuLargeIcon.Click += new System.EventHandler(this.mnuLargeIcon_Click);
			// 
			// mnuDetails
			// 
			this.mnuDetails.Index = 1;
			this.mnuDetails.RadioCheck = true;
			this.mnuDetails.Text = "نمايش جزئيات";
			this.mnuDetails.Click += new System.EventHandler(this.mnuDetails_Click);
			// 
			// mnuSmallIcon
			// 
			this.mnuSmallIcon.Index = 2;
			this.mnuSmallIcon.RadioCheck = true;
			this.mnuSmallIcon.Text = "نمايش کوچک";
			this.mnuSmallIcon.Click += new System.EventHandler(this.mnuSmallIcon_Click);
			// 
			// mnuList
			// 
			this.mnuList.Index = 3;
			this.mnuList.RadioCheck = true;
			this.mnuList.Text = "نمايش ليستي";
			this.mnuList.Click += new System.EventHandler(this.mnuList_Click);
			// 
			// btnSep1
			// 
			this.btnSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnExit
			// 
			this.btnExit.ImageIndex = 3;
			this.btnExit.Tag = "EXIT";
			this.btnExit.Text = "خروج";
			// 
			// imlToolbar
			// 
			this.imlToolbar.ImageSize = new System.Drawing.Size(32, 32);
			this.imlToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlToolbar.ImageStream")));
			this.imlToolbar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.panel2,
																				 this.splitter1,
																				 this.tvwMain});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 44);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(840, 326);
			this.panel1.TabIndex = 4;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.lvwMain});
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(602, 326);
			this.panel2.TabIndex = 6;
			// 
			// lvwMain
			// 
			this.lvwMain.ContextMenu = this.contextMenu;
			this.lvwMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwMain.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvwMain.LargeImageList = this.imlLargeImages;
			this.lvwMain.Location = new System.Drawing.Point(0, 0);
			this.lvwMain.Name = "lvwMain";
			this.lvwMain.Size = new System.Drawing.Size(602, 326);
			this.lvwMain.SmallImageList = this.imlSmallImages;
			this.lvwMain.TabIndex = 0;
			this.lvwMain.DoubleClick += new System.EventHandler(this.lvwMain_DoubleClick);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuNewCategory,
																						this.mnuNewUser,
																						this.mnuNewRole,
																						this.mnuNewPermission,
																						this.mnuEdit,
																						this.mnuDelete,
																						this.mnuRefresh,
																						this.mnuChangePwd,
																						this.mnuClearPwd,
																						this.mnuAssignPermit});
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// mnuNewCategory
			// 
			this.mnuNewCategory.Index = 0;
			this.mnuNewCategory.Text = "طبقه جديد";
			this.mnuNewCategory.Click += new System.EventHandler(this.mnuNewCategory_Click);
			// 
			// mnuNewUser
			// 
			this.mnuNewUser.Index = 1;
			this.mnuNewUser.Text = "کاربر جديد";
			this.mnuNewUser.Click += new System.EventHandler(this.mnuNewUser_Click);
			// 
			// mnuNewRole
			// 
			this.mnuNewRole.Index = 2;
			this.mnuNewRole.Text = "گروه جديد";
			this.mnuNewRole.Click += new System.EventHandler(this.mnuNewRole_Click);
			// 
			// mnuNewPermission
			// 
			this.mnuNewPermission.Index = 3;
			this.mnuNewPermission.Text = "مجوز جديد";
			this.mnuNewPermission.Click += new System.EventHandler(this.mnuNewPermission_Click);
			// 
			// mnuEdit
			// 
			this.mnuEdit.Index = 4;
			this.mnuEdit.Text = "ويرايش";
			this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
			// 
			// mnuDelete
			// 
			this.mnuDelete.Index = 5;
			this.mnuDelete.Text = "حذف";
			this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
			// 
			// mnuRefresh
			// 
			this.mnuRefresh.Index = 6;
			this.mnuRefresh.Text = "بازيابي";
			this.mnuRefresh.Click += new System.EventHandler(this.mnuRefresh_Click);
			// 
			// mnuChangePwd
			// 
			this.mnuChangePwd.Index = 7;
			this.mnuChangePwd.Text = "تغيير رمز عبور";
			this.mnuChangePwd.Click += new System.EventHandler(this.mnuChangePwd_Click);
			// 
			// mnuClearPwd
			// 
			this.mnuClearPwd.Index = 8;
			this.mnuClearPwd.Text = "پاک کردن رمز عبور";
			this.mnuClearPwd.Click += new System.EventHandler(this.mnuClearPwd_Click);
			// 
			// imlLargeImages
			// 
			this.imlLargeImages.ImageSize = new System.Drawing.Size(32, 32);
			this.imlLargeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlLargeImages.ImageStream")));
			this.imlLargeImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imlSmallImages
			// 
			this.imlSmallImages.ImageSize = new System.Drawing.Size(16, 16);
			this.imlSmallImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlSmallImages.ImageStream")));
			this.imlSmallImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.Control;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(602, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 326);
			this.splitter1.TabIndex = 5;
			this.splitter1.TabStop = false;
			// 
			// tvwMain
			// 
			this.tvwMain.ContextMenu = this.contextMenu;
			this.tvwMain.Dock = System.Windows.Forms.DockStyle.Right;
			this.tvwMain.ImageList = this.imlSmallImages;
			this.tvwMain.Location = new System.Drawing.Point(606, 0);
			this.tvwMain.Name = "tvwMain";
			this.tvwMain.Size = new System.Drawing.Size(234, 326);
			this.tvwMain.TabIndex = 2;
			this.tvwMain.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwMain_BeforeExpand);
			this.tvwMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvwMain_MouseDown);
			this.tvwMain.Click += new System.EventHandler(this.tvwMain_Click);
			// 
			// mnuAssignPermit
			// 
			this.mnuAssignPermit.Index = 9;
			this.mnuAssignPermit.Text = "صدور مجوز";
			this.mnuAssignPermit.Click += new System.EventHandler(this.mnuAssignPermit_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(840, 392);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1,
																		  this.tbrMain,
																		  this.sbrMain});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.MinimumSize = new System.Drawing.Size(600, 400);
			this.Name = "MainForm";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.Text = "سيستم امنيت اطلاعات";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.MainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.sbpFullName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpUser)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpEntryTime)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Menu Event Handlers

		/// <summary>
		/// Every view menu item goes through SetViewStyle so the radio check marks stay in step
		/// with the list view's mode.
		/// </summary>
		void mnuLargeIcon_Click(object sender, System.EventArgs e)
		{
			SetViewStyle(View.LargeIcon);
		}

		void mnuDetails_Click(object sender, System.EventArgs e)
		{
			SetViewStyle(View.Details);
		}

		/// <summary>
		/// Checks the current user's entry permission first; on refusal it shows a message and
		/// calls Application.Exit. It then fills the status bar and shows the root in details view.
		/// The time text keeps the first eight characters of the TimeSpan string, so
		/// 09:41:07.1234567 becomes 09:41:07.
		/// </summary>
		void MainForm_Load(object sender, System.EventArgs e)
		{
			if (!SecurityContext.CurrentUser.Permissions["SYS_ENTRY_SECURITY", true].Authorized)
			{
				MessageBox.ShowMessage("شما مجوز ورود به سيستم امنيت اطلاعات را نداريد");
				Application.Exit();
			}

			sbpUser.Text = SecurityContext.CurrentUser.UserName;
			sbpFullName.Text = SecurityContext.CurrentUser.FirstName + " " + SecurityContext.CurrentUser.LastName;
			sbpEntryTime.Text = "زمان ورود به سيستم : " + DateTime.Now.TimeOfDay.ToString().Substring(0,8);

			// Order matters: ShowListViewItems reads tvwMain.SelectedNode, which FillTreeView sets
			// to the root node; both stacks are still empty, so the navigation buttons start
			// disabled.
			this.Populate();
			this.ManageNavigateButtons();
			this.ShowListViewItems();
			this.SetViewStyle(View.Details);
		}

		void mnuSmallIcon_Click(object sender, System.EventArgs e)
		{
			SetViewStyle(View.SmallIcon);
		}

		void mnuList_Click(object sender, System.EventArgs e)
		{
			SetViewStyle(View.List);
		}

		/// <summary>
		/// Discards and refetches the selected node's children through the Reload method for its
		/// kind, so new or changed rows show up; other kinds do nothing. Only the tree is rebuilt
		/// here, and the list view is not redrawn.
		/// </summary>
		void mnuRefresh_Click(object sender, System.EventArgs e)
		{
			switch(GetNodeKind(SelectedNode))
			{
				case CATEGORY_NODE:
					this.ReloadCategoryNodes(SelectedNode);
					break;

				case USER_GROUP_NODE:
					this.ReloadUserGroupNodes(SelectedNode);
					break;
				case ROLE_GROUP_NODE:
					this.ReloadRoleGroupNodes(SelectedNode);
					break;
				case PERMIT_GROUP_NODE:
					this.ReloadPermissionGroupNodes(SelectedNode);
					break;
			}
		}

		/// <summary>
		/// Expects a user node, the only kind for which contextMenu_Popup shows this item; the
		/// dialog receives the row's primary key from Identity.DiscoverPrimaryKey.
		/// </summary>
		void mnuChangePwd_Click(object sender, System.EventArgs e)
		{
			DataRow userRow=((TreeNodeData)SelectedNode.Tag).Row;
			ChangePasswordForm frm=new ChangePasswordForm();
			frm.UserID=Identity.DiscoverPrimaryKey(userRow);
			frm.ShowDialog(this);
		}

		/// <summary>
		/// Only after a Yes does it replace the user's password with an empty string through
		/// UserBFL.ChangePassword; the tree and list stay unchanged.
		/// </summary>
		void mnuClearPwd_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.ShowMessage("آيا براي پاک کردن رمز عبور کاربر مورد نظر اطمينان داريد؟", "",
				MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if (result== DialogResult.Yes)
			{
				DataRow row = ((TreeNodeData)SelectedNode.Tag).Row;
				UserBFL BFL = new UserBFL(); 
				BFL.ChangePassword(Identity.DiscoverPrimaryKey(row), string.Empty);
			}
		}

		/// <summary>
		/// The permit owner is the selected row's primary key, and the node kind decides whether
		/// the form treats it as a user or a role permission. For any other kind PermitType keeps
		/// the form's own value, but the menu item is shown only for user and role nodes.
		/// </summary>
		void mnuAssignPermit_Click(object sender, System.EventArgs e)
		{
			PermitAssignForm frm=new PermitAssignForm();
			DataRow row = ((TreeNodeData)SelectedNode.Tag).Row;
			frm.PermitOwnerId=Identity.DiscoverPrimaryKey(row);
			switch (GetNodeKind(SelectedNode))
			{
				case USER_NODE:
					frm.PermitType=PermissionType.UserPermission;
					break;
				case ROLE_NODE:
					frm.PermitType=PermissionType.RolePermission;
					break;
			}
			frm.ShowDialog(this);
		}

		#endregion

		#region Tree View Members

		/// <summary>
		/// Builds the fixed top level: a root with three group nodes, each given one DUMMY child so
		/// an expand marker appears before any data is fetched. Image 0 serves the root and 1 the
		/// groups; later code uses 2 for categories, 3 for permissions, 4 for users and 5 for
		/// roles.
		/// </summary>
		void FillTreeView()
		{
			_RootNode = new TreeNode("سيستم امنيت اطلاعات", 0, 0);
			_RootNode.Tag = new TreeNodeData(ROOT_NODE);
			tvwMain.Nodes.Add(_RootNode);

			_PermissionsGroupNode = new TreeNode("مجوزهاي سيستم", 1, 1);
			_PermissionsGroupNode.Tag = new TreeNodeData(PERMIT_GROUP_NODE);
			_RootNode.Nodes.Add(_PermissionsGroupNode);

			TreeNode dummyNode = new TreeNode("", 0, 0);
			dummyNode.Tag = new TreeNodeData(DUMMY_NODE);
			_PermissionsGroupNode.Nodes.Add(dummyNode);

			_UsersGroupNode = new TreeNode("کاربران سيستم", 1, 1);
			_UsersGroupNode.Tag = new TreeNodeData(USER_GROUP_NODE);
			_RootNode.Nodes.Add(_UsersGroupNode);

			dummyNode = new TreeNode("", 0, 0);
			dummyNode.Tag = new TreeNodeData(DUMMY_NODE);
			_UsersGroupNode.Nodes.Add(dummyNode);

			_RolesGroupNode = new TreeNode("گروههاي سيستم", 1,1);
			_RolesGroupNode.Tag = new TreeNodeData(ROLE_GROUP_NODE);
			_RootNode.Nodes.Add(_RolesGroupNode);

			dummyNode = new TreeNode("", 0, 0);
			dummyNode.Tag = new TreeNodeData(DUMMY_NODE);
			_RolesGroupNode.Nodes.Add(dummyNode);

			_RootNode.Expand();
			tvwMain.SelectedNode = _RootNode;
		}

		/// <summary>
		/// Replaces every child of the node with one leaf per row from UserBFL.GetAll, labelled by
		/// the Name column; a null table leaves the node empty. User nodes get no DUMMY child, so
		/// they never show an expand marker.
		/// </summary>
		void ReloadUserGroupNodes(TreeNode node)
		{
			if (node == null)
				return;

			node.Nodes.Clear();

			UserBFL BFL = new UserBFL();

			DataTableBase table = BFL.GetAll();
			if (table != null)
				foreach (DataRow row in table.Rows)
				{
					TreeNode newNode = new TreeNode(row[UserTableBase.Name.ColumnName].ToString(), 4, 4);
					newNode.Tag = new TreeNodeData(USER_NODE, row);
					node.Nodes.Add(newNode);
				}

		}

		/// <summary>
		/// Fetches only while the node still holds exactly its single DUMMY child, so repeated
		/// expansion or display does not refetch; ReloadUserGroupNodes forces a fetch.
		/// </summary>
		void LoadUserGroupNodes(TreeNode node)
		{
			if (node == null)
				return;

			if (node.Nodes.Count == 1 && GetNodeKind(node.Nodes[0]) == DUMMY_NODE)
				ReloadUserGroupNodes (node);
			
		}

		/// <summary>
		/// Same pattern as ReloadUserGroupNodes for roles, with each leaf labelled by the Caption
		/// column.
		/// </summary>
		void ReloadRoleGroupNodes(TreeNode node)
		{
			if (node == null)
				return;
			node.Nodes.Clear();

			RoleBFL BFL = new RoleBFL();

			DataTableBase table = BFL.GetAll();
			if (table != null)
				foreach (DataRow row in table.Rows)
				{
					TreeNode newNode = new TreeNode(row[RoleTableBase.Caption.ColumnName].ToString(), 5, 5);
					newNode.Tag = new TreeNodeData(ROLE_NODE, row);
					node.Nodes.Add(newNode);
				}

		}
		
		/// <summary>
		/// Lazy counterpart of ReloadRoleGroupNodes, guarded by the same single-DUMMY-child test.
		/// </summary>
		void LoadRoleGroupNodes(TreeNode node)
		{
			if (node == null)
				return;

			if (node.Nodes.Count == 1 && GetNodeKind(node.Nodes[0]) == DUMMY_NODE)
				ReloadRoleGroupNodes(node);
		}

		/// <summary>
		/// Lazy counterpart of ReloadPermissionGroupNodes, guarded by the single-DUMMY-child test.
		/// </summary>
		void LoadPermissionGroupNodes(TreeNode node)
		{
			if (node == null)
				return;

			if (node.Nodes.Count == 1 && GetNodeKind(node.Nodes[0]) == DUMMY_NODE)
				ReloadPermissionGroupNodes (node);
		}

		/// <summary>
		/// Top-level categories are those with a null ParentID. Each gets its own DUMMY child
		/// because a category can hold subcategories and permissions, which are fetched only when
		/// it is opened.
		/// </summary>
		void ReloadPermissionGroupNodes(TreeNode node)
		{
			if (node == null)
				return;

			node.Nodes.Clear();

			CategoryBFL BFL = new CategoryBFL();
			Criteria criteria = Criteria.IsNullCriteria(CategoryTableBase.ParentID.ColumnName);
			
			DataTableBase table = BFL.GetByCriteria(criteria);
			if (table != null)
				foreach (DataRow row in table.Rows)
				{
					TreeNode newNode = new TreeNode(row[CategoryTableBase.Caption.ColumnName].ToString(), 2, 2);
					newNode.Tag = new TreeNodeData(CATEGORY_NODE, row);
					node.Nodes.Add(newNode);

					TreeNode dummyNode = new TreeNode("", 0, 0);
					dummyNode.Tag = new TreeNodeData(DUMMY_NODE);
					newNode.Nodes.Add(dummyNode);
				}

		}

		/// <summary>
		/// Besides expansion, ShowCategoryMembersList calls this, so showing a category in the list
		/// also fills its branch of the tree.
		/// </summary>
		void LoadCategoryNodes(TreeNode node)
		{
			if (node == null)
				return;

			if (node.Nodes.Count == 1 && GetNodeKind(node.Nodes[0]) == DUMMY_NODE)
				ReloadCategoryNodes (node);
		}

		/// <summary>
		/// Rebuilds a category's children in two passes: first the subcategories whose ParentID
		/// equals this category's ID, each with a DUMMY child, then the permissions whose
		/// CategoryID equals that ID. The node's Tag must hold a Row with the ID column, so only
		/// category nodes can be passed here.
		/// </summary>
		void ReloadCategoryNodes(TreeNode node)
		{
			if (node == null)
				return;

			node.Nodes.Clear();

			CategoryBFL categoryBFL = new CategoryBFL();
			Criteria criteria = Criteria.EqualCriteria(CategoryTableBase.ParentID.ColumnName, 
				((TreeNodeData)node.Tag).Row[CategoryTableBase.ID.ColumnName]);
			DataTableBase table = categoryBFL.GetByCriteria(criteria);
			if (table != null)

				foreach (DataRow row in table.Rows)
				{
					TreeNode newNode = new TreeNode(row[CategoryTableBase.Caption.ColumnName].ToString(), 2, 2);
					newNode.Tag = new TreeNodeData(CATEGORY_NODE, row);
					node.Nodes.Add(newNode);

					TreeNode dummyNode = new TreeNode("", 0, 0);
					dummyNode.Tag = new TreeNodeData(DUMMY_NODE);
					newNode.Nodes.Add(dummyNode);
				}

			// Permissions are appended after subcategories, so within one load the subcategories
			// come first in both the tree and the list.
			PermissionBFL permissionBFL = new PermissionBFL();
			criteria = Criteria.EqualCriteria(PermissionTableBase.CategoryID.ColumnName, 
				((TreeNodeData)node.Tag).Row[CategoryTableBase.ID.ColumnName]);
			table = permissionBFL.GetByCriteria(criteria);
			if (table != null)
				foreach (DataRow row in table.Rows)
				{
					TreeNode newNode = new TreeNode(row[PermissionTableBase.Caption.ColumnName].ToString(), 3, 3);
					newNode.Tag = new TreeNodeData(PERMIT_NODE, row);
					node.Nodes.Add(newNode);
				}

		}
		
		/// <summary>
		/// Builds only the fixed top level; group contents are fetched later on demand.
		/// </summary>
		void Populate()
		{
			this.FillTreeView();
		}

		/// <summary>
		/// Runs before a node opens, so its DUMMY placeholder is replaced with real children in
		/// time to be drawn; the root and leaf kinds need no loading.
		/// </summary>
		void tvwMain_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			
			switch (GetNodeKind(e.Node))
			{
				case USER_GROUP_NODE:
					LoadUserGroupNodes (e.Node);
					break;

				case ROLE_GROUP_NODE:
					LoadRoleGroupNodes (e.Node);
					break;
				
				case PERMIT_GROUP_NODE:
					LoadPermissionGroupNodes (e.Node);
					break;
				
				case CATEGORY_NODE:
					LoadCategoryNodes (e.Node);
					break;
			}
		}

		/// <summary>
		/// A null node yields an empty string, which matches no case in the switches, so callers do
		/// nothing or fall to their default branch. A non-null node must carry a TreeNodeData tag,
		/// or the cast throws.
		/// </summary>
		string GetNodeKind(TreeNode node)
		{
			if (node != null)
				return ((TreeNodeData)node.Tag).Kind;
			else
				return "";
		}

		/// <summary>
		/// Resolves the target of a command from whichever control has focus. With the list active
		/// it is the tree node stored in the first selected item's Tag, or null when nothing is
		/// selected; otherwise it is the tree's selected node. Because list items point to tree
		/// nodes, the same node code serves both controls.
		/// </summary>
		TreeNode SelectedNode
		{
			get
			{
				if (ActiveControl.Equals(lvwMain))
				{
					if (lvwMain.SelectedItems.Count > 0)
						return (TreeNode)lvwMain.SelectedItems[0].Tag;
					else
						return null;
				}
				else
					return tvwMain.SelectedNode;
			}
		}

		/// <summary>
		/// Sets the visibility of all ten items on each popup from the kind of SelectedNode, so
		/// nothing is left over from an earlier popup. A null selection gives the empty kind and
		/// lands in the default branch, which hides every item.
		/// </summary>
		void contextMenu_Popup(object sender, System.EventArgs e)
		{
			switch (GetNodeKind (SelectedNode))
			{
				case USER_GROUP_NODE:
					mnuDelete.Visible = false;
					mnuEdit.Visible = false;
					mnuNewCategory.Visible = false;
					mnuNewRole.Visible = false;
					mnuNewUser.Visible = true;
					mnuNewPermission.Visible = false;
					mnuRefresh.Visible = true;
					mnuChangePwd.Visible = false;
					mnuClearPwd.Visible = false;
					mnuAssignPermit.Visible = false;
					break;

				case ROLE_GROUP_NODE:
					mnuDelete.Visible = false;
					mnuEdit.Visible = false;
					mnuNewCategory.Visible = false;
					mnuNewRole.Visible = true;
					mnuNewUser.Visible = false;
					mnuNewPermission.Visible = false;
					mnuRefresh.Visible = true;
					mnuChangePwd.Visible = false;
					mnuClearPwd.Visible = false;
					mnuAssignPermit.Visible = false;
					break;
				
				case PERMIT_GROUP_NODE:
					mnuDelete.Visible = false;
					mnuEdit.Visible = false;
					mnuNewCategory.Visible = true;
					mnuNewRole.Visible = false;
					mnuNewUser.Visible = false;
					mnuNewPermission.Visible = false;
					mnuRefresh.Visible = true;
					mnuChangePwd.Visible = false;
					mnuClearPwd.Visible = false;
					mnuAssignPermit.Visible = false;
					break;

				case CATEGORY_NODE:
					mnuDelete.Visible = true;
					mnuEdit.Visible = true;
					mnuNewCategory.Visible = true;
					mnuNewRole.Visible = false;
					mnuNewUser.Visible = false;
					mnuNewPermission.Visible = true;
					mnuRefresh.Visible = true;
					mnuChangePwd.Visible = false;
					mnuClearPwd.Visible = false;
					mnuAssignPermit.Visible = false;
					break;
				
				case USER_NODE:
					mnuDelete.Visible = true;
					mnuEdit.Visible = true;
					mnuNewCategory.Visible = false;
					mnuNewRole.Visible = false;
					mnuNewUser.Visible = false;
					mnuNewPermission.Visible = false;
					mnuRefresh.Visible = false;
					mnuChangePwd.Visible = true;
					mnuClearPwd.Visible = true;
					mnuAssignPermit.Visible = true;
					break;
				case ROLE_NODE:
					mnuDelete.Visible = true;
					mnuEdit.Visible = true;
					mnuNewCategory.Visible = false;
					mnuNewRole.Visible = false;
					mnuNewUser.Visible = false;
					mnuNewPermission.Visible = false;
					mnuRefresh.Visible = false;
					mnuChangePwd.Visible = false;
					mnuClearPwd.Visible = false;
					mnuAssignPermit.Visible = true;
					break;
				case PERMIT_NODE:
					mnuDelete.Visible = true;
					mnuEdit.Visible = true;
					mnuNewCategory.Visible = false;
					mnuNewRole.Visible = false;
					mnuNewUser.Visible = false;
					mnuNewPermission.Visible = false;
					mnuRefresh.Visible = false;
					mnuChangePwd.Visible = false;
					mnuClearPwd.Visible = false;
					mnuAssignPermit.Visible = false;
					break;

				case ROOT_NODE:
				default:
					mnuDelete.Visible = false;
					mnuEdit.Visible = false;
					mnuNewCategory.Visible = false;
					mnuNewRole.Visible = false;
					mnuNewUser.Visible = false;
					mnuNewPermission.Visible = false;
					mnuRefresh.Visible = false;
					mnuChangePwd.Visible = false;
					mnuClearPwd.Visible = false;
					mnuAssignPermit.Visible = false;
					break;
			}
		}

		/// <summary>
		/// Returns false only while the node still has its single DUMMY child, and a null node
		/// counts as loaded. The New handlers use this so a created row is added by hand only to a
		/// branch that is already filled; an unfilled branch will fetch it with the rest on its
		/// first load.
		/// </summary>
		bool ChildNodesLoaded(TreeNode node)
		{
			if (node != null && node.Nodes.Count == 1 && GetNodeKind(node.Nodes[0])==DUMMY_NODE)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Under a category the new ParentID is that category's ID; under any other kind it is
		/// DBNull, so the row is saved as top level. After OK the saved row is refetched by the
		/// form's CategoryID and added as a category node.
		/// </summary>
		private void mnuNewCategory_Click(object sender, System.EventArgs e)
		{
			TreeNode parentNode = SelectedNode;
			if (parentNode != null)
			{
				CategoryForm frm = new CategoryForm();
				frm.ParentID = new Identity(CategoryTableBase.ParentID);
				if (GetNodeKind (parentNode) == CATEGORY_NODE)
				{
					DataRow parentRow = ((TreeNodeData)parentNode.Tag).Row;
					frm.ParentID.Columns[0].Value = parentRow[CategoryTableBase.ID.ColumnName];
				}
				else
				{
					frm.ParentID.Columns[0].Value = System.DBNull.Value;
				}

				if(frm.ShowDialog() == DialogResult.OK)
				{
					if (ChildNodesLoaded(parentNode))
					{
						CategoryBFL BFL = new CategoryBFL();
						DataRowBase newRow = BFL.GetByID(frm.CategoryID);
					
						TreeNode newNode = new TreeNode(newRow[CategoryTableBase.Caption.ColumnName].ToString(), 2, 2);
						newNode.Tag = new TreeNodeData(CATEGORY_NODE, newRow);
						parentNode.Nodes.Add(newNode);

						this.ShowListViewItems();
					}
				}
			}
		}

		/// <summary>
		/// New users always go under _UsersGroupNode, whatever node was right-clicked; this form
		/// owns the dialog.
		/// </summary>
		private void mnuNewUser_Click(object sender, System.EventArgs e)
		{
			TreeNode parentNode = _UsersGroupNode;
			if (parentNode != null)
			{
				UserForm frm = new UserForm();
				if(frm.ShowDialog(this) == DialogResult.OK)
				{
					if (ChildNodesLoaded(parentNode))
					{
						UserBFL BFL = new UserBFL();
						DataRowBase newRow = BFL.GetByID(frm.UserID);
					
						TreeNode newNode = new TreeNode(newRow[UserTableBase.Name.ColumnName].ToString(), 4, 4);
						newNode.Tag = new TreeNodeData(USER_NODE, newRow);
						parentNode.Nodes.Add(newNode);

						this.ShowListViewItems();
					}
				}
			}
		}


		/// <summary>
		/// New roles always go under _RolesGroupNode, labelled by the refetched row's Caption.
		/// </summary>
		private void mnuNewRole_Click(object sender, System.EventArgs e)
		{
			TreeNode parentNode = _RolesGroupNode;
			if (parentNode != null)
			{
				RoleForm frm = new RoleForm();
				if(frm.ShowDialog() == DialogResult.OK)
				{
					if (ChildNodesLoaded(parentNode))
					{
						RoleBFL BFL = new RoleBFL();
						DataRowBase newRow = BFL.GetByID(frm.RoleID);
					
						TreeNode newNode = new TreeNode(newRow[RoleTableBase.Caption.ColumnName].ToString(), 5, 5);
						newNode.Tag = new TreeNodeData(ROLE_NODE, newRow);
						parentNode.Nodes.Add(newNode);

						this.ShowListViewItems();
					}
				}
			}
		}

		/// <summary>
		/// Selects the node under the pointer on any button press, so a right-click retargets
		/// SelectedNode before the context menu pops up; a press on empty space sets the selection
		/// to null.
		/// </summary>
		private void tvwMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			tvwMain.SelectedNode = tvwMain.GetNodeAt (e.X, e.Y);
		}

		/// <summary>
		/// After OK the row is refetched by ID and a new TreeNodeData replaces the tag, while the
		/// node's children stay; the label and the list are then refreshed from the new row.
		/// </summary>
		void EditCategory(TreeNode node)
		{
			if (node != null)
			{
				CategoryForm frm = new CategoryForm();
				frm.CategoryID = Identity.DiscoverPrimaryKey(((TreeNodeData) node.Tag).Row);
				if (frm.ShowDialog() == DialogResult.OK)
				{
					CategoryBFL BFL = new CategoryBFL();
					DataRowBase newRow = BFL.GetByID(frm.CategoryID);
				
					node.Tag = new TreeNodeData(CATEGORY_NODE, newRow);
					node.Text = newRow[CategoryTableBase.Caption.ColumnName].ToString();
					this.ShowListViewItems();
				}
			}
		}

		/// <summary>
		/// Same refetch-and-retag pattern as EditCategory, with the label taken from the Name
		/// column.
		/// </summary>
		void EditUser(TreeNode node)
		{
			if (node != null)
			{
				UserForm frm = new UserForm();
				frm.UserID = Identity.DiscoverPrimaryKey(((TreeNodeData) node.Tag).Row);
				if (frm.ShowDialog() == DialogResult.OK)
				{
					UserBFL BFL = new UserBFL();
					DataRowBase newRow = BFL.GetByID(frm.UserID);
				
					node.Tag = new TreeNodeData(USER_NODE, newRow);
					node.Text = newRow[UserTableBase.Name.ColumnName].ToString();
					this.ShowListViewItems();
				}
			}
		}

		/// <summary>
		/// Same refetch-and-retag pattern as EditCategory, with the label taken from the Caption
		/// column.
		/// </summary>
		void EditRole(TreeNode node)
		{
			if (node != null)
			{
				RoleForm frm = new RoleForm();
				frm.RoleID = Identity.DiscoverPrimaryKey(((TreeNodeData) node.Tag).Row);
				if (frm.ShowDialog() == DialogResult.OK)
				{
					RoleBFL BFL = new RoleBFL();
					DataRowBase newRow = BFL.GetByID(frm.RoleID);
				
					node.Tag = new TreeNodeData(ROLE_NODE, newRow);
					node.Text = newRow[RoleTableBase.Caption.ColumnName].ToString();
					this.ShowListViewItems();
				}
			}
		}

		/// <summary>
		/// Same refetch-and-retag pattern as EditCategory for a permission row.
		/// </summary>
		void EditPermission(TreeNode node)
		{
			if (node != null)
			{
				PermissionForm frm = new PermissionForm();
				frm.PermissionID = Identity.DiscoverPrimaryKey(((TreeNodeData) node.Tag).Row);
				if (frm.ShowDialog() == DialogResult.OK)
				{
					PermissionBFL BFL = new PermissionBFL();
					DataRowBase newRow = BFL.GetByID(frm.PermissionID);
				
					node.Tag = new TreeNodeData(PERMIT_NODE, newRow);
					node.Text = newRow[PermissionTableBase.Caption.ColumnName].ToString();
					this.ShowListViewItems();
				}
			}
		}

		/// <summary>
		/// Group and root kinds match no case, so Edit does nothing for them.
		/// </summary>
		private void mnuEdit_Click(object sender, System.EventArgs e)
		{
			switch (GetNodeKind(SelectedNode))
			{
				case CATEGORY_NODE:
					EditCategory (SelectedNode);
					break;
				case USER_NODE:
					EditUser (SelectedNode);
					break;
				case ROLE_NODE:
					EditRole (SelectedNode);
					break;
				case PERMIT_NODE:
					EditPermission (SelectedNode);
					break;
			}
		}

		/// <summary>
		/// Hands the facade the row returned by GetFreeDataRow and removes the tree node only when
		/// the delete reports at least one affected row; a count of zero leaves the tree as it was,
		/// with no message. The tag's Row must be a DataRowBase for the cast.
		/// </summary>
		void DeleteCategory(TreeNode node)
		{
			if (node != null)
			{
				CategoryBFL BFL = new CategoryBFL();
				DataRowBase deletingRow = (DataRowBase) ((TreeNodeData) node.Tag).Row;
				int resultedRows = BFL.Delete(deletingRow.GetFreeDataRow());
				if (resultedRows > 0)
				{
					node.Remove ();
					this.ShowListViewItems();
				}
			}
		}

		/// <summary>
		/// Same count-checked delete as DeleteCategory, for roles.
		/// </summary>
		void DeleteRole(TreeNode node)
		{
			if (node != null)
			{
				RoleBFL BFL = new RoleBFL();
				DataRowBase deletingRow = (DataRowBase) ((TreeNodeData) node.Tag).Row;				
				int resultedRows = BFL.Delete(deletingRow.GetFreeDataRow());
				if (resultedRows > 0)
				{
					node.Remove ();
					this.ShowListViewItems();
				}
			}
		}

		/// <summary>
		/// Refuses the node labelled ADMIN in any letter case, with a message, before any database
		/// call; the test is on the node text, which comes from the Name column.
		/// </summary>
		void DeleteUser(TreeNode node)
		{
			if (node != null)
			{
				if (node.Text.ToUpper() == "ADMIN")
				{
					MessageBox.ShowMessage("امکان حذف اين کاربر وجود ندارد");
					return;
				}
				UserBFL BFL = new UserBFL();
				DataRowBase deletingRow = (DataRowBase) ((TreeNodeData) node.Tag).Row;
				int resultedRows = BFL.Delete(deletingRow.GetFreeDataRow());
				if (resultedRows > 0)
				{
					node.Remove ();
					this.ShowListViewItems();
				}
			}
		}

		/// <summary>
		/// Same count-checked delete as DeleteCategory, for permissions.
		/// </summary>
		void DeletePermission(TreeNode node)
		{
			if (node != null)
			{
				PermissionBFL BFL = new PermissionBFL();
				DataRowBase deletingRow = (DataRowBase) ((TreeNodeData) node.Tag).Row;
				int resultedRows = BFL.Delete(deletingRow.GetFreeDataRow());
				if (resultedRows > 0)
				{
					node.Remove ();
					this.ShowListViewItems();
				}
			}
		}


		/// <summary>
		/// Asks once for confirmation and returns only on an explicit No before dispatching on the
		/// node kind.
		/// </summary>
		private void mnuDelete_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.ShowMessage("آيا براي حذف اطلاعات مورد نظر مطمئن هستيد؟", "",
				MessageBoxButtons.YesNo,MessageBoxIcon.Question);

			if(result==DialogResult.No)
				return;

			switch (GetNodeKind(SelectedNode))
			{
				case CATEGORY_NODE:
					DeleteCategory(SelectedNode);
					break;
				case USER_NODE:
					DeleteUser(SelectedNode);
					break;
				case ROLE_NODE:
					DeleteRole (SelectedNode);
					break;
				case PERMIT_NODE:
					DeletePermission (SelectedNode);
					break;
			}

		}

		/// <summary>
		/// Under a category the form gets that category's ID, cast to long, so the column must hold
		/// a long; for other kinds CategoryID keeps the form's value, though the item is shown only
		/// for categories.
		/// </summary>
		private void mnuNewPermission_Click(object sender, System.EventArgs e)
		{
			TreeNode parentNode=SelectedNode;
			if (parentNode!=null)
			{
				PermissionForm frm=new PermissionForm();
				if (GetNodeKind (parentNode) == CATEGORY_NODE)
				{
					DataRow parentRow = ((TreeNodeData)parentNode.Tag).Row;
					frm.CategoryID = (long)parentRow[CategoryTableBase.ID.ColumnName];
				}

				if(frm.ShowDialog() == DialogResult.OK)
				{
					if (ChildNodesLoaded(parentNode))
					{
						PermissionBFL BFL = new PermissionBFL();
						DataRowBase newRow = BFL.GetByID(frm.PermissionID);
					
						TreeNode newNode = new TreeNode(newRow[PermissionTableBase.Caption.ColumnName].ToString(), 3, 3);
						newNode.Tag = new TreeNodeData(PERMIT_NODE, newRow);
						parentNode.Nodes.Add(newNode);
						
						this.ShowListViewItems();
					}
				}
			}
		}
		#endregion
		#region ListView Members

		/// <summary>
		/// A forward display, which records the page being left on the back stack.
		/// </summary>
		void ShowListViewItems()
		{
			ShowListViewItems (false);
		}

		/// <summary>
		/// Redraws the list for the tree's selected node and keeps the history: a forward display
		/// pushes the page being left onto _BackStack, and a back display pushes it onto
		/// _NextStack. The Peek test skips the push when that node is already on top, so clicking
		/// the same node again and again records it once. Leaf kinds leave the list empty.
		/// </summary>
		void ShowListViewItems(bool backNavigation )
		{
			lvwMain.Items.Clear();

			if (!backNavigation)
			{
				if (_CurrentPage != null)
					if (_BackStack.Count == 0 || !_CurrentPage.Equals (_BackStack.Peek()))
						_BackStack.Push(_CurrentPage);
			}
			else
			{
				if (_CurrentPage != null)
					if (_NextStack.Count == 0 || !_CurrentPage.Equals (_NextStack.Peek()))
						_NextStack.Push(_CurrentPage);
			}

			switch(GetNodeKind(tvwMain.SelectedNode))
			{
				case USER_GROUP_NODE:
					ShowUserGroupMembersList (tvwMain.SelectedNode);
					break;

				case ROLE_GROUP_NODE:
					ShowRoleGroupMembersList (tvwMain.SelectedNode);
					break;
				
				case PERMIT_GROUP_NODE:
					ShowPermissionGroupMembersList (tvwMain.SelectedNode);
					break;
				
				case CATEGORY_NODE:
					ShowCategoryMembersList (tvwMain.SelectedNode);
					break;
				case USER_NODE:
					break;
				case ROLE_NODE:
					break;
				case PERMIT_NODE:
					break;
				case ROOT_NODE:
					ShowRootMembersList (tvwMain.SelectedNode);
					break;
			}
			// The shown node becomes the page that the next display will push, and the buttons
			// follow the new stack counts.
			_CurrentPage = tvwMain.SelectedNode;
			ManageNavigateButtons();
		}

		/// <summary>
		/// Loads the category's children first if needed, then lists each child node with its
		/// caption and a Name subitem chosen by kind. Each item's Tag points back to its tree node,
		/// which SelectedNode and double-click rely on.
		/// </summary>
		void ShowCategoryMembersList(TreeNode node)
		{
			lvwMain.Columns.Clear ();
			lvwMain.Columns.Add("عنوان", 300, HorizontalAlignment.Right); 
			lvwMain.Columns.Add("نام", this.lvwMain.Width - 305, HorizontalAlignment.Left); 
			
			LoadCategoryNodes (node);
			foreach (TreeNode childNode in node.Nodes)
			{
				ListViewItem newListViewItem = new ListViewItem (childNode.Text, childNode.ImageIndex);
				switch (GetNodeKind (childNode))
				{
					case CATEGORY_NODE:
						newListViewItem.SubItems.Add (((TreeNodeData)childNode.Tag).Row[CategoryTableBase.Name.ColumnName].ToString());
						break;
					case PERMIT_NODE:
						newListViewItem.SubItems.Add (((TreeNodeData)childNode.Tag).Row[PermissionTableBase.Name.ColumnName].ToString());
						break;
				}
				newListViewItem.Tag = childNode;
				lvwMain.Items.Add (newListViewItem);
			}
		}

		/// <summary>
		/// Lists users with IsActive shown as one of two labels; the column must hold a bool, or
		/// the cast throws. The full-name subitem uses the same HasExternalHR test as its header,
		/// so subitems line up with the columns.
		/// </summary>
		void ShowUserGroupMembersList(TreeNode node)
		{
			lvwMain.Columns.Clear ();
			lvwMain.Columns.Add("نام کاربر", 150, HorizontalAlignment.Right); 
			// The full-name column and its subitem are added only with external HR. Without that
			// column, the header widths still total the list width: 150 + (Width - 455).
			if (UserForm.HasExternalHR)
			{
				lvwMain.Columns.Add("نام و نام خانوادگي", 300, HorizontalAlignment.Left); 
			}
			lvwMain.Columns.Add("فعال / غيرفعال", this.lvwMain.Width - 455, HorizontalAlignment.Left); 
			
			
			this.LoadUserGroupNodes (node);
			foreach (TreeNode childNode in node.Nodes)
			{
				ListViewItem newListViewItem = new ListViewItem (childNode.Text, childNode.ImageIndex);
				if (UserForm.HasExternalHR)
					newListViewItem.SubItems.Add (((TreeNodeData)childNode.Tag).Row[UserTableBase.FirstName.ColumnName].ToString()+" "+((TreeNodeData)childNode.Tag).Row[UserTableBase.LastName.ColumnName].ToString());
				newListViewItem.SubItems.Add (((bool)((TreeNodeData)childNode.Tag).Row[UserTableBase.IsActive.ColumnName])?"فعال":"غيرفعال");
				newListViewItem.Tag = childNode;
				lvwMain.Items.Add (newListViewItem);
			}
		}

		/// <summary>
		/// Lists each role with its Caption and a Name subitem, after loading the group if needed.
		/// </summary>
		void ShowRoleGroupMembersList(TreeNode node)
		{
			lvwMain.Columns.Clear ();
			lvwMain.Columns.Add("عنوان", 300, HorizontalAlignment.Right); 
			lvwMain.Columns.Add("نام", this.lvwMain.Width - 305, HorizontalAlignment.Left); 
			
			LoadRoleGroupNodes (node);
			foreach (TreeNode childNode in node.Nodes)
			{
				ListViewItem newListViewItem = new ListViewItem (childNode.Text, childNode.ImageIndex);
				newListViewItem.SubItems.Add (((TreeNodeData)childNode.Tag).Row[RoleTableBase.Name.ColumnName].ToString());
				newListViewItem.Tag = childNode;
				lvwMain.Items.Add (newListViewItem);
			}			
		}

		/// <summary>
		/// Lists the top-level categories with their Name subitem, after loading the group if
		/// needed.
		/// </summary>
		void ShowPermissionGroupMembersList(TreeNode node)
		{
			lvwMain.Columns.Clear ();
			lvwMain.Columns.Add("عنوان طبقه بندي مجوزها", 300, HorizontalAlignment.Right); 
			lvwMain.Columns.Add("نام", this.lvwMain.Width - 305, HorizontalAlignment.Left); 
			
			LoadPermissionGroupNodes (node);
			foreach (TreeNode childNode in node.Nodes)
			{
				ListViewItem newListViewItem = new ListViewItem (childNode.Text, childNode.ImageIndex);
				newListViewItem.SubItems.Add (((TreeNodeData)childNode.Tag).Row[CategoryTableBase.Name.ColumnName].ToString());
				newListViewItem.Tag = childNode;
				lvwMain.Items.Add (newListViewItem);
			}			
		}

		/// <summary>
		/// Root entries are the three group nodes, each with a fixed description picked by kind;
		/// nothing is fetched.
		/// </summary>
		void ShowRootMembersList(TreeNode node)
		{
			lvwMain.Columns.Clear ();
			lvwMain.Columns.Add("بخشهاي سيستم", 150, HorizontalAlignment.Right); 
			lvwMain.Columns.Add("توضيحات", this.lvwMain.Width - 155, HorizontalAlignment.Left); 
			
			foreach (TreeNode childNode in node.Nodes)
			{
				ListViewItem newListViewItem = new ListViewItem (childNode.Text, childNode.ImageIndex);
				switch (GetNodeKind (childNode))
				{
					case PERMIT_GROUP_NODE:
						newListViewItem.SubItems.Add ("شامل مجوزهاي تعريف شده در سيستم امنيت اطلاعات بصورت طبقه بندي شده");
						break;
					case ROLE_GROUP_NODE:
						newListViewItem.SubItems.Add ("شامل نقشهاي تعريف شده در سيستم امنيت اطلاعات");
						break;
					case USER_GROUP_NODE:
						newListViewItem.SubItems.Add ("شامل کاربران تعريف شده در سيستم امنيت اطلاعات");
						break;
				}
				newListViewItem.Tag = childNode;
				lvwMain.Items.Add (newListViewItem);
			}			
		}

		#endregion
		#region Events Handlers

		/// <summary>
		/// Click follows MouseDown, which has already moved the selection, so the clicked node is
		/// shown.
		/// </summary>
		private void tvwMain_Click(object sender, System.EventArgs e)
		{
			ShowListViewItems();
		}

		/// <summary>
		/// Opening an item selects its tree node and shows that node's children as a forward step.
		/// </summary>
		private void lvwMain_DoubleClick(object sender, System.EventArgs e)
		{
			ListViewItem item=lvwMain.SelectedItems[0];
			if (item!=null)
			{
				tvwMain.SelectedNode=(TreeNode)item.Tag;
				ShowListViewItems();
			}
		}

		/// <summary>
		/// BACK pops the previous page and redraws with backNavigation true, so the page being left
		/// goes onto _NextStack. NEXT pops from _NextStack and redraws forward, pushing the page
		/// being left onto _BackStack. For example, after A then B then C, the back stack holds A
		/// and B; Back shows B and puts C on the next stack. Pop on an empty stack throws, so
		/// ManageNavigateButtons must keep an empty stack's button disabled.
		/// </summary>
		private void tbrMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			switch (e.Button.Tag.ToString())
			{
				case "BACK":
					tvwMain.SelectedNode = (TreeNode)_BackStack.Pop();
					this.ShowListViewItems(true);
					break;
				case "NEXT":
					tvwMain.SelectedNode = (TreeNode)_NextStack.Pop();
					this.ShowListViewItems();
					break;
				case "VIEW":
					mnuView.Show (this,new System.Drawing.Point(this.Width - 270, 50));
					break;
				case "EXIT":
					Close();
					break;		
			}
		}

		/// <summary>
		/// Called after each redraw, so each button is enabled exactly when its stack has a node to
		/// pop.
		/// </summary>
		void ManageNavigateButtons()
		{
			btnNext.Enabled = _NextStack.Count>0;
			btnBack.Enabled = _BackStack.Count>0;
		}

		/// <summary>
		/// Sets the list mode and checks only the one of the four view items that matches it.
		/// </summary>
		void SetViewStyle(View view)
		{
			lvwMain.View = view;
			mnuLargeIcon.Checked = view == View.LargeIcon;
			mnuSmallIcon.Checked = view == View.SmallIcon;
			mnuDetails.Checked = view == View.Details;
			mnuList.Checked = view == View.List;
		}


		#endregion

		/// <summary>
		/// Payload kept in every tree node's Tag: Kind picks the node's behaviour, and Row holds
		/// the database row of data nodes, while root, group and dummy nodes carry only a kind.
		/// </summary>
		internal class TreeNodeData
		{
			public string Kind;
			public DataRow Row;
			public DataTable Table;

			public TreeNodeData()
			{
			}
			public TreeNodeData(string kind)
			{
				this.Kind = kind;
			}
			
			public TreeNodeData(string kind, DataRow row)
			{
				this.Kind = kind;
				this.Row = row;
			}
			public TreeNodeData(string kind, DataRow row, System.Data.DataTable table)
			{
				this.Kind = kind;
				this.Row = row;
				this.Table = table;
			}
		}
	}
}
