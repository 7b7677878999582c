/*
 * Checks plugin loading from the XML descriptions in the bin plugins list, and the share manager's
 * storage of shares and their access lists. The plugin test adds a description without a class and
 * switches the current directory to bin while loading, then undoes both in finally. The share test
 * builds fresh managers over the same settings, showing that what one manager saves another one
 * reads.
 */
using System.Collections;
using System.IO;
using p2pclient;
using ShareManager.p2p.Share;
using FileShare = ShareManager.p2p.Share.FileShare;
using Xunit;

namespace Leaf.Tests
{
	/// <summary>
	/// In the session's collection: a share manager made here takes over the peer links of the
	/// process (UserConnection is static), so it must not run beside a logged-in session.
	/// </summary>
	[Collection("session")]
	public class PluginAndShareTests
	{
		[Fact]
		public void PluginListLoadsPacketRouterAndSkipsIncompleteEntries()
		{
			string bin = Install.Bin;
			string list = Path.Combine(bin, "plugins", "list");
			// This description has a name but no class entry, and the manager must leave it out.
			File.WriteAllText(Path.Combine(list, "broken.xml"), "<Plugin><Name>Broken</Name><Description>no class</Description></Plugin>");
			string cwd = Directory.GetCurrentDirectory();
			// The process has one current directory for all tests, so it is put back in finally.
			Directory.SetCurrentDirectory(bin);
			try
			{
				p2p.Plugin.PluginManager manager = new p2p.Plugin.PluginManager(bin, P2PClientManager.GetInstance());
				p2p.Plugin.Plugin router = manager.getPluginByName("PacketRoutingPlugin");
				Assert.Equal("PacketRoutingPlugin.PacketRouter", router.GetType().FullName);
				// The loaded router holds the same client manager instance that was given to the
				// plugin manager.
				Assert.Same(P2PClientManager.GetInstance(), router.P2PCliMgr);
				Assert.Null(manager.getPluginByName("Broken"));
			}
			finally
			{
				Directory.SetCurrentDirectory(cwd);
				File.Delete(Path.Combine(list, "broken.xml"));
			}
		}

		/// <summary>
		/// Every call uses the same settings folder, data folder and user name, so a new manager
		/// loads what earlier ones saved.
		/// </summary>
		private static ShareManager.p2p.Share.ShareManager NewManager()
		{
			Hashtable data = new Hashtable();
			data["LocalSettings"] = Install.Bin;
			data["ApplicationData"] = Path.GetTempPath();
			data["Username"] = "alice";
			return new ShareManager.p2p.Share.ShareManager(data, null);
		}

		[Fact]
		public void SharesAndTheirAccessListsSurviveAReload()
		{
			FileShare share = new FileShare("/tmp/docs", true);
			share.Name = "Docs";
			share.NetId = "net1";
			ShareManager.p2p.Share.ShareManager manager = NewManager();
			manager.AddShare(share);
			Assert.True(manager.AllowShare(share, "bob"));

			// A fresh manager finds the share under its network id with its name, path and the
			// allowed name.
			FileShare loaded = (FileShare)NewManager().GetShares("net1", 1)[0];
			Assert.Equal("Docs", loaded.Name);
			Assert.Equal("/tmp/docs", loaded.Path);
			Assert.True(loaded.Alist.Contains("bob"));

			Assert.True(manager.DisallowShare(share, "bob"));
			Assert.False(((FileShare)NewManager().GetShares("net1", 1)[0]).Alist.Contains("bob"));

			manager.RemoveShare(share);
			Assert.Equal(0, NewManager().GetShares("net1").Count);
			// Once the share is removed none is left for its network, and allowing a name on it
			// returns false.
			Assert.False(manager.AllowShare(share, "bob"));
		}
	}
}
