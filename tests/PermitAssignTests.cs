/*
 * Drives the permission dialogs and the program's start against the database, as ADMIN through the
 * UI helpers. NewPermission adds a category holding one permission; Assign opens "صدور مجوز" for a
 * user or group, toggles that permission and reports the state it was listed in. The tests check
 * that saved grants reach SecurityContext's check and that entry follows group grants unless the
 * user's own row overrides them. Each test makes fresh names, so rows left by earlier runs do not
 * collide.
 */
using System;
using System.Windows.Forms;
using FENLEREN.Infra.Common.Security;
using FENLEREN.Security.WinUI;
using Xunit;

namespace FENLEREN.Security.Tests
{
	public class PermitAssignTests
	{
		/// <summary>A new category holding one new permission; returns the permission's name.</summary>
		static string NewPermission(out string category)
		{
			string permission = UI.NewName();
			category = UI.NewName();
			// Sql returns the first value given back, here the new category's ID; the category's
			// Name and Caption are the same value.
			object categoryID = UI.Sql("INSERT INTO Categories (Name, Caption) VALUES (@p0, @p0) RETURNING ID", category);
			UI.Sql("INSERT INTO Permissions (CategoryID, Name, Caption) VALUES (@p0, @p1, @p1)", categoryID, permission);
			return permission;
		}

		/// <summary>
		/// Opens "صدور مجوز" on the owner, lists the category, double-clicks its one permission the
		/// given times and presses OK or Cancel; returns the state the permission was listed in.
		/// </summary>
		static int Assign(int owners, string owner, string category, int doubleClicks, string button)
		{
			// Stays -1 if the dialog's answer never runs, so a missing window fails the calling
			// assert.
			int loaded = -1;
			using (MainForm form = UI.Main())
			{
				TreeNode group = UI.Group(form, owners);
				UI.Click(form, UI.Node(group.Nodes, owner));
				UI.Run(() => UI.Call(form, "mnuAssignPermit_Click", form, EventArgs.Empty), dialog =>
				{
					TreeView tree = UI.Get<TreeView>(dialog, "tvwMain");
					// The dialog's root holds the categories; clicking one lists its permissions,
					// and the new category has exactly one.
					tree.SelectedNode = UI.Node(tree.Nodes[0].Nodes, category);
					UI.Call(dialog, "tvwMain_Click", dialog, EventArgs.Empty);
					ListViewItem item = UI.Get<ListView>(dialog, "lvwMain").Items[0];
					loaded = item.ImageIndex;
					item.Selected = true;
					for (int i = 0; i < doubleClicks; i++)
						UI.Call(dialog, "lvwMain_DoubleClick", dialog, EventArgs.Empty);
					// "btnOk" saves the toggled states; "btnCancel" closes without saving, which
					// lets the next Assign just read the state back.
					UI.Get<Button>(dialog, button).PerformClick();
				});
			}
			return loaded;
		}

		[Fact]
		public void AUserIsGrantedAPermissionThatTheCheckHonours()
		{
			string category, permission = NewPermission(out category), user = UI.NewName();
			UI.Sql("INSERT INTO Users (Name) VALUES (@p0)", user);
			// Inherited, then denied, then granted.
			Assert.Equal(2, Assign(1, user, category, 2, "btnOk"));
			// The tests expect image index 2 for inherited, 1 for granted and 0 for not granted.
			// Two double-clicks from inherited (2) passed denied and left granted, so the row is
			// listed as 1.
			Assert.Equal(1, Assign(1, user, category, 1, "btnCancel"));
			Assert.True(SecurityContext.Login(user, ""));
			Assert.True(SecurityContext.CurrentUser.Permissions[permission, false].Authorized);
		}

		[Fact]
		public void AGroupIsGrantedAPermission()
		{
			string category, permission = NewPermission(out category), role = UI.NewName();
			UI.Sql("INSERT INTO Roles (Name, Caption) VALUES (@p0, @p0)", role);
			// Index 1 is the root's users group, 2 its groups group. A group starts at 0 and one
			// double-click grants it.
			Assert.Equal(0, Assign(2, role, category, 1, "btnOk"));
			Assert.Equal(1, Assign(2, role, category, 0, "btnCancel"));
			Assert.Equal(true, UI.Sql("SELECT IsGranted FROM RolePermissions rp JOIN Permissions p ON p.ID = rp.PermissionID WHERE p.Name = @p0", permission));
		}

		[Fact]
		public void ARowToggledBackToItsLoadedStateIsNotSaved()
		{
			string category, permission = NewPermission(out category), user = UI.NewName();
			UI.Sql("INSERT INTO Users (Name) VALUES (@p0)", user);
			// Three double-clicks from inherited come back to the loaded state, so nothing is
			// written and no UserPermissions row may exist.
			Assign(1, user, category, 3, "btnOk");
			Assert.Null(UI.Sql("SELECT 1 FROM UserPermissions up JOIN Permissions p ON p.ID = up.PermissionID WHERE p.Name = @p0", permission));
		}

		/// <summary>Starts the program as the user; returns the type of the first window it shows.</summary>
		static Type Start(string user)
		{
			Type shown = null;
			try
			{
				UI.Run(() => Program.Main(new[] { user }), form =>
				{
					shown = form.GetType();
					// MainForm means the login passed and entry was allowed; any other window is
					// the refusal and is answered with OK.
					if (form is MainForm)
						form.Close();
					else
						form.DialogResult = DialogResult.OK;
				});
			}
			catch (ObjectDisposedException)
			{
				// Under Mono, Application.Run shows the window that MainForm_Load's refusal closed; DoEvents
				// takes the quit message that Application.Exit left for it.
				Application.DoEvents();
			}
			Assert.NotNull(shown);
			return shown;
		}

		[Fact]
		public void AnInheritingUserEntersOnlyThroughAGroupThatGrantsEntry()
		{
			string user = UI.NewName(), role = UI.NewName();
			object userID = UI.Sql("INSERT INTO Users (Name) VALUES (@p0) RETURNING ID", user);
			UI.Sql("WITH r AS (INSERT INTO Roles (Name, Caption) VALUES (@p0, @p0) RETURNING ID) INSERT INTO RolePermissions"
				+ " SELECT r.ID, p.ID, true FROM r, Permissions p WHERE p.Name = 'SYS_ENTRY_SECURITY'", role);
			// The role grants entry, but the user is not yet in it, so the inherited check finds
			// no granting group.
			Assert.NotEqual(typeof(MainForm), Start(user));

			using (MainForm form = UI.Main())
			{
				TreeNode group = UI.Group(form, 1);
				UI.Click(form, UI.Node(group.Nodes, user));
				UI.Run(() => UI.Call(form, "mnuEdit_Click", form, EventArgs.Empty), dialog =>
				{
					CheckedListBox roles = UI.Get<CheckedListBox>(dialog, "clbRoles");
					roles.SetItemChecked(roles.Items.IndexOf(role), true);
					UI.Get<Button>(dialog, "btnOk").PerformClick();
				});
			}
			Assert.Equal(typeof(MainForm), Start(user));

			// The user's own denial outweighs the group's grant.
			UI.Sql("INSERT INTO UserPermissions SELECT @p0, ID, false, false FROM Permissions WHERE Name = 'SYS_ENTRY_SECURITY'", userID);
			Assert.NotEqual(typeof(MainForm), Start(user));
		}
	}
}
