using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using client;
using client.ui;
using client.ui.controls;
using client.ui.msgwindow;
using DataModelBase.Beans;
using utils.controls;
using utils.helpers;
using Messages = client.ui.Messages;
using Xunit;

namespace Leaf.Tests
{
	[Collection("session")]
	public class SessionTests
	{
		private Session session;

		public SessionTests(Session session)
		{
			this.session = session;
		}

		[Fact]
		public void StartsToTheLoginPanelWithItsMenus()
		{
			Assert.Equal(DISPLAY_MODE.Login, session.Form.DISPLAY_MODE);
			Assert.Equal(new[] { "&File", "&Actions", "&Help" },
				session.OnUI(() => session.Form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray()));
		}

		/// <summary>
		/// The splash as Main shows it without /nosplash: up, on the thread that goes on to build the
		/// main form (Mono's fonts do not stand two threads), once StartSplash returns; StopSplash,
		/// as the main form's load calls it, closes it.
		/// </summary>
		[Fact]
		public void TheSplashIsUpOnTheStartingThreadUntilItIsStopped()
		{
			Assert.True(session.OnUI(() =>
			{
				SplashManager splash = new SplashManager();
				splash.StartSplash();
				Form shown = splash.MainWindow;
				bool up = shown is SplashForm && shown.Visible && !shown.InvokeRequired;
				splash.StopSplash();
				return up && shown.IsDisposed;
			}));
		}

		[Fact]
		public void ARememberedIdAndPasswordComeBackAtTheNextStartForTheAutomaticLogIn()
		{
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "rita", "Rita;R", "rita@example.com"));
			session.Form.LoginManager.OnChangeSettings("rita", Session.Password("rita"), true, true);
			session.LogIn("rita", Session.Password("rita"));
			Session.Until(() => session.Form.DISPLAY_MODE == DISPLAY_MODE.Main);

			LoginManager next = new LoginManager();
			next.LoadRegistrySettings();
			Assert.Equal("rita", next.UserId);
			Assert.Equal(Session.Password("rita"), next.Password);
			Assert.True(next.AutoLogin);

			// Without a stored password there is nothing to log in with.
			DBConnection.Instance.RemoveUser("rita");
			next = new LoginManager();
			next.LoadRegistrySettings();
			Assert.False(next.AutoLogin);

