using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Windows.Forms;
using client.ui.controls;
using DataModelBase.Beans;
using LeafShareContainer;
using LeafShareContainer.ui;
using p2p.Utilities;
using utils.controls;
using utils.helpers;
using Xunit;
using Share = ShareManager.p2p.Share.Share;

namespace Leaf.Tests
{
	/// <summary>
	/// Shares between the logged-in program and the peer: the Share tab's dialogs and the local
	/// control service's share-from-Explorer call here, the shares the peer is allowed on his tree.
	/// </summary>
	public partial class ConnectionTests
	{
		private static readonly string UNIQUE = DateTime.Now.Ticks.ToString().Substring(10);

		/// <summary>
		/// A new folder named name + UNIQUE (a share takes the folder's name, and the share
		/// table of this machine outlives a run).
		/// </summary>
		private static string Folder(string name)
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "leaf-" + Guid.NewGuid().ToString("N"), name + UNIQUE)).FullName;
		}

		/// <summary>
		/// Once the peer's tree shows me connected, the Share tab with the network chosen, one of
		/// its Permissions buttons clicked; returns the dialog it opens.
		/// </summary>
		private Form OpenShareDialog<T>(string netId, string me, string button)
		{
			UntilPeerSeesMeConnected(netId, me);
			Control panel = (Control)typeof(MainPanel).GetField("pnlShare", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.Form.Data);
			session.OnUI(() =>
			{
				// From the Networks tab, so that the tab fills its list now.
				TabPage page = (TabPage)panel.Parent;
				((TabControl)page.Parent).SelectedIndex = 0;
				((TabControl)page.Parent).SelectedTab = page;
				((ComboBox)panel.Controls.Find("cmbNetwork", true)[0]).SelectedValue = netId;
				return 0;
			});
			Session.Click(session.Form, button);
			return session.Dialog<T>();
		}

		/// <summary>
		/// Clicks a button of a form on the form's own thread once it can be clicked, without
		/// waiting for the dialog it may open.
		/// </summary>
		/// <summary>
		/// An editor: the folder typed in (null leaves it), every member in the list allowed, then
		/// Done.
		/// </summary>
		private static void Edit(Form editor, string folder, string list)
		{
			Session.Set(editor, f =>
			{
				if (folder != null) f.Controls.Find("tbShared", true)[0].Text = folder;
				foreach (ListViewItem item in ((ListView)f.Controls.Find(list, true)[0]).Items) item.Checked = true;
			});
			Session.Click(editor, "btnDone");
		}

		/// <summary>
		/// Selects the folder's row in the folder share list.
		/// </summary>
		private static void SelectShare(Form list, string folder)
		{
			Session.Set(list, f => ((ListView)f.Controls.Find("lvShare", true)[0]).Items.Cast<ListViewItem>().Single(i => i.Text == folder).Selected = true);
		}

		private static Share[] Shares(string netId, string folder)
		{
			return SCManager.ShareManager.GetShares(netId, 1).Cast<Share>().Where(s => s.Path == folder).ToArray();
		}

		[Fact]
		public void AFolderSharedWithTheMemberShowsUnderMeOnHisTreeUntilItIsRemoved()
		{
			string netId = Start("nina", "otto");
			// A name beyond ASCII crosses the peer link whole.
			string docs = Folder("döcs");
			Form list = OpenShareDialog<FShareList>(netId, "nina", "btnFiles");
			Session.Click(list, "btnAdd");
			Form adding = session.Dialog<FShareEditor>();
			Edit(adding, docs, "chlbHost");
			session.Gone(adding);
			Session.Until(() => peer.Ask("shares " + netId + " nina") == "View shared files(döcs" + UNIQUE + ")");

			// Edit: write access.
			SelectShare(list, docs);
			Session.Click(list, "btnEdit");
			Form editor = session.Dialog<FShareEditor>();
			Session.Set(editor, f => ((CheckBox)f.Controls.Find("chbReadWrite", true)[0]).Checked = true);
			Edit(editor, null, "chlbHost");
			session.Gone(editor);
			Assert.True(Shares(netId, docs).Single().Access);

			SelectShare(list, docs);
			Session.Click(list, "btnRemove");
			Session.Until(() => Shares(netId, docs).Length == 0);
			Session.Until(() => peer.Ask("shares " + netId + " nina") == string.Empty);
			Session.Click(list, "btnClose");
			End();
		}

		/// <summary>
		/// A path shared in the network already is refused with a message; a name the machine
		/// shares already for another folder asks for a new one.
		/// </summary>
		[Fact]
		public void TheShareEditorRefusesAPathSharedAlreadyAndRenamesATakenName()
		{
			string netId = Start("vera", "walt");
			string docs = Folder("twice"), taken = Folder("taken"), other = Folder("taken");
			Assert.Equal(NetError.NERR_Success, NetApi32Helper.AddShareFolder(null, taken, "taken" + UNIQUE, string.Empty, false, netId));
			Form list = OpenShareDialog<FShareList>(netId, "vera", "btnFiles");
			Form editor = null;
			for (int i = 0; i < 2; i++)
			{
				Session.Click(list, "btnAdd");
				Edit(editor = session.Dialog<FShareEditor>(), docs, "chlbHost");
				if (i == 0) session.Gone(editor);
			}
			Session.Click(session.Dialog<MessageForm>(), "btnCancel");
			session.Gone(editor);
			Assert.Single(Shares(netId, docs));

			Session.Click(list, "btnAdd");
			Edit(editor = session.Dialog<FShareEditor>(), other, "chlbHost");
			Session.Click(session.Dialog<QuestionForm>(), "btnYes");
			Form name = null;
			Session.Until(() => (name = session.OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "NewNameForm" && f.Visible))) != null);
			Session.Set(name, f => f.Controls.Find("txbName", true)[0].Text = "renamed" + UNIQUE);
			Session.Click(name, "btnYes");
			session.Gone(editor);
			Assert.Single(Shares(netId, other));
			Assert.Equal("renamed" + UNIQUE, Shares(netId, other)[0].Name);

			// Write access reaches the share under its new name.
			SelectShare(list, other);
			Session.Click(list, "btnEdit");
			editor = session.Dialog<FShareEditor>();
			Session.Set(editor, f => ((CheckBox)f.Controls.Find("chbReadWrite", true)[0]).Checked = true);
			Edit(editor, null, "chlbHost");
			session.Gone(editor);
			Assert.True(((SHARE_INFO_2)NetApi32Helper.GetShareFolderList(null)["renamed" + UNIQUE]).shi2_readwrite);
			Session.Click(list, "btnClose");
			End();
		}

		/// <summary>
		/// A network of mine that other has joined, with my game server allowed to him in the Xbox
		/// editor, once his tree shows it. Returns the network id.
		/// </summary>
		private string StartWithMyGameServerAllowed(string me, string other)
		{
			string netId = Start(me, other, true);
			Edit(OpenShareDialog<XBoxWMediaEditor>(netId, me, "btnGame"), null, "lvUsers");
			Session.Until(() => peer.Ask("shares " + netId + " " + me) == GAMETEXTSTATE.X_on);
			return netId;
		}

		[Fact]
		public void TheXboxAndVpnPermissionsShowOnTheMembersTree()
		{
			string netId = StartWithMyGameServerAllowed("rosa", "sven");
			Edit(OpenShareDialog<VPNEditor>(netId, "rosa", "btnWMedia"), null, "chlbHost");
			Session.Until(() => peer.Ask("shares " + netId + " rosa") == GAMETEXTSTATE.X_on + ";" + VPNTEXTSTATE.X_on);
			End();
		}

		/// <summary>
		/// The game link: the member joins my game server from his tree, and a System Link frame
		/// written on my LAN side (lo, which my packet router captures) is written by his router on
		/// his LAN side, seen here at his link's end (leafpeer0).
		/// </summary>
		[Fact]
		public void ASystemLinkFrameOnMyLanReachesTheMembersLanOnceHeJoinsMyGameServer()
		{
			string netId = StartWithMyGameServerAllowed("tess", "ugo");
			Assert.Equal("ok", peer.Ask("game " + netId + " tess"));
			Session.Until(() => peer.Ask("shares " + netId + " tess") == GAMETEXTSTATE.X_off);

			byte[] frame = RouterAndInstallerTests.Frame(17, new byte[] { 0, 0, 0, 1 });
			bool seen = false;
			dotnetWinpCap lan = new dotnetWinpCap(), member = new dotnetWinpCap();
			Assert.True(member.Open("leafpeer0", 65536, 0, 250));
			member.OnReceivePacket += (sender, header, data) => seen |= data.SequenceEqual(frame);
			member.StartListen();
			Assert.True(lan.Open("lo", 65536, 0, 250));
			Session.Until(() => lan.SendPacket(frame) && Session.Within(2, () => seen));
			member.StopListen();
			End();
		}

		/// <summary>
		/// What Explorer's share command does: a call to the local control service from another
		/// program (here an application domain of its own, with the binary formatter).
		/// </summary>
		public class Explorer : MarshalByRefObject
		{
			public void ShareFolder(string folder)
			{
				ChannelServices.RegisterChannel(new HttpClientChannel(new Hashtable(), new BinaryClientFormatterSinkProvider()), false);
				((ILeafService)Activator.GetObject(typeof(ILeafService), "http://127.0.0.1:6888/client.services.LeafService")).ShowShareFolderDlg(IntPtr.Zero, folder);
			}
		}

		[Fact]
		public void ShareFromExplorerOpensTheShareDialogForTheFolder()
		{
			string netId = Start("tina", "umar");
			UntilPeerSeesMeConnected(netId, "tina");
			string folder = Folder("fromexplorer");
			AppDomain domain = AppDomain.CreateDomain("explorer", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				((Explorer)domain.CreateInstanceAndUnwrap(typeof(Explorer).Assembly.FullName, typeof(Explorer).FullName)).ShareFolder(folder);
			}
			finally
			{
				AppDomain.Unload(domain);
			}

			Form sharing = session.Dialog<RemoteSharing>();
			Session.Set(sharing, f => ((ListView)f.Controls.Find("lvUsers", true)[0]).Items[0].Selected = true);
			Session.Click(sharing, "btnDone");
			Form editor = session.Dialog<FShareEditor>();
			Assert.Equal(folder, editor.Controls.Find("tbShared", true)[0].Text);
			Edit(editor, null, "chlbHost");
			Session.Until(() => peer.Ask("shares " + netId + " tina") == "View shared files(fromexplorer" + UNIQUE + ")");
			Session.Click(sharing, "btnClose");
			End();
		}
	}
}
