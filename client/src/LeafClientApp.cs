using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using p2pclient;
using p2p.Plugin;
using utils.helpers;
using NetAdapter = utils.helpers.NetAdapter;
using dialogs = utils.controls.ConnectionErrorForm;
using cfg = utils.helpers.ConfigurationManager;
using client.services;
using LeafService = client.services.LeafService;
using Leaf.ThreadPool; 
using client.ui;
using client.ui.helpers;

namespace client
{
	/// <summary>
	/// Encapsulates client application data.
	/// </summary>
	public class LeafClientApp
	{
		#region Constructor
		/// <summary>
		/// Create LeafClientApp object
		/// </summary>
		public LeafClientApp()
		{
		}
		#endregion	
		
		#region Public static properties
		/// <summary>
		/// Whether the application restarts after shutdown.
		/// </summary>
		public static bool IsRestartApp
		{
			get { return isRestartApp; }
			set { isRestartApp = value; }
		}

		/// <summary>
		/// Public static property for CalmeTroService.
		/// </summary>
		public static CalmeTroService CalmeTroService
		{
			get { return calmeTroService; } 
			set { calmeTroService = value; }
		}

		/// <summary>
		/// Public static property for P2PManager.
		/// </summary>
		public static P2PManager P2PManager
		{
			get { return p2pmanager; } 
		}

		/// <summary>
		/// Public static property for plgManager.
		/// </summary>
		public static PluginManager PluginManager
		{
			get { return plgManager; } 
		}

		/// <summary>
		/// Current main window of the application.
		/// </summary>
		public static Form MainWindow
		{
			// Holds the splash form once StartSplash has created it, or whatever
			// SetMainWindow stored. It is null before either happens.
			get { return splashmgr.MainWindow; }
		}

		public static bool IsInitNetList
		{
			get { return isInitNetList; }
			set { isInitNetList = value; }
		}
		
		public static bool IsShortcut
		{
			get { return isShortcut; }
			set { isShortcut = value; }
		}

		public static LockManager Locker
		{
			get { return locker; }
		}

		#endregion

		#region Constant fields
		/// <summary>
		/// MUTEX has name <c>mutexName</c>.
		/// </summary>
		private const string mutexName = "{DCB0156F-A71B-4536-BEF7-ABC07BBA2D66}";
		#endregion

		#region Fields

		private static bool isRestartApp = false;

		private static bool isInitNetList = false;

		private static bool isShortcut = false;

		/// <summary>
		/// These static fields are created before Main runs, so the lockers, P2PManager and
		/// SplashManager always exist.
		/// </summary>
		private static LockManager locker = new LockManager();

		/// <summary>
		/// Private static field for CalmeTroService.
		/// </summary>
		private static CalmeTroService calmeTroService = null;

		/// <summary>
		/// Private static field for P2PManager.
		/// </summary>
		private static P2PManager p2pmanager = new P2PManager();

		/// <summary>
		/// Private static field for plgManager.
		/// </summary>
		private static PluginManager plgManager = null;

		/// <summary>
		/// Private static field for splash screen.
		/// </summary>
		private static SplashManager splashmgr = new SplashManager();
		#endregion
				
