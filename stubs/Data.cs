// Stand-in for the maker's data framework FENLEREN.Data, which this repository lacks and no
// registry serves: typed tables and rows, keys, criteria, and the PostgreSQL access (over Npgsql)
// that the facades share. The connection string is App.config's "Security".
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Npgsql;

namespace FENLEREN.Data
{
	/// <summary>
	/// A table whose rows are DataRowBase. It takes copies of the given column definitions; the
	/// first keyCount of them make its primary key, and a single key is numbered by the database.
	/// </summary>
	public class DataTableBase : DataTable
	{
		public DataTableBase()
		{
		}

		public DataTableBase(string tableName, int keyCount, params DataColumn[] columns) : base(tableName)
		{
			foreach (DataColumn column in columns)
				Columns.Add(column.ColumnName, column.DataType);
			DataColumn[] key = new DataColumn[keyCount];
			for (int i = 0; i < keyCount; i++)
				key[i] = Columns[i];
			PrimaryKey = key;
			if (keyCount == 1)
			{
				key[0].AutoIncrement = true;
				key[0].AutoIncrementSeed = -1;
				key[0].AutoIncrementStep = -1;
			}
		}

		protected override Type GetRowType()
		{
			return typeof(DataRowBase);
		}

		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return new DataRowBase(builder);
		}
	}

	public class DataRowBase : DataRow
	{
		protected internal DataRowBase(DataRowBuilder builder) : base(builder)
		{
		}

		/// <summary>A copy of this row in a table of its own.</summary>
		public DataRowBase GetFreeDataRow()
		{
			DataTable table = Table.Clone();
			table.ImportRow(this);
			return (DataRowBase) table.Rows[0];
		}
	}

	public class IdentityColumn
	{
		public string ColumnName;
		public object Value;
	}

	/// <summary>The key of a row: its column names and their values.</summary>
	public class Identity
	{
		public IdentityColumn[] Columns;

		public Identity(params DataColumn[] columns)
		{
			Columns = new IdentityColumn[columns.Length];
			for (int i = 0; i < columns.Length; i++)
			{
				Columns[i] = new IdentityColumn();
				Columns[i].ColumnName = columns[i].ColumnName;
			}
		}

		public static Identity DiscoverPrimaryKey(DataRow row)
		{
			Identity identity = new Identity(row.Table.PrimaryKey);
			for (int i = 0; i < identity.Columns.Length; i++)
				identity.Columns[i].Value = row[row.Table.PrimaryKey[i]];
			return identity;
		}

		public Criteria ToCriteria()
		{
			Criteria criteria = null;
			foreach (IdentityColumn column in Columns)
				criteria = Criteria.AndCriteria(criteria, Criteria.EqualCriteria(column.ColumnName, column.Value));
			return criteria;
		}
	}

	/// <summary>A condition on columns, written into a command as a WHERE clause with parameters.</summary>
	public class Criteria
	{
		Func<NpgsqlCommand, string> _Build;

		Criteria(Func<NpgsqlCommand, string> build)
		{
			_Build = build;
		}

		public static Criteria EqualCriteria(string columnName, object value)
		{
			return new Criteria(command => columnName + " = " + DataAccess.Parameter(command, value));
		}

		public static Criteria IsNullCriteria(string columnName)
		{
			return new Criteria(command => columnName + " IS NULL");
		}

		/// <summary>Both conditions; a null one is left out.</summary>
		public static Criteria AndCriteria(Criteria left, Criteria right)
		{
			if (left == null || right == null)
				return left ?? right;
			return new Criteria(command => "(" + left.ToSql(command) + " AND " + right.ToSql(command) + ")");
		}

		public string ToSql(NpgsqlCommand command)
		{
			return _Build(command);
		}
	}

	/// <summary>Reads and writes the rows of a DataTableBase in the table of the same name.</summary>
	public static class DataAccess
	{
		static NpgsqlConnection Open()
		{
			NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Security"].ConnectionString);
			connection.Open();
			return connection;
		}

		internal static string Parameter(NpgsqlCommand command, object value)
		{
			string name = "@p" + command.Parameters.Count;
			command.Parameters.AddWithValue(name, value);
			return name;
		}

		/// <summary>Runs a statement whose values are @p0, @p1, ... and returns its result rows.</summary>
		public static DataTable Query(string sql, params object[] values)
		{
			DataTable table = new DataTable();
			using (NpgsqlConnection connection = Open())
			using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
			{
				foreach (object value in values)
					Parameter(command, value);
				using (NpgsqlDataReader reader = command.ExecuteReader())
					table.Load(reader);
			}
			return table;
		}

		/// <summary>Runs an INSERT, UPDATE or DELETE and returns the rows it wrote.</summary>
		static DataTable Write(string sql, List<object> values)
		{
			return Query(sql + " RETURNING *", values.ToArray());
		}

		/// <summary>Fills the table with the rows of source (a table or a sub-query) that meet the criteria, in key order.</summary>
		public static DataTableBase Select(DataTableBase table, string source, Criteria criteria)
		{
			List<string> names = new List<string>(), keys = new List<string>();
			foreach (DataColumn column in table.Columns)
				names.Add(column.ColumnName);
			foreach (DataColumn column in table.PrimaryKey)
				keys.Add(column.ColumnName);
			using (NpgsqlConnection connection = Open())
			using (NpgsqlCommand command = new NpgsqlCommand("", connection))
			{
				command.CommandText = "SELECT " + string.Join(", ", names) + " FROM " + source
					+ (criteria == null ? "" : " WHERE " + criteria.ToSql(command)) + " ORDER BY " + string.Join(", ", keys);
				using (NpgsqlDataReader reader = command.ExecuteReader())
					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						reader.GetValues(values);
						table.Rows.Add(values);
					}
			}
			table.AcceptChanges();
			return table;
		}

		/// <summary>Inserts the row's set values and reads its new key back into it.</summary>
		public static void Insert(DataRow row)
		{
			List<string> names = new List<string>(), parameters = new List<string>();
			List<object> values = new List<object>();
			foreach (DataColumn column in row.Table.Columns)
				if (!column.AutoIncrement && row[column] != DBNull.Value)
				{
					names.Add(column.ColumnName);
					parameters.Add("@p" + values.Count);
					values.Add(row[column]);
				}
			DataTable result = Write("INSERT INTO " + row.Table.TableName + " (" + string.Join(", ", names)
				+ ") VALUES (" + string.Join(", ", parameters) + ")", values);
			foreach (DataColumn column in row.Table.PrimaryKey)
				row[column] = result.Rows[0][column.ColumnName];
		}

		/// <summary>Writes every column but the key, found by its key; returns the rows changed.</summary>
		public static int Update(DataRow row)
		{
			List<string> assignments = new List<string>();
			List<object> values = new List<object>();
			foreach (DataColumn column in row.Table.Columns)
				if (Array.IndexOf(row.Table.PrimaryKey, column) < 0)
				{
					assignments.Add(column.ColumnName + " = @p" + values.Count);
					values.Add(row[column]);
				}
			return Write("UPDATE " + row.Table.TableName + " SET " + string.Join(", ", assignments)
				+ KeyCondition(row, DataRowVersion.Current, values), values).Rows.Count;
		}

		/// <summary>Deletes the row, found by its key (as loaded, where it is marked deleted); returns the rows deleted.</summary>
		public static int Delete(DataRow row)
		{
			List<object> values = new List<object>();
			DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
			return Write("DELETE FROM " + row.Table.TableName + KeyCondition(row, version, values), values).Rows.Count;
		}

		static string KeyCondition(DataRow row, DataRowVersion version, List<object> values)
		{
			List<string> conditions = new List<string>();
			foreach (DataColumn column in row.Table.PrimaryKey)
			{
				conditions.Add(column.ColumnName + " = @p" + values.Count);
				values.Add(row[column, version]);
			}
			return " WHERE " + string.Join(" AND ", conditions);
		}
	}
}
