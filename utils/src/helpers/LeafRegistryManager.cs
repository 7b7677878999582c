/*
 * Reads, writes and deletes values under one application key in the local-machine or current-user
 * hive, or under the current user's Windows CurrentVersion key. LocationToKey maps a
 * RegistryLocation to an open key and GetSubKey opens or creates child keys. Every public method
 * opens the keys it needs and closes them in a finally block. The key in use is held in a static
 * field shared by all methods, so each call overwrites it.
 */
using Microsoft.Win32;

namespace utils.helpers
{	
	public abstract class LeafRegistryManager
	{
		private static RegistryKey key = null; 

		public static bool InitializeRegistry()
		{			
			RegistryKey key1 = null;
			RegistryKey key2 = null;
			try
			{
				key1 = LocationToKey(RegistryLocation.Machine, false);
				key2 = LocationToKey(RegistryLocation.User, false);
				// The user key is created if missing, but the machine key is only opened, so this
				// returns false when the machine key does not exist.
				return (key1!=null && key2!=null);
			}
			finally
			{
				if(key1!=null)
					key1.Close();
				if(key2!=null)
					key2.Close();
			}
		}
		public static string GetValue(RegistryLocation loc, string name)
		{
			try
			{
				key = LocationToKey(loc, false);				
				// A missing key or value gives null; a stored value that is not a string makes the
				// cast throw.
				return (string)(key == null ? null : key.GetValue(name));
			}
			finally
			{	
				if(key!=null)
					key.Close();
			}
		}
		public static string GetValue(RegistryLocation loc, string subKey, string name)
		{
			RegistryKey parent = null;
			try
			{
				parent = LocationToKey(loc, false);
				key = GetSubKey(parent,subKey,false);				
				return (string)(key == null ? null : key.GetValue(name));
			}
			finally
			{
				if(key!=null)
					key.Close();	
				if(parent!=null)
					parent.Close();
			}
		}
		public static string GetValue(RegistryLocation loc,string name, object defaultValue)
		{
			try
			{
				key = LocationToKey(loc, false);				
				// defaultValue is returned when the name is absent, and must itself be a string or
				// null to pass the cast.
				return (string)(key == null ? null : key.GetValue(name, defaultValue));
			}
			finally
			{	
				if(key!=null)
					key.Close();	
			}
		}

		public static void SetValue(RegistryLocation loc, string name, object value)
		{
			try
			{
				key = LocationToKey(loc, true);
				key.SetValue(name, value);
			}
			finally	
			{
				key.Close();	
			}
		}

		public static void SetValue(RegistryLocation loc, string subKey, string name, object value)
		{
			RegistryKey parent = null;
			try
			{
				parent = LocationToKey(loc, true);
				key = GetSubKey(parent,subKey,true);
				key.SetValue(name, value);
			}
			finally
			{
				key.Close();	
				if(parent!=null)
					parent.Close();
			}
		}


		public static void DeleteValue(RegistryLocation loc,string name)
		{
			try
			{
				key = LocationToKey(loc, true);				
				// Passing false means a missing value is ignored instead of raising an error.
				key.DeleteValue(name, false);
			}
			finally
			{
				key.Close();	
			}
		}	
		public static void DeleteValue(RegistryLocation loc, string subKey,string name)
		{
			RegistryKey parent = null;
			try
			{
				parent = LocationToKey(loc, true);
				key = GetSubKey(parent,subKey,false);				
				// A sub-key that does not exist holds no value to delete.
				if(key!=null)
					key.DeleteValue(name, false);
			}
			finally
			{
				if(key!=null)
					key.Close();	
				if(parent!=null)
					parent.Close();
			}
		}



		/// <summary>
		/// The machine key is opened writable only to write, as only an administrator may.
		/// </summary>
		private static RegistryKey LocationToKey(RegistryLocation loc, bool writable)
		{
			RegistryKey key=null;
			switch (loc)
			{
				case RegistryLocation.Machine:
					key = writable ? GetSubKey(Registry.LocalMachine,KEY_LEAFCLIENT,true) : Registry.LocalMachine.OpenSubKey(KEY_LEAFCLIENT);
					break;
				case RegistryLocation.User:					
					key = GetSubKey(Registry.CurrentUser,KEY_LEAFCLIENT,true);
					break;
				case RegistryLocation.WINCurVersion:
					key = GetSubKey(Registry.CurrentUser,KEY_WINCURVERSION,true);
					break;
				default:
					break;
			}
			return key;
		}

		private static RegistryKey GetSubKey(RegistryKey key, string subkey,bool create)
		{
			// An existing sub-key is always opened writable, even when the caller only reads.
			RegistryKey reg_key = key.OpenSubKey(subkey,true);
			if(reg_key==null)
			{
				// With create false a missing sub-key comes back as null, which callers must
				// check.
				if(create)
					reg_key = key.CreateSubKey(subkey);
			}
			return reg_key;			

		}

		public	const string KEY_LEAFCLIENT = @"SOFTWARE\ZalnoRix\Leaf";		
		public	const string KEY_WINCURVERSION = @"Software\Microsoft\Windows\CurrentVersion";

	}	
}
