using System;
using System.IO;
using utils.helpers;

namespace Leaf.Tests
{
	/// <summary>
	/// A fresh copy of the built install folder (install/Leaf/bin), registered by the installer
	/// stand-in and loaded by ConfigurationManager, as the program starts.
	/// </summary>
	public static class Install
	{
		private static string bin;

		public static string Bin
		{
			get
			{
				lock (typeof(Install))
				{
					if (bin == null)
					{
						string dir = Repository;
						string root = Path.Combine(Path.GetTempPath(), "leaf-tests-" + Guid.NewGuid().ToString("N"));
						bin = Path.Combine(root, "Leaf", "bin");
						Copy(Path.Combine(dir, "install", "Leaf", "bin"), bin);
						File.Delete(Path.Combine(bin, "hstorage.lfn"));
						LeafSetup.Setup.Install(root, "1.0.0");
						if (!ConfigurationManager.Initialize(null, false))
							throw new InvalidOperationException("UIConfig.xml did not load");
					}
					return bin;
				}
			}
		}

		/// <summary>
		/// The checkout the tests were built in.
		/// </summary>
		public static string Repository
		{
			get
			{
				string dir = Path.GetDirectoryName(typeof(Install).Assembly.Location);
				while (!File.Exists(Path.Combine(dir, "Leaf.slnx")))
					dir = Path.GetDirectoryName(dir);
				return dir;
			}
		}

		public static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from))
				File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			foreach (string d in Directory.GetDirectories(from))
				Copy(d, Path.Combine(to, Path.GetFileName(d)));
		}
	}
}
