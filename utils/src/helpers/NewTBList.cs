/*
 * Lists field names and their type names for two fixed keys, FBGames and FBNetworks, each kept as
 * a pair of parallel arrays.
 */
using System.Collections;

namespace utils.helpers
{	
	public class NewTBList
	{
		public const string NewTBName1 = "FBGames";
		public const string NewTBName2 = "FBNetworks";

		private Hashtable fields = new Hashtable();

		public NewTBList()
		{			
			this.fields[NewTBName1] = new FieldContayner(new string[] {"User_ID","Game_Name","Description"},new string[] {"CHAR","CHAR","MEMO"});			
			this.fields[NewTBName2] = new FieldContayner(new string[] {"User_ID","Network_ID"},new string[] {"CHAR","CHAR"});			
		}
		public FieldContayner this[string idx]
		{
			// An unknown name returns null, since Hashtable yields null for a missing key.
			get { return (FieldContayner)fields[idx]; }
		}
	}

	public class FieldContayner
	{
		private	string[] fieldsName;
		private string[] fieldsType;
		public FieldContayner(string[] fieldsName, string[] fieldsType)
		{
			this.fieldsName = fieldsName;
			this.fieldsType = fieldsType;
		}
		public int Lenght
		{
			get 
			{ 
				if(fieldsName != null)
					return fieldsName.Length; 
				else
					return 0;
			}
		}

		public string[] this[int idx]
		{
			// Returns a new two-element array of name and type, so editing it does not change the
			// container.
			get { return new string[2]{fieldsName[idx],fieldsType[idx]};}
			set 
			{
				fieldsName[idx] = value[0];
				// A one-element value changes only the name and leaves the type as it was.
				if(value.Length>1)
					fieldsType[idx] = value[1];
			}
		}
	}
}
