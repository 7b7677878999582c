/*
 * Plain holder for a user's id and first and last names.
 */
namespace DataModelBase.Beans
{
	/// <summary>
	/// Summary description for UserInfo.
	/// </summary>
	public class UserInfo
	{
		/// <summary>
		/// Fields start as empty strings, so a default-constructed instance holds no nulls.
		/// </summary>
		public string UserId = string.Empty;
		public string FName = string.Empty; 
		public string LName = string.Empty;

		public UserInfo()
		{		}
		public UserInfo( string userId, string fName, string lName)
		{
		   	UserId = userId;
		    FName = fName;
		    LName = lName;
		}	
	}
}
