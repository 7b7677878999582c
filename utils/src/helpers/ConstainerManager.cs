using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;


namespace utils.helpers
{
	/// <summary>
	/// Manager in charge of container for user 
	/// </summary>
	public class UserSettings 
	{
		//identification
        public string Name = string.Empty; 
		public string Password = string.Empty;
        
		//fn,ln
		public string FirstName = string.Empty  ;
		public string LastName = string.Empty	;
		public string Email =	string.Empty    ;

		/// <summary>
		/// should be on the form 'EN' 
		/// </summary>
		public string LocalSettings = string.Empty ; 
	
		
		public string FullName  
		{
			get{ 
				return  string.Format("{0} {1}",FirstName ,LastName); }
		}
		
	}

	
	/// <summary>
	/// Contrainst for names , paswword ..
	/// </summary>
	public class ConstraintContainer
	{
		private const int MaxLengthName = 250;
		private const int MaxLengthPass = 20;
		private const int MinLengthPass = 6;

		#region property to exxpose and maintain and use by the application
		// use as a metaphone to verify email form 
		public string EmailPattern 
		{
			// Matches lower-case only, and the last domain label must be 2 to 4 letters.
			get { return @"^(?<name>[_a-z0-9-]+(\.[_a-z0-9-]+)*)@(?<domain>[a-z0-9-]+(\.[a-z0-9-]+)*(\.[a-z]{2,4}))$" ; }
		}

		public bool VerifyEmail(string email)
		{
			return Regex.Match(email, EmailPattern).Success; 
		}

		public string InvalidUserIdSymbols 
		{
			get{ return "\\/|,=*+[];:\"<>?%()-!@^~`#& "; }
		}

		/// <summary>
		/// Rejects any listed symbol, including space, and names longer than 250 characters; an
		/// empty name passes.
		/// </summary>
		public bool VerifyUserName(string userId)
		{

			char[] gsSpecialChars = InvalidUserIdSymbols.ToCharArray();
			if(userId.IndexOfAny(gsSpecialChars) != -1)
				return false;
			
			if(userId.Length > MaxLengthName )
				return false; 
		
			return true;
		}


		
		//\/|,=[];:"<>()
		public string InvalidPasswordSymbols 
		{
			get{ return "\\/|,=[];:\"<>()";}
		}

		/// <summary>
		/// Accepts 6 to 20 characters with none of the listed symbols.
		/// </summary>
		public bool VerifyPassword(string password)
		{

			char[] gsSpecialChars = InvalidPasswordSymbols.ToCharArray();
			
			if(password.IndexOfAny(gsSpecialChars) != -1)
				return false;
			
			if( (password.Length < MinLengthPass) || 
				(password.Length > MaxLengthPass ))
				return false; 
		
			return true;
		}

		// to be used to connect 
		//where template is the converted from of the UserId
		public string GetRemotePassword(string template)
		{
			// Example: template "abc" gives "!+fbabc_!".
			return string.Format("!+fb{0}_!", template);
		}
		#endregion
	}
}
