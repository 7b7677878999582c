using System;
using System.Runtime.InteropServices;

namespace utils.helpers
{
	/// <summary>
	/// Registry roots the settings live under (LeafRegistryManager.LocationToKey).
	/// </summary>
	public enum RegistryLocation
	{
		Machine,
		User,
		WINCurVersion
	}

	/// <summary>
	/// Whether the DB size warning is still to be shown (DBConnection.IsBigDBSize).
	/// </summary>
	public enum ShowMsg
	{
		None,
		Yes,
		No
	}

	/// <summary>
	/// Outcome of AppUpdateManager.CheckVersion. NOTHING means no newer version; CRITICAL means an
	/// update was started, so the program does not go on; VALID means an offer was declined.
	/// </summary>
	public enum UpdateState
	{
		NOTHING = 0,
		CRITICAL = 1,
		VALID = 2
	}

	/// <summary>
	/// Win32 rectangle.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	public abstract class StringUtils
	{
		public static bool IsEmpty(string value)
		{
			return value == null || value.Length == 0;
		}
	}

	/// <summary>
	/// One &lt;P2P&gt; entry of UIConfig.xml: Type 0 holds an int value, Type 1 a string.
	/// </summary>
	public class P2PSetting
	{
		private string name;
		private object value;
		private int type = -1;

		public P2PSetting(string name, string value, string type)
		{
			this.name = name;
			this.value = value;
			if (type != null && type.Trim().Length > 0)
				this.type = Convert.ToInt32(type);
			if (this.type == 0)
				this.value = Convert.ToInt32(value);
		}

		public string Name
		{
			get { return name; }
		}

		public object Value
		{
			get { return value; }
		}

		public int Type
		{
			get { return type; }
		}
	}
}
