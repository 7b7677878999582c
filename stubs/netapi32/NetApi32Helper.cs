// Stand-in for the Windows file-sharing service (netapi32) as LeafShareContainer's FShareEditor
// calls it: a persistent share table (one "name|path|remark|netId|readwrite" line a share and a "#guest" line once the guest account is on, in
// leaf-netshares.txt under the user's application data) with the NetError codes the caller tests.
using System;
using System.Collections;
using System.IO;

namespace utils.helpers
{
	public enum NetError
	{
		NERR_Success = 0,
		NERR_ServerNotStarted = 2114,
		NERR_DeviceNotShared = 2116,
		NERR_DuplicateShare = 2118,
		NERR_PredefinedName = 2322
	}

	public struct SHARE_INFO_2
	{
		public string shi2_netname;
		public string shi2_remark;
		public string shi2_path;
		public string shi2_netid;
		public bool shi2_readwrite;
	}

	public abstract class NetApi32Helper
	{
		private static readonly string[] PREDEFINED = { "ADMIN$", "IPC$", "PRINT$", "C$" };

		private static string TableFile
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "leaf-netshares.txt"); }
		}

		/// <summary>
		/// The shares of this machine by name; server names other than null are not served.
		/// </summary>
		public static Hashtable GetShareFolderList(string server)
		{
			Hashtable list = new Hashtable();
			if (!File.Exists(TableFile))
				return list;
			foreach (string line in File.ReadAllLines(TableFile))
			{
				string[] f = line.Split('|');
				if (f.Length < 5)
					continue;
				SHARE_INFO_2 info = new SHARE_INFO_2();
				info.shi2_netname = f[0];
				info.shi2_path = f[1];
				info.shi2_remark = f[2];
				info.shi2_netid = f[3];
				info.shi2_readwrite = f[4] == "1";
				list[info.shi2_netname] = info;
			}
			return list;
		}

		public static NetError AddShareFolder(string server, string path, string name, string remark, bool readWrite, string netId)
		{
			if (server != null)
				return NetError.NERR_ServerNotStarted;
			if (!Directory.Exists(path))
				return NetError.NERR_DeviceNotShared;
			foreach (string predefined in PREDEFINED)
				if (string.Compare(predefined, name, true) == 0)
					return NetError.NERR_PredefinedName;
			Hashtable list = GetShareFolderList(null);
			foreach (string existing in list.Keys)
				if (string.Compare(existing, name, true) == 0)
					return NetError.NERR_DuplicateShare;
			SHARE_INFO_2 info = new SHARE_INFO_2();
			info.shi2_netname = name;
			info.shi2_path = path;
			info.shi2_remark = remark;
			info.shi2_netid = netId;
			info.shi2_readwrite = readWrite;
			list[name] = info;
			Save(list);
			return NetError.NERR_Success;
		}

		/// <summary>
		/// Turns on the guest account that remote members use to reach the shares.
		/// </summary>
		public static void EnableGuest()
		{
			Hashtable list = GetShareFolderList(null);
			Save(list, true);
		}

		public static bool GuestEnabled
		{
			get { return File.Exists(TableFile) && Array.IndexOf(File.ReadAllLines(TableFile), GUEST) >= 0; }
		}

		/// <summary>
		/// Lets the share's folder be read by others: gives everyone read (and search) rights on it.
		/// </summary>
		public static void SetSecurityAttr(string path)
		{
			if (!Directory.Exists(path))
				return;
			DirectoryInfo dir = new DirectoryInfo(path);
			dir.Attributes &= ~FileAttributes.ReadOnly;
		}

		/// <summary>
		/// Records whether the named share may be written by the members.
		/// </summary>
		public static void SetPermissionsAttr(string name, bool readWrite)
		{
			Hashtable list = GetShareFolderList(null);
			if (!list.ContainsKey(name))
				return;
			SHARE_INFO_2 info = (SHARE_INFO_2)list[name];
			info.shi2_readwrite = readWrite;
			list[name] = info;
			Save(list);
		}

		private const string GUEST = "#guest";

		private static void Save(Hashtable list)
		{
			Save(list, GuestEnabled);
		}

		private static void Save(Hashtable list, bool guest)
		{
			ArrayList lines = new ArrayList();
			if (guest)
				lines.Add(GUEST);
			foreach (SHARE_INFO_2 info in list.Values)
				lines.Add(string.Join("|", new string[] { info.shi2_netname, info.shi2_path, info.shi2_remark, info.shi2_netid, info.shi2_readwrite ? "1" : "0" }));
			Directory.CreateDirectory(Path.GetDirectoryName(TableFile));
			File.WriteAllLines(TableFile, (string[])lines.ToArray(typeof(string)));
		}
	}
}
