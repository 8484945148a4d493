/*
 * Drives MainForm's menu commands for categories, permissions, users and groups, and checks the
 * result both in the tree and in the database through UI.Sql. Each command is started through
 * Menu, which passes the dialog answers along to UI.Run. The index given to UI.Group picks the
 * section: 0 holds categories, 1 users and 2 groups, matching the New commands used under each.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FENLEREN.Infra.Common.Security;
using FENLEREN.Security.WinUI;
using Xunit;

namespace FENLEREN.Security.Tests
{
	public class DialogTests
	{
		static void Menu(MainForm form, string item, params Action<Form>[] answers)
		{
			// The handler name is built from the item, so "NewCategory" calls mnuNewCategory_Click
			// with the form as sender.
			UI.Run(() => UI.Call(form, "mnu" + item + "_Click", form, EventArgs.Empty), answers);
		}

		static string[] Texts(TreeNode node)
		{
			// Only the node's direct children are read, not deeper ones.
			return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
		}

		[Fact]
		public void CategoriesAreMadeNestedEditedAndDeleted()
		{
			string name = UI.NewName(), sub = UI.NewName();
			using (MainForm form = UI.Main())
			{
				TreeNode group = UI.Group(form, 0);
				UI.Click(form, group);
				Menu(form, "NewCategory", UI.Fill("txtName", name, "txtCaption", name + "c"));
				TreeNode category = UI.Node(group.Nodes, name + "c");
				Assert.Contains(name + "c", UI.List(form));

				UI.Click(form, category);
				Menu(form, "NewCategory", UI.Fill("txtName", sub, "txtCaption", sub));
				// Read back from the database, the sub-category stands under its parent.
				UI.Call(form, "mnuRefresh_Click", form, EventArgs.Empty);
				Assert.Equal(new[] { sub }, Texts(category));

				Menu(form, "Edit", UI.Fill("txtCaption", name + "e"));
				Assert.Equal(name + "e", category.Text);
				// Edit changed only the caption: the row found by the new caption still has the
				// original name.
				Assert.Equal(name, UI.Sql("SELECT Name FROM Categories WHERE Caption = @p0", name + "e"));

				Menu(form, "Delete", UI.Answer(DialogResult.Yes));
				Assert.DoesNotContain(name + "e", Texts(group));
				// Deleting the parent category also removed the sub-category's row.
				Assert.Null(UI.Sql("SELECT ID FROM Categories WHERE Name = @p0", sub));
			}
		}

		[Fact]
		public void PermissionsAreMadeEditedAndDeleted()
		{
			string category = UI.NewName(), name = UI.NewName();
			// The category is written straight to the table, so the form must find it when it
			// loads.
			UI.Sql("INSERT INTO Categories (Name, Caption) VALUES (@p0, @p0)", category);
			using (MainForm form = UI.Main())
			{
				TreeNode group = UI.Group(form, 0);
				TreeNode node = UI.Node(group.Nodes, category);
				UI.Click(form, node);
				Menu(form, "NewPermission", UI.Fill("txtName", name, "txtCaption", name));
				Assert.Equal(new[] { name }, UI.List(form));

				UI.Click(form, node.Nodes[0]);
				Menu(form, "Edit", UI.Fill("txtCaption", name + "e"));
				Assert.Equal(name + "e", UI.Sql("SELECT Caption FROM Permissions WHERE Name = @p0", name));

				Menu(form, "Delete", UI.Answer(DialogResult.Yes));
				Assert.Empty(node.Nodes);
				Assert.Null(UI.Sql("SELECT ID FROM Permissions WHERE Name = @p0", name));
			}
		}

		[Fact]
		public void UsersAreMadeEditedGivenAndClearedPasswordsAndDeleted()
		{
			string name = UI.NewName();
			using (MainForm form = UI.Main())
			{
				TreeNode group = UI.Group(form, 1);
				UI.Click(form, group);
				Menu(form, "NewUser", UI.Fill("txtName", name, "txtFirstName", "F", "txtLastName", "L"));
				TreeNode user = UI.Node(group.Nodes, name);
				Assert.Contains(name, UI.List(form));

				UI.Click(form, user);
				Menu(form, "Edit", UI.Fill("txtName", name + "e"));
				Assert.Equal(name + "e", user.Text);

				Menu(form, "ChangePwd", UI.Fill("txtPassword", "secret", "txtConfirm", "secret"));
				Assert.True(SecurityContext.Login(name + "e", "secret"));
				// Once ClearPwd is confirmed with Yes, an empty string matches the password.
				Menu(form, "ClearPwd", UI.Answer(DialogResult.Yes));
				Assert.True(SecurityContext.Login(name + "e", ""));

				Menu(form, "Delete", UI.Answer(DialogResult.Yes));
				Assert.DoesNotContain(name + "e", Texts(group));
				// Once deleted, the user can no longer log in, even with an empty password.
				Assert.False(SecurityContext.Login(name + "e", ""));
			}
		}

		[Fact]
		public void GroupsAreMadeEditedAndDeleted()
		{
			string name = UI.NewName();
			using (MainForm form = UI.Main())
			{
				TreeNode group = UI.Group(form, 2);
				UI.Click(form, group);
				Menu(form, "NewRole", UI.Fill("txtName", name, "txtCaption", name));
				TreeNode role = UI.Node(group.Nodes, name);

				UI.Click(form, role);
				Menu(form, "Edit", UI.Fill("txtCaption", name + "e"));
				Assert.Equal(name + "e", role.Text);

				Menu(form, "Delete", UI.Answer(DialogResult.Yes));
				Assert.DoesNotContain(name + "e", Texts(group));
				Assert.Null(UI.Sql("SELECT ID FROM Roles WHERE Name = @p0", name));
			}
		}

		[Fact]
		public void AdminDeletionEmptyNamesAndDifferingPasswordsAreRefused()
		{
			string name = UI.NewName();
			UI.Sql("INSERT INTO Users (Name, Password) VALUES (@p0, 'old')", name);
			using (MainForm form = UI.Main())
			{
				TreeNode group = UI.Group(form, 1);
				UI.Click(form, UI.Node(group.Nodes, "ADMIN"));
				// The delete confirmation is answered Yes and the message that follows OK; ADMIN's
				// node and row remain.
				Menu(form, "Delete", UI.Answer(DialogResult.Yes), UI.Answer(DialogResult.OK));
				UI.Node(group.Nodes, "ADMIN");
				Assert.NotNull(UI.Sql("SELECT ID FROM Users WHERE Name = 'ADMIN'"));

				UI.Click(form, group);
				int users = group.Nodes.Count;
				// A blank name brings a message, answered OK, and the dialog, still open, is then
				// cancelled, so no node is added.
				Menu(form, "NewUser", UI.Fill("txtName", " "), UI.Answer(DialogResult.OK), UI.Answer(DialogResult.Cancel));
				Assert.Equal(users, group.Nodes.Count);

				UI.Click(form, UI.Node(group.Nodes, name));
				// Differing entries keep ChangePasswordForm open after its message, so Cancel ends
				// it and the old password still works.
				Menu(form, "ChangePwd", UI.Fill("txtPassword", "a", "txtConfirm", "b"), UI.Answer(DialogResult.OK), UI.Answer(DialogResult.Cancel));
				Assert.True(SecurityContext.Login(name, "old"));
			}
		}

		[Fact]
		public void DeletingARowAlreadyGoneLeavesTheNode()
		{
			string name = UI.NewName();
			UI.Sql("INSERT INTO Roles (Name, Caption) VALUES (@p0, @p0)", name);
			using (MainForm form = UI.Main())
			{
				TreeNode group = UI.Group(form, 2);
				UI.Click(form, UI.Node(group.Nodes, name));
				// The row is removed behind the form's back before Delete is chosen.
				UI.Sql("DELETE FROM Roles WHERE Name = @p0", name);
				Menu(form, "Delete", UI.Answer(DialogResult.Yes));
				// The node is still looked up under the group afterwards.
				UI.Node(group.Nodes, name);
			}
		}
	}
}
