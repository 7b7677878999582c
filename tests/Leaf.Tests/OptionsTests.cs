/*
 * Drives the running program's windows through the shared Session fixture. It checks the proxy
 * dialog and the saved options, the update check against the repository's version.xml and the
 * installed version in the registry, the About text, and the autorun value. It also checks the
 * local control service, called from a second application domain. Each test starts from the login
 * panel, and tests that change files, registry values or options put them back in finally blocks.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Windows.Forms;
using client.ui;
using client.ui.controls;
using client.ui.helpers;
using DataModelBase.Beans;
using utils.controls;
using utils.helpers;
using Xunit;

namespace Leaf.Tests
{
	/// <summary>
	/// Options and proxy settings, the update check, About, autorun and the local control service,
	/// from the login panel of the running program.
	/// </summary>
	[Collection("session")]
	public class OptionsTests
	{
		private Session session;

		/// <summary>
		/// xUnit builds a new instance for every test, so this logout runs before any test that
		/// finds the form past the login panel.
		/// </summary>
		public OptionsTests(Session session)
		{
			this.session = session;
			if (session.Form.DISPLAY_MODE != DISPLAY_MODE.Login) session.LogOut();
		}

		/// <summary>
		/// The forms belong to the program's UI thread, so the text is read through Invoke. Find
		/// searches nested controls, and the [0] index throws if no control has that name.
		/// </summary>
		private static string Text(Form form, string control)
		{
			return (string)form.Invoke(new Func<string>(() => form.Controls.Find(control, true)[0].Text));
		}

		[Fact]
		public void TheProxySettingsSurviveARestartAndABadPortIsRefused()
		{
			try
			{
				session.Menu("miFile_Options");
				Form options = session.Dialog<OptionsForm>();
				Session.Set(options, f =>
				{
					((TabControl)f.Controls.Find("tcOptions", true)[0]).SelectedTab = (TabPage)f.Controls.Find("tbpConnSett", true)[0];
					((CheckBox)f.Controls.Find("chbManually", true)[0]).Checked = true;
				});
				Session.Click(options, "btnServer");
				Form proxy = session.Dialog<ServerSettings>();
				Session.Set(proxy, f =>
				{
					f.Controls.Find("txtHttp", true)[0].Text = "proxy.example";
					// 65536 is one past the largest port, 65535, so Next shows ERROR_VALUE for the
					// Http port field and leaves the dialog open.
					f.Controls.Find("txtHttpPort", true)[0].Text = "65536";
					((CheckBox)f.Controls.Find("chbAth", true)[0]).Checked = true;
					f.Controls.Find("tbUserName", true)[0].Text = "ann";
					// The colon in the password is checked below to come back whole in the
					// credential.
					f.Controls.Find("tbPassword", true)[0].Text = "pw:1";
				});
				Session.Click(proxy, "btnNext");
				Form error = session.Dialog<MessageForm>();
				Assert.Equal(ConfigurationManager.GetString("ERROR_VALUE", "Http port"), Text(error, "lblMessage"));
				Session.Click(error, "btnCancel");
				// The proxy dialog is still open after the error, so the port is corrected in
				// place and the same Next closes it.
				Session.Set(proxy, f => f.Controls.Find("txtHttpPort", true)[0].Text = "3128");
				Session.Click(proxy, "btnNext");
				session.Gone(proxy);
				Session.Click(options, "btnNext");
				session.Gone(options);

				// What the next start reads.
				Options.Initialize();
				// Initialize reloads the saved options, and the WebProxy is rebuilt from the
				// address and port. Its Address is compared as a Uri, so the root path's slash is
				// part of it.
				Assert.Equal(new[] { "proxy.example", "3128" }, Options.GetUserProxySettings(ProxyType.Http));
				WebProxy web = (WebProxy)Options.WebProxy;
				Assert.Equal(new Uri("http://proxy.example:3128/"), web.Address);
				NetworkCredential account = (NetworkCredential)web.Credentials;
				Assert.Equal("ann", account.UserName);
				Assert.Equal("pw:1", account.Password);
			}
			finally
			{
				// Manual proxy and the account are turned off and the address and port emptied
				// before saving. The checks that follow show that no proxy means an empty list and
				// a WebProxy with a null Address.
				Options.ManuallyProxy = Options.EnableProxyAccount = false;
				Options.HttpProxyAddress = Options.HttpProxyPort = string.Empty;
				Options.SaveOptions();
			}
			Assert.Empty(Options.GetUserProxySettings(ProxyType.Http));
			Assert.Null(((WebProxy)Options.WebProxy).Address);
		}

		[Fact]
		public void CheckForUpdatesShowsNoUpdateAnOptionalOneAndARequiredOne()
		{
			// The served text is kept so that finally can write the file back unchanged.
			string version = Path.Combine(Install.Repository, "install", "DirectoryServer", "version.xml");
			string served = File.ReadAllText(version);
			try
			{
				session.Menu("miHelp_CheckUpdates");
				Form message = session.Dialog<MessageForm>();
				// With the file as served and the installed version as finally leaves it, no
				// update is offered.
				Assert.Equal(ConfigurationManager.GetString("MESSAGE_NO_UPDATE"), Text(message, "lblMessage"));
				Session.Click(message, "btnCancel");
				session.Gone(message);

				// Versions compare part by part as numbers: 1.10.0 follows 1.9.0.
				Installed("1.9.0");
				// Only the Available value changes here, which brings the question form.
				File.WriteAllText(version, served.Replace("<Available>1.0.0<", "<Available>1.10.0<"));
				session.Menu("miHelp_CheckUpdates");
				Form question = session.Dialog<QuestionForm>();
				Assert.Equal(ConfigurationManager.GetString("WARNING_CHECK_VERSION1"), Text(question, "lblMessage"));
				Session.Click(question, "btnNo");
				session.Gone(question);
				Installed("1.0.0");

				// Every occurrence of 1.0.0 in the file is replaced, not only Available. With
				// 1.0.0 installed, this leads to the WARNING_CHECK_VERSION3 message instead of the
				// question.
				File.WriteAllText(version, served.Replace("1.0.0", "1.1.0"));
				session.Menu("miHelp_CheckUpdates");
				message = session.Dialog<MessageForm>();
				Assert.Equal(ConfigurationManager.GetString("WARNING_CHECK_VERSION3"), Text(message, "lblMessage"));
				Session.Click(message, "btnCancel");
				// No browser starts here, so the check ends as if nothing were found.
				message = session.Dialog<MessageForm>();
				Session.Click(message, "btnCancel");
				session.Gone(message);
			}
			finally
			{
				File.WriteAllText(version, served);
				Installed("1.0.0");
			}
		}

		/// <summary>
		/// Writes the installed version that the update check compares against. The client key is
		/// opened writable under the local machine hive, and OpenSubKey gives null if that key does
		/// not exist.
		/// </summary>
		private static void Installed(string version)
		{
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(LeafRegistryManager.KEY_LEAFCLIENT, true))
				key.SetValue(LeafRegistryHelper.VAL_CURRENT_VERSION, version);
		}

		[Fact]
		public void AboutShowsTheInstalledVersion()
		{
			session.Menu("miHelp_About");
			Form about = session.Dialog<AboutForm>();
			// The expected text is ABOUT_DLG_TEXT formatted with 1.0.0, the version that the
			// update test restores.
			Assert.Equal(ConfigurationManager.GetString("ABOUT_DLG_TEXT", "1.0.0"), Text(about, "lblMessage"));
			// Close must run on the UI thread. The lambda returns 0 only because OnUI takes a
			// function with a result.
			session.OnUI(() => { about.Close(); return 0; });
		}

		[Fact]
		public void StartAutomaticallyWritesAndRemovesTheRunValue()
		{
			// The same menu item toggles autorun. Until waits because the menu handler runs on the
			// program's thread.
			session.Menu("miActions_AutoRunApp");
			Session.Until(() => LeafRegistryHelper.AutoRun);
			Assert.Equal(Install.Bin + "\\Leaf.exe", Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("Leaf"));
			session.Menu("miActions_AutoRunApp");
			Session.Until(() => !LeafRegistryHelper.AutoRun);

			// Off where the Run key was never made.
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Run");
			// Setting the flag off must work without the Run key and read back false.
			LeafRegistryHelper.AutoRun = false;
			Assert.False(LeafRegistryHelper.AutoRun);
		}

		/// <summary>
		/// A program calling the local control service (here an application domain of its own):
		/// its user logs in with his own network, creates one more and logs out.
		/// </summary>
		public class Caller : MarshalByRefObject
		{
			/// <summary>
			/// Runs inside the other domain, so the connection limit and the client channel are set
			/// there and go away with it. The result joins, with spaces, the Register and LogIn
			/// results, whether CreateNetwork returned a non-empty id, and the full name of each
			/// listed network.
			/// </summary>
			public string Run(string userId)
			{
				// Mono's web requests keep two connections a host.
				ServicePointManager.DefaultConnectionLimit = 10;
				ChannelServices.RegisterChannel(new HttpClientChannel(new Hashtable(), new BinaryClientFormatterSinkProvider()), false);
				// Returns a remoting proxy for the service at that URL. No call is made until the
				// first method runs.
				ILeafService leaf = (ILeafService)Activator.GetObject(typeof(ILeafService), "http://127.0.0.1:6888/client.services.LeafService");
				string result = leaf.Register(userId, userId + ";Remote", userId + "@example.com", string.Empty) + " " + leaf.LogIn(userId, string.Empty);
				result += " " + (leaf.CreateNetwork("den") != string.Empty);
				foreach (INetwork network in leaf.GetNetwors())
					result += " " + network.FullNetworkName;
				leaf.LogOut();
				return result;
			}
		}

		[Fact]
		public void ARemoteCallerRegistersLogsInCreatesANetworkAndLogsOut()
		{
			// The new domain reuses this domain's setup so that the test assembly and its
			// references load there. Because Caller is a MarshalByRefObject,
			// CreateInstanceAndUnwrap gives a proxy, and Run executes in the other domain.
			AppDomain domain = AppDomain.CreateDomain("caller", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				string result = ((Caller)domain.CreateInstanceAndUnwrap(typeof(Caller).Assembly.FullName, typeof(Caller).FullName)).Run("yara");
				Assert.Equal("True True True My " + ConfigurationManager.DefaultFBNetworkName, result);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
			// After the caller's LogOut the program's own window is back at the login panel.
			Assert.Equal(DISPLAY_MODE.Login, session.Form.DISPLAY_MODE);
			// The server keeps both networks of the caller's account.
			string userId = ConfigurationManager.GetLeafUserId("yara");
			// The server is asked directly, with the id that GetLeafUserId maps the name to and
			// the password the session holds for it.
			client.services.CalmeTroService service = client.services.CalmeTroService.InitializeService(userId, Session.Password(userId));
			Assert.Equal(2, service.getNetworks(userId).Length);
		}
	}
}
