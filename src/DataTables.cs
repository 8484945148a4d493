/*
 * Declares the schemas of the security tables: categories, permissions, users, groups, the
 * membership link and the per-user and per-group permission states. Each column is a static
 * DataColumn, so callers read names such as RoleTableBase.Caption.ColumnName without an instance.
 * Each constructor hands DataTableBase the table name, a count and its columns in order. The count
 * is 1 where a table begins with a single ID column and 2 where it begins with a pair of IDs.
 * UserPermissionTable and RolePermissionTable add nothing to their bases.
 */
using System.Data;
using FENLEREN.Data;

namespace FENLEREN.Security.Data.Base
{
	public class CategoryTableBase : DataTableBase
	{
		public static readonly DataColumn ID = new DataColumn("ID", typeof(long));
		/// <summary>
		/// Holds another category's ID; the tests insert a child category this way and expect it to
		/// stand beneath that parent in the tree.
		/// </summary>
		public static readonly DataColumn ParentID = new DataColumn("ParentID", typeof(long));
		public static readonly DataColumn Name = new DataColumn("Name", typeof(string));
		public static readonly DataColumn Caption = new DataColumn("Caption", typeof(string));

		public CategoryTableBase() : base("Categories", 1, ID, ParentID, Name, Caption)
		{
		}
	}

	public class PermissionTableBase : DataTableBase
	{
		public static readonly DataColumn ID = new DataColumn("ID", typeof(long));
		public static readonly DataColumn CategoryID = new DataColumn("CategoryID", typeof(long));
		public static readonly DataColumn Name = new DataColumn("Name", typeof(string));
		public static readonly DataColumn Caption = new DataColumn("Caption", typeof(string));

		public PermissionTableBase() : base("Permissions", 1, ID, CategoryID, Name, Caption)
		{
		}
	}

	public class UserTableBase : DataTableBase
	{
		public static readonly DataColumn ID = new DataColumn("ID", typeof(long));
		public static readonly DataColumn Name = new DataColumn("Name", typeof(string));
		public static readonly DataColumn FirstName = new DataColumn("FirstName", typeof(string));
		public static readonly DataColumn LastName = new DataColumn("LastName", typeof(string));
		public static readonly DataColumn Password = new DataColumn("Password", typeof(string));
		/// <summary>
		/// The tests show an inactive user refused at start and listed as غيرفعال.
		/// </summary>
		public static readonly DataColumn IsActive = new DataColumn("IsActive", typeof(bool));

		public UserTableBase() : base("Users", 1, ID, Name, FirstName, LastName, Password, IsActive)
		{
		}
	}

	public class RoleTableBase : DataTableBase
	{
		public static readonly DataColumn ID = new DataColumn("ID", typeof(long));
		public static readonly DataColumn Name = new DataColumn("Name", typeof(string));
		public static readonly DataColumn Caption = new DataColumn("Caption", typeof(string));

		public RoleTableBase() : base("Roles", 1, ID, Name, Caption)
		{
		}
	}

	/// <summary>A user's membership of a group.</summary>
	public class UserRoleTableBase : DataTableBase
	{
		public static readonly DataColumn UserID = new DataColumn("UserID", typeof(long));
		public static readonly DataColumn RoleID = new DataColumn("RoleID", typeof(long));

		/// <summary>
		/// Only the two IDs, one row per user and group pair, as UserForm adds and deletes them.
		/// </summary>
		public UserRoleTableBase() : base("UserRoles", 2, UserID, RoleID)
		{
		}
	}

	/// <summary>A user's state for each permission, with the permission's category and caption.</summary>
	public class UserPermissionTableBase : DataTableBase
	{
		public static readonly DataColumn UserID = new DataColumn("UserID", typeof(long));
		public static readonly DataColumn PermissionID = new DataColumn("PermissionID", typeof(long));
		public static readonly DataColumn CategoryID = new DataColumn("CategoryID", typeof(long));
		public static readonly DataColumn Caption = new DataColumn("Caption", typeof(string));
		public static readonly DataColumn IsGranted = new DataColumn("IsGranted", typeof(bool));
		public static readonly DataColumn IsInherited = new DataColumn("IsInherited", typeof(bool));

		public UserPermissionTableBase() : base("UserPermissions", 2, UserID, PermissionID, CategoryID, Caption, IsGranted, IsInherited)
		{
		}
	}

	/// <summary>A group's state for each permission, with the permission's category and caption.</summary>
	public class RolePermissionTableBase : DataTableBase
	{
		public static readonly DataColumn RoleID = new DataColumn("RoleID", typeof(long));
		public static readonly DataColumn PermissionID = new DataColumn("PermissionID", typeof(long));
		public static readonly DataColumn CategoryID = new DataColumn("CategoryID", typeof(long));
		/// <summary>
		/// Named PermissionCaption here, while the matching column of the user table is plain
		/// Caption, so callers must use each table's own field.
		/// </summary>
		public static readonly DataColumn PermissionCaption = new DataColumn("PermissionCaption", typeof(string));
		public static readonly DataColumn IsGranted = new DataColumn("IsGranted", typeof(bool));

		public RolePermissionTableBase() : base("RolePermissions", 2, RoleID, PermissionID, CategoryID, PermissionCaption, IsGranted)
		{
		}
	}
}

namespace FENLEREN.Security.Data
{
	using FENLEREN.Security.Data.Base;

	/// <summary>
	/// Empty subclasses in FENLEREN.Security.Data that take their columns and key count from the
	/// bases.
	/// </summary>
	public class UserPermissionTable : UserPermissionTableBase
	{
	}

	public class RolePermissionTable : RolePermissionTableBase
	{
	}
}
