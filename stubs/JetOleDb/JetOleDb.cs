// Stand-in for the Jet OLE DB provider behind utils.helpers.DBConnection (hstorage.lfn): the same
// class and member names as System.Data.OleDb, handed on to SQLite through Mono.Data.Sqlite. The
// Access dialect the given SQL uses (DELETE cols FROM, SET Table.col, CBool(?), True/False) is
// rewritten for SQLite; positional ? parameters are bound unnamed, in order.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace JetOleDb
{
	public sealed class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
	}

	public class OleDbConnection : IDisposable
	{
		private SqliteConnection conn;

		/// <summary>
		/// Only the Data Source part of the Jet connection string is used.
		/// </summary>
		public OleDbConnection(string connectionString)
		{
			Match m = Regex.Match(connectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase);
			conn = new SqliteConnection("Data Source=" + m.Groups[1].Value + ";Version=3;FailIfMissing=True");
		}

		internal SqliteConnection Sqlite
		{
			get { return conn; }
		}

		public void Open()
		{
			conn.Open();
		}

		public void Close()
		{
			conn.Close();
		}

		public void Dispose()
		{
			conn.Dispose();
		}

		/// <summary>
		/// Tables: one row per table with TABLE_NAME, filtered by the TABLE_NAME restriction (index 2).
		/// </summary>
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			if (schema != OleDbSchemaGuid.Tables)
				throw new NotSupportedException("Only the Tables schema is available.");
			DataTable dt = new DataTable("Tables");
			dt.Columns.Add("TABLE_NAME", typeof(string));
			dt.Columns.Add("TABLE_TYPE", typeof(string));
			using (SqliteCommand cmd = new SqliteCommand("SELECT name FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%'", conn))
			using (IDataReader reader = cmd.ExecuteReader())
				while (reader.Read())
				{
					string name = reader.GetString(0);
					if (restrictions == null || restrictions.Length < 3 || restrictions[2] == null || (string)restrictions[2] == name)
						dt.Rows.Add(name, "TABLE");
				}
			return dt;
		}
	}

	public class OleDbParameterCollection
	{
		private SqliteCommand cmd;

		internal OleDbParameterCollection(SqliteCommand cmd)
		{
			this.cmd = cmd;
		}

		/// <summary>
		/// The name is not used: parameters are positional.
		/// </summary>
		public void AddWithValue(string name, object value)
		{
			SqliteParameter p = new SqliteParameter();
			p.Value = value;
			cmd.Parameters.Add(p);
		}
	}

	public class OleDbCommand : IDisposable
	{
		private SqliteCommand cmd;
		private OleDbParameterCollection parameters;
		private string text;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			cmd = new SqliteCommand(connection.Sqlite);
			parameters = new OleDbParameterCollection(cmd);
			CommandText = commandText;
		}

		public string CommandText
		{
			get { return text; }
			set
			{
				text = value;
				cmd.CommandText = ToSqlite(value);
			}
		}

		public OleDbParameterCollection Parameters
		{
			get { return parameters; }
		}

		internal SqliteCommand Sqlite
		{
			get { return cmd; }
		}

		public int ExecuteNonQuery()
		{
			return cmd.ExecuteNonQuery();
		}

		public object ExecuteScalar()
		{
			return cmd.ExecuteScalar();
		}

		public void Dispose()
		{
			cmd.Dispose();
		}

		/// <summary>
		/// Access SQL to SQLite: "DELETE a, b FROM T" to "DELETE FROM T", "SET T.col =" to "SET col =",
		/// CBool(x) to a 1/0 test of "True"/"-1"/"1", and the literals True/False to 1/0.
		/// </summary>
		public static string ToSqlite(string sql)
		{
			sql = Regex.Replace(sql, @"^\s*DELETE\s+.*?\s+FROM\s", "DELETE FROM ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			Match set = Regex.Match(sql, @"^\s*UPDATE\s+(\w+)\s+SET\s", RegexOptions.IgnoreCase);
			if (set.Success)
			{
				int where = sql.IndexOf(" WHERE ", StringComparison.OrdinalIgnoreCase);
				if (where < 0)
					where = sql.Length;
				string head = sql.Substring(0, where);
				head = Regex.Replace(head, @"(SET\s+|,\s*)" + set.Groups[1].Value + @"\.", "$1", RegexOptions.IgnoreCase);
				sql = head + sql.Substring(where);
			}
			sql = Regex.Replace(sql, @"CBool\(([^)]*)\)", "(lower($1) IN ('true','-1','1'))", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"=\s*True\b", "=1", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"=\s*False\b", "=0", RegexOptions.IgnoreCase);
			return sql;
		}
	}

	public class OleDbDataAdapter
	{
		private OleDbCommand selectCommand;

		public OleDbCommand SelectCommand
		{
			get { return selectCommand; }
			set { selectCommand = value; }
		}

		public int Fill(DataTable dataTable)
		{
			using (SqliteDataAdapter adapter = new SqliteDataAdapter(selectCommand.Sqlite))
				return adapter.Fill(dataTable);
		}
	}
}
