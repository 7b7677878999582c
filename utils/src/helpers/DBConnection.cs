/*
 * Keeps one shared OLE DB connection to a Jet database file in the application's default folder,
 * and stores and reads users, their passwords, chat messages, a per-partner history flag and
 * per-user game info. The first read of Instance runs the private constructor, which opens the
 * connection and creates the FBGames table when it is absent; every public method then builds a
 * positional-parameter command on that connection. Almost every method swallows its exceptions and
 * falls back to null, an empty value, false or doing nothing, so callers never see a database
 * error. IsBigDBSize keeps a static show-message state across calls.
 */
using System;
using System.Data;
using JetOleDb;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace utils.helpers
{
	public class DBConnection : IDisposable
	{
		// Singletone object;
		private static DBConnection dbConn = null;
		/// <summary>
		/// Static, so the None/Yes/No state that IsBigDBSize moves through is shared by all callers
		/// for the process lifetime.
		/// </summary>
		private static ShowMsg showMsg = ShowMsg.None;
		/// <summary>
		/// Supplies the column entries from which CreateNewTB builds the FBGames table.
		/// </summary>
		private static NewTBList tbList = new NewTBList();

		/// <summary>
		/// Opened in the constructor and left open until Dispose closes it; all commands run on
		/// this one connection.
		/// </summary>
		private OleDbConnection oledbconn = null;
								
		/// <summary>
		/// An exception from Open is not caught here, so it reaches Instance, which logs it and
		/// leaves the singleton null.
		/// </summary>
		private DBConnection()
		{
			string appPath = ConfigurationManager.DefaultPath;
			string dbPath = Path.Combine(appPath, "hstorage.lfn");
			string oledbConnectionString = "Data Source=" + dbPath + 
				";Mode=Share Deny None" +
				";Provider=Microsoft.Jet.OLEDB.4.0" +
				";Jet OLEDB:Database Password=YOUR_DB_PASSWORD" + 
				";Jet OLEDB:Engine Type=5;"; //Access 2000-2003

			oledbconn = new OleDbConnection(oledbConnectionString);
			oledbconn.Open();

			// Create a new Table is!
			CreateNewTB();
		}

		/// <summary>
		/// The finalizer only closes the connection by calling Dispose.
		/// </summary>
		~DBConnection()
		{ 
			Dispose(); 
		}

		// returns the singletone object
		public static DBConnection Instance
		{
			// Creation is lazy; because a failed construction leaves dbConn null, the next read of
			// Instance tries to open the database again.
			get
			{
				try
				{
					// check if created, useful in error creation call;
					if(dbConn == null)
						dbConn = new DBConnection();
					
					// return the singletone object
					return dbConn;
				}
				catch (System.Exception ex)
				{
					// After a failure execution falls through and returns dbConn, which is still
					// null, so callers must check the result.
					ConfigurationManager.ToConsole("Creation of OleDbConnection exception: {0}", ex.Message);
				}

				return dbConn;
			}
		}

		/// <summary>
		/// Returns true while the current user's message count is above DB_MAX_SIZE, and uses
		/// showWnd to ask for a warning only once per overrun: None moves to Yes with showWnd true,
		/// Yes moves to No with showWnd false, and in state No showWnd keeps the value the caller
		/// passed. A failed count reads as 0 in GetCountRows, which counts as under the limit.
		/// </summary>
		public bool IsBigDBSize(ref bool showWnd)
		{
			try
			{
				decimal dbSize = GetCountRows();
				if(dbSize > Convert.ToDecimal(ConfigurationManager.GetString("DB_MAX_SIZE")))
				{
					// Example with a limit of 100 and 150 rows on three calls in a row: showWnd is
					// true, then false, then left as passed, and all three calls return true.
					if(ShowMsg.None == showMsg)
					{
						showMsg = ShowMsg.Yes;
						showWnd = true;
					}
					else if(ShowMsg.Yes == showMsg)
					{
						showMsg = ShowMsg.No;
						showWnd = false;
					}

					// Size exceeded
					return true;
				}
				
				// Dropping below the limit resets the state, so the next overrun asks for the
				// warning again.
				showMsg = ShowMsg.None;
				showWnd = false;
				return false;
			}
			catch(System.Exception)
			{
				// Failures, including an unreadable DB_MAX_SIZE, report the size as fine and ask
				// for no warning.
				showWnd = false;
				return false;
			}
		}

		// ------------------------ private methods
		// adds a positional command parameter
		private static void AddParam(OleDbCommand cmd, object value)
		{
			// OLE DB binds "?" placeholders by position, so every caller must add parameters in
			// the same order as the placeholders appear in its SQL; a null value is sent as an
			// empty string.
			cmd.Parameters.AddWithValue("?", value == null ? string.Empty : value);
		}

		// the method returns rows count for current user
		private decimal GetCountRows()
		{
			// Counts the Messages rows whose User_ID equals the configured user name; if the query
			// fails it is run once more, and a second failure gives 0.
			OleDbCommand oledbCmd = null;
			string cmd_s = "SELECT Count(Messages.User_ID) FROM Messages WHERE (((Messages.User_ID)=?));";
			string userName = ConfigurationManager.UserSettings.Name;
			oledbCmd  = new OleDbCommand(cmd_s, oledbconn);
			AddParam(oledbCmd, userName);

			try
			{
				object ret = oledbCmd.ExecuteScalar();
				return Convert.ToDecimal(ret);
			}
			catch (System.Exception ex)
			{
				ConfigurationManager.ToConsole("OleDbCommand exception: {0}", ex.Message);

				try
				{
					object ret = oledbCmd.ExecuteScalar();
					return Convert.ToDecimal(ret);

				}
				catch (System.Exception e)
				{
					ConfigurationManager.ToConsole("OleDbCommand exception: {0}", e.Message);
					return 0;
				}
			}
		}

		// the metod creates a new Table Structure if is new DB
		// Added new table FBGames
		private void CreateNewTB()
		{
			try
			{
				// Table existence is checked through the schema table, so an existing FBGames is
				// never altered.
				if(!IsValideTbl("FBGames"))
				{
					string cmd_s = "CREATE TABLE FBGames (";
					// Joins the first two elements of each entry with a space and separates
					// entries with commas, e.g. two entries give "CREATE TABLE FBGames (a x, b y
					// );".
					for(int i = 0; i < tbList["FBGames"].Lenght; i ++)
						cmd_s +="" + tbList["FBGames"][i][0] + " " + 
							     tbList["FBGames"][i][1] + 
							     (( i + 1 < tbList["FBGames"].Lenght ) ? ", " : " ");
					cmd_s +=");";

					// Create new command and run;
					OleDbCommand ctbleCmd = new OleDbCommand(cmd_s, oledbconn);
					ctbleCmd.ExecuteNonQuery();
				}
			}
			catch (System.Exception ex)
			{
				// A failed CREATE is only logged, so GetGameInfo and SetGameInfo will then fail
				// quietly.
				ConfigurationManager.ToConsole("OleDbCommand exception: {0}", ex.Message);
			}
		}

		// Valideta the Table name exist
		private bool IsValideTbl(string tblName)
		{
			DataTable tbls = GetTables();
			// The name comparison is exact and case-sensitive.
			foreach(DataRow r in tbls.Rows) if((string)r["TABLE_NAME"] == tblName) return true;
			return false;
		}

		// Returns the DataTabe with Table info
		private DataTable GetTables()
		{
			// Restricting the fourth schema column to "TABLE" leaves out views and system tables.
			return oledbconn.GetOleDbSchemaTable(
				OleDbSchemaGuid.Tables, 
				new object[] { null, null, null, "TABLE"});
		}

		/// <summary>
		/// The inner join with Users drops messages whose User_ID has no Users row, which is why
		/// AddMessage inserts that row first; returns null on any failure instead of an empty
		/// table.
		/// </summary>
		public DataTable GetAllMessages(string ownerId, string partnerId)
		{
			try
			{
				string strSQL = "SELECT Messages.User_ID, Messages.Partner_ID, Messages.Messages, " +
					"Messages.Date, Messages.IsIncomming FROM Messages INNER JOIN " +
					"Users ON Messages.User_ID = Users.User_ID WHERE (((Messages.User_ID)=?" +
					") AND ((Messages.Partner_ID)=?" + "));";
				
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, ownerId);
				AddParam(oledbCmd, partnerId);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = oledbCmd;

				// The pre-typed table makes Fill convert Date to text and IsIncomming to bool.
				DataTable dt = CreateDataTable();
				adapter.Fill(dt);

				return dt;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Same query as GetAllMessages, limited to rows with IsIncomming true.
		/// </summary>
		public DataTable GetInMessages(string ownerId, string partnerId)
		{
			try
			{
				string strSQL = "SELECT Messages.User_ID, Messages.Partner_ID, Messages.Messages, " +
					"Messages.Date, Messages.IsIncomming FROM Messages INNER JOIN " +
					"Users ON Messages.User_ID = Users.User_ID WHERE (((Messages.User_ID)=?" +
					") AND ((Messages.Partner_ID)=?" + 
					") AND ((Messages.IsIncomming)=True));";
				
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, ownerId);
				AddParam(oledbCmd, partnerId);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = oledbCmd;

				DataTable dt = CreateDataTable();
				adapter.Fill(dt);

				return dt;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Same query as GetAllMessages, limited to rows with IsIncomming false.
		/// </summary>
		public DataTable GetOutMessages(string ownerId, string partnerId)
		{
			try
			{
				string strSQL = "SELECT Messages.User_ID, Messages.Partner_ID, Messages.Messages, " +
					"Messages.Date, Messages.IsIncomming FROM Messages INNER JOIN " +
					"Users ON Messages.User_ID = Users.User_ID WHERE (((Messages.User_ID)=?" +
					") AND ((Messages.Partner_ID)=?" + 
					") AND ((Messages.IsIncomming)=False));";
				
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, ownerId);
				AddParam(oledbCmd, partnerId);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = oledbCmd;

				DataTable dt = CreateDataTable();
				adapter.Fill(dt);

				return dt;
			}
			catch
			{
			}

			return null;
		}

		public void AddMessage(string ownerId, string partnerId, string message, DateTime date, bool IsIncomming)
		{
			// if'n not exist
			try
			{
				// When the user row already exists this insert fails and is ignored, and the
				// message insert below still runs.
				string strSQL = "INSERT INTO Users ( User_ID ) VALUES (?);";

				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, ownerId);
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
			}

			// Add the new messages
			try
			{
				string strSQL = "INSERT INTO Messages ( User_ID, Partner_ID, Messages, [Date], IsIncomming ) VALUES " +
					"(?, ?, ?, ?, CBool(?));";

				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, ownerId);
				AddParam(oledbCmd, partnerId);
				AddParam(oledbCmd, message);
				// The date is stored as text from DateTime.ToString, so it follows the current
				// culture, and RemoveMessage must pass a string in the same format to match it.
				AddParam(oledbCmd, date.ToString());
				// bool.ToString gives "True" or "False", which CBool converts back in the SQL.
				AddParam(oledbCmd, IsIncomming.ToString());
				oledbCmd.ExecuteNonQuery();
			}
			catch(System.Exception)
			{
			}
		}

		/// <summary>
		/// Deletes every message of the pair whose stored Date text equals date exactly.
		/// </summary>
		public void RemoveMessage(string ownerId, string partnerId, string date)
		{
			try
			{
				string strSQL = "DELETE Messages.User_ID, Messages.Partner_ID, Messages.Date FROM Messages WHERE " +
					"(((Messages.User_ID)=?) AND " +
					"((Messages.Partner_ID)=?) AND " +
					"((Messages.Date)=?));";

				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, ownerId);
				AddParam(oledbCmd, partnerId);
				AddParam(oledbCmd, date);
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Deletes every message between the owner and the partner in both directions.
		/// </summary>
		public void RemoveAllMessages(string ownerId, string partnerId)
		{
			try
			{
				string strSQL = "DELETE Messages.User_ID, Messages.Partner_ID FROM Messages WHERE " +
					"(((Messages.User_ID)=?) AND " +
					"((Messages.Partner_ID)=?));";

				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, ownerId);
				AddParam(oledbCmd, partnerId);
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Deletes only the incoming or only the outgoing messages of the pair.
		/// </summary>
		public void RemoveAllMessages(string ownerId, string partnerId, bool IsIncomming)
		{
			try
			{
				string strSQL = "DELETE Messages.User_ID, Messages.Partner_ID, Messages.IsIncomming FROM Messages WHERE " +
					"(((Messages.User_ID)=?) AND " +
					"((Messages.Partner_ID)=?) AND " + 
					"((Messages.IsIncomming)=CBool(?)));";

				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, ownerId);
				AddParam(oledbCmd, partnerId);
				AddParam(oledbCmd, IsIncomming.ToString());
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Insert-then-update gives upsert behaviour: the insert makes sure a History row exists
		/// (failing and being ignored if one is there) and the update then sets its flag.
		/// </summary>
		public void SetHistoryFlag(string partnerId, bool IsHistory)
		{
			// if'n not exist
			try
			{
				string strSQL = "INSERT INTO History ( Partner_ID ) VALUES (?);";
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, partnerId);
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
			}

			// Set the IsHistory Flag
			try
			{
				// The flag comes first here, so it is added before partnerId to match the
				// placeholder order.
				string strSQL = "UPDATE History SET History.IsHistory = CBool(?" + 
					") WHERE (((History.Partner_ID)=?" + 
					"));";

				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, IsHistory.ToString());
				AddParam(oledbCmd, partnerId);
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads the flag of the first matching History row; no row, a null flag or any error gives
		/// false.
		/// </summary>
		public bool GetHistoryFlag(string partnerId)
		{
			// Get the IsHistory Flag
			try
			{
				string strSQL = "SELECT History.Partner_ID, History.IsHistory FROM History WHERE (((History.Partner_ID)=?" + 
					"));";
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, partnerId);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = oledbCmd;

				DataTable dt = new DataTable("History");
				dt.Columns.Add("Partner_ID", typeof(string));
				dt.Columns.Add("IsHistory", typeof(bool));
				adapter.Fill(dt);

				// Rows[0] throws when nothing matched, and the catch turns that into false.
				return (bool)dt.Rows[0]["IsHistory"];
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the stored password of the first matching user, or an empty string when there is
		/// no such user, the value is null, or the query fails.
		/// </summary>
		public string GetPassword(string userId)
		{
			try
			{
				string strSQL = "SELECT Users.User_ID, Users.Password FROM Users WHERE (((Users.User_ID)=?));";
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, userId);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = oledbCmd;

				DataTable dt = new DataTable("Users");
				dt.Columns.Add("User_ID", typeof(string));
				dt.Columns.Add("Password", typeof(string));
				adapter.Fill(dt);

				return (string)dt.Rows[0]["Password"];
			}
			catch(Exception)
			{
			}

			return string.Empty;
		}

		/// <summary>
		/// Builds a User_ID to password map of every user; values go through ToString, so a null
		/// password becomes an empty string.
		/// </summary>
		public Hashtable GetUsers()
		{
			Hashtable uList = new Hashtable();

			try
			{
				string strSQL = "SELECT Users.User_ID, Users.Password FROM Users;";
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = oledbCmd;

				DataTable dt = new DataTable("Users");
				dt.Columns.Add("User_ID", typeof(string));
				dt.Columns.Add("Password", typeof(string));
				adapter.Fill(dt);

				// Hashtable.Add throws on a duplicate key, which ends the loop, and the catch then
				// returns the entries added so far.
				foreach(DataRow dr in dt.Rows)
					uList.Add(dr["User_ID"].ToString(), dr["Password"].ToString());

				return uList;
			}
			catch
			{
			}

			return uList;
		}

		/// <summary>
		/// Tries an insert and falls back to updating the password when the insert fails, for
		/// example because the user already exists.
		/// </summary>
		public void SetUser(string userId, string password)
		{
			try
			{
				string strSQL = "INSERT INTO Users ( User_ID, [Password] ) VALUES (?, ?);";

				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, userId);
				AddParam(oledbCmd, password);
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
				try
				{
					string strSQL = "UPDATE Users SET Users.[Password] = ? WHERE (((Users.User_ID)=?));";

					OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
					AddParam(oledbCmd, password);
					AddParam(oledbCmd, userId);
					oledbCmd.ExecuteNonQuery();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Messages are deleted before the user row; if the first delete throws, the user row is
		/// kept.
		/// </summary>
		public void RemoveUser(string userId)
		{
			try
			{
				//Delete all masages from the user
				string strSQL = "DELETE Messages.User_ID FROM Messages WHERE (((Messages.User_ID)=?));";
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, userId);
				oledbCmd.ExecuteNonQuery();

				// remove the user;
				strSQL = "DELETE Users.User_ID FROM Users WHERE (((Users.User_ID)=?));";
				// Reuses the command and its single userId parameter, which the second statement
				// also needs in the first position.
				oledbCmd.CommandText = strSQL;
				oledbCmd.ExecuteNonQuery();
				
			}
			catch
			{
			}
		}

		// get game info from database
		public string[] GetGameInfo(string userId)
		{
			// Gives an empty array when the user has no FBGames row, two trimmed strings from the
			// first row when one exists, and a two-element array of nulls on failure.
			try
			{
				ConfigurationManager.ToConsole("*** GetGameInfo( {0} ) ****", userId);

				string strSQL = "SELECT FBGames.User_ID, FBGames.Game_Name, FBGames.Description FROM FBGames " +
					"WHERE (((FBGames.User_ID)=?));";
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, userId);
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				adapter.SelectCommand = oledbCmd;

				DataTable dt = new DataTable("FBGames");
				dt.Columns.Add("Game_Name", typeof(string));
				dt.Columns.Add("Description", typeof(string));
				adapter.Fill(dt);

				if(dt.Rows.Count == 0) return new string [0];

				ConfigurationManager.ToConsole("*** GetGameInfo( {0} ) = '{1}, {2}' ****", userId, Convert.ToString(dt.Rows[0]["Game_Name"]), Convert.ToString(dt.Rows[0]["Description"]));

				string [] _ret = new string [2];
				// A database null becomes an empty string rather than null.
				_ret[0] = dt.Rows[0]["Game_Name"] != DBNull.Value ? ((string)dt.Rows[0]["Game_Name"]).Trim() : string.Empty;
				_ret[1] = dt.Rows[0]["Description"] != DBNull.Value ? ((string)dt.Rows[0]["Description"]).Trim() : string.Empty;
				return _ret;
			}
			catch
			{
			}

			return new string [2];
		}

		// insert game info ino database
		public void SetGameInfo(string userId, string gameName, string Description)
		{
			// Inserts a new FBGames row and falls back to updating the existing row for userId
			// when the insert fails.
			try
			{
				string strSQL = "INSERT INTO FBGames ( User_ID, Game_Name, Description ) VALUES (?, ?, ?);";

				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, userId);
				AddParam(oledbCmd, gameName);
				AddParam(oledbCmd, Description);
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
				try
				{
					string strSQL = "UPDATE FBGames SET FBGames.Game_Name = ?, FBGames.Description = " + 
									"?  WHERE (((FBGames.User_ID)=?));";

					OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
					// The update lists its values before the WHERE key, so userId is bound last.
					AddParam(oledbCmd, gameName);
					AddParam(oledbCmd, Description);
					AddParam(oledbCmd, userId);
					oledbCmd.ExecuteNonQuery();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Deletes every FBGames row for userId.
		/// </summary>
		public void RemoveGame(string userId)
		{
			try
			{
				//Delete game from user
				string strSQL = "DELETE FBGames.User_ID FROM FBGames WHERE (((FBGames.User_ID)=?));";
				OleDbCommand oledbCmd  = new OleDbCommand(strSQL, oledbconn);
				AddParam(oledbCmd, userId);
				oledbCmd.ExecuteNonQuery();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds the shape that the message queries fill; column names must match the selected
		/// field names for Fill to map them.
		/// </summary>
		private DataTable CreateDataTable()
		{
			DataTable dt = new DataTable("Messages");
			dt.Columns.Add("User_ID", typeof(string));
			dt.Columns.Add("Partner_ID", typeof(string));
			dt.Columns.Add("Messages", typeof(string));
			// Date is typed as string, so callers get the stored text, which RemoveMessage can
			// match exactly.
			dt.Columns.Add("Date", typeof(string));
			dt.Columns.Add("IsIncomming", typeof(bool));
			return dt;
		}

		// interface implemenetation
		public void Dispose()
		{
			// Errors while closing are ignored, so Dispose can be called more than once, including
			// from the finalizer.
			try
			{
				oledbconn.Close();
			}
			catch
			{
			}
		}
	}
}