			session.Form.LoginManager.OnChangeSettings("rita", Session.Password("rita"), false, false);
			session.LogOut();
			LeafRegistryHelper.AutoLogin = false;
			LeafRegistryHelper.LastUser = string.Empty;
		}

		[Fact]
		public void AnEngineThatRefusesToInitializeIsReportedWithItsCode()
		{
			// The engine is already initialized by Main, so a second Init returns its error code.
			IAsyncResult pending = session.Form.BeginInvoke((Func<bool>)(() => new P2PManager().Initialize(session.Form)));
			Form dialog = session.Dialog<ConnectionErrorForm>();
			string code = session.OnUI(() => ((Control)typeof(ConnectionErrorForm).GetField("lblErrorCode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text);
			session.OnUI(() => { dialog.Close(); return 0; });

			Assert.False((bool)session.Form.EndInvoke(pending));
			Assert.Equal("Error code: -2", code);
		}

		[Fact]
		public void RegistersAnAccountOnceAndRefusesTheSameIdAgain()
		{
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "dora", "Dora;Duck", "dora@example.com"));
			Assert.False(RegistrationForm.Run(session.Form.LoginManager, "dora", "Other;Name", "other@example.com"));
		}

		[Fact]
		public void AWrongPasswordShowsTheLoginErrorAndTryAgainLogsIn()
		{
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "eve", "Eve;E", "eve@example.com"));
			session.LogIn("eve", "not-her-password");

			Form error = session.Dialog<LoginErrorForm>();
			Assert.Equal(DISPLAY_MODE.Login, session.Form.DISPLAY_MODE);
			Session.Click(error, "btnTryAgain");
			Form login = session.Dialog<LoginForm>();
			Session.Set(login, f => { f.Controls.Find("cbUserName", true)[0].Text = "eve"; f.Controls.Find("tbPassword", true)[0].Text = Session.Password("eve"); });
			Session.Click(login, "btnConnect");
			Session.Until(() => session.Form.DISPLAY_MODE == DISPLAY_MODE.Main);
			session.LogOut();
		}

		[Fact]
		public void LogInShowsTheUsersNetworksFromTheServerAndLogOutReturnsToTheLoginPanel()
		{
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "carol", "Carol;Cat", "carol@example.com"));
			session.LogIn("carol", Session.Password("carol"));
			Session.Until(() => session.Form.DISPLAY_MODE == DISPLAY_MODE.Main);
			Assert.Equal("Carol", ConfigurationManager.UserSettings.FirstName);

			string netId = (string)new UserManager().CreateNetwork("garage");
			Session.Until(() => session.OnUI(() => session.Form.Data.Networks.GetObjectById(netId)) != null);
			session.LogOut();
			Assert.Equal(0, session.OnUI(() => session.Form.Data.Networks.Count));

			session.LogIn("carol", Session.Password("carol"));
			Session.Until(() => session.Form.DISPLAY_MODE == DISPLAY_MODE.Main);
			Session.Until(() => session.OnUI(() => session.Form.Data.Networks.GetObjectById(netId)) != null);
			INetwork network = session.OnUI(() => session.Form.Data.Networks.GetObjectById(netId));
			Assert.Equal("My garage", network.FullNetworkName);
			session.LogOut();
		}

		/// <summary>
		/// The connectivity monitor (ConnManager as MainForm creates it): a log-in that cannot reach
		/// the server waits for the network, and connection-made logs in again; a connection lost in
		/// a session disables the network buttons until the server answers again.
		/// </summary>
		[Fact]
		public void ALogInWithoutTheNetworkWaitsAndTheMonitorLogsInWhenItComesBack()
		{
			Assert.True(RegistrationForm.Run(session.Form.LoginManager, "zoe", "Zoe;Z", "zoe@example.com"));
			SensEvents.ISensNetwork monitor = (SensEvents.ISensNetwork)typeof(MainForm).GetField("connManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.Form);
			Control login = (Control)typeof(MainForm).GetField("btnLogin", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.Form);
			ToolBarButton network = (ToolBarButton)typeof(MainPanel).GetField("tlbBtnNetwork", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.Form.Data);
			// The server out of reach: its address on a port nobody listens on.
			Hashtable settings = (Hashtable)typeof(ConfigurationManager).GetField("properties", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			object service = settings["LINK_WEB_SERVICE"];
			settings["LINK_WEB_SERVICE"] = new ArrayList { "http://127.0.0.1:9/axis/services/NetsWebService" };
			try
			{
				session.LogIn("zoe", Session.Password("zoe"));
				Form error = session.Dialog<ConnectionErrorForm>();
				session.OnUI(() => { error.Close(); return 0; });
				Session.Until(() => session.OnUI(() => login.Text) == "Stop");
			}
			finally
			{
				settings["LINK_WEB_SERVICE"] = service;
			}
			SensEvents.SENS_QOCINFO info = new SensEvents.SENS_QOCINFO();
			monitor.ConnectionMade("LAN", 1, ref info);
			Session.Until(() => session.Form.DISPLAY_MODE == DISPLAY_MODE.Main && session.OnUI(() => network.Enabled));

			monitor.ConnectionLost("LAN", 1);
			Session.Until(() => !session.OnUI(() => network.Enabled));
			Session.Until(() => session.OnUI(() => network.Enabled));
			session.LogOut();
		}

		/// <summary>
		/// A second start hands over to the running instance through the local control service
		/// (LeafService.Client.Run; Mono's mutex is per process, so Main never takes that branch
		/// here): the running instance's window comes up.
		/// </summary>
		[Fact]
		public void ASecondStartBringsUpTheRunningInstancesWindow()
		{
			session.OnUI(() => { session.Form.Visible = false; return 0; });
			client.services.LeafService.Client.Run();
			Session.Until(() => session.OnUI(() => session.Form.Visible));
		}
	}
}