		#region Static Methods

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{	
			// create new mutex
			bool isNew;
			bool isBackground = false;
			bool isShowSplash = true;
			// Asks for initial ownership. isNew is false when another process already created this
			// mutex, and this process then runs as the client instance.
			Mutex mtx = new Mutex(true, mutexName, out isNew);

			try
            {

				// Arguments are compared exactly and case-sensitively. Unrecognized arguments are
				// ignored.
				foreach(string param in args)
                {
					if (param == "/background")
						isBackground = true;

					if (param == "/nosplash")
						isShowSplash = false;

				}

				// /background suppresses the splash even without /nosplash.
				if(!isBackground)
				{
					if(isShowSplash)
						splashmgr.StartSplash();
				}
                    
                // load XML configuration file
                if (!cfg.Initialize(LeafClientApp.MainWindow, true))
					return;
                
                // Check and return the available adapters for binding
                NetAdapter adapter = new NetAdapter(LeafClientApp.MainWindow);
                // Configuration and adapter checks run in every instance. Returning here still
                // runs the finally block and its shutdown.
                if (!adapter.GetAdapters())
                    return;
                
				// this is client part
				if (!isNew)
				{
                    // A later instance hands over to LeafService.Client. It starts neither the
                    // server nor the main form.
                    LeafService.Client.Run();
				}
				else
				{
					#region initialize the major modules
					// started service
                    LeafService.Server.Start();						

					// init P2PClient
					if (!LeafClientApp.P2PManager.Initialize(LeafClientApp.MainWindow))
						return;

					// init Options
					Options.Initialize();
				
					#endregion

					// The main form is created only after P2PManager and Options are initialized.
					MainForm mainForm = new MainForm();
                
					// program initializing successful!
					if (mainForm.IsInitializingSuccessful(isBackground, splashmgr))
					{
						#region check version of client application
						// Cancelling here returns before InitPlaginManager, so plgManager stays
						// null. Dispose swallows the exception from Destroy.
						using (AppUpdateManager appManager = new AppUpdateManager())
						{
							if (appManager.CheckVersion(LeafClientApp.MainWindow, false, Options.WebProxy) == UpdateState.CRITICAL)
								return;
						}
					
						#endregion

						// init plaginManager
						InitPlaginManager();

						// show main form
                        LeafService.LeafService.Kernel = mainForm;
						// Blocks until the main form closes.
						Application.Run(mainForm);
					}			
				}
			}
			catch (Exception ex)
			{
				// The dialog owner is MainWindow, which may still be the splash form or null at
				// this point.
				cfg.ToConsole(ex.StackTrace);
				utils.controls.MessageForm.Show(LeafClientApp.MainWindow, ex.Message, ConfigurationManager.GetString("DEFAULT_CAPTION"), utils.controls.TypeIcon.ERROR);
			}
			finally
			{
				// release our lock
				mtx.Close();
				
				// shutdown
				LeafService.Server.Stop();
				// Runs for every instance, including one that never initialized P2P or plugins.
				// Dispose swallows errors from both.
				Dispose();
				// The new process starts after the mutex handle is closed, so it can create the
				// mutex afresh and run as the first instance.
				if (isRestartApp)
				{
					RestartApp();
				}

				// Ends the process even if other threads are still running.
				CloseProcess();
			}							
		}

		/// <summary>
		/// Restart application routine.
		/// </summary>
		private static void RestartApp()
		{
			Process proc = new Process();
			// Relaunches the entry executable without arguments, so /background and /nosplash are
			// not carried over.
			proc.StartInfo = new ProcessStartInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
			proc.Start();
		}
		
		/// <summary>
		/// Creates and initializes the plugin manager.
		/// </summary>
		private static void InitPlaginManager()
		{
			// Needs the P2PClient, so it must run after P2PManager.Initialize has succeeded.
			plgManager = new PluginManager(cfg.DefaultPath, p2pmanager.P2PClient);
			plgManager.Init();
		}

		/// <summary>
		/// All resourses that will be dispose for our application
		/// </summary>
		private static void Dispose()
		{		
			// Shutdown order is P2P client first, then plugins, then configuration.
			p2pmanager.Dispose();
			try 
			{
				plgManager.Destroy();
			}
			catch{}
			
			cfg.Destroy(true);
		}			

		/// <summary>
		/// Finalize all proccess
		/// </summary>
		private static void CloseProcess()
		{				
			Process.GetCurrentProcess().Close();
			Process.GetCurrentProcess().Kill();
		}
		#endregion
	}
	
	/// <summary>
	/// Holds the application's lockers.
	/// </summary>
	public class LockManager
	{
		private Locker p2pLocker = null;
		private Locker loginLocker = null;
		private Locker remLocker = null;

		/// <summary>
		/// Three independent lockers. UserManager checks only P2PLocker before service calls.
		/// </summary>
		public LockManager()
		{
			p2pLocker = new Locker();
			loginLocker = new Locker();
			remLocker = new Locker();
		}

		public Locker P2PLocker
		{
			get { return p2pLocker; }
		}

		public Locker LoginLocker
		{
			get { return loginLocker; }
		}

		public Locker RemLocker
		{
			get { return remLocker; }
		}
	}	

	/// <summary>
	/// Shows and closes the splash screen.
	/// </summary>
	public class SplashManager
	{
		#region Variables
		private SplashForm splash = null;
		private Form mainWindow = null;
		#endregion

		#region Public Methods
		
		public void StartSplash()
		{
			// The splash is shown on the starting thread, which goes on to load the settings and
			// build the main form: Mono's System.Drawing does not stand fonts used on two threads
			// at once.
			this.InnerStartSplash(null);
		}

