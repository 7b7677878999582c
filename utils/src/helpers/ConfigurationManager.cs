/*
 * Holds the application's configuration as static state shared by the whole process. Initialize
 * finds the install folder through the registry helpers and loads the XML config into a table that
 * maps each key to a list of strings. It can then open a console and, for the full app, load
 * plugins and prepare the per-user data folder. GetString, GetArray, GetImage and the icon helpers
 * all read that table and build file paths relative to the resources folder, so they return empty
 * or null results until Initialize has run. Destroy frees the console and clears the table and the
 * icon caches.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using utils.controls;
using utils.helpers;
using utils.plugins;

namespace utils.helpers
{
	/// <summary>
	/// Summary description for UIConfig.
	/// </summary>
	public abstract class ConfigurationManager
	{
		/// <summary>
		/// Initialize sets this to "&lt;install dir&gt;/Leaf/bin", and every image path is built
		/// relative to it.
		/// </summary>
		private static string RESOURCES_PATH = string.Empty ;
		private static string MYDOCUMENTS_PATH = string.Empty ;
		private static string APP_DATA_PATH = string.Empty;
		private static string _LastChVersion = string.Empty ;

		public static string AppName
		{
			get { return APP_NAME; }
		}

		public static string AppNameExt
		{
			get { return  string.Format("{0}.exe", APP_NAME) ; }
		}


		public static string LastCheckedVersion
		{
			get{ return _LastChVersion; }
			set { _LastChVersion=value; } 
		}

		
		
		private const string NOLOAD_CONFIG = "Impossible to load a 'UIConfig.xml' config file." ;
		private const string APP_NAME= "Leaf" ;
		private const string DEFAULT_PATHTOCONFIG = "UIConfig.xml"; 
		

		private static string fbPrefix = "fb_";

		/// <summary>
		/// Maps each config key to an ArrayList of strings and stays null until Initialize loads
		/// the config file.
		/// </summary>
		private static Hashtable properties = null ;
		private static ArrayList p2pSettings = null;

		/// <summary>
		/// Caches keyed by system icon index, one for each size, so each icon handle is extracted
		/// only once.
		/// </summary>
		private static Hashtable _smallIcons = new Hashtable();
		private static Hashtable _largeIcons = new Hashtable();

		private static UserSettings userSettings = null;
		private static ConstraintContainer constraintContainer = null;

		/// <summary>
		/// Owner window for the message boxes shown during Initialize and during folder setup.
		/// </summary>
		private static Form mainWin = null;

		public static ConstraintContainer Constraint
		{
			get { return constraintContainer; }
		}

		
		public static UserSettings UserSettings
		{
			get { return userSettings; }
		}

		
		public static string DefaultPath
		{
			get { return RESOURCES_PATH; }
		}
		
		public static string ApplicationData
		{
			get { return APP_DATA_PATH; }
		}

		public static string MyDocuments
		{
			get { return MYDOCUMENTS_PATH; }
		}

		public static bool EnableConsole
		{
			get{ 
				// Reads the config table on every access, so it is false before Initialize or when
				// the key is missing.
				if(GetString("ENABLE_CONSOLE_WINDOW")=="1") 
					return true;
				else
					return false;
			}
		}


		public static System.Collections.ArrayList P2PSettings
		{
			get{ return p2pSettings; }
		}
		
		public static string DefaultFBNetworkName
		{
			get{return "Facebook friends"; }
		}

		/// <summary>
		/// Create an ID with the FB prefix 
		/// </summary>
		public static string GetLeafUserId(string fbuserId)
		{
			// For example, "123" becomes "fb_123".
			return string.Format("{0}{1}", fbPrefix, fbuserId);
		}

		/// <summary>
		/// Compare between the original userid with a leaf userId 
		/// To verify that it is the same user 
		/// </summary>
		public static bool CompareUserId(string fbuserId, string leafuserId)
		{
			// Replace removes every occurrence of the prefix, not only a leading one, so "fb_123"
			// matches "123".
			return (leafuserId.Replace( fbPrefix, "") == fbuserId);
		}

		/// <summary>
		/// Return the useid without the prefix 
		/// </summary>
		public static string GetFBUserId(string leafuserId)
		{
			return leafuserId.Replace( fbPrefix , "");
		}

		/// <summary>
		/// Some 'Member' displayname are retreived from resource file 
		/// eg : RName_NoMembers, FName_defname, LName_defname 
		/// We need to create such a name at persoet it 
		/// </summary>
		public static string[] SpliteName(string name, string userId)
		{
			// A null name throws inside the try, and the method falls back to the generated
			// "FName_"/"LName_" pair.
			try
			{
				// we are useing ';' as the separator char
				string[] parts = name.Split(';');		
				if(parts.Length==0)
				{
					return new string[] {
											string.Format("FName_{0}", userId), 
											string.Format("LName_{0}", userId)  
										};
				}
				else if(parts.Length==1)
				{
					return new string[] {
											parts[0] ,
											string.Format("LName_{0}", userId) 
										};
				}
				else
				{
					// For example, "Ann;Lee;Jr" gives parts[1] = "LeeJr" with no separator, and
					// the returned array still holds all three entries.
					if(parts.Length>2)
					{
						for(int i=2; i<parts.Length; i++)
							parts[1] += parts[i]; 
					}
					return parts;
				}
			}
			catch(Exception)
			{
				return new string[] {
										string.Format("FName_{0}", userId), 
										string.Format("LName_{0}", userId)  
									};
			}
		}
		
		private static void CreateDefaultLeafFolders()
		{
			// If "<ApplicationData>/Leaf" is missing but "Leaf 2006" exists, the old folder is
			// moved into place; if neither exists, a new one is created; if the folder already
			// exists, nothing changes.
			APP_DATA_PATH= 
				string.Format(  "{0}/{1}", 
								Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), 
								APP_NAME);

			//old leaf versione
			string oldleafpath = 
				string.Format(  "{0}/{1}", 
								Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), 
								"Leaf 2006");


			try
			{
				if(!Directory.Exists(APP_DATA_PATH) && 
					!Directory.Exists(oldleafpath) )
				{
					Directory.CreateDirectory(APP_DATA_PATH); 
				}
				else if(!Directory.Exists(APP_DATA_PATH) && 
					Directory.Exists(oldleafpath))
				{
					Directory.Move(oldleafpath, APP_DATA_PATH);
				}
			}
			catch(Exception ex)
			{
				// Failures are reported but not rethrown, so Initialize still succeeds and
				// MYDOCUMENTS_PATH is still set.
				MessageForm.Show(	mainWin, 
					GetString("ACCESS_DENIED_TO_FOLDER", ex.Message, oldleafpath, APP_DATA_PATH),  
					GetString("DEFAULT_CAPTION"), 
					TypeIcon.WARNING);
			}

			//update the path 
			MYDOCUMENTS_PATH = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			
		}

		public static void ToConsole(string format, params string[] arg)
		{
			if(EnableConsole)
				Console.WriteLine(format, arg);
		}

		public static bool Initialize(Form mainForm, bool useAddApp)
		{
			try
			{
				mainWin = mainForm;

				// The registry step runs first because RESOURCES_PATH is built from the install
				// directory it provides.
				if(!LeafRegistryManager.InitializeRegistry())
					return false;
				
				userSettings = new UserSettings();
				constraintContainer =  new ConstraintContainer();
				
				RESOURCES_PATH = 
					string.Format(  
					"{0}/{1}/bin", 
					LeafRegistryHelper.InstallDir,
					APP_NAME);   


				properties = ConfigFileReader.XMLDeserializeConfig(
					string.Format(  
					"{0}/{1}",
					RESOURCES_PATH,
					DEFAULT_PATHTOCONFIG));

				// This check has to come after the config load, since GetString reads the table
				// loaded just above.
				if(GetString("ENABLE_CONSOLE_WINDOW").Equals("1")) 
					Win32API.AllocConsoleHelper();

				// Plugins and the data folder are set up only for the full application; otherwise
				// only the config is loaded.
				if(useAddApp)
				{
					//load all plugins 
					PluginManager.Initialize();
					CreateDefaultLeafFolders();
				}

			}
			catch(Exception)
			{
				// Any exception makes Initialize return false, but the error box appears only when
				// useAddApp is true.
				if(useAddApp)
					MessageForm.Show(mainWin, NOLOAD_CONFIG , APP_NAME, TypeIcon.ERROR);
				return false;
			}
			return true;	
		}

		public static void Destroy(bool useAddApp)
		{
			// This check has to run before properties.Clear, because afterwards GetString returns
			// empty and the console would not be freed.
			if(GetString("ENABLE_CONSOLE_WINDOW").Equals("1")) 
				Win32API.FreeConsoleHelper();
			
			if(properties != null) 
				properties.Clear();
			_smallIcons.Clear();
			_largeIcons.Clear();
		}


		public static string GetString(string key)
		{

			string res = string.Empty;
			try{
				// For a missing key the indexer returns null, so the indexing throws and the
				// exception is swallowed; callers get an empty string for a missing key, an empty
				// list, or a call made before Initialize.
				res = (string)((ArrayList)properties[key])[0];
			}catch(Exception){}

			return res;
		}

		public static string GetString(string key, params object[] args)
		{
			string res = string.Empty;
			try{
				// The stored value is used as a composite format string, so a bad format or too
				// few args also gives an empty string.
				res = string.Format((string)((ArrayList)properties[key])[0], args);
			}catch(Exception){}

			return res;
		}

		
		public static ArrayList GetArray(string key)
		{
			ArrayList res = null;
			try{
				// Unlike GetString, this returns null for a missing key.
				res = (ArrayList)properties[key];

			}catch(Exception){}

			return res;
		}



		public static System.Drawing.Bitmap GetImage(string key)
		{
			string filename = string.Empty;
			Bitmap buffer = null;

			try
			{
				if(!GetString(key).Equals(string.Empty))
				{
					filename = string.Format("{0}/{1}", RESOURCES_PATH, GetString(key));
					// The "as" cast gives null when the file loads as an image that is not a
					// bitmap; load errors also leave null.
					buffer =  Image.FromFile(filename) as Bitmap;

				}
			}
			catch(Exception)
			{}

			return buffer; 
		}
		
		public static ArrayList GetArrayImage(string key)
		{
			
			string filename = string.Empty;
			ArrayList result = new ArrayList();

			ArrayList files = GetArray(key);

			foreach ( string f in files)
			{

				try
				{

					filename = string.Format("{0}/{1}", RESOURCES_PATH, f);
					// Files that fail to load are skipped, so the result can be shorter than the
					// key's list.
					result.Add(Image.FromFile(filename) as Bitmap);

				}
				catch(Exception)
				{}
			}
			
			return result; 
		}


		public static Icon GetSystemIcon(int index, bool largeIcon)
		{
			if(largeIcon)
			{

				if(!_largeIcons.ContainsKey(index))
				{
					IntPtr[] iconsPtr =new IntPtr[1];

					// Only one of the two output arrays is passed, so a single icon of the
					// requested size is extracted at index.
					Win32API.ExtractIconExHelper(
						index,
						largeIcon ? iconsPtr : null,
						largeIcon ? null : iconsPtr,
						1);


					// A zero handle is not cached; the Hashtable indexer then returns null, and
					// the next call tries the extraction again.
					if(iconsPtr[0].ToInt32() != 0)
						_largeIcons.Add(index, 
							Icon.FromHandle(iconsPtr[0]));


				}
				return (Icon)_largeIcons[index];
			}
			else
			{
				if(!_smallIcons.ContainsKey(index
					))
				{
					IntPtr[] iconsPtr =new IntPtr[1];
					Win32API.ExtractIconExHelper(
						index,
						largeIcon ? iconsPtr : null,
						largeIcon ? null : iconsPtr,
						1);

					if(iconsPtr[0].ToInt32() != 0)
						_smallIcons.Add(index, 
							Icon.FromHandle(iconsPtr[0]));

				}
				return (Icon)_smallIcons[index];
			}
		}


	

		public static Icon GetIconNewSize(string key, 
			int newwidth,
			int newhight)
		{
			string filename = string.Empty;
			Icon buffer = null;


			try
			{
				if(!GetString(key).Equals(string.Empty))
				{

					filename = string.Format("{0}/{1}", RESOURCES_PATH, GetString(key));
					
					// The source image and the resized bitmap are both disposed after the icon
					// handle is taken from the scaled bitmap.
					using(Image oldimg = Image.FromFile(filename))
					using( Bitmap newimage = new Bitmap(oldimg, newwidth, newhight))
					{
						buffer = Icon.FromHandle(newimage.GetHicon());
					}

				}

			}
			catch(Exception)
			{}

			return buffer ; 
		}
	}



	#region Config file Const declarations. Use to maintain mapped names and keys
	
	/// <summary>
	/// insert here all the plugins ID 
	/// </summary>
	public abstract class PLUGINID
	{
		public static string IM
		{
			get{ return "IM_PLUGIN";}
		}
	}


	public abstract class DEFAULTSHARENAME
	{
		public static string XBox
		{
			get { return "Xbox_BrileTroworks"; }
		}

		public static string VPN 
		{
			get {return "VPN_BrileTroworks"; }
		}
	}

	/// <summary>
	/// Default ID when no memeber is present in the 
	/// DB; specially for EFT/XBox/WMEDIA 
	/// </summary>
	public abstract class DEFAULTID
	{
		public static string DefMember
		{
			get{ return "NoMembers"; }
		}

		public static string File
		{
			get{return "File"; }
		}

		public static string XBox
		{
			get{return "XBox"; }
		}

		
		public static string WMedia
		{
			get{return "WMedia"; }
		}


	}


	#endregion
}
