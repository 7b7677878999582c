using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using client.CalmeTrovc;
using client.services;
using client.ui;
using client.ui.controls;
using client.ui.helpers;
using DataModelBase.Beans;
using utils.helpers;
using Xunit;

namespace Leaf.Tests
{
	/// <summary>
	/// Connecting a network, chatting and sharing (ShareTests.cs) between the logged-in program and
	/// a second client (Peer) in a network namespace of its own, and the peer protocol's reading of
	/// requests.
	/// </summary>
	[Collection("session")]
	public partial class ConnectionTests : IClassFixture<Peer>
	{
		private Session session;
		private Peer peer;

		public ConnectionTests(Session session, Peer peer)
		{
			this.session = session;
			this.peer = peer;
		}

		/// <summary>
		/// Two new accounts (me logged in here, other at the peer) in a network that other owns and
		/// me has joined (or the other way round), connected here. Returns the network id.
		/// </summary>
		private string Start(string me, string other, bool meOwns = false)
		{
			Reset();
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, other, other + ";Peer", other + "@example.com"));
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, me, me + ";Me", me + "@example.com"));
			string ownerId = meOwns ? me : other, memberId = meOwns ? other : me;
			CalmeTroService owner = CalmeTroService.InitializeService(ownerId, Session.Password(ownerId));
			long netId = owner.addNetwork("lab", ownerId, new object[] { ownerId }).id;
			owner.inviteNetworkMember(netId, memberId);
			CalmeTroService member = CalmeTroService.InitializeService(memberId, Session.Password(memberId));
			member.acceptNetworkInvite(netId, memberId);
			// Accepted here: the invitation does not wait for his client.
			member.getNotifications(memberId);
			// The member logs in last: his panel lists only the members online when he logged in.
			if (meOwns) LogIn(me);
			Assert.Equal("ok", peer.Ask("login " + other + " " + Session.Password(other)));
			if (!meOwns) LogIn(me);
			// Connecting reaches only the members shown online, and the owner's client refuses a
			// member it still shows offline ("not joined") or not at all: connect once both sides
			// show each other online.
			Session.Until(() => Online(MemberText(netId.ToString(), other), other + " Peer", Peer.IP));
			Session.Until(() => Online(peer.Ask("member " + netId + " " + me), me + " Me", Peer.HOST_IP));
			Connect(netId.ToString(), true);
			Session.Until(() => MemberText(netId.ToString(), other) == other + " Peer [" + Peer.IP + "]");
			return netId.ToString();
		}

		/// <summary>
		/// Logs me in here and waits for the main view.
		/// </summary>
		private void LogIn(string me)
		{
			session.LogIn(me, Session.Password(me));
			Session.Until(() => session.Form.DISPLAY_MODE == DISPLAY_MODE.Main);
		}

		/// <summary>
		/// A member's text while he is online, connected (with his address) or not.
		/// </summary>
		private static bool Online(string text, string name, string address)
		{
			return text == name || text == name + " [" + address + "]";
		}

		/// <summary>
		/// Both clients at their login panels, also after a test that failed half way.
		/// </summary>
		private void Reset()
		{
			if (session.Form.DISPLAY_MODE != DISPLAY_MODE.Login) session.LogOut();
			Assert.Equal("ok", peer.Ask("logout"));
		}

		private void End()
		{
			session.LogOut();
			Assert.Equal("ok", peer.Ask("logout"));
		}

		private IContact Member(string netId, string userId)
		{
			return session.OnUI(() => { INetwork n = session.Form.Data.Networks.GetObjectById(netId); return n == null ? null : n.SyncContacts.GetObjectById(userId); });
		}

		private string MemberText(string netId, string userId)
		{
			return session.OnUI(() => { IContact member = Member(netId, userId); return member == null ? string.Empty : ((TreeNode)member).Text; });
		}

		private void Connect(string netId, bool connect)
		{
			session.OnUI(() => { ((MainPanel)session.Form.Data).p2pConnect(session.Form.Data.Networks.GetObjectById(netId), connect, false); return 0; });
		}

		/// <summary>
		/// The peer's tree shows me (first name me, last name Me) with this machine's address.
		/// </summary>
		private void UntilPeerSeesMeConnected(string netId, string me)
		{
			Session.Until(() => peer.Ask("member " + netId + " " + me) == me + " Me [" + Peer.HOST_IP + "]");
		}

		[Fact]
		public void BothSidesShowEachOthersAddressWhileTheNetworkIsConnected()
		{
			string netId = Start("gwen", "hugo");
			Session.Until(() => MemberText(netId, "hugo") == "hugo Peer [" + Peer.IP + "]");
			UntilPeerSeesMeConnected(netId, "gwen");
			// His address stays through a notice of his status, as the server sends when he logs in.
			UIEventArgs status = new UIEventArgs((int)MP_MESSAGE_ID.MEMBER_STATUS);
			status.hash["NetID"] = netId;
			status.hash["UserID"] = "hugo";
			status.hash["Status"] = (int)NETSTATUS.ONLINE;
			session.OnUI(() => { ((MainPanel)session.Form.Data).MPUpdate(status); return 0; });
			Assert.Equal("hugo Peer [" + Peer.IP + "]", MemberText(netId, "hugo"));

			Connect(netId, false);
			Session.Until(() => MemberText(netId, "hugo") == "hugo Peer");
			Session.Until(() => peer.Ask("member " + netId + " gwen") == "gwen Me");

			Connect(netId, true);
			Session.Until(() => MemberText(netId, "hugo") == "hugo Peer [" + Peer.IP + "]");
			End();
		}

		/// <summary>
		/// Having left and been invited again, I accept while the owner's network is connected: his
		/// client connects to me with no Connect.
		/// </summary>
		[Fact]
		public void AMemberWhoAcceptsIntoAConnectedNetworkIsConnectedAtOnce()
		{
			string netId = Start("olaf", "pete");
			UntilPeerSeesMeConnected(netId, "olaf");
			session.Form.MsgMap.AddMessage(new LocalDeleteMemberNotification { network = Convert.ToInt32(netId), username = "olaf" });
			Session.Until(() => peer.Ask("member " + netId + " olaf") == string.Empty);
			CalmeTroService.InitializeService("pete", Session.Password("pete")).inviteNetworkMember(Convert.ToInt64(netId), "olaf");
			NetworkTests.Accept(session);
			UntilPeerSeesMeConnected(netId, "olaf");
			End();
		}

		[Fact]
		public void ChatMessagesReachTheOtherChatWindowAndTheHistory()
		{
			string netId = Start("ines", "jack");
			Session.Until(() => Member(netId, "jack") != null && Member(netId, "jack").VirtualConn.IsVirtualConn);
			DBConnection.Instance.SetHistoryFlag("jack", true);

			// Double click on the member, as the tree opens the chat.
			session.OnUI(() =>
			{
				NetworkViewer viewer = (NetworkViewer)session.Form.Data.Networks.GetObjectById(netId);
				TreeView tree = viewer.Controls.OfType<TreeView>().Single();
				tree.SelectedNode = (TreeNode)Member(netId, "jack");
				typeof(NetworkViewer).GetMethod("treeView_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, new object[] { tree, EventArgs.Empty });
				Chat.Send("jack", "hello jack");
				return 0;
			});
			// Enough lines that the shown conversation scrolls.
			for (int i = 0; i < 12; i++) session.OnUI(() => { Chat.Send("jack", "hello jack"); return 0; });
			Session.Until(() => peer.Ask("chat ines").Contains("hello jack"));
			Assert.Equal("ok", peer.Ask("send ines hi ines"));
			Session.Until(() => session.OnUI(() => Chat.Read("jack")).Contains("hi ines"));

			Assert.Equal("hello jack", DBConnection.Instance.GetOutMessages("ines", "jack").Rows[0]["Messages"]);
			Assert.Equal("hi ines", DBConnection.Instance.GetInMessages("ines", "jack").Rows[0]["Messages"]);
			End();
		}

		[Fact]
		public void TheHistoryWindowListsOnlyWhatItsFilterAdmits()
		{
			DBConnection.Instance.SetHistoryFlag("kim", true);
			session.OnUI(() =>
			{
				using (LeafMessenger.windows.HistoryForm history = new LeafMessenger.windows.HistoryForm(new MemberNode("kim", "kim", 0, 0), new MemberNode("lea", "lea", 0, 0)))
				{
					history.Show();
					typeof(LeafMessenger.windows.HistoryForm).GetMethod("MessagesFilter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(history, new object[] { LeafMessenger.windows.FilterType.Incoming });
					ListView list = history.Controls.Find("listView", true).OfType<ListView>().Single();
					history.AddToHistory(DateTime.Now, "lea", "to kim");
					history.AddToHistory(DateTime.Now, "kim", "to lea");
					Assert.Equal(new[] { "to lea" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
				}
				return 0;
			});
		}

		/// <summary>
		/// A member without a running engine shows offline; one whose client does not know the
		/// network refuses, which shows as an error and the status-bar warning.
		/// </summary>
		[Fact]
		public void AMemberWhoIsNotStartedShowsOfflineAndOneWhoRefusesShowsAnError()
		{
			Reset();
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "lars", "lars;Peer", "lars@example.com"));
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "mona", "mona;Off", "mona@example.com"));
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "kate", "kate;Me", "kate@example.com"));
			Assert.Equal("ok", peer.Ask("login lars " + Session.Password("lars")));
			CalmeTroService kate = CalmeTroService.InitializeService("kate", Session.Password("kate"));
			long netId = kate.addNetwork("attic", "kate", new object[] { "kate" }).id;
			foreach (string other in new string[] { "lars", "mona" })
			{
				kate.inviteNetworkMember(netId, other);
				CalmeTroService service = CalmeTroService.InitializeService(other, Session.Password(other));
				service.acceptNetworkInvite(netId, other);
				service.vrfyLogin();
			}
			session.LogIn("kate", Session.Password("kate"));
			string id = netId.ToString();
			Session.Until(() => Member(id, "lars") != null && Member(id, "mona") != null);
			Connect(id, true);
			Session.Until(() => MemberText(id, "mona") == "mona Off [offline]");
			Session.Until(() => Member(id, "lars") != null && Member(id, "lars").VirtualConn.ConnStatus == P2PCONN_STATUS.ERROR);
			StatusBarPanel warning = (StatusBarPanel)typeof(MainPanel).GetField("stbPnlPicture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.Form.Data);
			Session.Until(() => session.OnUI(() => warning.Icon != null));
			End();
		}

		/// <summary>
		/// A request that reaches the share manager in two parts is read whole: CONNECT for a
		/// network this client does not have is answered with its refusal.
		/// </summary>
		[Fact]
		public void ARequestSplitAcrossReadsIsAnsweredWhole()
		{
			Reset();
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "nell", "nell;Me", "nell@example.com"));
			session.LogIn("nell", Session.Password("nell"));
			Session.Until(() => session.Form.DISPLAY_MODE == DISPLAY_MODE.Main);

			using (TcpClient client = new TcpClient("127.0.0.1", 6887))
			{
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = 10000;
				byte[] first = Encoding.ASCII.GetBytes("CONNECT|network=4040|us");
				stream.Write(first, 0, first.Length);
				Thread.Sleep(500);
				byte[] rest = Encoding.ASCII.GetBytes("erId=nobody\r\n");
				stream.Write(rest, 0, rest.Length);
				Assert.Equal("DISCONNECTEDONCONNECT|userId=nell|network=4040", new StreamReader(stream).ReadLine());
			}
			session.LogOut();
		}
	}
}