		public void StopSplash()
		{
			// Does nothing if no splash was shown. Otherwise the Close call runs on the splash's
			// thread through Invoke.
			if (splash != null)
				splash.Invoke( new SplashDelegate(this.InnerStopSplash));
		}

		public void SetMainWindow(Form mWin)
		{
			mainWindow = mWin;
		}

		public Form MainWindow
		{
			get { return mainWindow; }
		}

		#endregion

		#region private Methods

		private object InnerStartSplash(object obj)
		{
			// MainWindow points at the splash until SetMainWindow replaces it.
			mainWindow = splash = new SplashForm();
			// Drawn now; it stays up until the main form's load closes it.
			splash.Show();
			Application.DoEvents();
			return null;
		}

		private void InnerStopSplash()
		{
			splash.Close();
		}
		#endregion

		private delegate void SplashDelegate();
	}

	/// <summary>
	/// Wraps the peer-to-peer client manager.
	/// </summary>
	public class P2PManager
	{
		#region Private fields

		private P2PClientManager p2pmanager = null;
		private P2PListener listener = null;

		private bool isInitP2PClient = true;
		private bool isP2PConnect = false;
		#endregion
		
		#region Constructor
		public P2PManager()
		{
		}
		#endregion
		
		#region Public methods

		/// <summary>
		/// Exceptions from Destroy and CleanupParam are swallowed, including when Initialize never
		/// created the manager.
		/// </summary>
		public void Dispose()
		{
			try
            {
				p2pmanager.Destroy();
				P2PClientManager.CleanupParam();
			}
			catch{}
		}

		/// <summary>
		/// Initializes the peer-to-peer client manager.
		/// </summary>
		/// <param name="owner">Owner of the error dialog.</param>
		/// <returns>true on success.</returns>
		public bool Initialize(Form owner)
		{
			bool result = true;
			// The code is appended to this text, for example "Error code: -3" when Init returns
			// -3.
			string detail = "Error code: ";
			int code = 0;
            
			try
			{
				// Only the first call does any work. Later calls return true without
				// re-initializing.
				if (p2pmanager == null)
				{
                    /// Turn up the debug level 
                    P2PClientManager.SetParam(P2PClientManager.PARAM_DEBUG,
                                              Convert.ToInt32(ConfigurationManager.GetString("LOG_LEVEL")));
                    
                    
					p2pmanager = P2PClientManager.GetInstance();
					if (p2pmanager != null)
					{
                        code = p2pmanager.Init();
						detail += code.ToString();
					}
					else 
					{
						detail += ConfigurationManager.GetString("P2PCONNECTION_UNKNOWN_ERROR");
						result = false;
					}

					// A missing manager or a negative Init code counts as failure. Zero or positive
					// is accepted.
					if (p2pmanager == null || code < 0)
                    {
						result = false;
                    }
					else
                    {
						// Set initial parameters for p2pmanager
						foreach (P2PSetting p2pSetting in ConfigurationManager.GetArray("P2PSETTINGS"))
						{
							// Type 0 settings are applied as int and Type 1 as string. Other types
							// are skipped.
							if (p2pSetting.Type == 0)
								p2pmanager.SetP2PParam(p2pSetting.Name, (int)p2pSetting.Value); 

							if (p2pSetting.Type == 1)
								p2pmanager.SetP2PParam(p2pSetting.Name, (string)p2pSetting.Value); 
						}
						
						result = true;
					}
				}
			}
			catch
			{
				// Any exception is reported through the dialog below, with whatever detail was
				// gathered so far.
				result = false;
			}

			// P2PClientManager Init (code < 0) 
			if (!result)
			{
				dialogs.Show( owner, 
					           ConfigurationManager.GetString( "P2PINIT_ERROR"),
							   detail,
					           ConfigurationManager.GetString( "DEFAULT_CAPTION"),
					           utils.controls.TypeIcon.ERROR);
			}
			
			return result;
		}

		#endregion
	
		#region Public properties

		public P2PClientManager P2PClient
		{
			get { return p2pmanager; }
		}
		
		public P2PListener P2PListener
		{
			get 
			{
				// The listener is created on first read of the property.
				if(listener == null)
				{
                    listener = new P2PListener();
				}
				return listener;
			}			
		}

		public bool IsInitP2PClient
		{
			get { return isInitP2PClient; }
		}

		public bool IsP2PConnect
		{
			get { return isP2PConnect; }
			set { isP2PConnect = value; }
		}

		#endregion
	}
}
