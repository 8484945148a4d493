// Stand-in for the maker's security framework FENLEREN.Infra.Common.Security, which this
// repository lacks and no registry serves: the login and the current user's permissions, read
// from the database's Users, UserRoles, Permissions, UserPermissions and RolePermissions.
using System.Data;
using FENLEREN.Data;

namespace FENLEREN.Infra.Common.Security
{
	public class SecurityContext
	{
		public static SecurityUser CurrentUser;

		/// <summary>Logs in an active user whose name and password match; false otherwise.</summary>
		public static bool Login(string userName, string password)
		{
			DataTable users = DataAccess.Query("SELECT ID, Name, FirstName, LastName FROM Users"
				+ " WHERE Name = @p0 AND Password = @p1 AND IsActive", userName, password);
			CurrentUser = users.Rows.Count == 1 ? new SecurityUser(users.Rows[0]) : null;
			return CurrentUser != null;
		}
	}

	public class SecurityUser
	{
		public string UserName;
		public string FirstName;
		public string LastName;
		public PermissionCollection Permissions;

		public SecurityUser(DataRow row)
		{
			UserName = row["Name"].ToString();
			FirstName = row["FirstName"].ToString();
			LastName = row["LastName"].ToString();
			Permissions = new PermissionCollection((long) row["ID"]);
		}
	}

	public class Permission
	{
		public bool Authorized;
	}

	public class PermissionCollection
	{
		long _UserID;

		public PermissionCollection(long userID)
		{
			_UserID = userID;
		}

		/// <summary>
		/// The user's own grant where it is not inherited; where it is inherited or unset, and
		/// inherited grants count, whether any of the user's groups grants the permission.
		/// </summary>
		public Permission this[string name, bool inherited]
		{
			get
			{
				DataTable result = DataAccess.Query("SELECT CASE WHEN NOT up.IsInherited THEN up.IsGranted"
					+ " ELSE @p2 AND EXISTS (SELECT 1 FROM UserRoles ur JOIN RolePermissions rp ON rp.RoleID = ur.RoleID"
					+ " WHERE ur.UserID = @p0 AND rp.PermissionID = p.ID AND rp.IsGranted) END"
					+ " FROM Permissions p LEFT JOIN UserPermissions up ON up.PermissionID = p.ID AND up.UserID = @p0"
					+ " WHERE p.Name = @p1", _UserID, name, inherited);
				Permission permission = new Permission();
				permission.Authorized = result.Rows.Count > 0 && (bool) result.Rows[0][0];
				return permission;
			}
		}
	}
}
