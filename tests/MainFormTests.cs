/*
 * Starts the program through Program.Main and drives MainForm through its private handlers. The
 * tests cover login at start, the listing of each tree section, refresh, list-to-tree navigation,
 * the Back and Next history, view switching and exit. Program.Main takes a user name and,
 * optionally, a password, and each refused start shows one message, answered OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FENLEREN.Infra.Common.Security;
using FENLEREN.Security.WinUI;
using Xunit;

namespace FENLEREN.Security.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void StartLogsAdminInAndShowsTheTreeAndSections()
		{
			UI.Run(() => Program.Main(new[] { "ADMIN" }), form =>
			{
				Assert.IsType<MainForm>(form);
				Assert.Equal("ADMIN", UI.Get<StatusBarPanel>(form, "sbpUser").Text);
				TreeNode root = UI.Get<TreeView>(form, "tvwMain").Nodes[0];
				// The root holds the three sections, and with the root selected the list shows
				// their captions.
				Assert.Equal(3, root.Nodes.Count);
				Assert.Equal(root.Nodes.Cast<TreeNode>().Select(n => n.Text), UI.List(form));
				form.Close();
			});
		}

		[Fact]
		public void StartRefusesAWrongPasswordAnInactiveUserAndNoUserName()
		{
			UI.Run(() => Program.Main(new[] { "ADMIN", "wrong" }), UI.Answer(DialogResult.OK));
			Assert.Null(SecurityContext.CurrentUser);
			string user = UI.NewName();
			// An inactive user is refused like a wrong password, and starting with no user name at
			// all still brings a message.
			UI.Sql("INSERT INTO Users (Name, IsActive) VALUES (@p0, false)", user);
			UI.Run(() => Program.Main(new[] { user }), UI.Answer(DialogResult.OK));
			Assert.Null(SecurityContext.CurrentUser);
			UI.Run(() => Program.Main(new string[0]), UI.Answer(DialogResult.OK));
		}

		[Fact]
		public void BrowseListsUsersGroupsAndCategoriesAndRefreshReloads()
		{
			string user = UI.NewName(), role = UI.NewName(), parent = UI.NewName(), child = UI.NewName(), permission = UI.NewName();
			UI.Sql("INSERT INTO Users (Name, FirstName, IsActive) VALUES (@p0, 'F', false)", user);
			UI.Sql("INSERT INTO Roles (Name, Caption) VALUES (@p0, @p0)", role);
			object parentID = UI.Sql("INSERT INTO Categories (Name, Caption) VALUES (@p0, @p0) RETURNING ID", parent);
			UI.Sql("INSERT INTO Categories (ParentID, Name, Caption) VALUES (@p0, @p1, @p1)", parentID, child);
			UI.Sql("INSERT INTO Permissions (CategoryID, Name, Caption) VALUES (@p0, @p1, @p1)", parentID, permission);
			using (MainForm form = UI.Main())
			{
				TreeNode root = UI.Get<TreeView>(form, "tvwMain").Nodes[0];
				UI.Click(form, root.Nodes[1]);
				ListViewItem item = UI.Get<ListView>(form, "lvwMain").Items.Cast<ListViewItem>().Single(i => i.Text == user);
				// Without external HR the full name is not listed.
				Assert.Equal(new[] { user, "غيرفعال" }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
				UI.Click(form, root.Nodes[2]);
				Assert.Contains(role, UI.List(form));

				root.Nodes[0].Expand();
				// Only top-level categories stand directly under the categories section; the child
				// hangs under its parent.
				Assert.DoesNotContain(child, root.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
				TreeNode category = UI.Node(root.Nodes[0].Nodes, parent);
				UI.Click(form, category);
				// A category's list shows its sub-categories before its permissions.
				Assert.Equal(new[] { child, permission }, UI.List(form));

				string later = UI.NewName();
				// This role is added after the tree was loaded and is expected under the groups
				// section once mnuRefresh_Click has run.
				UI.Sql("INSERT INTO Roles (Name, Caption) VALUES (@p0, @p0)", later);
				UI.Click(form, root.Nodes[2]);
				UI.Call(form, "mnuRefresh_Click", form, EventArgs.Empty);
				UI.Node(root.Nodes[2].Nodes, later);

				UI.Click(form, category);
				UI.Get<ListView>(form, "lvwMain").Items[0].Selected = true;
				// Double-clicking the first list item, the child category, selects its node in the
				// tree.
				UI.Call(form, "lvwMain_DoubleClick", form, EventArgs.Empty);
				Assert.Equal(child, UI.Get<TreeView>(form, "tvwMain").SelectedNode.Text);
			}
		}

		static void Press(MainForm form, string button)
		{
			// The button is looked up by name and wrapped in the event args that the toolbar
			// handler receives.
			UI.Call(form, "tbrMain_ButtonClick", form, new ToolBarButtonClickEventArgs(UI.Get<ToolBarButton>(form, button)));
		}

		[Fact]
		public void BackAndNextStepThroughPagesViewSwitchesTheListAndExitCloses()
		{
			// Not wrapped in using, since btnExit is expected to dispose the form.
			MainForm form = UI.Main();
			TreeView tree = UI.Get<TreeView>(form, "tvwMain");
			TreeNode root = tree.Nodes[0];
			// With only the start page visited, there is nothing to go back to.
			Assert.False(UI.Get<ToolBarButton>(form, "btnBack").Enabled);
			UI.Click(form, root.Nodes[1]);
			UI.Click(form, root.Nodes[2]);
			// The history runs root, users, groups: Back steps to users and enables Next, and
			// after Next two more Backs return to the root.
			Press(form, "btnBack");
			Assert.Same(root.Nodes[1], tree.SelectedNode);
			Assert.True(UI.Get<ToolBarButton>(form, "btnNext").Enabled);
			Press(form, "btnNext");
			Assert.Same(root.Nodes[2], tree.SelectedNode);
			Press(form, "btnBack");
			Press(form, "btnBack");
			Assert.Same(root, tree.SelectedNode);
			Assert.Equal(root.Nodes.Cast<TreeNode>().Select(n => n.Text), UI.List(form));

			// Each view command sets the ListView.View whose name matches the menu item.
			foreach (string view in new[] { "LargeIcon", "SmallIcon", "List", "Details" })
			{
				UI.Call(form, "mnu" + view + "_Click", form, EventArgs.Empty);
				Assert.Equal(view, UI.Get<ListView>(form, "lvwMain").View.ToString());
			}
			Press(form, "btnExit");
			Assert.True(form.IsDisposed);
		}
	}
}
