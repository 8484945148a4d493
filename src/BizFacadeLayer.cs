using System.Data;
using FENLEREN.Data;
using FENLEREN.Infra.Tiers.Interfaces;
using FENLEREN.Security.Data;
using FENLEREN.Security.Data.Base;

namespace FENLEREN.Security.BizFacadeLayer
{
	public enum PermissionType
	{
		UserPermission,
		RolePermission
	}

	/// <summary>The facade that each table's facade shares: it reads and writes rows of T.</summary>
	public class BizFacadeLayerBase<T> : IBusinessFacadeLayerBase where T : DataTableBase, new()
	{
		/// <summary>The table or sub-query that the rows are read from.</summary>
		protected virtual string Source
		{
			get { return new T().TableName; }
		}

		public DataRowBase GetByID(Identity id)
		{
			DataTableBase table = GetByCriteria(id.ToCriteria());
			return table.Rows.Count > 0 ? (DataRowBase) table.Rows[0] : null;
		}

		public DataTableBase GetAll()
		{
			return GetByCriteria(null);
		}

		public DataTableBase GetByCriteria(Criteria criteria)
		{
			return DataAccess.Select(new T(), Source, criteria);
		}

		public int Delete(DataRow row)
		{
			return DataAccess.Delete(row);
		}

		/// <summary>
		/// Inserts the added rows, reading their new keys back into them, updates the modified
		/// ones and deletes the deleted ones, in every table of the set.
		/// </summary>
		public virtual void UpdateBatch(DataSet dataSet)
		{
			foreach (DataTable table in dataSet.Tables)
			{
				foreach (DataRow row in table.Rows)
					switch (row.RowState)
					{
						case DataRowState.Added:
							DataAccess.Insert(row);
							break;
						case DataRowState.Modified:
							DataAccess.Update(row);
							break;
						case DataRowState.Deleted:
							DataAccess.Delete(row);
							break;
					}
				table.AcceptChanges();
			}
		}

		/// <summary>
		/// Runs the statement for each modified row of the set's first table, with the values of
		/// the given columns as @p0, @p1, ...
		/// </summary>
		protected void WriteModified(DataSet dataSet, string sql, params DataColumn[] columns)
		{
			foreach (DataRow row in dataSet.Tables[0].Rows)
				if (row.RowState == DataRowState.Modified)
				{
					object[] values = new object[columns.Length];
					for (int i = 0; i < columns.Length; i++)
						values[i] = row[columns[i].ColumnName];
					DataAccess.Query(sql, values);
				}
			dataSet.AcceptChanges();
		}
	}

	public class CategoryBFL : BizFacadeLayerBase<CategoryTableBase>
	{
	}

	public class PermissionBFL : BizFacadeLayerBase<PermissionTableBase>
	{
	}

	public class RoleBFL : BizFacadeLayerBase<RoleTableBase>
	{
	}

	public class UserRoleBFL : BizFacadeLayerBase<UserRoleTableBase>
	{
	}

	public class UserBFL : BizFacadeLayerBase<UserTableBase>
	{
		public void ChangePassword(Identity userID, string password)
		{
			DataRowBase row = GetByID(userID);
			row[UserTableBase.Password.ColumnName] = password;
			DataAccess.Update(row);
		}
	}

	/// <summary>
	/// Each user's state for every permission: the user's own row where there is one, else
	/// inherited and not granted.
	/// </summary>
	public class UserPermissionBFL : BizFacadeLayerBase<UserPermissionTable>
	{
		protected override string Source
		{
			get
			{
				return "(SELECT u.ID AS UserID, p.ID AS PermissionID, p.CategoryID, p.Caption,"
					+ " coalesce(up.IsGranted, false) AS IsGranted, coalesce(up.IsInherited, true) AS IsInherited"
					+ " FROM Users u CROSS JOIN Permissions p"
					+ " LEFT JOIN UserPermissions up ON up.UserID = u.ID AND up.PermissionID = p.ID) v";
			}
		}

		/// <summary>Writes each modified row into the user's permission row, inserting it where there is none.</summary>
		public override void UpdateBatch(DataSet dataSet)
		{
			WriteModified(dataSet, "INSERT INTO UserPermissions (UserID, PermissionID, IsGranted, IsInherited)"
				+ " VALUES (@p0, @p1, @p2, @p3) ON CONFLICT (UserID, PermissionID) DO UPDATE SET IsGranted = @p2, IsInherited = @p3",
				UserPermissionTableBase.UserID, UserPermissionTableBase.PermissionID,
				UserPermissionTableBase.IsGranted, UserPermissionTableBase.IsInherited);
		}
	}

	/// <summary>Each group's state for every permission: its own row where there is one, else not granted.</summary>
	public class RolePermissionBFL : BizFacadeLayerBase<RolePermissionTable>
	{
		protected override string Source
		{
			get
			{
				return "(SELECT r.ID AS RoleID, p.ID AS PermissionID, p.CategoryID, p.Caption AS PermissionCaption,"
					+ " coalesce(rp.IsGranted, false) AS IsGranted FROM Roles r CROSS JOIN Permissions p"
					+ " LEFT JOIN RolePermissions rp ON rp.RoleID = r.ID AND rp.PermissionID = p.ID) v";
			}
		}

		/// <summary>Writes each modified row into the group's permission row, inserting it where there is none.</summary>
		public override void UpdateBatch(DataSet dataSet)
		{
			WriteModified(dataSet, "INSERT INTO RolePermissions (RoleID, PermissionID, IsGranted) VALUES (@p0, @p1, @p2)"
				+ " ON CONFLICT (RoleID, PermissionID) DO UPDATE SET IsGranted = @p2",
				RolePermissionTableBase.RoleID, RolePermissionTableBase.PermissionID, RolePermissionTableBase.IsGranted);
		}
	}
}
