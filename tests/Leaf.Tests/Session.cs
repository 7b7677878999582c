using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using client;
using client.ui;
using client.ui.helpers;
using Xunit;

namespace Leaf.Tests
{
	/// <summary>
	/// The program as the README starts it: the directory-server stand-in on a port of its own
	/// (the test install's UIConfig.xml points there), then LeafClientApp.Main on a UI thread, up
	/// to its main window. Main ends by killing its process, so it is left running for the test
	/// host to end.
	/// </summary>
	public class Session : IDisposable
	{
		public const string SERVER = "http://127.0.0.1:18080/";

		private Process server;
		private Thread ui;

		public MainForm Form;

		public Session()
		{
			string bin = Install.Bin;
			string config = Path.Combine(bin, "UIConfig.xml");
			// The engine's address is the one the second client (Peer) sees this machine at.
			File.WriteAllText(config, File.ReadAllText(config).Replace("http://127.0.0.1:8080/", SERVER)
				.Replace("<Name>VIRTUAL_IP</Name><Value></Value>", "<Name>VIRTUAL_IP</Name><Value>" + Peer.HOST_IP + "</Value>"));

			string dir = Install.Repository;
			server = Process.Start(new ProcessStartInfo("mono", "DirectoryServer.exe " + SERVER.Replace("127.0.0.1", "+"))
				{ WorkingDirectory = Path.Combine(dir, "install", "DirectoryServer", "bin"), UseShellExecute = false, RedirectStandardOutput = true });
			// Its line per request is read away, or the full pipe would stop it.
			server.BeginOutputReadLine();
			Until(() => { try { new WebClient().DownloadString(SERVER + "version.xml"); return true; } catch { return false; } });

			// No automatic log-in left from an earlier run.
			utils.helpers.LeafRegistryHelper.AutoLogin = false;
			utils.helpers.LeafRegistryHelper.LastUser = string.Empty;
			Environment.CurrentDirectory = bin;
			ui = new Thread(() => typeof(LeafClientApp).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
				.Invoke(null, new object[] { new string[] { "/nosplash" } }));
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			Until(() => (Form = LeafClientApp.MainWindow as MainForm) != null && Form.IsHandleCreated && Form.Visible);
		}

		public static void Until(Func<bool> condition, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
		{
			if (!Within(60, condition)) throw new TimeoutException("Still false after 60 s: " + Path.GetFileName(file) + ":" + line);
		}

		/// <summary>
		/// Whether the condition holds within that many seconds.
		/// </summary>
		public static bool Within(int seconds, Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.Now > end) return false;
				Thread.Sleep(100);
			}
			return true;
		}

		/// <summary>
		/// The call on the main window's thread; a thread that does not take it within 60 s fails
		/// the test instead of holding up the run.
		/// </summary>
		public T OnUI<T>(Func<T> call)
		{
			if (!Form.InvokeRequired) return call();
			IAsyncResult pending = Form.BeginInvoke(call);
			if (!pending.AsyncWaitHandle.WaitOne(60000)) throw new TimeoutException("The main window's thread does not answer.");
			return (T)Form.EndInvoke(pending);
		}

		/// <summary>
		/// The dialog of type T once it is open.
		/// </summary>
		public Form Dialog<T>()
		{
			Form found = null;
			Until(() => (found = OnUI(() => { foreach (Form f in Application.OpenForms) if (f is T && f.Visible) return f; return null; })) != null);
			return found;
		}

		/// <summary>
		/// Waits until the form is closed or hidden.
		/// </summary>
		public void Gone(Form form)
		{
			Until(() => !OnUI(() => form.Visible));
		}

		/// <summary>
		/// Clicks the form's button once it can take the click.
		/// </summary>
		public static void Click(Form form, string button)
		{
			Button found = (Button)form.Controls.Find(button, true)[0];
			Until(() => (bool)form.Invoke(new Func<bool>(() => found.CanSelect)));
			form.BeginInvoke(new MethodInvoker(found.PerformClick));
		}

		/// <summary>
		/// Clicks the main window's menu item of that field name.
		/// </summary>
		public void Menu(string name)
		{
			MenuItem item = (MenuItem)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
			Form.BeginInvoke(new MethodInvoker(item.PerformClick));
		}

		public static void Set(Form form, Action<Form> set)
		{
			form.Invoke(new MethodInvoker(() => set(form)));
		}

		/// <summary>
		/// Sends the main window a message, as the local control service and the workers do.
		/// </summary>
		public void Post(Messages message, params string[] keyValues)
		{
			UIEventArgs args = new UIEventArgs((int)message);
			for (int i = 0; i < keyValues.Length; i += 2) args.hash[keyValues[i]] = keyValues[i + 1];
			Form.UpdateBInvoke(args);
		}

		/// <summary>
		/// The password RegistrationForm.Run gives an account.
		/// </summary>
		public static string Password(string userId)
		{
			return utils.helpers.ConfigurationManager.Constraint.GetRemotePassword(userId);
		}

		public void LogIn(string userId, string password)
		{
			Post(Messages.Loggin, "userid", userId, "password", password);
		}

		public void LogOut()
		{
			Post(Messages.ChangeAccount);
			Until(() => Form.DISPLAY_MODE == DISPLAY_MODE.Login && !Form.MsgMap.IsAlive);
		}

		public void Dispose()
		{
			server.Kill();
		}
	}

	[CollectionDefinition("session")]
	public class SessionCollection : ICollectionFixture<Session> {}
}
