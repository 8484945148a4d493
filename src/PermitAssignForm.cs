/*
 * Shows a dialog for granting or denying permissions to one user or one role, with the permissions
 * grouped under a category tree that loads as it is expanded. Callers set PermitType and
 * PermitOwnerId and then call ShowDialog, which sets the title and builds the tree root before the
 * form appears. Expanding a category loads its subcategories and that owner's permission rows, and
 * caches the rows on the node's tag. Clicking a category lists the cached rows, and
 * double-clicking one cycles its state and records the row. OK sends every row that is still
 * modified in one batch update.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using FENLEREN.Security.BizFacadeLayer;
using FENLEREN.Security.Data;
using FENLEREN.Infra.Tiers.Interfaces;
using FENLEREN.Data;
using FENLEREN.Security.Data.Base;

namespace FENLEREN.Security.WinUI
{
	/// <summary>
	/// Summary description for PermitAssignForm.
	/// </summary>
	public class PermitAssignForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Node kinds stored in TreeNodeData.Kind. DUMMY marks an empty placeholder child, which
		/// gives a node an expand glyph before its real children are loaded.
		/// </summary>
		private const string PERMIT_GROUP_NODE = "PERMITSGROUP";
		private const string CATEGORY_NODE = "CATEGORY";
		private const string DUMMY_NODE = "DUMMY";

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private ListView lvwMain;
		private System.Windows.Forms.Splitter splitter1;
		private TreeView tvwMain;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.ColumnHeader permitColumn;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Root of the tree, created by FillTreeView.
		/// </summary>
		private TreeNode _PermissionsGroupNode;
		private System.Windows.Forms.ImageList imlTreeImages;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imlPermit;		
		/// <summary>
		/// Any value other than UserPermission is handled as a role permission throughout the form.
		/// </summary>
		private PermissionType _PermitType;
		/// <summary>
		/// Keyed by the DataRow itself, with the same row as the value. It holds every row toggled
		/// at least once, including rows later switched back to their original state.
		/// </summary>
		private Hashtable _ChangedRows;
		/// <summary>
		/// Populate passes it to GetByID, and the permission queries use the value of its first
		/// column.
		/// </summary>
		private Identity _PermitOwnerId;		
    
		public PermitAssignForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Created here because the double-click handler adds to it.
			_ChangedRows = new System.Collections.Hashtable();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PermitAssignForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.lvwMain = new System.Windows.Forms.ListView();
			this.permitColumn = new System.Windows.Forms.ColumnHeader();
			this.imlPermit = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.tvwMain = new System.Windows.Forms.TreeView();
			this.imlTreeImages = new System.Windows.Forms.ImageList(this.components);
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.splitter1);
			this.panel1.Controls.Add(this.tvwMain);
			this.panel1.Location = new System.Drawing.Point(5, 5);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(422, 289);
			this.panel1.TabIndex = 5;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.lvwMain);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(184, 289);
			this.panel2.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.ForeColor = System.Drawing.SystemColors.Info;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(184, 18);
			this.label1.TabIndex = 1;
			this.label1.Text = "ليست مجوزها ";
			// 
			// lvwMain
			// 
			this.lvwMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvwMain.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.permitColumn});
			this.lvwMain.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvwMain.Location = new System.Drawing.Point(0, 17);
			this.lvwMain.Name = "lvwMain";
			this.lvwMain.Size = new System.Drawing.Size(184, 272);
			this.lvwMain.SmallImageList = this.imlPermit;
			this.lvwMain.TabIndex = 0;
			this.lvwMain.View = System.Windows.Forms.View.Details;
			this.lvwMain.DoubleClick += new System.EventHandler(this.lvwMain_DoubleClick);
			// 
			// permitColumn
			// 
			this.permitColumn.Text = "مجوز";
			this.permitColumn.Width = 350;
			// 
			// imlPermit
			// 
			this.imlPermit.ImageSize = new System.Drawing.Size(16, 16);
			this.imlPermit.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlPermit.ImageStream")));
			this.imlPermit.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.Control;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(184, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 289);
			this.splitter1.TabIndex = 5;
			this.splitter1.TabStop = false;
			// 
			// tvwMain
			// 
			this.tvwMain.Dock = System.Windows.Forms.DockStyle.Right;
			this.tvwMain.ImageList = this.imlTreeImages;
			this.tvwMain.Location = new System.Drawing.Point(188, 0);
			this.tvwMain.Name = "tvwMain";
			this.tvwMain.Size = new System.Drawing.Size(234, 289);
			this.tvwMain.TabIndex = 2;
			this.tvwMain.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwMain_BeforeExpand);
			this.tvwMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvwMain_MouseDown);
			this.tvwMain.Click += new System.EventHandler(this.tvwMain_Click);
			// 
			// imlTreeImages
			// 
			this.imlTreeImages.ImageSize = new System.Drawing.Size(16, 16);
			this.imlTreeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlTreeImages.ImageStream")));
			this.imlTreeImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(6, 303);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "انصراف";
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(96, 303);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 24);
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "تائيد";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// PermitAssignForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(430, 336);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "PermitAssignForm";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "صدور مجوز";
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
				#region Public Properties

		/// <summary>
		/// Must be set before ShowDialog, because Populate reads it to choose the user or role
		/// facades.
		/// </summary>
		public PermissionType PermitType
		{
			get{return _PermitType;}
			set{_PermitType = value;}
		}
		public Identity PermitOwnerId
		{
			get{return _PermitOwnerId;}
			set{_PermitOwnerId = value;}
		}

		#endregion
		/// <summary>
		/// Reads the owner's row to build the window title, using the user's name or the role's
		/// caption, and then builds the tree.
		/// </summary>
		private void Populate()
		{
			IBusinessFacadeLayerBase bfl;
			if(_PermitType == PermissionType.UserPermission)
			{
				bfl = new UserBFL();
				DataRowBase row = bfl.GetByID(_PermitOwnerId);
				this.Text = "صدور مجوز براي کاربر  " + row[UserTableBase.Name.ColumnName];
			}
			else
			{
				bfl = new RoleBFL();
				DataRowBase row = bfl.GetByID(_PermitOwnerId);
				this.Text = "صدور مجوز براي گروه  " + row[RoleTableBase.Caption.ColumnName];
			}
			FillTreeView();
		}
		#region ShowDialog Methods
		/// <summary>
		/// Declared with new, so a call through a Form-typed reference reaches Form.ShowDialog
		/// directly and skips Populate.
		/// </summary>
		public new DialogResult ShowDialog(IWin32Window owner)
		{
			Populate();
			return base.ShowDialog(owner);
		}
		public new DialogResult ShowDialog()
		{
			Populate();
			return base.ShowDialog();
		}

		#endregion
		#region TreeView related methods
		/// <summary>
		/// The root starts with only a placeholder child. Expand raises BeforeExpand, which
		/// replaces the placeholder with the top-level categories at once.
		/// </summary>
		private void FillTreeView()
		{
			_PermissionsGroupNode = new TreeNode("مجوزهاي سيستم", 1, 1);
			_PermissionsGroupNode.Tag = new MainForm.TreeNodeData( PERMIT_GROUP_NODE);
			tvwMain.Nodes.Add(_PermissionsGroupNode);
			TreeNode dummy = new TreeNode("", 0, 0);
			dummy.Tag = new MainForm.TreeNodeData( DUMMY_NODE);
			_PermissionsGroupNode.Nodes.Add(dummy);
			_PermissionsGroupNode.Expand();
		}
		private void LoadPermissionGroupNodes(TreeNode node)
		{
			// Loads only while the single child is the placeholder, so later expansions of the
			// same node do not query again.
			if(node != null && node.Nodes.Count == 1 && GetNodeKind(node.Nodes[0]) == DUMMY_NODE)
			{
				node.Nodes.RemoveAt(0);
				CategoryBFL bfl = new CategoryBFL();
				// Top-level categories are the ones whose parent ID is null.
				Criteria categoryCriteria = Criteria.IsNullCriteria( CategoryTableBase.ParentID.ColumnName );
				DataTableBase table = bfl.GetByCriteria(categoryCriteria);
				if(table != null)
				{
					foreach (System.Data.DataRow dr in table.Rows)
					{
						TreeNode child = new TreeNode(dr[CategoryTableBase.Caption.ColumnName].ToString(), 2, 2);
						child.Tag = new MainForm.TreeNodeData(CATEGORY_NODE, dr);
						node.Nodes.Add(child);
						// Each category gets its own placeholder so it can be expanded and loaded
						// later.
						TreeNode childDummy = new TreeNode("", 0, 0);
						childDummy.Tag = new MainForm.TreeNodeData( DUMMY_NODE);
						child.Nodes.Add(childDummy);
					}
				}
			}
		}
		private void LoadCategoryNodes(TreeNode node)
		{
			// Same placeholder guard. ShowCategoryMembersList also calls this method, so a
			// category is loaded by whichever comes first, its expansion or a click on it.
			if(node != null && node.Nodes.Count == 1 && GetNodeKind(node.Nodes[0]) == DUMMY_NODE)
			{
				node.Nodes.RemoveAt(0);
				CategoryBFL bfl = new CategoryBFL();
				Criteria categoryCriteria = Criteria.EqualCriteria( CategoryTableBase.ParentID.ColumnName, ((MainForm.TreeNodeData)node.Tag).Row[CategoryTableBase.ID.ColumnName] );
				DataTableBase table = bfl.GetByCriteria(categoryCriteria);
				if(table != null)
				{
					foreach (System.Data.DataRow dr in table.Rows)
					{
						TreeNode child = new TreeNode(dr[CategoryTableBase.Caption.ColumnName].ToString(), 2, 2);
						child.Tag = new MainForm.TreeNodeData(CATEGORY_NODE, dr);
						node.Nodes.Add(child);
						TreeNode childDummy = new TreeNode("", 0, 0);
						childDummy.Tag = new MainForm.TreeNodeData( DUMMY_NODE);
						child.Nodes.Add(childDummy);
					}
				}
				// Permission rows are filtered by both this category's ID and the owner's key.
				IBusinessFacadeLayerBase permissionBfl;
				if(_PermitType == PermissionType.UserPermission)
				{
					permissionBfl = new UserPermissionBFL();
					categoryCriteria = Criteria.EqualCriteria (UserPermissionTableBase.CategoryID.ColumnName, ((MainForm.TreeNodeData)node.Tag).Row[CategoryTableBase.ID.ColumnName]);
					categoryCriteria = Criteria.AndCriteria(categoryCriteria, Criteria.EqualCriteria(UserPermissionTableBase.UserID.ColumnName, _PermitOwnerId.Columns[0].Value));
				}
				else
				{
					permissionBfl = new RolePermissionBFL();
					categoryCriteria = Criteria.EqualCriteria (RolePermissionTableBase.CategoryID.ColumnName, ((MainForm.TreeNodeData)node.Tag).Row[CategoryTableBase.ID.ColumnName]);
					categoryCriteria = Criteria.AndCriteria(categoryCriteria, Criteria.EqualCriteria(RolePermissionTableBase.RoleID.ColumnName, _PermitOwnerId.Columns[0].Value));
				}
				// Cached on the node's tag. Because the guard then fails, later clicks reuse these
				// rows, and edits made to them stay in place while the dialog is open.
				table = permissionBfl.GetByCriteria(categoryCriteria);
				((MainForm.TreeNodeData)node.Tag).Table = table;
			}
		}
		//---------------------------------------------------------
		private string GetNodeKind(TreeNode node)
		{
			// A null node gives an empty kind, which matches no case in the callers' switches.
			if(node != null)
				return ((MainForm.TreeNodeData)node.Tag).Kind;
			else 
				return "";
		}
		//---------------------------------------------------------
		private void tvwMain_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			switch(GetNodeKind(e.Node))
			{
				case PERMIT_GROUP_NODE:
					LoadPermissionGroupNodes(e.Node);
					break;
				case CATEGORY_NODE:
					LoadCategoryNodes(e.Node);
					break;
			}
		}
		#endregion

		#region ListView related methods
		/// <summary>
		/// Each list item is tagged with its cached DataRow, so double-click edits change the table
		/// that SaveChanges reads later.
		/// </summary>
		private void ShowCategoryMembersList(TreeNode node)
		{
			LoadCategoryNodes(node);
			DataTable dt = ((MainForm.TreeNodeData)node.Tag).Table;
			if(dt != null)
			{
				if(_PermitType == PermissionType.UserPermission)
				{
					foreach (System.Data.DataRow dr in dt.Rows)
					{
						int imgIndex;
						// Image indexes are 0 for denied, 1 for granted and 2 for inherited. An
						// inherited row shows as 2 whatever IsGranted holds.
						if(!(bool)dr[UserPermissionTableBase.IsInherited.ColumnName])
						{
							if((bool)dr[UserPermissionTableBase.IsGranted.ColumnName])
								imgIndex = 1;
							else
								imgIndex = 0;
						}
						else
						{
							imgIndex = 2;
						}

						ListViewItem lvItem = new ListViewItem( dr[UserPermissionTableBase.Caption.ColumnName].ToString(), imgIndex);
						lvItem.Tag = dr;
						lvwMain.Items.Add( lvItem );
					}
				}
				else
				{
					foreach (System.Data.DataRow dr in dt.Rows)
					{
						int imgIndex;
						// Role rows have no inherited state, so only images 0 and 1 are used.
						if((bool)dr[RolePermissionTableBase.IsGranted.ColumnName])
							imgIndex = 1;
						else
							imgIndex = 0;
						ListViewItem lvItem = new ListViewItem( dr[RolePermissionTableBase.PermissionCaption.ColumnName].ToString(), imgIndex);
						lvItem.Tag = dr;
						lvwMain.Items.Add( lvItem );
					}
				}
			}
		}
		//---------------------------------------------------------
		private void ShowListViewItems()
		{
			// Cleared first, so selecting anything other than a category leaves the list empty.
			lvwMain.Items.Clear();
			switch(GetNodeKind(this.tvwMain.SelectedNode))
			{
				case CATEGORY_NODE:
					ShowCategoryMembersList(this.tvwMain.SelectedNode);
					break;
			}
		}

		#endregion

		private void SaveChanges()
		{
			DataSet ds = new DataSet();
			
			if(_PermitType == PermissionType.UserPermission)
				ds.Tables.Add(new UserPermissionTable());
			else
				ds.Tables.Add(new RolePermissionTable());
			
			IEnumerator enumerator = _ChangedRows.GetEnumerator();
			while(enumerator.MoveNext())
			{
				DataRow row = (DataRow)((DictionaryEntry)enumerator.Current).Value;
				// Rows that were toggled back to their original values were reset by
				// RejectChanges, so they are Unchanged and are skipped here.
				if (row.RowState == DataRowState.Modified)
				{					
					// ImportRow keeps the row state and the original values, which the batch
					// update receives along with the row.
					ds.Tables[0].ImportRow(row);
				}
			}
			IBusinessFacadeLayerBase bfl;
			if(_PermitType == PermissionType.UserPermission)
					bfl = new UserPermissionBFL();
				else
					bfl = new RolePermissionBFL();
			bfl.UpdateBatch(ds);
		}
		private void tvwMain_Click(object sender, System.EventArgs e)
		{
			ShowListViewItems();
		}

		/// <summary>
		/// Cycles the item's image and sets the row to match. For a user row at 2 (inherited), 2 +
		/// 1 = 3 wraps to 0, so the row becomes denied. A role row cycles between 0 and 1 only.
		/// </summary>
		private void lvwMain_DoubleClick(object sender, System.EventArgs e)
		{
			ListViewItem lvItem = this.lvwMain.SelectedItems[0];
			int newImgIndex = lvItem.ImageIndex + 1;
			DataRow dr = (DataRow)lvItem.Tag;
			if(this._PermitType == PermissionType.UserPermission)
			{
				if(newImgIndex > 2)
					newImgIndex = 0;
				switch(newImgIndex)
				{
					case 0://Cancel Permit
						dr[UserPermissionTableBase.IsInherited.ColumnName] = false;
						dr[UserPermissionTableBase.IsGranted.ColumnName] = false;
						break;
					case 1://Grant Permit
						dr[UserPermissionTableBase.IsInherited.ColumnName] = false;
						dr[UserPermissionTableBase.IsGranted.ColumnName] = true;
						break;
					case 2:// Inherit Permit
						dr[UserPermissionTableBase.IsInherited.ColumnName] = true;
						// Going back to inherited restores IsGranted to its loaded value.
						dr[UserPermissionTableBase.IsGranted.ColumnName] = dr[UserPermissionTableBase.IsGranted.ColumnName, DataRowVersion.Original];
						break;
				}
				// If both columns are back to their loaded values, RejectChanges marks the row
				// Unchanged so SaveChanges leaves it out.
				if(object.Equals(dr[UserPermissionTableBase.IsInherited.ColumnName], dr[UserPermissionTableBase.IsInherited.ColumnName, DataRowVersion.Original])
					&& object.Equals(dr[UserPermissionTableBase.IsGranted.ColumnName], dr[UserPermissionTableBase.IsGranted.ColumnName, DataRowVersion.Original]))
				{
					dr.RejectChanges();
				}
			}
			else
			{
				if(newImgIndex > 1)
					newImgIndex = 0;
				switch(newImgIndex)
				{
					case 0://Cancel Permit
						dr[RolePermissionTableBase.IsGranted.ColumnName] = false;
						break;
					case 1://Grant Permit
						dr[RolePermissionTableBase.IsGranted.ColumnName] = true;
						break;
				}
				if(object.Equals(dr[RolePermissionTableBase.IsGranted.ColumnName], dr[RolePermissionTableBase.IsGranted.ColumnName, DataRowVersion.Original]))
				{
					dr.RejectChanges();
				}
			}
			lvItem.ImageIndex = newImgIndex;
			// Contains is checked first because Hashtable.Add throws on a duplicate key.
			if(!_ChangedRows.Contains(dr))
				_ChangedRows.Add(dr, dr);
		}

		/// <summary>
		/// Selects the node under the pointer before Click fires, so ShowListViewItems works with
		/// the node that was clicked. A click on empty space gives null, which empties the list.
		/// </summary>
		private void tvwMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			tvwMain.SelectedNode = tvwMain.GetNodeAt(e.X, e.Y);	
		}

		/// <summary>
		/// Runs before the dialog closes, because btnOk's DialogResult is OK.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			SaveChanges();
		}
	}
}
