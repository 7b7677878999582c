namespace client.ui.helpers
{
	using System;
	using System.Collections;
	using System.Net;
	using utils.helpers;

	/// <summary>
	/// The program's options. The proxy settings persist through LeafRegistryHelper: the proxy
	/// list as "http=host:port;https=host:port;socks4=host:port;socks5=host:port;socks=host:port"
	/// and the account as "user:password". The firewall and port-forwarding values have no
	/// registry value and are kept for the running session.
	/// </summary>
	public abstract class Options
	{
		private static bool autoDetectProxy = false;
		private static bool manuallyProxy = false;
		private static bool enableProxyAccount = false;
		private static Hashtable proxies = new Hashtable();
		private static string proxyUser = string.Empty;
		private static string proxyPassword = string.Empty;
		private static IWebProxy webProxy = new WebProxy();

		// The defaults OptionsForm selects: its combo boxes select nothing for a value they do not
		// list, and its save stops at the first of them.
		private static string make = "Netgear";
		private static string model = string.Empty;
		private static string fireWall_Num = "1";
		private static string retries_Num = "4";
		private static bool port_frwrd = false;
		private static string protocol = "TCP";
		private static string port = string.Empty;
		private static string priority = "High";

		/// <summary>
		/// Reads the proxy settings from the registry and builds WebProxy from them.
		/// </summary>
		public static void Initialize()
		{
			autoDetectProxy = LeafRegistryHelper.AutoDetectProxy;
			manuallyProxy = LeafRegistryHelper.ManuallyProxy;
			enableProxyAccount = LeafRegistryHelper.EnableProxyAccount;

			proxies.Clear();
			foreach (string entry in LeafRegistryHelper.UserProxySettings.Split(';'))
			{
				int eq = entry.IndexOf('=');
				if (eq > 0)
					proxies[entry.Substring(0, eq).Trim().ToLower()] = entry.Substring(eq + 1).Trim();
			}

			string account = LeafRegistryHelper.ProxyAccount;
			int colon = account.IndexOf(':');
			proxyUser = colon < 0 ? account : account.Substring(0, colon);
			proxyPassword = colon < 0 ? string.Empty : account.Substring(colon + 1);

			BuildWebProxy();
		}

		/// <summary>
		/// Writes the proxy settings to the registry and rebuilds WebProxy.
		/// </summary>
		public static void SaveOptions()
		{
			LeafRegistryHelper.AutoDetectProxy = autoDetectProxy;
			LeafRegistryHelper.ManuallyProxy = manuallyProxy;
			LeafRegistryHelper.EnableProxyAccount = enableProxyAccount;

			ArrayList list = new ArrayList();
			foreach (string key in new string[] { "http", "https", "socks4", "socks5", "socks" })
				if (proxies[key] != null && (string)proxies[key] != string.Empty)
					list.Add(key + "=" + proxies[key]);
			LeafRegistryHelper.UserProxySettings = string.Join(";", (string[])list.ToArray(typeof(string)));
			LeafRegistryHelper.ProxyAccount = proxyUser + ":" + proxyPassword;

			BuildWebProxy();
		}

		/// <summary>
		/// {address, port} of the proxy of that type, or an empty array when none is set.
		/// </summary>
		public static string[] GetUserProxySettings(ProxyType type)
		{
			return SplitProxy((string)proxies[type.ToString().ToLower()]);
		}

		private static string[] SplitProxy(string value)
		{
			if (value == null || value == string.Empty)
				return new string[0];
			int colon = value.LastIndexOf(':');
			if (colon < 0)
				return new string[] { value, string.Empty };
			return new string[] { value.Substring(0, colon), value.Substring(colon + 1) };
		}

		/// <summary>
		/// The proxy for web requests: the manual HTTP proxy, the system's when auto-detect is on,
		/// else a direct connection. Never null.
		/// </summary>
		public static IWebProxy WebProxy
		{
			get { return webProxy; }
		}

		private static void BuildWebProxy()
		{
			string[] http = GetUserProxySettings(ProxyType.Http);
			if (manuallyProxy && http.Length > 0 && http[0] != string.Empty)
			{
				WebProxy proxy = http[1] == string.Empty ? new WebProxy(http[0]) : new WebProxy(http[0], Convert.ToInt32(http[1]));
				if (enableProxyAccount)
					proxy.Credentials = new NetworkCredential(proxyUser, proxyPassword);
				webProxy = proxy;
			}
			else if (autoDetectProxy)
				webProxy = WebRequest.GetSystemWebProxy();
			else
				webProxy = new WebProxy();
		}

		private static void SetProxy(string key, bool address, string value)
		{
			string[] current = SplitProxy((string)proxies[key]);
			string host = current.Length > 0 ? current[0] : string.Empty;
			string portValue = current.Length > 1 ? current[1] : string.Empty;
			if (address)
				host = value;
			else
				portValue = value;
			proxies[key] = host == string.Empty && portValue == string.Empty ? string.Empty : host + ":" + portValue;
		}

		public static bool AutoDetectProxy
		{
			get { return autoDetectProxy; }
			set { autoDetectProxy = value; }
		}

		public static bool ManuallyProxy
		{
			get { return manuallyProxy; }
			set { manuallyProxy = value; }
		}

		public static bool EnableProxyAccount
		{
			get { return enableProxyAccount; }
			set { enableProxyAccount = value; }
		}

		public static string ProxyUser
		{
			get { return proxyUser; }
			set { proxyUser = value; }
		}

		public static string ProxyPassword
		{
			get { return proxyPassword; }
			set { proxyPassword = value; }
		}

		public static string HttpProxyAddress
		{
			set { SetProxy("http", true, value); }
		}

		public static string HttpProxyPort
		{
			set { SetProxy("http", false, value); }
		}

		public static string HttpsProxyAddress
		{
			set { SetProxy("https", true, value); }
		}

		public static string HttpsProxyPort
		{
			set { SetProxy("https", false, value); }
		}

		public static string Socks4ProxyAddress
		{
			set { SetProxy("socks4", true, value); }
		}

		public static string Socks4ProxyPort
		{
			set { SetProxy("socks4", false, value); }
		}

		public static string Socks5ProxyAddress
		{
			set { SetProxy("socks5", true, value); }
		}

		public static string Socks5ProxyPort
		{
			set { SetProxy("socks5", false, value); }
		}

		public static string Make
		{
			get { return make; }
			set { make = value; }
		}

		public static string Model
		{
			get { return model; }
			set { model = value; }
		}

		public static string FireWall_Num
		{
			get { return fireWall_Num; }
			set { fireWall_Num = value; }
		}

		public static string Retries_Num
		{
			get { return retries_Num; }
			set { retries_Num = value; }
		}

		public static bool Port_frwrd
		{
			get { return port_frwrd; }
			set { port_frwrd = value; }
		}

		public static string Protocol
		{
			get { return protocol; }
			set { protocol = value; }
		}

		public static string Port
		{
			get { return port; }
			set { port = value; }
		}

		public static string Priority
		{
			get { return priority; }
			set { priority = value; }
		}
	}
}
