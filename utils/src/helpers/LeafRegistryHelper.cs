/*
 * Static properties that read and write application settings through LeafRegistryManager, mapping
 * each named registry value in the user, machine or Windows CurrentVersion Run location to a typed
 * value. Getters query the registry on every access and turn a missing value into a neutral
 * default (empty string, false, point (0,0) or -1) instead of null. Booleans are stored as
 * bool.ToString() text and read back either by exact comparison or by bool.Parse. Setters write
 * straight through, so no call order is needed. The install directory, version, HTTP directory and
 * HTTP port have getters only.
 */
namespace utils.helpers
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Resources;

	/// <summary>
	/// Registry-backed application settings
	/// </summary>
	public abstract class LeafRegistryHelper
	{
		#region Variables
		/// <summary>
		/// Registry value names used by the properties below; renaming one makes the property read
		/// and write a different value, so settings already stored under the old name stop being
		/// seen.
		/// </summary>
		public const string VAL_USERHASH = "User Hash";
		public const string VAL_LASTUSER = "Last User";
		public const string VAL_AUTOLOGIN = "Auto Login";
		public const string VAL_INSTALLDIR = "Install_Dir";
		public const string VAL_CURRENT_VERSION = "CURRENT_VERSION";
		public const string VAL_WINDOW_LOCATION = "WINDOW_LOCATION";
		public const string VAL_AUTORUN = "Leaf";
		public const string SUBKEY_AUTORUN = "Run";
		public const string VAL_ENABLEPROXY = "ENABLE_PROXY";
		public const string VAL_MANUALLYPROXY = "MANUALLY_PROXY";
		public const string VAL_ENABLEPROXYACT = "ENABLE_PROXY_ACCOUNT";
		public const string VAL_PROXY = "PROXY_SETTINGS";
		public const string VAL_PROXYACCOUNT = "PROXY_ACCOUNT";

		public const string VAL_HTTPDIR = "Web Dir";
		public const string VAL_HTTPPORT = "Web Port";
		#endregion

		#region Properties
		public static string LastUser
		{
			get
			{
				// The registry is read twice: once to test for null and once to return the text.
				if (LeafRegistryManager.GetValue(RegistryLocation.User, VAL_LASTUSER) == null) return string.Empty;
				return LeafRegistryManager.GetValue(RegistryLocation.User, VAL_LASTUSER);
			}
			set { LeafRegistryManager.SetValue(RegistryLocation.User, VAL_LASTUSER, value); }
		}

		public static bool AutoLogin
		{
			get
			{
				string data = LeafRegistryManager.GetValue(RegistryLocation.User, VAL_AUTOLOGIN);
				// Exact, case-sensitive match against bool.TrueString ("True"), which is what the
				// setter's value.ToString() writes; text such as "true" reads as false here,
				// whereas the proxy flags use bool.Parse and would accept it.
				return !StringUtils.IsEmpty(data) && data.Equals(bool.TrueString);
			}
			set { LeafRegistryManager.SetValue(RegistryLocation.User, VAL_AUTOLOGIN, value.ToString()); }
		}

		public static string InstallDir
		{
			get
			{
				if (LeafRegistryManager.GetValue(RegistryLocation.Machine, VAL_INSTALLDIR) == null) return string.Empty;
				return LeafRegistryManager.GetValue(RegistryLocation.Machine, VAL_INSTALLDIR);
			}
		}

		public static string CurrentVersion
		{
			get
			{
				if (LeafRegistryManager.GetValue(RegistryLocation.Machine, VAL_CURRENT_VERSION) == null) return string.Empty;
				return LeafRegistryManager.GetValue(RegistryLocation.Machine, VAL_CURRENT_VERSION);
			}
		}



		/// <summary>
		/// Stored in the machine location as "X;Y", e.g. (120, 45) becomes "120;45". The getter
		/// splits on ';' and converts parts 0 and 1. Text with no separator ("120") or a
		/// non-numeric part falls into the catch and yields (0,0).
		/// </summary>
		public static Point GetLocation
		{
			get
			{
				try
				{
					string val = LeafRegistryManager.GetValue(RegistryLocation.Machine, VAL_WINDOW_LOCATION);
					if (val == null) return new Point(0,0);
					string[] values = Convert.ToString(val).Split(';');
					return new Point(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]));
				}
				catch
				{
					return new Point(0, 0);
				}
			}
			set { LeafRegistryManager.SetValue(RegistryLocation.Machine, VAL_WINDOW_LOCATION, String.Format("{0};{1}", value.X.ToString(), value.Y.ToString())); }
		}

		/// <summary>
		/// auto-run
		/// </summary>
		public static bool AutoRun
		{
			get
			{
				// Only presence counts: any non-empty value under Run is reported as enabled,
				// whatever path it holds.
				string data = LeafRegistryManager.GetValue(RegistryLocation.WINCurVersion, SUBKEY_AUTORUN, VAL_AUTORUN);
				if (StringUtils.IsEmpty(data)) return false;
				return true;
			}
			set
			{
				// Writes DefaultPath + "\" + APP_NAME + ".exe". Turning the setting off deletes
				// the value, so the getter then sees nothing and returns false.
				if (value) LeafRegistryManager.SetValue(RegistryLocation.WINCurVersion, SUBKEY_AUTORUN, VAL_AUTORUN, String.Format("{0}\\{1}.exe", ConfigurationManager.DefaultPath, ConfigurationManager.GetString("APP_NAME")));
				else LeafRegistryManager.DeleteValue(RegistryLocation.WINCurVersion, SUBKEY_AUTORUN, VAL_AUTORUN);
			}
		}

		#region Proxy settings
		/// <summary>
		/// proxy
		/// </summary>
		public static bool AutoDetectProxy
		{
			get
			{
				string data = LeafRegistryManager.GetValue(RegistryLocation.User, VAL_ENABLEPROXY);
				if (StringUtils.IsEmpty(data)) return false;
				// bool.Parse throws on text other than true/false in any casing; the catch maps
				// that case to false, the same result as a missing value.
				try
				{
					return bool.Parse(data);
				}
				catch
				{
					return false;
				}
			}
			set
			{
				LeafRegistryManager.SetValue(RegistryLocation.User, VAL_ENABLEPROXY, value.ToString());
			}
		}

		/// <summary>
		/// proxy
		/// </summary>
		public static bool ManuallyProxy
		{
			get
			{
				string data = LeafRegistryManager.GetValue(RegistryLocation.User, VAL_MANUALLYPROXY);
				if (StringUtils.IsEmpty(data)) return false;
				try
				{
					return bool.Parse(data);
				}
				catch
				{
					return false;
				}
			}
			set
			{
				LeafRegistryManager.SetValue(RegistryLocation.User, VAL_MANUALLYPROXY, value.ToString());
			}
		}

		/// <summary>
		/// proxy auth
		/// </summary>
		public static bool EnableProxyAccount
		{
			get
			{
				string data = LeafRegistryManager.GetValue(RegistryLocation.User, VAL_ENABLEPROXYACT);
				if (StringUtils.IsEmpty(data)) return false;

				try
				{
					return bool.Parse(data);
				}
				catch
				{
					return false;
				}
			}
			set
			{
				LeafRegistryManager.SetValue(RegistryLocation.User, VAL_ENABLEPROXYACT, value.ToString());
			}
		}

		/// <summary>
		/// proxy
		/// </summary>
		public static string UserProxySettings
		{
			get
			{
				// A null read becomes string.Empty, so callers never receive null from this
				// property.
				if (LeafRegistryManager.GetValue(RegistryLocation.User, VAL_PROXY) != null) return LeafRegistryManager.GetValue(RegistryLocation.User, VAL_PROXY);

				return string.Empty;
			}
			set
			{
				LeafRegistryManager.SetValue(RegistryLocation.User, VAL_PROXY, value);
			}
		}

		/// <summary>
		/// proxy account
		/// </summary>
		public static string ProxyAccount
		{
			get
			{
				if (LeafRegistryManager.GetValue(RegistryLocation.User, VAL_PROXYACCOUNT) != null)
					return LeafRegistryManager.GetValue(RegistryLocation.User, VAL_PROXYACCOUNT);

				return string.Empty;
			}
			set
			{
				LeafRegistryManager.SetValue(RegistryLocation.User, VAL_PROXYACCOUNT, value);
			}
		}

		public static string HTTPDir
		{
			get
			{
				string result = LeafRegistryManager.GetValue(RegistryLocation.Machine, VAL_HTTPDIR);
				// Both null and empty results come back as string.Empty.
				if (!StringUtils.IsEmpty(result)) return result;
				else return string.Empty;
			}
		}

		public static int HTTPPort
		{
			get
			{
				string value = LeafRegistryManager.GetValue(RegistryLocation.Machine, VAL_HTTPPORT);
                // -1 means the port value is missing or empty.
                if (StringUtils.IsEmpty(value)) return -1;
				// Unlike GetLocation, this conversion has no try/catch. Non-numeric text throws
				// FormatException to the caller, and a number outside the Int32 range throws
				// OverflowException.
				return Convert.ToInt32(value);
			}
		}

		#endregion

		#endregion
	}
}
