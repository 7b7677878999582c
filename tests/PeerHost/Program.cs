using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using client;
using client.ui;
using client.ui.controls;
using client.ui.helpers;
using DataModelBase.Beans;

namespace Leaf.Tests
{
	/// <summary>
	/// The second client of the connect and chat tests: the program itself (LeafClientApp.Main),
	/// started by Peer in a network namespace of its own with its own install and registry, and
	/// driven by lines on standard input. Each line gets one answer line that starts with "> "
	/// (the program writes lines of its own as well):
	///   login user password    log in, answered once the main panel shows
	///   logout                 log out, answered once the login panel shows
	///   member netId user      the member's node text in that network
	///   shares netId user      the member's share nodes that are on, ";" between, each with
	///                          the shares under it in brackets ("View shared files(Docs)")
	///   game netId user        double-click the member's game-server node
	///   send user text         send text in the open chat window with user
	///   chat user              the text of the chat window with user
	/// </summary>
	public static class PeerHost
	{
		private static MainForm form;

		public static void Main()
		{
			Thread ui = new Thread(() => typeof(LeafClientApp).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
				.Invoke(null, new object[] { new string[] { "/nosplash" } }));
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			Until(() => (form = LeafClientApp.MainWindow as MainForm) != null && form.IsHandleCreated && form.Visible);
			Console.WriteLine("> ready");

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(new char[] { ' ' }, 3);
				try
				{
					Console.WriteLine("> " + Answer(words));
				}
				catch (Exception e)
				{
					Console.WriteLine("> error " + e.Message);
				}
			}
		}

		private static string Answer(string[] words)
		{
			switch (words[0])
			{
				case "login":
					UIEventArgs args = new UIEventArgs((int)Messages.Loggin);
					args.hash["userid"] = words[1];
					args.hash["password"] = words[2];
					form.UpdateBInvoke(args);
					Until(() => form.DISPLAY_MODE == DISPLAY_MODE.Main);
					return "ok";
				case "logout":
					form.UpdateBInvoke(new UIEventArgs((int)Messages.ChangeAccount));
					Until(() => form.DISPLAY_MODE == DISPLAY_MODE.Login && !form.MsgMap.IsAlive);
					return "ok";
				case "member":
					return (string)form.Invoke(new Func<string>(() =>
					{
						INetwork network = form.Data.Networks.GetObjectById(words[1]);
						IContact member = network == null ? null : network.SyncContacts.GetObjectById(words[2]);
						return member == null ? string.Empty : ((TreeNode)member).Text;
					}));
				case "shares":
					return (string)form.Invoke(new Func<string>(() =>
					{
						INetwork network = form.Data.Networks.GetObjectById(words[1]);
						IContact member = network == null ? null : network.SyncContacts.GetObjectById(words[2]);
						if (member == null) return string.Empty;
						string shares = string.Empty;
						foreach (TreeNode node in ((TreeNode)member).Nodes)
						{
							if (!((ShareNode)node).EnabledNode) continue;
							string names = string.Empty;
							foreach (TreeNode share in node.Nodes) names += (names.Length > 0 ? "," : string.Empty) + share.Text;
							shares += (shares.Length > 0 ? ";" : string.Empty) + node.Text + (names.Length > 0 ? "(" + names + ")" : string.Empty);
						}
						return shares;
					}));
				case "game":
					form.Invoke(new Action(() =>
					{
						TreeNode member = (TreeNode)form.Data.Networks.GetObjectById(words[1]).SyncContacts.GetObjectById(words[2]);
						member.TreeView.SelectedNode = ((MemberNode)member).XBoxNode;
						typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(member.TreeView, new object[] { EventArgs.Empty });
					}));
					return "ok";
				case "send":
					form.Invoke(new Action(() => Chat.Send(words[1], words[2])));
					return "ok";
				case "chat":
					return (string)form.Invoke(new Func<string>(() => Chat.Read(words[1])));
			}
			return "unknown " + words[0];
		}

		private static void Until(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!condition() && DateTime.Now < end)
				Thread.Sleep(100);
		}
	}
}
