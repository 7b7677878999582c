/*
 * Runs the application's main window, which swaps between a fixed-size login panel and a resizable
 * main panel and keeps a tray icon, title and menus in step with the connection state. Other
 * threads send messages through UpdateInvoke or UpdateBInvoke; these are marshalled to the UI
 * thread into UIUpdate. UIUpdate first forwards each message to the main panel, then switches on
 * its id to the login, logout, error and waiting-state handlers. IsInitializingSuccessful must run
 * before the form is shown: it builds the controls, the progress bar, the message map and the
 * connection manager, and MainForm_Load and most handlers use them. Closing the window only hides
 * it, while Exit, session end and power events go through PreLogOut. PreLogOut stops a running
 * message map and returns false, so the actual close comes from a later message or a repeated
 * Exit.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using utils.helpers;
using utils.controls;
using LeafShareContainer.utils;

namespace client.ui
{
	/// <summary>
	/// Principal form.  
	/// </summary>
	public class MainForm : System.Windows.Forms.Form, utils.controls.Helpers.IMainFormContainer
  {
    #region Constants

    /// <summary>
    /// Constant of the default size.
    /// </summary>
    private static readonly Size kDfltFormSize = new Size(309, 393);

    #endregion

    #region Componentes

    /// <summary>
    /// Stays null until IsInitializingSuccessful builds it. EnablePrgBar and SetNotificationStr use
    /// it without a null check, so they must not run before that call succeeds.
    /// </summary>
    private client.ui.controls.ImageProgressBar progressBar = null;
    private StatusBar statusBar = null;
    private client.ui.controls.MainPanel pnlMain = null;
    private Panel pnlLogin = null;

    /// <summary>
    /// Holds the File, Actions and Help menus. DisabledAllMenu disables these top-level items,
    /// which makes their submenus unreachable.
    /// </summary>
    private MainMenu mainMenu = null;
    private MenuItem miFile = null;
    private MenuItem miFile_EditProfile = null;
    private MenuItem miFile_Options = null;
    private MenuItem miFile_Separator1 = null;
    private MenuItem miFile_Login = null;
    private MenuItem miFile_Logout = null;
    private MenuItem miFile_Separator2 = null;
    private MenuItem miFile_Close = null;
    private MenuItem miFile_Separator3 = null;
    private MenuItem miFile_Exit = null;

    private MenuItem miHelp = null;
    private MenuItem miHelp_General = null;
    private MenuItem miHelp_FAQ = null;    
    private MenuItem miHelp_Separator1 = null;
    private MenuItem miHelp_CheckUpdates = null;
    private MenuItem miHelp_Separator2 = null;
    private MenuItem miHelp_About = null;
    private MenuItem miHelp_Separator3 = null;
    private MenuItem miHelp_PortFrwd = null;
    private MenuItem miHelp_Xbox = null;
    private MenuItem miHelp_FileShare = null;
    private MenuItem miHelp_VPN = null;
    private MenuItem miHelp_Forumns = null;

    private MenuItem miActions = null;
    private MenuItem miActions_AddMember = null;
    private MenuItem miActions_RemoveMember = null;
    private MenuItem miActions_Separator1 = null;
    private MenuItem miActions_AddNetwork = null;
    private MenuItem miActions_DeleteNetwork = null;
    private MenuItem miActions_Separator2 = null;
    private MenuItem miActions_AutoRunApp = null;
    private MenuItem miTools = null;
    private MenuItem miSettings = null;

    /// <summary>
    /// Context menu of the tray icon. Its Log Out and Exit items share their click handlers with
    /// the File menu.
    /// </summary>
    private ContextMenu contMenu = null;
    private MenuItem miCon_Open = null;
    private MenuItem miCon_Close = null;
    private MenuItem miCon_Logout = null;
    private MenuItem miCon_Separator = null;
    private MenuItem miCon_Exit = null;
    /// <summary>
    /// Tray icon. A double-click opens the window, and its tooltip text shows the online or offline
    /// state set by ToggleDisplay and SetNotificationStr.
    /// </summary>
    private NotifyIcon notifyIcon = null;
    /// <summary>
    /// Never shown. Its Y position is the only thing used, as the vertical position of the progress
    /// bar.
    /// </summary>
    private System.Windows.Forms.Label lblProgBarLoc = null;
    /// <summary>
    /// The button's caption also works as state: "Stop" marks the waiting-for-connection state.
    /// btnLogin_Click and LogOut compare against that exact text, so a changed caption changes
    /// their behaviour.
    /// </summary>
    private System.Windows.Forms.Button btnLogin = null;
    private System.Windows.Forms.PictureBox pctLogo = null;
    
    /// <summary>
    /// Container to the components.
    /// </summary>
    private System.ComponentModel.IContainer components;

    #endregion   
    
    #region Attributes

    /// <summary>
    /// Indicator of the current state of the main window.
    /// </summary>
    private DISPLAY_MODE displayMode = DISPLAY_MODE.None;

    /// <summary>
    /// Manipulator of the account of the user.
    /// </summary>
    private LoginManager loginManager = new LoginManager();

    /// <summary>
    /// Map of the treatment of messages.
    /// </summary>
    private client.ui.helpers.MessagesMap msgMap = null;

    /// <summary>
    /// List of the forms active.
    /// </summary>
    private ArrayList activeFormsList = new ArrayList();

    /// <summary>
    /// Flag to indicate if the window must be visible.
    /// </summary>
    private bool showWindow = true;

    /// <summary>
    /// Flag to indicate if the LogOut was done.
    /// </summary>
    private bool isLogOut = false;

    /// <summary>
    /// Controller of the connection wait screen.
    /// </summary>
    private ConnManager connManager = null;

    /// <summary>
    /// Indicator that is used to control when the application have to close.
    /// </summary>
    private bool isClosed = false;

    /// <summary>
    /// Manipulator of the loading message.
    /// </summary>
    private SplashManager splashmgr = null;

    #endregion

    /// <summary>
	/// Constructor of the class MainForm.
	/// </summary>
	public MainForm()
	{
      // Raises the priority of the thread that constructs the form, which is normally the UI
      // thread. Controls are not built here; that happens in IsInitializingSuccessful through
      // Initialize.
      Thread.CurrentThread.Priority = System.Threading.ThreadPriority.AboveNormal;
    }

    #region Destructor

    /// <summary>
    /// Destructor of the class
    /// </summary>
    ~MainForm()
    {
      // Passes false, so the finalizer never disposes the component container and only the base
      // cleanup runs.
      Dispose(false);
    }

    #endregion

    #region Main methods of windows control

    /// <summary>
    /// Liberates the resources used by the form.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose, and only if InitializeComponent
			// ran and created the container.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			
      base.Dispose( disposing );
		}
    
    #endregion

    #region Events Reimplementations

    /// <summary>
    /// Events procedure of the Windows messages.
    /// </summary>
    /// <param name="m">Windows message</param>
    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
      // The system uses the low four bits of the WM_SYSCOMMAND wParam internally, so they are
      // masked off before the compare with SC_CLOSE. The title-bar close button or Alt+F4
      // therefore hides the window instead of closing it.
      if (m.Msg == Win32API.WM_SYSCOMMAND &&
        (((int)m.WParam & 0xfff0) == Win32API.SC_CLOSE))
      {
        //When received a command to close must hide the Form.
        PreVisibleChange(false);
        // Returning here skips base.WndProc, so the default close handling never sees this
        // command.
        return;
      }
      else if (m.Msg == Win32API.WM_POWERBROADCAST)
      {
        //When the power state changes.
        PrePowerLose(m.WParam);
      }

      // When the session ends, the form closes only if PreLogOut reports nothing left to wait for.
      // In both cases the message still goes on to the base handler below.
      if (m.Msg == Win32API.WM_QUERYENDSESSION ||
          m.Msg == Win32API.WM_ENDSESSION)
      {
        //When the machine will shut down.
        if (PreLogOut(true))
        {
          Close();
        }
      }

      // The base handler runs before the WM_CLOSE check, so PreCloseForm runs only after the
      // default WM_CLOSE processing has returned.
      base.WndProc(ref m);

      // Any WM_CLOSE that reaches this point triggers the cleanup in PreCloseForm, which includes
      // saving the window location.
      if (m.Msg == Win32API.WM_CLOSE)
      {
        //Treats of the shutdown.
        PreCloseForm();
      }
    }

    /// <summary>
    /// On Key Press
    /// </summary>
    /// <param name="e">Key event args</param>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      // ESC
      if(e.KeyChar == 27)
      {
        // ESC hides the window like the close button does. KeyPreview is set, so the form sees the
        // key before the focused control.
        PreVisibleChange(false);
      }
    }

    #endregion

    #region Component inicializator
    /// <summary>
    /// Procedure to build the components.
    /// </summary>
		private void InitializeComponent()
		{
      //Components
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));

      //Menu
      this.mainMenu = new MainMenu();
      this.miFile= new MenuItem();
      this.miFile_EditProfile = new MenuItem();
      this.miFile_Options = new MenuItem();
      this.miFile_Separator1 = new MenuItem();
      this.miFile_Login = new MenuItem();
      this.miFile_Logout = new MenuItem();
      this.miFile_Separator2 = new MenuItem();
      this.miFile_Close = new MenuItem();
      this.miFile_Separator3 = new MenuItem();
      this.miFile_Exit = new MenuItem();
      
      this.miActions = new MenuItem();
      this.miActions_AddMember = new MenuItem();
      this.miActions_RemoveMember = new MenuItem();
      this.miActions_Separator1 = new MenuItem();
      this.miActions_AddNetwork = new MenuItem();
      this.miActions_DeleteNetwork = new MenuItem();
      this.miActions_Separator2 = new MenuItem();
      this.miActions_AutoRunApp = new MenuItem();
      this.miTools = new MenuItem();
      this.miSettings = new MenuItem();

      this.miHelp = new MenuItem();
      this.miHelp_General = new MenuItem();
      this.miHelp_FAQ = new MenuItem();      
      this.miHelp_Separator1 = new MenuItem();
      this.miHelp_CheckUpdates = new MenuItem();
      this.miHelp_Separator2 = new MenuItem();
      this.miHelp_About = new MenuItem();
      this.miHelp_Separator3 = new MenuItem();
      this.miHelp_PortFrwd = new MenuItem();
      this.miHelp_Xbox = new MenuItem();
      this.miHelp_FileShare = new MenuItem();
      this.miHelp_VPN = new MenuItem();
      this.miHelp_Forumns = new MenuItem();
      
      this.miCon_Open = new MenuItem();
      this.miCon_Close = new MenuItem();
      this.miCon_Logout = new MenuItem();
      this.miCon_Separator = new MenuItem();
      this.miCon_Exit = new MenuItem();

      //StatusBar
      this.statusBar = new StatusBar();

      this.pnlLogin = new Panel();
      this.btnLogin = new System.Windows.Forms.Button();
      this.lblProgBarLoc = new System.Windows.Forms.Label();

      this.contMenu = new ContextMenu();

      this.notifyIcon = new NotifyIcon(this.components);
      
      this.pctLogo = new System.Windows.Forms.PictureBox();

      this.pnlMain = new client.ui.controls.MainPanel();
      this.pnlMain.SuspendLayout();
      pnlLogin.SuspendLayout();
      this.SuspendLayout();

      this.notifyIcon.ContextMenu = this.contMenu;
      this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
      this.notifyIcon.Text = "";
      this.notifyIcon.Visible = true;
      this.notifyIcon.DoubleClick += new System.EventHandler(this.miCon_Open_Click);
      
      this.mainMenu.MenuItems.AddRange(new MenuItem[3]{this.miFile, this.miActions, this.miHelp});
      
			this.miFile.Index = 0;
      this.miFile.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[9]{this.miFile_EditProfile,
                                             this.miFile_Options, 
                                             this.miFile_Separator1, 
                                             this.miFile_Login, 
                                             this.miFile_Logout, 
                                             this.miFile_Separator2,
                                             this.miFile_Close,
                                             this.miFile_Separator3,
                                             this.miFile_Exit});
      this.miFile.Text = "&File";
 
      this.miFile_EditProfile.Enabled = false;
      this.miFile_EditProfile.Index = 0;
      this.miFile_EditProfile.Text = "E&dit my profile";
      this.miFile_EditProfile.Click += new System.EventHandler(this.miFile_EditProfile_Click);

      this.miFile_Options.Enabled = true;
      this.miFile_Options.Index = 1;
      this.miFile_Options.Text = "O&ptions";
			this.miFile_Options.Click += new System.EventHandler(this.miFile_Options_Click);

      this.miFile_Separator1.Index = 2;
      this.miFile_Separator1.Text = "-";

			this.miFile_Login.Enabled = true;
			this.miFile_Login.Index = 3;
      this.miFile_Login.Text = "L&og In";
      this.miFile_Login.Click += new System.EventHandler(this.miFile_Login_Click);

      this.miFile_Logout.Enabled = false;
      this.miFile_Logout.Index = 4;
      this.miFile_Logout.Text = "L&og Out";
			this.miFile_Logout.Click += new System.EventHandler(this.miFile_Logout_Click);

      this.miFile_Separator2.Index = 5;
      this.miFile_Separator2.Text = "-";

			this.miFile_Close.Enabled = true;
			this.miFile_Close.Index = 6;
      this.miFile_Close.Text = "C&lose";
      this.miFile_Close.Click += new System.EventHandler(this.miFile_Close_Click);

      this.miFile_Separator3.Index = 7;
      this.miFile_Separator3.Text = "-";

      this.miFile_Exit.Index = 8;
			this.miFile_Exit.Text = "E&xit";
			this.miFile_Exit.Click += new System.EventHandler(this.miFile_Exit_Click);

      this.miActions.Enabled = true;
      this.miActions.Index = 1;
      this.miActions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[7]{  this.miActions_AutoRunApp,
                                                                               this.miActions_Separator1,
                                                                               this.miActions_AddMember,
                                                                               this.miActions_RemoveMember,
                                                                               this.miActions_Separator2,
                                                                               this.miActions_AddNetwork,
                                                                               this.miActions_DeleteNetwork
                                                                            });
      this.miActions.Text = "&Actions";

      this.miActions_AutoRunApp.Index = 0;
      this.miActions_AutoRunApp.Text = "S&tart a&utomatically when s&tarting Windows";
      this.miActions_AutoRunApp.Checked = false;
      this.miActions_AutoRunApp.Click += new System.EventHandler(this.miActions_AutoRunApp_Click);
      
      this.miActions_Separator1.Index = 1;
      this.miActions_Separator1.Text = "-";

      this.miActions_AddMember.Index = 2;
      this.miActions_AddMember.Text = "A&dd a member";
      this.miActions_AddMember.Click += new System.EventHandler(this.miActions_AddMember_Click);

      this.miActions_RemoveMember.Index = 3;
      this.miActions_RemoveMember.Text = "R&emove a member";
      this.miActions_RemoveMember.Click += new System.EventHandler(this.miActions_RemoveMember_Click);

      this.miActions_Separator2.Index = 4;
      this.miActions_Separator2.Text = "-";

      this.miActions_AddNetwork.Index = 5;
      this.miActions_AddNetwork.Text = "A&dd a network";
      this.miActions_AddNetwork.Click += new System.EventHandler(this.miActions_AddNetwork_Click);

      this.miActions_DeleteNetwork.Visible = false;
      this.miActions_DeleteNetwork.Index = 6;
      this.miActions_DeleteNetwork.Text = "D&elete a network";
      this.miActions_DeleteNetwork.Click += new System.EventHandler(this.miActions_DeleteNetwork_Click);

      this.miHelp.Index = 2;
      this.miHelp.MenuItems.AddRange(
        new System.Windows.Forms.MenuItem[12]{ this.miHelp_General, 
                                               this.miHelp_FAQ,                                               
                                               this.miHelp_Separator1,                                               
                                               this.miHelp_CheckUpdates,
                                               this.miHelp_Separator2,
                                               this.miHelp_About, 
                                               this.miHelp_Separator3,
                                               this.miHelp_PortFrwd,
                                               this.miHelp_Xbox,
                                               this.miHelp_FileShare,
                                               this.miHelp_VPN,
                                               this.miHelp_Forumns});
      this.miHelp.Text = "&Help";

      this.miHelp_General.Index = 0;
			this.miHelp_General.Text = "G&eneral";
	    this.miHelp_General.Click += new System.EventHandler(this.miHelp_General_Click);

      this.miHelp_FAQ.Index = 1;
			this.miHelp_FAQ.Text = "FAQ";
			this.miHelp_FAQ.Click += new System.EventHandler(this.miHelp_FAQ_Click);
     
		  this.miHelp_Separator1.Index = 2;
      this.miHelp_Separator1.Text = "-";

      this.miHelp_CheckUpdates.Index = 3;
      this.miHelp_CheckUpdates.Text = "C&heck for updates";
			this.miHelp_CheckUpdates.Click += new System.EventHandler(this.miHelp_CheckUpdates_Click);
      
      this.miHelp_Separator2.Index = 4;
      this.miHelp_Separator2.Text = "-";

      this.miHelp_About.Index = 5;
      this.miHelp_About.Text = "A&bout";      
      this.miHelp_About.Click += new System.EventHandler(this.miHelp_About_Click);

      this.miHelp_Separator3.Index = 6;
      this.miHelp_Separator3.Text = "-";

      this.miHelp_PortFrwd.Index = 7;
      this.miHelp_PortFrwd.Text = "P&ort forwarding";
      this.miHelp_PortFrwd.Click += new System.EventHandler(this.miHelp_PortFrwd_Click);

      this.miHelp_Xbox.Index = 8;
      this.miHelp_Xbox.Text = "X&box";
      this.miHelp_Xbox.Click += new System.EventHandler(this.miHelp_Xbox_Click);

      this.miHelp_FileShare.Index = 9;
      this.miHelp_FileShare.Text = "F&ile share";
      this.miHelp_FileShare.Click += new System.EventHandler(this.miHelp_FileShare_Click);

      this.miHelp_VPN.Index = 10;
      this.miHelp_VPN.Text = "VPN";
      this.miHelp_VPN.Click += new System.EventHandler(this.miHelp_VPN_Click);

      this.miHelp_Forumns.Index = 11;
      this.miHelp_Forumns.Text = "F&orums";
      this.miHelp_Forumns.Click += new System.EventHandler(this.miHelp_Forumns_Click);
      
      this.contMenu.MenuItems.AddRange(
			  new System.Windows.Forms.MenuItem[5]{this.miCon_Open, 
                                               this.miCon_Close,
                                               this.miCon_Logout,
                                               this.miCon_Separator,
                                               this.miCon_Exit});

      this.miCon_Open.Enabled = false;
      this.miCon_Open.Index = 0;
      this.miCon_Open.Text = "O&pen Leaf";
      this.miCon_Open.Click += new System.EventHandler(this.miCon_Open_Click);

      this.miCon_Close.Enabled = true;
      this.miCon_Close.Index = 1;
      this.miCon_Close.Text = "Close Leaf";
      this.miCon_Close.Click += new System.EventHandler(this.miCon_Close_Click);

      this.miCon_Logout.Enabled = false;
      this.miCon_Logout.Index = 2;
      this.miCon_Logout.Text = "L&og Out           ";
      this.miCon_Logout.Click += new System.EventHandler(this.miFile_Logout_Click);

      this.miCon_Separator.Index = 3;
      this.miCon_Separator.Text = "-";

      this.miCon_Exit.Index = 4;
      this.miCon_Exit.Text = "E&xit";
      this.miCon_Exit.Click += new System.EventHandler(this.miFile_Exit_Click);

      this.statusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.statusBar.Location = new System.Drawing.Point(0, 374);
      this.statusBar.Name = "statusBar";
      this.statusBar.Size = new System.Drawing.Size(309, 19);
      this.statusBar.TabIndex = 2;

      this.pnlLogin.Controls.Add(this.pctLogo);
      this.pnlLogin.Controls.Add(this.btnLogin);
      this.pnlLogin.Controls.Add(this.lblProgBarLoc);
      this.pnlLogin.Controls.Add(this.statusBar);
      this.pnlLogin.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlLogin.Location = new System.Drawing.Point(0, 0);
      this.pnlLogin.Name = "pnlLogin";
      this.pnlLogin.Size = new System.Drawing.Size(309, 393);
      this.pnlLogin.TabIndex = 7;

      // btnLogin
      this.btnLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnLogin.Location = new System.Drawing.Point(100, 200);
      this.btnLogin.Name = "btnLogin";
      this.btnLogin.Size = new System.Drawing.Size(108, 23);
      this.btnLogin.TabIndex = 7;
      this.btnLogin.Text = "Click here to log in";
      this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
      
      // lblProgBarLoc
      this.lblProgBarLoc.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lblProgBarLoc.Location = new System.Drawing.Point(11, 243);
      this.lblProgBarLoc.Name = "lblProgBarLoc";
      this.lblProgBarLoc.Size = new System.Drawing.Size(287, 20);
      this.lblProgBarLoc.TabIndex = 6;
      this.lblProgBarLoc.Text = "place holder for progress bar";
      this.lblProgBarLoc.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;      
      this.lblProgBarLoc.Visible = false;

      this.pnlMain.Owner = this;
      this.pnlMain.TabIndex = 8;
      this.pnlMain.Visible = false;
      this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;

      //Logo
      this.pctLogo.Name = "pctLogo";
      this.pctLogo.TabIndex = 8;
      this.pctLogo.TabStop = false;
      this.pctLogo.Size = new System.Drawing.Size(214, 41);
      this.pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;

			this.AcceptButton = this.btnLogin;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.BackColor = System.Drawing.SystemColors.Control;
      this.ClientSize = new System.Drawing.Size(309, 393);
      this.TopLevel = true;
      this.KeyPreview = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Controls.Add(pnlLogin);
      this.Controls.Add(pnlMain);
      this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Load += new System.EventHandler(this.MainForm_Load);

      this.pnlMain.ResumeLayout(false);
      this.pnlLogin.ResumeLayout(false);
      this.ResumeLayout(false);
		}

    #endregion        

    #region Process

    /// <summary>
    /// Initializes the components in time of execution.
    /// </summary>
    private void Initialize()
    {
      // The controls must exist before ToggleDisplay sets their state. Login mode also clears the
      // documents folder and closes child forms.
      this.InitializeComponent();
      this.ToggleDisplay(DISPLAY_MODE.Login);
      // The check mark mirrors the registry auto-run value. ChangeAutoRun keeps the two in sync
      // after this.
      this.miActions_AutoRunApp.Checked = LeafRegistryHelper.AutoRun;
    }

    /// <summary>
    /// Gets the progress bar image
    /// </summary>
    /// <returns>Image progress bar</returns>
    private controls.ImageProgressBar GetImageProgressBar()
    {
      // Builds the animated bar from two configured image lists, enabled and disabled, paired by
      // index.
      controls.ImageProgressBar ib = new client.ui.controls.ImageProgressBar();

      System.Collections.ArrayList EnabledImages  = ConfigurationManager.GetArrayImage("PROG_BAR_ENABLED_IMAGES");
      System.Collections.ArrayList DesabledImages = ConfigurationManager.GetArrayImage("PROG_BAR_DESABLED_IMAGES");

      // Both lists must be non-empty and the same length. For example, 5 enabled and 4 disabled
      // images fail: an error box is shown and null is returned, which makes initialization fail.
      if (EnabledImages.Count == 0 || DesabledImages.Count == 0 || (DesabledImages.Count > 0 && EnabledImages.Count != DesabledImages.Count))
      { 
        // The owner is taken from LeafClientApp.MainWindow, not from this form.
        MessageForm.Show(LeafClientApp.MainWindow, "It isn't possible to load resources", "Leaf Client", TypeIcon.ERROR);
        return null;
      }

      for (int c = 0; c < EnabledImages.Count; c++)
      { 
        // Each configured image is copied into a new Bitmap before it is handed to the bar.
        controls.ProgressBarImage pbi = new controls.ProgressBarImage(new Bitmap((Image)EnabledImages[c]), new Bitmap((Image)DesabledImages[c]));
        ib.AppendImage(pbi);
      }

      // The bar is returned without a position or parent. IsInitializingSuccessful places it and
      // adds it to the login panel.
      return ib;
    }

    /// <summary>
    /// Process that defines if the initialization is successful.
    /// </summary>
    /// <param name="background">Indicates if the window should be launched in the background.</param>
    /// <param name="splashmanager">Manipulator of the loading.</param>
    /// <returns>true if were done, with success.</returns>
    public bool IsInitializingSuccessful(bool background, SplashManager splashmanager)
    {
      //Initializes the components.
      this.Initialize();
      // Stored before any step that can fail, because MainForm_Load later stops the splash through
      // this reference.
      this.splashmgr = splashmanager;

      // A null bar ends initialization with false, and the rest of the setup does not run.
      this.progressBar = GetImageProgressBar();

      if (progressBar == null)
      {
        return false;
      }

      //Logo
      pctLogo.Image = ConfigurationManager.GetImage("LOGIN_WINDOW_IMAGE");
      // Centres the logo on the form's outer width at a fixed Y of 140, using integer division.
      // Example: width 309 and logo width 214 give 154 - 107 = 47.
      pctLogo.Location = new Point(Convert.ToInt32(this.Size.Width / 2) - Convert.ToInt32(pctLogo.Size.Width / 2), 140);

      // Centres the bar in the login panel at the Y of the hidden placeholder label, which is 243.
      this.progressBar.Location = new Point(pnlLogin.Width / 2 - this.progressBar.Width / 2, lblProgBarLoc.Location.Y);

      // The bar lives on the login panel, so it is visible only in login mode.
      this.pnlLogin.Controls.Add(this.progressBar);

      //need to be afer all SuspendLayout PerformLayout
      if (!(ShowInTaskbar = !background))
      {
        // In a background start ShowInTaskbar is now false. The window is minimized and hidden,
        // and the tray Open item becomes enabled. PreVisibleChange(true) later restores it.
        this.WindowState = FormWindowState.Minimized;
        this.PreVisibleChange(false);       
      }

      // Loads stored login settings, then creates the message map and the connection manager. Any
      // exception makes initialization return false, and msgMap or connManager may then be left
      // null.
      try
      {
        loginManager.LoadRegistrySettings();
        msgMap = new client.ui.helpers.MessagesMap();
        connManager = new ConnManager();
      }
      catch
      {
        return false;
      }

      // Positioning comes last, from the location saved in the registry, clamped to the screen.
      this.SetLocation();

      return true;
    }

    /// <summary>
    /// Request of atualization of the form´s components in another Thread.
    /// </summary>
    /// <param name="args">Events argumments.</param>
    public void UpdateBInvoke(client.ui.helpers.UIEventArgs args)
    {
      // Thread entry point that queues UIUpdate on the UI thread and returns without waiting.
      // Callers are serialised on the form's monitor, and PulseAll wakes any thread waiting on it.
      // An exception is discarded, and the update is then lost.
      try
      {
        System.Threading.Monitor.Enter(this);

        UIUpdateDelegate update = new UIUpdateDelegate(this.UIUpdate);
        // BeginInvoke only queues the call, so UIUpdate runs later, after this lock has been
        // released.
        BeginInvoke(update, new object[] { args });
      }
      catch { }
      finally
      {
        System.Threading.Monitor.PulseAll(this);
        System.Threading.Monitor.Exit(this);
      }
    }

    /// <summary>
    /// Request of atualization of the form´s components in another Thread.
    /// </summary>
    /// <param name="args">Events argumments.</param>
    public void UpdateInvoke(client.ui.helpers.UIEventArgs args)
    {
      // Same as UpdateBInvoke, except Invoke blocks until UIUpdate has finished on the UI thread.
      // The caller holds the form's monitor for that whole time, and exceptions are discarded.
      try
      {
        System.Threading.Monitor.Enter(this);

        UIUpdateDelegate update = new UIUpdateDelegate(this.UIUpdate);
        Invoke(update, new object[] { args });
      }
      catch { }
      finally
      {
        System.Threading.Monitor.PulseAll(this);
        System.Threading.Monitor.Exit(this);
      }
    }

    #endregion 
    
    #region Propperties

    /// <summary>
    /// Property to access the member loginManager.
    /// </summary>
    public LoginManager LoginManager
    {
      get
      {
        return this.loginManager;
      }
    }

    /// <summary>
    /// Property to access the member activeFormsList.
    /// </summary>
    public ArrayList ActiveFormsList
    {
      get
      {
        // Returns the live list, not a copy. Child forms are added to and removed from it
        // elsewhere, and CloseChildeForms depends on that removal.
        return this.activeFormsList;
      }
    }

    /// <summary>
    /// Property to access the member showWindow.
    /// </summary>
    public bool ShowWindow
    {
      get
      {
        // ToggleDisplay sets this to false in login mode and true in main mode.
        return this.showWindow;
      }
    }

    /// <summary>
    /// Property to access the member displayMode.
    /// </summary>
    public DISPLAY_MODE DISPLAY_MODE
    {
      get
      {
        return this.displayMode;
      }
    }

    /// <summary>
    /// Property to access the member msgMap.
    /// </summary>
    public client.ui.helpers.MessagesMap MsgMap
    {
      get
      {
        return this.msgMap;
      }

    }

    /// <summary>
    /// Property to access the member Data.
    /// </summary>
    public controls.IData Data
    {
      get
      {
        // The main panel is exposed through its IData interface.
        return pnlMain;
      }
    }

    #endregion

    #region Events General

    private void miFile_Options_Click(object sender, System.EventArgs e)
		{
			// Opens the options dialog on its first page. In main mode this menu item is disabled.
			OptionsForm.Show(this, TabFocus.Page_1);
		}

    private void miFile_EditProfile_Click(object sender, System.EventArgs e)
    {
      // Opens the configured profile link in the shell's default handler.
      StartProcess();
    }
    
    private void miFile_Login_Click(object sender, System.EventArgs e)
    {
      LogIn();
    }

    private void miFile_Logout_Click(object sender, System.EventArgs e)
    {
      LogOut();
    }
		
		private void miFile_Close_Click(object sender, System.EventArgs e)
		{
      PreVisibleChange(false);
		}

    private void miFile_Exit_Click(object sender, System.EventArgs e)
    {
      // If PreLogOut has started stopping a running message map, it returns false and the form
      // stays open. Closing then waits for a later FormClosed message or another Exit, which finds
      // isLogOut set and closes at once.
      if (this.PreLogOut(true))
      {
        this.Close();
      }
    }

    private void miActions_AutoRunApp_Click(object sender, System.EventArgs e)
    {
      ChangeAutoRun();
    }

    private void miActions_AddMember_Click(object sender, System.EventArgs e)
    {
      // Add and Remove open the same dialog.
      pnlMain.AddRemoveMemberDlg();
    }

    private void miActions_RemoveMember_Click(object sender, System.EventArgs e)
    {
      pnlMain.AddRemoveMemberDlg();
    }

    private void miActions_AddNetwork_Click(object sender, System.EventArgs e)
    {
      pnlMain.CreateNetworkDlg();
    }

    private void miActions_DeleteNetwork_Click(object sender, System.EventArgs e)
    {                                                          
    }
    
    private void miHelp_PortFrwd_Click(object sender, System.EventArgs e)
    {
      // Process.Start hands the configured string to the shell, so a link opens in the default
      // browser. This is the same for every help link below.
      System.Diagnostics.Process.Start(ConfigurationManager.GetString("LINK_PORT_FORWARDING"));
    }

    private void miHelp_General_Click(object sender, System.EventArgs e)
    {
      System.Diagnostics.Process.Start(ConfigurationManager.GetString("LINK_SUPPORT_ZALNORIX"));
    }

    private void miHelp_FAQ_Click(object sender, System.EventArgs e)
    {
      System.Diagnostics.Process.Start(ConfigurationManager.GetString("LINK_ZALNORIX_SUPPORT"));
    }

    private void miHelp_CheckUpdates_Click(object sender, System.EventArgs e)
    {
      // The update manager is disposed when the block ends, including after the Close below.
      using (AppUpdateManager appManager = new AppUpdateManager())
      {
        UpdateState state = appManager.CheckVersion(this, false, client.ui.helpers.Options.WebProxy);

        // NOTHING means no newer version was found. CRITICAL closes the form directly, without going
        // through PreLogOut.
        if (state == UpdateState.NOTHING)
        {
          MessageForm.Show(this, ConfigurationManager.GetString("MESSAGE_NO_UPDATE"), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.MESSAGE);
        }

        if (state == UpdateState.CRITICAL)
        {
          this.Close();
        }
      }
    }

    private void miHelp_About_Click(object sender, System.EventArgs e)
    {
      // Shows the About dialog modally and disposes it afterwards.
      using (client.ui.controls.AboutForm about = new client.ui.controls.AboutForm())
			about.ShowDialog(this);
    }

    private void miHelp_Xbox_Click(object sender, System.EventArgs e)
    {
      System.Diagnostics.Process.Start(ConfigurationManager.GetString("LINK_XBOX_CONFIG"));
    }

    private void miHelp_FileShare_Click(object sender, System.EventArgs e)
    {
      System.Diagnostics.Process.Start(ConfigurationManager.GetString("LINK_FILESHARE_CONFIG"));
    }

    private void miHelp_VPN_Click(object sender, System.EventArgs e)
    {
      System.Diagnostics.Process.Start(ConfigurationManager.GetString("LINK_VPN_CONFIG"));
    }

    private void miHelp_Forumns_Click(object sender, System.EventArgs e)
    {
      System.Diagnostics.Process.Start(ConfigurationManager.GetString("LINK_FORUMS"));
    }    

    /// <summary>
    /// Tray Close hides the window without logging out.
    /// </summary>
    private void miCon_Close_Click(object sender, System.EventArgs e)
    {
      PreVisibleChange(false);
    }
    
    private void miCon_Open_Click(object sender, System.EventArgs e)
    {
      // Also the tray icon's double-click handler.
      PreVisibleChange(true);
    }

    private void btnLogin_Click(object sender, System.EventArgs e)
    {      
      // While waiting for a connection the button acts as Stop and cancels the waiting state
      // instead of logging in.
      if (btnLogin.Text == "Stop")
      {                                                    
        SetNormalState();
      }
      else
      {
        LogIn();
      }
    }

    private void MainForm_Load(object sender, System.EventArgs e)
    {
      // splashmgr is set in IsInitializingSuccessful, so that call must come before the form
      // loads. The splash ends when the main window first loads.
      splashmgr.StopSplash();
      splashmgr.SetMainWindow(this);

      // AutoLogin comes from the registry settings loaded during initialization. It connects
      // without showing a prompt.
      if (loginManager.AutoLogin)
      {
        this.ConnectToServer(loginManager.UserId, loginManager.Password, false);
      }

      // Background starts turn ShowInTaskbar off, so the window is not activated in that case.
      if (this.ShowInTaskbar)
      {
        Activate();
      }
    }

    #endregion

    #region Events Messages

    /// <summary>
    /// Runs on the UI thread through UpdateInvoke or UpdateBInvoke, and is the single dispatcher
    /// for messages from other threads.
    /// </summary>
    private void UIUpdate(client.ui.helpers.UIEventArgs args_)
    {
      try
      {
        if (args_ != null)
        {
          // Every message reaches the main panel first. Ids not listed below get no further
          // handling here.
          pnlMain.MPUpdate(args_);

          switch (args_.MsgId)
          {
            case ((int)Messages.ChangeAccount):
              // ChangeAccount goes through the guarded LogOut, so it does nothing while the Log
              // Out item is disabled.
              LogOut();
              break;
            case ((int)Messages.Logout):
              // A Logout message opens the guarded login path, which does nothing while the Log In
              // item is disabled.
              LogIn();
              break;
            case ((int)Messages.Loggin):
              // The message must carry userid and password as strings. A wrong type throws and is
              // caught by the handler below.
              LogIn((string)args_.hash["userid"], (string)args_.hash["password"]);
              break;
            case ((int)Messages.InstanceAlreadyRunning):
              this.PreVisibleChange(true);
              break;
            case ((int)Messages.LoginError):
              OnLoginError();
              break;
            case ((int)Messages.LoginSucceeded):
              OnLoginSuccessful();
              break;
            case ((int)Messages.SetProgState):
              SetNotificationStr(args_.hash["PRG_STR"].ToString(), args_.hash["NTFY_STR"].ToString());
              break;
            case (int)(Messages.FormClosed):
              // FormClosed closes the form directly and does not go through PreLogOut.
              Close();
              break;
            case (int)(Messages.CloseWindow):
              // CloseWindow goes through the Exit handler, so PreLogOut decides whether the form
              // closes now.
              this.miFile_Exit_Click(null, null);
              break;
            case ((int)Messages.NetConnError):
              OnNetConnError();
              break;
            case ((int)Messages.P2PConnectError):
              OnP2PConnectError();
              break;
            case ((int)Messages.AppRestart):
              OnRestartApp();
              break;
            case ((int)Messages.LogoutSucceeded):
              OnLogoutSuccessful();
              break;

            case ((int)Messages.PopUpWindow):
              // The text and parent entries must be present and typed as used here, or the cast or
              // ToString throws into the catch below.
              ShowPopUpWindow(args_.hash["text"].ToString(), (bool)args_.hash["parent"]);
              break;
            case ((int)Messages.ConnErrorWindow):
              ShowConnErrorWindow();
              break;
            case ((int)Messages.ErrorWindow):
              ShowErrorWindow((string)args_.hash["MessageError"], (int)args_.hash["IconType"]);
              break;
            case ((int)Messages.EnableMenu_NetworkActions):
              OnEnableActionsMenu((bool)args_.hash["Enable"]);
              break;
            case ((int)Messages.SetWaitingConnectionState):
              OnSetWaitingConnState();
              break;
            case ((int)Messages.AutoConnectionToNetwork):
              OnAutoConnectionToNetwork();
              break;
            case ((int)Messages.ThrowWaitingConnectionState):
              OnThrowWaitingConnState();
              break;
          }
        }
      }
      catch (Exception e)
      {
        // An exception is only written to the console, and the rest of the handling for that
        // message is dropped.
        ConfigurationManager.ToConsole("****MainForm exception - {0}.****", e.Message);
      }
    }

    /// <summary>
    /// Trata a mensagem com o codigo de erro do login.
    /// </summary>
    private void OnLoginError()
    {
      // Resets the status to offline, stops the bar, and enables only Log In and the login button.
      this.SetNotificationStr(
        string.Empty,
        String.Format("{0} (Offline)", ConfigurationManager.AppName));
      this.EnablePrgBar(false);
      this.EnableMenu(true, false, true);
      
      // The error dialog is skipped while the service is busy. The failed attempt's login lock is
      // released first, so that Try Again and New User can log in again from the dialog.
      LeafClientApp.Locker.LoginLocker.Notify();
      if (!client.services.LeafService.LeafService.IsBusy)
      {
        // The dialog's result selects what follows: Yes opens the profile link, OK asks for new
        // credentials and then a login, and Retry asks for a login again. Each login path
        // reconnects through ConnectToServer.
        DialogResult drRes = client.ui.msgwindow.LoginErrorForm.Show(this, ConfigurationManager.GetString("LOGIN_ERROR_PANEL_MESSAGE"), "Incorrect ID or Password");

        if (drRes == DialogResult.Yes)
        {
          this.StartProcess();
        }

        //Change Account.
        if (drRes == DialogResult.OK && loginManager.IsEnterNewUser(this))
        {
          if (loginManager.IsLogIn(this))
          {
            this.ConnectToServer(loginManager.UserId, loginManager.Password, false);
          }
        }
     
        //Retry.
        if (drRes == DialogResult.Retry)
        {
          if (loginManager.IsLogIn(this))
          {
            this.ConnectToServer(loginManager.UserId, loginManager.Password, false);
          }
        }

      }
      // Reached whether or not the dialog was shown, after any reconnect attempt from it has
      // started.
      client.services.LeafService.LeafService.NotifyLocker(false);
    }

    /// <summary>
    /// Trata a mensagem de sucesso do login.
    /// </summary>
    private void OnLoginSuccessful()
    {
      // Saves the successful login settings, then switches to main mode. Main mode creates the
      // documents folder and updates the title.
      loginManager.UpdateRegistrySetting();
      this.ToggleDisplay(DISPLAY_MODE.Main);

      this.SetNotificationStr(
        string.Empty, 
        String.Format("{0} (Online)", ConfigurationManager.AppName));
      this.EnablePrgBar(false);
      // Only Log Out stays enabled while online, and the login button is disabled.
      this.EnableMenu(false, true, false);
      
      // The service locker and login lock are released only after the UI reflects the new state.
      client.services.LeafService.LeafService.NotifyLocker(true);
      LeafClientApp.Locker.LoginLocker.Notify();
    }

    /// <summary>
    /// Trata a mensagem de sucesso do logout.
    /// </summary>
    private void OnLogoutSuccessful()
    {
      this.SetNotificationStr(
        string.Empty,
        String.Format("{0} (Offline)", ConfigurationManager.AppName));
      this.EnablePrgBar(false);
      // Returning to login mode deletes the documents folder and shortcut and closes child forms.
      this.ToggleDisplay(DISPLAY_MODE.Login);
      this.EnableMenu(true, false, true);
      
      client.services.LeafService.LeafService.NotifyLocker(true);
      LeafClientApp.Locker.LoginLocker.Notify();
    }

    /// <summary>
    /// Treats of the network connection error message.
    /// </summary>
    private void OnNetConnError()
    {
      this.ToggleDisplay(DISPLAY_MODE.Login);
      // Every login and logout control is disabled while the server connection is checked, and the
      // bar keeps running.
      this.EnableMenu(false, false, false);
      this.SetNotificationStr(
        "Verifying server connection...",
        String.Format("{0} (Offline) - Verifying server connection...", ConfigurationManager.AppName));
      this.EnablePrgBar(true);
    }

    /// <summary>
    /// Treats of the error in the connection message of P2P.
    /// </summary>
    private void OnP2PConnectError()
    {
      // Restart sets LeafClientApp.IsRestartApp true and Quit sets it false. In both cases the
      // form is marked for closing.
      if (QuestionForm.Show(
        this,
        ConfigurationManager.GetString("APP_INIT_ERROR"), 
        ConfigurationManager.GetString("DEFAULT_CAPTION"), 
        TypeIcon.QUESTION,
        new string[] { "Restart Application", "Quit" }) == DialogResult.Yes)
      {
        LeafClientApp.IsRestartApp = true;
      }
      else
      {
        LeafClientApp.IsRestartApp = false;
      }

      isClosed = true;

      this.SetNotificationStr(
        "Preparing to restart...",
        String.Format("{0} (Offline)", ConfigurationManager.AppName));
      this.EnablePrgBar(true);
      // Disables all menus, so the user cannot start anything new while the shutdown proceeds.
      DisabledAllMenu();

      // Message without treatment free the form, but it does not finish.
      if (msgMap != null && !msgMap.IsAlive)
      {
        // If the message map is not running, the form closes immediately. Otherwise closing waits
        // for an AppRestart message, which comes back to OnRestartApp.
        OnRestartApp();
      }
    }

    /// <summary>
    /// Treats of the restart message.
    /// </summary>
    private void OnRestartApp()
    {
      // AppRestart closes the form only after OnP2PConnectError has set isClosed; otherwise it is
      // ignored.
      if (isClosed)
      {
        Close();
      }
    }

    /// <summary>
    /// Treats of the Set waiting state message.
    /// </summary>
    private void OnSetWaitingConnState()
    {
      // Enters the waiting state: the button becomes Stop, and Log Out is enabled so the user can
      // cancel through LogOut and SetNormalState.
      connManager.ChangeState(EventState.TURN_ON);

      this.btnLogin.Text = "Stop";
      this.EnableMenu(false, true, true);
      this.SetNotificationStr(
        "Verifying server connection...",
        String.Format("{0} (Offline) - Verifying server connection...", ConfigurationManager.AppName));
      this.EnablePrgBar(true);
    }

    /// <summary>
    /// Treats of the message for auto connection to network.
    /// </summary>
    private void OnAutoConnectionToNetwork()
    {
      // Resetting the caption ends the Stop state before saved credentials are tried.
      btnLogin.Text = "Click here to log in";

      // Connects only when both stored values are non-empty, and passes true so errors are enabled
      // for this attempt.
      if (ConfigurationManager.UserSettings.Name != string.Empty && 
          ConfigurationManager.UserSettings.Password != string.Empty)
      {
        ConnectToServer(
          ConfigurationManager.UserSettings.Name, 
          ConfigurationManager.UserSettings.Password, 
          true);
      }
    }

    /// <summary>
    /// Treats of the exit of the waiting state
    /// </summary>
    private void OnThrowWaitingConnState()
    {
      connManager.ChangeState(EventState.TURN_OFF);
    }

    /// <summary>
    /// Adjust the position of the window in the screen.
    /// </summary>
    private void SetLocation()
    {
      // Clamps the saved position so a default-size window stays inside the primary working area.
      // Example: working width 1024 and saved X 900 give 900 + 309 > 1024, so X becomes 715.
      Point pLocation = LeafRegistryHelper.GetLocation;

      if (LeafRegistryHelper.GetLocation.X < 0)
      {
        pLocation.X = 0;
      }
      else if (LeafRegistryHelper.GetLocation.X + MainForm.kDfltFormSize.Width > Screen.PrimaryScreen.WorkingArea.Width)
      {
        pLocation.X = Screen.PrimaryScreen.WorkingArea.Width - MainForm.kDfltFormSize.Width;
      }

      if (LeafRegistryHelper.GetLocation.Y < 0)
      {
        // A negative saved coordinate is moved to 0, because the checks here use 0 as the left and
        // top edge.
        pLocation.Y = 0;
      }
      else if (LeafRegistryHelper.GetLocation.Y + MainForm.kDfltFormSize.Height > Screen.PrimaryScreen.WorkingArea.Height)
      {
        pLocation.Y = Screen.PrimaryScreen.WorkingArea.Height - MainForm.kDfltFormSize.Height;
      }

      this.Location = pLocation;
    }

    /// <summary>
    /// Activates the progress bar.
    /// </summary>
    /// <param name="enable">start/stop</param>
    private void EnablePrgBar(bool enable)
    {
      //when stopping
      if (enable == false)
      {
        // Stop is called even if the bar is not running. Start runs only when it is stopped, so
        // repeated enables do not restart the animation.
        progressBar.Stop();
      }

      //when starting
      if (enable == true && progressBar.Running == false)
      {
        progressBar.Start();
      }
    }

    /// <summary>
    /// Defines the messages of the progress bar.
    /// </summary>
    /// <param name="msg1">Main message.</param>
    /// <param name="msg2">Message of ntfy.</param>
    private void SetNotificationStr(string msg1, string msg2)
    {
      // The first string is shown on the progress bar, and the second becomes the tray icon
      // tooltip.
      progressBar.Message = msg1;
      notifyIcon.Text = msg2;
    }

    /// <summary>
    /// Function responsible for interchanging forms among Login and Main.
    /// </summary>
    /// <param name="mode">DISPLAY_MODE.Login/DISPLAY_MODE.Main</param>
    private void ToggleDisplay(DISPLAY_MODE mode)
    {
      // Layout is suspended while panel visibility and size limits change, and resumed with a
      // forced layout at the end.
      this.SuspendLayout();

      displayMode = mode;

      switch (mode)
      {
        case DISPLAY_MODE.Login:

          // Setting minimum and maximum to the same default size fixes the login window at 309 by
          // 393.
          this.Size = kDfltFormSize;
          this.MinimumSize = kDfltFormSize;
          this.MaximumSize = kDfltFormSize;

          if (LeafRegistryHelper.LastUser != string.Empty)
          {
            // Example: a last user of "ann" gives the menu text "L&og In as ann", where the
            // ampersand marks the access key.
            miFile_Login.Text = string.Format("L&og In as {0}", LeafRegistryHelper.LastUser);
          }
          else
          {
            miFile_Login.Text = "L&og In...";
          }

          // Editing the profile
          miFile_EditProfile.Enabled = false;

          // Options
          miFile_Options.Enabled = true;

          // Actions menu
          miActions_AddMember.Enabled = false;
          miActions_RemoveMember.Enabled = false;
          miActions_AddNetwork.Enabled = false;
          miActions_DeleteNetwork.Enabled = false;

          // Check for update
          miHelp_CheckUpdates.Enabled = true;

          // Main tab panel
          pnlMain.Visible = false;
          pnlLogin.Visible = true;

          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.notifyIcon.Text = String.Format("{0} (Offline)", ConfigurationManager.AppName);
          this.statusBar.Text = "Offline";

          // Login mode clears ShowWindow, which the public ShowWindow property reports.
          this.showWindow = false;

          this.TitleUpdate(false);
          // Leaving main mode removes the documents folder and desktop shortcut, and closes every
          // child form in ActiveFormsList.
          this.DeleteFolderAndShortcut();
          this.CloseChildeForms();
          break;

        case DISPLAY_MODE.Main:

          this.MinimumSize = kDfltFormSize;
          // A maximum size of 0 by 0 means no upper limit in Windows Forms, so main mode can be
          // resized above the default size.
          this.MaximumSize = new Size(0, 0);

          if (LeafRegistryHelper.LastUser != string.Empty)
          {
            miFile_Login.Text = string.Format("L&og In as {0}", LeafRegistryHelper.LastUser);
          }
          else
          {
            miFile_Login.Text = "L&og In...";
          }

          // Editing the profile
					miFile_EditProfile.Enabled = true;

          // Options
					miFile_Options.Enabled = false;

          // Actions menu
					miActions_AddMember.Enabled = true;
					miActions_RemoveMember.Enabled = true;
					miActions_AddNetwork.Enabled = true;
					miActions_DeleteNetwork.Enabled = true;
          
          // Check for update
          miHelp_CheckUpdates.Enabled = false;

          // Main Tab Panel
          pnlLogin.Visible = false;
          pnlMain.Visible = true;

          this.MaximizeBox = true;
          this.MinimizeBox = true;
          this.notifyIcon.Text = String.Format("{0} (Online)", ConfigurationManager.AppName);
          this.statusBar.Text = "Online";

          this.showWindow = true;

          this.TitleUpdate(true);
          // Main mode creates the configured folder under My Documents.
          this.CreateFolderAndShortcut();
          break;
      }

      this.ResumeLayout(true);
    }

    /// <summary>
    /// Responsible function for the disabled and enable of the menu of actions.
    /// </summary>
    /// <param name="enable"></param>
    private void OnEnableActionsMenu(bool enable)
    {
      // Delete Network is not affected; only ToggleDisplay changes it.
      this.miActions_AddNetwork.Enabled = enable; 
      this.miActions_AddMember.Enabled = enable;
      this.miActions_RemoveMember.Enabled = enable;
    }

    /// <summary>
    /// Disables all menus.
    /// </summary>
    private void DisabledAllMenu()
    {
      // Only the top-level items are disabled, which makes their submenus unreachable. In the tray
      // menu, PreVisibleChange and EnableMenu later set some items again.
      foreach (MenuItem mi_ in this.mainMenu.MenuItems)
      {
        mi_.Enabled = false;
      }

      foreach (MenuItem mi_ in this.contMenu.MenuItems)
      {
        mi_.Enabled = false;
      }
    }

    /// <summary>
    /// Function responsible by the management of the menus.
    /// </summary>
    /// <param name="login">flag that indicates login.</param>
    /// <param name="logout">flag that indicates logout.</param>
    /// <param name="btnlogin">flag that indicates login button.</param>
    private void EnableMenu(bool login, bool logout, bool btnlogin)
    {
      // The tray Log Out item always follows the File menu Log Out item.
      this.miFile_Login.Enabled = login;
      this.miFile_Logout.Enabled = logout;
      this.miCon_Logout.Enabled = logout;
      this.btnLogin.Enabled = btnlogin;
    }

    /// <summary>
    /// Responsible function to show infomation messages.
    /// </summary>
    /// <param name="text">Text that will be exibited</param>
    /// <param name="isParent">flag that indicates if the parent will be shown.</param>
    private void ShowPopUpWindow(string text, bool isParent)
    {
      // With isParent false the popup has no owner window.
      if (isParent)
      {
        utils.controls.PopUpForm.Show(this, text, ConfigurationManager.GetString("DEFAULT_CAPTION"));
      }
      else
      {
        utils.controls.PopUpForm.Show(null, text, ConfigurationManager.GetString("DEFAULT_CAPTION"));
      }
    }

    /// <summary>
    /// Shows the connection error message.
    /// </summary>
    private void ShowConnErrorWindow()
    {
      // The service locker and login lock are released before the modal dialog blocks this thread.
      client.services.LeafService.LeafService.NotifyLocker(false);
      LeafClientApp.Locker.LoginLocker.Notify();

      DialogResult drRes = ConnectionErrorForm.Show(this, ConfigurationManager.GetString("NET_CONNECTION_ERROR"), ConfigurationManager.GetString("CONNECTION_ERROR_CAPTION"), TypeIcon.MESSAGE);

      if (drRes == DialogResult.OK)
      {
        // OK opens the options dialog on its second page.
        OptionsForm.Show(this, TabFocus.Page_2);
      }
    }

    /// <summary>
    /// Shows the common error messages.
    /// </summary>
    /// <param name="error">Error that will be shown.</param>
    /// <param name="iconType">The icon that will be shown.</param>
    private void ShowErrorWindow(string error, int iconType)
    {
      // iconType must be a value of TypeIcon, because the int is cast to it directly.
      utils.controls.MessageForm.Show(this, error, ConfigurationManager.GetString("DEFAULT_CAPTION"), (utils.controls.TypeIcon)iconType);
    }

    /// <summary>
    /// Responsible for closing the children forms.
    /// </summary> 
    private void CloseChildeForms()
    {
      // The loop always closes the first entry, so it ends only if closing a form removes it from
      // the list; a form that stays listed keeps the loop running.
      while (ActiveFormsList.Count > 0)
      {
        ((Form)ActiveFormsList[0]).Close();
      }
    }

    /// <summary>
    /// Function responsible for the change of the visibility of the main window.
    /// </summary>
    /// <param name="hide">Flag that indicates the visibility.</param>
    private void PreVisibleChange(bool hide)
    {
      // Despite its name, true shows the window and false hides it. Showing a window started in
      // the background restores it and puts it back on the taskbar.
      if (hide && !ShowInTaskbar)
      {
        this.WindowState = FormWindowState.Normal;
        this.ShowInTaskbar = hide;
      }

      // The tray Open and Close items are kept opposite to the window's visibility.
      this.miCon_Close.Enabled = hide;
      this.miCon_Open.Enabled = !hide;
      this.Visible = hide;

      // Activate is called on both show and hide.
      Activate();
    }

    /// <summary>
    /// Treats of the shutdown of the form.
    /// </summary>
    private void PreCloseForm()
    {
      // Runs during close. If disposing the login manager throws, the folder cleanup and location
      // saving are skipped, and the exception is discarded.
      try
      {
        loginManager.Dispose();
        this.DeleteFolderAndShortcut();
        // Saves the window position, which SetLocation reads and clamps on the next start.
        LeafRegistryHelper.GetLocation = Location;
      }
      catch { }
    }

    /// <summary>
    /// Trata de le dizer que o confirmou o termino do programa.
    /// </summary>
    /// <param name="isExit">true se terminou o programa.</param>
    /// <returns>true se todas as threads finalizaram com sucesso.</returns>
    private bool PreLogOut(bool isExit)
    {
      // Returns true when the caller may close or continue at once, and false when a running
      // message map is being stopped.
      bool bResul = true;

      if (isLogOut)
      {
        // After the first call, later calls return true until LogIn clears isLogOut. This lets a
        // second Exit close the form.
        return bResul = true;
      }

      try
      {
        // The form switches to login mode and leaves any waiting state before the message map is
        // stopped.
        this.ToggleDisplay(DISPLAY_MODE.Login);
        this.SetNormalState();

        if (msgMap != null && msgMap.IsAlive)
        {
          // Stopping is asynchronous from this method's view: menus are disabled, the bar runs,
          // and false tells the caller not to close yet.
          msgMap.StopMessagesMap(isExit);
          this.EnableMenu(false, false, false);

          if (isExit)
          {
            this.SetNotificationStr(
              "Preparing to shutdown...",
              String.Format("{0} (Offline)", ConfigurationManager.AppName));
          }
          else
          {
            this.SetNotificationStr(
              "Preparing to Log out...",
              String.Format("{0} (Offline)", ConfigurationManager.AppName));
          }
          
          this.EnablePrgBar(true);

          bResul = false;
        }

        // Set even when false is returned. An exception before this line leaves isLogOut unset and
        // returns true.
        this.isLogOut = true;
      }
      catch { }

      return bResul; 
    }
    
    /// <summary>
    /// Treats the message of power lost.
    /// </summary>
    /// <param name="wparam">IntPtr</param>
    private void PrePowerLose(System.IntPtr wparam)
    {
      // Every power broadcast whose wParam is not 10 logs out without exiting.
      if (10 != wparam.ToInt32())
      {
        this.PreLogOut(false);
      }
    }

    /// <summary>
    /// Function responsible in creating the folders Files of Member and abbreviation in the Desktop.
    /// </summary>
    private void CreateFolderAndShortcut()
    {
      // An empty configured folder name turns off folder handling. Otherwise, for example,
      // "Shared" gives the path MyDocuments\Shared.
      string pMyDocuments = ConfigurationManager.GetString("PUTH_MY_LEAF_FOLDERS");

      if (!pMyDocuments.Equals(string.Empty))
      {
        string sZalnoRix = string.Format("{0}\\{1}", ConfigurationManager.MyDocuments, pMyDocuments);

        //If there isn't the files folder, it creates.
        if (!LeafShareContainer.utils.Folder.VerifyFolder(sZalnoRix))
        {
          // Only the folder is created here; this method makes no desktop shortcut.
          LeafShareContainer.utils.Folder.Create(sZalnoRix);
        }
      }
    }

    /// <summary>
    /// Function responsible in deleting the folders of file and abbreviation.
    /// </summary>
    private void DeleteFolderAndShortcut()
    {
      string pMyDocuments = ConfigurationManager.GetString("PUTH_MY_LEAF_FOLDERS");

      if (!pMyDocuments.Equals(string.Empty))
      {
        string sZalnoRix = string.Format("{0}\\{1}", ConfigurationManager.MyDocuments, pMyDocuments);
        // The shortcut path is Desktop\<configured name>.lnk, and it is deleted before the folder.
        string sDesktopLNK = string.Format("{0}\\{1}{2}", System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop), pMyDocuments, ".lnk");
        
        if (System.IO.File.Exists(sDesktopLNK))
        {
          System.IO.File.Delete(sDesktopLNK);
        }

        //If the files folder exists, it deletes.
        if (LeafShareContainer.utils.Folder.VerifyFolder(sZalnoRix))
        {
          // Runs on entering login mode and on close, so the folder exists only while online.
          LeafShareContainer.utils.Folder.Delete(sZalnoRix);
        }
      }
    }

    /// <summary>
    /// Start a new process to edit the profile.
    /// </summary>
    private void StartProcess()
    {
      System.Diagnostics.Process.Start(ConfigurationManager.GetString("LINK_MAIN_ZALNORIX"));
    }

    /// <summary>
    /// Function responsible in the changing the stage to run automatically in the Windows.
    /// </summary>
    private void ChangeAutoRun()
    {
      // The chained assignment flips the check mark and writes the same value to the registry in
      // one step.
      if (miActions_AutoRunApp.Checked)
      {
        LeafRegistryHelper.AutoRun = miActions_AutoRunApp.Checked = false;
      }
      else
      {
        LeafRegistryHelper.AutoRun = miActions_AutoRunApp.Checked = true;
      }
    }
    
    /// <summary>
    /// Function that trats the entry in the server.
    /// </summary>
    private void ConnectToServer(string LastUser, string Password, bool enableError)
    {
      // Check runs before the login lock is taken. The login success, login error, logout and
      // connection-error handlers release it through Notify.
      LeafClientApp.Locker.LoginLocker.Check();
      LeafClientApp.Locker.LoginLocker.IsLocked = true;

      this.EnablePrgBar(true);
      // While connecting, only Log Out stays enabled, so the user can stop the attempt.
      this.EnableMenu(false, true, false);
      
      // The credentials go into the shared user settings before the message map starts.
      ConfigurationManager.UserSettings.Name = LastUser;
      ConfigurationManager.UserSettings.Password = Password;

      // msgMap is created in IsInitializingSuccessful, so this fails if initialization did not get
      // that far.
      msgMap.StartMessagesMap(enableError);
    }

    /// <summary>
    /// Function responsible in LogOut in the server.
    /// </summary>
    private void LogOut()
    {
      // Guarded by the menu state, so logout requests from messages or the tray are ignored while
      // Log Out is disabled.
      if (!miFile_Logout.Enabled)
      {
        return;
      }

      // In the waiting state, logging out only cancels the wait and does not stop the message map.
      if (btnLogin.Text == "Stop")
      {
        SetNormalState();
      }
      else
      {
        PreLogOut(false);
      }
    }

    /// <summary>
    /// Function responsible in LogIn in the server.
    /// </summary>
    private void LogIn()
    {
      // Guarded by the Log In item, so a login is not started while one is running or while
      // online.
      if (!miFile_Login.Enabled)
      {
        return;
      }

      // Clearing isLogOut makes the next PreLogOut do the full logout again.
      this.isLogOut = false;

      // The connection starts only when loginManager.IsLogIn(this) returns true.
      if (loginManager.IsLogIn(this))
      {
        this.ConnectToServer(loginManager.UserId, loginManager.Password, false);
      }
    }

    /// <summary>
    /// Function responsible in LogIn in the server.
    /// </summary>
    /// <param name="userId">User ID.</param>
    /// <param name="psw">User password.</param>
    private void LogIn(string userId, string psw)
    {
      // This version has no menu guard, and the credentials come from the Loggin message.
      this.isLogOut = false;
      loginManager.OnChangeSettings(userId, psw);
      this.ConnectToServer(loginManager.UserId, loginManager.Password, false);
    }

    /// <summary>
    /// Method to return to the normal state.
    /// </summary>
    private void SetNormalState()
    {
      // Turns the connection manager off and brings the button, menus, status and bar back to the
      // offline login state.
      connManager.ChangeState(EventState.TURN_OFF);
      this.btnLogin.Text = "Click here to log in";
      this.EnableMenu(true, false, true);
      this.SetNotificationStr(
        string.Empty,
        String.Format("{0} (Offline)", ConfigurationManager.AppName));
      this.EnablePrgBar(false);
    }

    private void TitleUpdate(bool isLogged)
    {
      if (isLogged)
      {
        // Example: with the application name "App" and user "Ann Lee", the title becomes "App -
        // Ann Lee".
        this.Text = string.Format("{0} - {1} {2}", ConfigurationManager.AppName, ConfigurationManager.UserSettings.FirstName, ConfigurationManager.UserSettings.LastName);
      }
      else
      {
        this.Text = ConfigurationManager.AppName;
      }
    }
    #endregion

    #region Delegate

    /// <summary>
    /// Matches UIUpdate's signature, so Invoke and BeginInvoke can run it with a single UIEventArgs
    /// argument.
    /// </summary>
    private delegate void UIUpdateDelegate(client.ui.helpers.UIEventArgs args);
    #endregion
  }
}
