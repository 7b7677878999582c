using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using client;
using client.CalmeTrovc;
using client.services;
using client.ui;
using client.ui.controls;
using client.ui.helpers;
using client.ui.msgwindow;
using DataModelBase.Beans;
using utils.controls;
using utils.helpers;
using Xunit;
using Messages = client.ui.Messages;

namespace Leaf.Tests
{
	/// <summary>
	/// Networks, members and invitations between the logged-in program and a second user, who
	/// talks to the directory server through the program's own service class.
	/// </summary>
	[Collection("session")]
	public class NetworkTests
	{
		private Session session;

		public NetworkTests(Session session)
		{
			this.session = session;
		}

		/// <summary>
		/// Logs the program in as a new user, and makes a second user who is online.
		/// </summary>
		private CalmeTroService Start(string me, string other)
		{
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, me, me + ";Me", me + "@example.com"));
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, other, other + ";Other", other + "@example.com"));
			session.LogIn(me, Session.Password(me));
			Session.Until(() => session.Form.DISPLAY_MODE == DISPLAY_MODE.Main);
			CalmeTroService service = CalmeTroService.InitializeService(other, Session.Password(other));
			service.vrfyLogin();
			return service;
		}

		/// <summary>
		/// Answers the invitation window with its Accept button.
		/// </summary>
		internal static void Accept(Session session)
		{
			Form invite = session.Dialog<InviteForm>();
			Button accept = (Button)typeof(InviteForm).GetField("btnAccept", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(invite);
			session.OnUI(() => { accept.PerformClick(); return 0; });
		}

		/// <summary>
		/// The texts of the pop-ups shown now.
		/// </summary>
		private string[] PopUps()
		{
			return session.OnUI(() => Application.OpenForms.OfType<PopUpForm>().Where(f => f.Visible).Select(f => f.Controls.Find("lblMessage", true)[0].Text).ToArray());
		}

		private INetwork Network(string netId)
		{
			return session.OnUI(() => session.Form.Data.Networks.GetObjectById(netId));
		}

		private IContact Member(string netId, string userId)
		{
			return session.OnUI(() => { INetwork n = session.Form.Data.Networks.GetObjectById(netId); return n == null ? null : n.SyncContacts.GetObjectById(userId); });
		}

		private static Notification[] Notifications(CalmeTroService service, string userId)
		{
			Notification[] found = new Notification[0];
			Session.Until(() => (found = service.getNotifications(userId).Cast<Notification>().ToArray()).Length > 0);
			return found;
		}

		/// <summary>
		/// The user form's add, as after a look-up: the member is invited to the user's network.
		/// </summary>
		private void Invite(string netId, string userId)
		{
			Assert.True(session.OnUI(() =>
			{
				UserForm form = new UserForm(TypeWindow.AddRemUser, string.Empty, session.Form.Data.Networks);
				return form.OnLookup(new Contact { username = userId, fname = userId, lname = "Other", email = userId + "@example.com" });
			}));
		}

		/// <summary>
		/// Add Member as the user does it: the menu's dialog looks the user up by id, and the
		/// look-up window's Select invites him to the dialog's network.
		/// </summary>
		private void AddMember(string userId)
		{
			session.Menu("miActions_AddMember");
			Form add = session.Dialog<UserForm>();
			System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			Session.Set(add, f => ((TextBox)typeof(UserForm).GetField("tbFirst", field).GetValue(f)).Text = userId);
			add.BeginInvoke(new MethodInvoker(((Button)typeof(UserForm).GetField("btnOK", field).GetValue(add)).PerformClick));
			Form lookup = session.Dialog<LookupForm>();
			Session.Click(lookup, "btnSelect");
			session.Gone(lookup);
			session.OnUI(() => { add.Close(); return 0; });
		}

		/// <summary>
		/// A look-up window that counts the calls of its finalizer's Dispose that begin and end.
		/// </summary>
		private class CountedLookupForm : LookupForm
		{
			public static int Begun, Ended;

			protected override void Dispose(bool disposing)
			{
				if (!disposing) Interlocked.Increment(ref Begun);
				base.Dispose(disposing);
				if (!disposing) Interlocked.Increment(ref Ended);
			}

			/// <summary>
			/// Made as LookupForm.Show makes it, with its window, and disposed as its WM_CLOSE does.
			/// </summary>
			public static int MakeAndClose()
			{
				CountedLookupForm made = new CountedLookupForm();
				IntPtr handle = made.Handle;
				made.Dispose(true);
				return 0;
			}
		}

		[Fact]
		public void AnInvitedMemberWhoAcceptsShowsAsJoinedAndRemovingHimTellsHim()
		{
			CalmeTroService ida = Start("hank", "ida");
			string netId = (string)new UserManager().CreateNetwork("den");
			Session.Until(() => Network(netId) != null);

			AddMember("ida");
			Session.Until(() => Member(netId, "ida") != null);
			Assert.Equal(1, Member(netId, "ida").InviteStatus);
			// Closed look-up windows are finalized with the run still going, and no finalizer
			// fails on the list that it found already torn down.
			for (int i = 0; i < 10; i++) session.OnUI(CountedLookupForm.MakeAndClose);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.NotEqual(0, CountedLookupForm.Begun);
			Assert.Equal(CountedLookupForm.Begun, CountedLookupForm.Ended);
			Assert.IsType<InviteNetworkNotification>(Notifications(ida, "ida").Single());
			ida.acceptNetworkInvite(Convert.ToInt64(netId), "ida");
			Session.Until(() => Member(netId, "ida") != null && Member(netId, "ida").InviteStatus == 0);
			// The owner's pop-up alone, not the other members'.
			Session.Until(() => PopUps().Contains("ida Other [ida] accepted your invitation to the network My den."));
			Assert.DoesNotContain(PopUps(), text => text.Contains("joined"));
			// She polls as her client would (every 2 s) until the owner's client shows her online: the
			// server counts her online for 10 s after a call only, and the owner's client reads her
			// state on its own next round, which can come later than that.
			DateTime polled = DateTime.MinValue;
			Session.Until(() =>
			{
				if (DateTime.Now > polled.AddSeconds(2)) { ida.vrfyLogin(); polled = DateTime.Now; }
				IContact member = Member(netId, "ida");
				return member != null && member.Status == 1;
			});

			session.Form.MsgMap.AddMessage(new LocalDeleteMemberNotification { network = Convert.ToInt32(netId), username = "ida" });
			Session.Until(() => Member(netId, "ida") == null);
			Assert.Equal("ida", ((DeleteNetworkMemberNotification)Notifications(ida, "ida").Single()).member);
			Assert.Empty(ida.getNetworks("ida"));
			session.LogOut();
		}

		[Fact]
		public void ADeclinedInvitationTakesTheMemberOff()
		{
			CalmeTroService jon = Start("kim", "jon");
			string netId = (string)new UserManager().CreateNetwork("loft");
			Session.Until(() => Network(netId) != null);

			Invite(netId, "jon");
			Notifications(jon, "jon");
			jon.declineNetworkInvite(Convert.ToInt64(netId), "jon");
			Session.Until(() => Member(netId, "jon") == null);
			session.LogOut();
		}

		[Fact]
		public void AnInvitationFromAnotherUserIsAcceptedAndLeavingTellsTheOwner()
		{
			CalmeTroService lea = Start("max", "lea");
			Network network = lea.addNetwork("yard", "lea", new object[] { "lea" });
			lea.inviteNetworkMember(network.id, "max");

			Accept(session);
			string netId = network.id.ToString();
			Session.Until(() => Network(netId) != null);
			Assert.Equal("max", ((AddNetworkMemberNotification)Notifications(lea, "lea").Single()).member);
			Assert.Equal("lea's yard", Network(netId).FullNetworkName);

			session.Form.MsgMap.AddMessage(new LocalDeleteMemberNotification { network = Convert.ToInt32(netId), username = "max" });
			Session.Until(() => Network(netId) == null);
			Assert.Equal("max", ((DeleteNetworkMemberNotification)Notifications(lea, "lea").Single()).member);
			session.LogOut();
		}

		/// <summary>
		/// Fellow members show in my panel as they are when I accept, not as the invitation listed
		/// them (mia, invited then), and one who comes online after that (luke) is added, drawn
		/// online and, as the network is not connected, with his name alone.
		/// </summary>
		[Fact]
		public void FellowMembersShowAsTheyAreWhenIAcceptAndWhenTheyComeOnlineLater()
		{
			CalmeTroService owner = Start("fay", "gus");
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "luke", "luke;Other", "luke@example.com"));
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "mia", "mia;Other", "mia@example.com"));
			CalmeTroService luke = CalmeTroService.InitializeService("luke", Session.Password("luke"));
			CalmeTroService mia = CalmeTroService.InitializeService("mia", Session.Password("mia"));
			Network network = owner.addNetwork("barn", "gus", new object[] { "gus" });
			string netId = network.id.ToString();
			owner.inviteNetworkMember(network.id, "luke");
			owner.inviteNetworkMember(network.id, "mia");
			luke.acceptNetworkInvite(network.id, "luke");
			mia.vrfyLogin();
			owner.inviteNetworkMember(network.id, "fay");
			session.Dialog<InviteForm>();
			mia.acceptNetworkInvite(network.id, "mia");
			mia.vrfyLogin();
			Accept(session);
			Session.Until(() => Member(netId, "mia") != null && Member(netId, "mia").InviteStatus == 0);
			// Luke, accepted and offline, is not listed in a member's panel until he comes online.
			Assert.Null(Member(netId, "luke"));

			luke.vrfyLogin();
			Session.Until(() => Member(netId, "luke") != null && Member(netId, "luke").Status == 1);
			// The notice of his status comes right after his addition.
			Thread.Sleep(1000);
			Assert.Equal("luke Other", session.OnUI(() => ((TreeNode)Member(netId, "luke")).Text));
			session.LogOut();
		}

		[Fact]
		public void ADeletedNetworkLeavesEveryMembersPanel()
		{
			CalmeTroService ned = Start("olga", "ned");
			Network theirs = ned.addNetwork("shed", "ned", new object[] { "ned" });
			ned.inviteNetworkMember(theirs.id, "olga");
			Accept(session);
			Session.Until(() => Network(theirs.id.ToString()) != null);
			Notifications(ned, "ned");

			ned.deleteNetwork(theirs.id);
			Session.Until(() => Network(theirs.id.ToString()) == null);

			string mine = (string)new UserManager().CreateNetwork("attic");
			Session.Until(() => Network(mine) != null);
			Invite(mine, "ned");
			Notifications(ned, "ned");
			ned.acceptNetworkInvite(Convert.ToInt64(mine), "ned");
			Session.Until(() => Member(mine, "ned") != null && Member(mine, "ned").InviteStatus == 0);
			session.Form.MsgMap.AddMessage(new LocalDeleteNetworkNotification { network = Convert.ToInt32(mine) });
			Session.Until(() => Network(mine) == null);
			Assert.IsType<DeleteNetworkNotification>(Notifications(ned, "ned").Single());
			session.LogOut();
		}

		/// <summary>
		/// Create network refuses an empty name with the message that names the field.
		/// </summary>
		[Fact]
		public void AnEmptyNetworkNameIsRefusedNamingTheField()
		{
			UserForm create = session.OnUI(() => new UserForm(TypeWindow.CreateNet, string.Empty, session.Form.Data.Networks));
			session.Form.BeginInvoke(new MethodInvoker(() => create.ShowDialog(session.Form)));
			session.Dialog<UserForm>();
			Button ok = (Button)typeof(UserForm).GetField("btnOK", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(create);
			create.BeginInvoke(new MethodInvoker(ok.PerformClick));
			Form error = session.Dialog<MessageForm>();
			Assert.Equal("Wrong value: Network name.", session.OnUI(() => error.Controls.Find("lblMessage", true)[0].Text));
			Session.Click(error, "btnCancel");
			session.Gone(error);
			Assert.True(session.OnUI(() => create.Visible));
			session.OnUI(() => { create.Close(); return 0; });
		}

		[Fact]
		public void LookUpFindsAUserByIdByNameOrByEMailAndNobodyElse()
		{
			Start("pia", "quin");
			CalmeTroService service = LeafClientApp.CalmeTroService;
			Func<Contact, string[]> lookup = c => service.lookupContacts(c).Cast<Contact>().Select(f => f.username).ToArray();

			Assert.Equal(new[] { "quin" }, lookup(new Contact { username = "quin" }));
			Assert.Equal(new[] { "quin" }, lookup(new Contact { fname = "quin", lname = "Other" }));
			Assert.Equal(new[] { "quin" }, lookup(new Contact { email = "QUIN@example.com" }));
			Assert.Empty(lookup(new Contact { username = "nobody" }));
			session.LogOut();
		}

		[Fact]
		public void AMemberNodeComesBackFromSerializationWithItsTextAndMember()
		{
			ReallyP2PConnMap.AddUser("zoe", "Zoe", "Other");
			try
			{
				var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				var stream = new System.IO.MemoryStream();
				formatter.Serialize(stream, new MemberNode("zoe", "zoe Other", 1, 2));
				stream.Position = 0;
				MemberNode copy = (MemberNode)formatter.Deserialize(stream);
				Assert.Equal("zoe Other", copy.Text);
				copy.VirtualConn.IsVirtualConn = true;
				Assert.Equal(1, ReallyP2PConnMap.GetConn("zoe").CountVirtualP2PConn);
			}
			finally
			{
				ReallyP2PConnMap.RemoveUser("zoe");
			}
		}

		[Fact]
		public void ANetworkListWithoutDuplicatesTakesAnIdOnce()
		{
			var list = new client.ui.helpers.Collections.NetworkHelperCollection(false);
			list.Add(new NetworkHelper("den", "1", StateMember.New));
			list.Add(new NetworkHelper("den", "1", StateMember.New));
			list.Insert(0, new NetworkHelper("den", "1", StateMember.New));
			Assert.Single(list);
		}
	}
}
