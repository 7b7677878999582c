// Stand-in for the product's Windows installer: records the install folder and version in the
// registry (HKLM SOFTWARE\ZalnoRix\Leaf, Install_Dir and CURRENT_VERSION) and creates the history
// database Leaf/bin/hstorage.lfn from hstorage.sql when it is missing.
// Usage: mono LeafSetup.exe [install folder] [version]; the folder defaults to the one holding Leaf/bin.
using System;
using System.IO;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace LeafSetup
{
	public class Setup
	{
		public const string KEY = @"SOFTWARE\ZalnoRix\Leaf";

		public static int Main(string[] args)
		{
			string bin = Path.GetDirectoryName(typeof(Setup).Assembly.Location);
			string installDir = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.GetFullPath(Path.Combine(bin, "..", ".."));
			string version = args.Length > 1 ? args[1] : "1.0.0";
			Install(installDir, version);
			Console.WriteLine("Leaf installed in {0}, version {1}", installDir, version);
			return 0;
		}

		public static void Install(string installDir, string version)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KEY))
			{
				key.SetValue("Install_Dir", installDir);
				key.SetValue("CURRENT_VERSION", version);
			}
			string bin = Path.Combine(installDir, "Leaf", "bin");
			string db = Path.Combine(bin, "hstorage.lfn");
			if (File.Exists(db))
				return;
			using (SqliteConnection conn = new SqliteConnection("Data Source=" + db + ";Version=3"))
			{
				conn.Open();
				using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(Path.Combine(bin, "hstorage.sql")), conn))
					cmd.ExecuteNonQuery();
			}
		}
	}
}
