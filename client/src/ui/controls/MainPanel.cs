/*
 * Shows the user's networks as an accordion of explorer bars, one bar per network, each hosting a
 * NetworkViewer of member nodes, beside a Share tab, a toolbar and a status bar. Messages from the
 * rest of the client enter through MPUpdate, which picks a handler by message id; the handlers add
 * or remove bars and members and update member connection states in both the viewers and
 * ReallyP2PConnMap. Pending connection attempts are tracked in hitcounter under its lock: the
 * first attempt disables the buttons and starts the marquee bar, and the last release restores
 * them and shows any recorded P2P errors. Per-network settings live in NetConfig.xml: each
 * network's entry is loaded when its bar is added, and the whole list is saved when the list is
 * cleared or an auto-connect option changes. Owner must be set to a MainForm before the panel is
 * shown or receives messages, because many paths cast it to MainForm.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;

using client.ui.helpers;

using utils.helpers;
using utils.controls;
using utils.plugins;

using DataModelBase.Beans;
using DataModelBase.Beans.Colections;

using vbAccelerator.Components.Controls;

using DataModelBase.plugin.IM;


namespace client.ui.controls
{
    /// <summary>
    /// Implements IData, so other parts of the client can read the network list and look up members
    /// and networks through this panel. Each bar's Tag holds the network id string, and its
    /// Items[0] is an ExplorerBarControlHolderItem whose Control is the NetworkViewer; most methods
    /// below depend on that shape.
    /// </summary>
    public class MainPanel : Panel, IData
    {
        /// <summary>
        /// Captions for the state panel of the status bar. VerifyP2PConnect picks
        /// STBARCAPTION_WARNING when the error manager holds errors and STBARCAPTION_NORMAL when it
        /// holds none. WebConnectionLost sets STBARCAPTION_BADCONNECTION.
        /// </summary>
        private const string STBARCAPTION_WARNING = "Connected";
        private const string STBARCAPTION_NORMAL = "Online";
        private const string STBARCAPTION_CONNECTION = "Connection";
        private const string STBARCAPTION_BADCONNECTION = "Warning";

        #region Fields

        /// <summary>
        /// Toolbar with the add-member and create-network buttons. tlbMain_ButtonClick tells the
        /// buttons apart by their Tag strings, not by their positions.
        /// </summary>
        private System.Windows.Forms.ToolBar tlbMain;
        private System.Windows.Forms.ToolBarButton tlbBtnMember;
        private System.Windows.Forms.ToolBarButton tlbBtnNetwork;
        /// <summary>
        /// Container that fills the area between the toolbar and the status bar and holds the tab
        /// control.
        /// </summary>
        private System.Windows.Forms.Panel pnlChild;
        /// <summary>
        /// Holds the Networks and Share pages. It sits at x = -4 and ResizeTabCtrl sizes it by
        /// hand, so its border falls outside pnlChild.
        /// </summary>
        private System.Windows.Forms.TabControl tabCtrl;
        private System.Windows.Forms.TabPage tpNetworks;
        private System.Windows.Forms.TabPage tpShare;
        /// <summary>
        /// The Plugins page is built and given a caption, but InitializeComponent adds only the
        /// Networks and Share pages to tabCtrl.
        /// </summary>
        private System.Windows.Forms.TabPage tpPlugins;
        /// <summary>
        /// Accordion of network bars. Its Bars collection is also the lock object GetNetworks and
        /// GetFBNetworks use while they take a snapshot.
        /// </summary>
        private vbAccelerator.Components.Controls.acclExplorerBar barCollection;
        /// <summary>
        /// Right-click menu for a bar. barCollection_BarClick rewrites items 0 and 4 by position,
        /// so the order given in InitializeComponent must not change.
        /// </summary>
        private System.Windows.Forms.ContextMenu contMenu;
        private System.Windows.Forms.MenuItem miCon_OpenNet;
        private System.Windows.Forms.MenuItem miCon_DeleteNet;
        private System.Windows.Forms.MenuItem miCon_Separator1;
        private System.Windows.Forms.MenuItem miCon_Connect;
        private System.Windows.Forms.MenuItem miCon_LeaveNetwork;
        private System.Windows.Forms.MenuItem miCon_Separator2;
        /// <summary>
        /// Holds the toolbar icons in the order LoadResources adds them: image 0 for members, image
        /// 1 for networks.
        /// </summary>
        private System.Windows.Forms.ImageList imglTlb;
        private System.Windows.Forms.StatusBar statusBar;
        /// <summary>
        /// Text panel that shows one of the STBARCAPTION values.
        /// </summary>
        private System.Windows.Forms.StatusBarPanel stbPnlState;
        /// <summary>
        /// Warning icon panel. A non-null Icon is the signal that statusBar_MouseDown checks before
        /// it arms the double-click.
        /// </summary>
        private System.Windows.Forms.StatusBarPanel stbPnlPicture;
        /// <summary>
        /// Marquee bar placed inside the status bar. It is visible only while hitcounter holds a
        /// pending attempt, or until DisableProgress(bool) clears them all.
        /// </summary>
        private LeafProgressBar progBarConnect;
        /// <summary>
        /// Share page content. It receives this panel in its constructor.
        /// </summary>
        private SharePanel pnlShare;

        /// <summary>
        /// Set by statusBar_MouseDown and read and cleared by statusBar_DoubleClick, so a
        /// double-click only acts after an armed press.
        /// </summary>
        private bool IsValidMouseClick = false;

        /// <summary>
        /// Bar the user last right-clicked. The context menu handlers read it, and the open and
        /// connect handlers set it back to null afterwards.
        /// </summary>
        private ExplorerBar selectedBar;

        /// <summary>
        /// Area of the status bar in which a mouse press arms the error dialog.
        /// </summary>
        private Rectangle mouseClickRec;

        /// <summary>
        /// Map from user id to an ArrayList of network ids with a connection attempt still pending.
        /// Every access is made under hitcounter.SyncRoot.
        /// </summary>
        private Hashtable hitcounter;

        /// <summary>
        /// Backing field for Owner. Many methods cast it to MainForm.
        /// </summary>
        private Form owner;

        #endregion Fields

       

        #region Construction

        /// <summary>
        /// hitcounter is created first and the resources are loaded last. LoadResources fills
        /// imglTlb and sets the button image indexes, so the controls from InitializeComponent must
        /// already exist when it runs.
        /// </summary>
        public MainPanel()
        {
            hitcounter = new Hashtable();
            InitializeComponent();
            LoadResources();
        }

        /// <summary>
        /// The finalizer releases no controls: they belong to the thread that made them.
        /// </summary>
        ~MainPanel()
        {
            Dispose(false);
        }

        #endregion Construction


        #region Designer Generated Code
		

		/// <summary>
		/// Lays out the toolbar at the top, the status bar docked at the bottom with the progress
		/// bar inside it, and pnlChild filling the rest with the tab control. Each menu item's
		/// Index matches its position in the AddRange call. The progress bar starts hidden and
		/// stays so until EnableProgress shows it.
		/// </summary>
		private void InitializeComponent()
		{
        
            this.barCollection = new vbAccelerator.Components.Controls.acclExplorerBar();
            this.tlbMain = new System.Windows.Forms.ToolBar();
            this.tlbBtnMember = new System.Windows.Forms.ToolBarButton();
            this.tlbBtnNetwork = new System.Windows.Forms.ToolBarButton();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.stbPnlState = new System.Windows.Forms.StatusBarPanel();
            this.stbPnlPicture = new System.Windows.Forms.StatusBarPanel();
            this.imglTlb = new System.Windows.Forms.ImageList();
            this.pnlChild = new System.Windows.Forms.Panel();
            this.tabCtrl = new System.Windows.Forms.TabControl();
            this.tpNetworks = new System.Windows.Forms.TabPage();
            this.tpShare = new System.Windows.Forms.TabPage();
            this.tpPlugins = new System.Windows.Forms.TabPage();
            this.contMenu = new System.Windows.Forms.ContextMenu();
            this.miCon_OpenNet = new System.Windows.Forms.MenuItem();
            this.miCon_DeleteNet = new System.Windows.Forms.MenuItem();
            this.miCon_Separator1 = new System.Windows.Forms.MenuItem();
            this.miCon_Connect = new System.Windows.Forms.MenuItem();
            this.miCon_LeaveNetwork = new System.Windows.Forms.MenuItem();
            this.miCon_Separator2 = new System.Windows.Forms.MenuItem();
            this.pnlShare = new SharePanel(this);
            this.progBarConnect = new LeafProgressBar(true);
            this.pnlChild.SuspendLayout();
            this.tabCtrl.SuspendLayout();
            this.tpNetworks.SuspendLayout();
            this.SuspendLayout();
            // 
            // barCollection
            // 
            this.barCollection.AnimateStateChanges = true;
            this.barCollection.BackColor = System.Drawing.SystemColors.Control;
            this.barCollection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.barCollection.DrawingStyle = vbAccelerator.Components.Controls.ExplorerBarDrawingStyle.XP;
            this.barCollection.ImageList = null;
            this.barCollection.Location = new System.Drawing.Point(0, 0);
            this.barCollection.Mode = vbAccelerator.Components.Controls.ExplorerBarMode.Accordian;
            this.barCollection.Name = "barCollection";
            this.barCollection.Redraw = true;
            this.barCollection.ShowFocusRect = true;
            this.barCollection.TabIndex = 0;
            this.barCollection.TitleImageList = null;
            this.barCollection.ToolTip = null;
            this.barCollection.BackColorEnd = System.Drawing.SystemColors.ControlLight;
            this.barCollection.BackColorStart = System.Drawing.SystemColors.Control;
            this.barCollection.BarClick += new vbAccelerator.Components.Controls.ExplorerBarClickEventHandler(this.barCollection_BarClick);
            // 
            // pnlShare
            //
            this.pnlShare.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlShare.Location = new System.Drawing.Point(0, 0);
            this.pnlShare.Name = "pnlShare";
            this.pnlShare.TabIndex = 10;
            // 
            // contMenu
            // 
            this.contMenu.MenuItems.AddRange(
                                             new System.Windows.Forms.MenuItem[] { this.miCon_OpenNet, 
                                                                                   this.miCon_Separator1,
                                                                                   this.miCon_DeleteNet,
                                                                                   this.miCon_Separator2,
                                                                                   this.miCon_Connect,
                                                                                   this.miCon_LeaveNetwork
                                                                                   }
                                             );
            // 
            // miCon_OpenNet
            // 
            this.miCon_OpenNet.Index = 0;
            this.miCon_OpenNet.Text = "O&pen network";
            this.miCon_OpenNet.Click += new System.EventHandler(this.miCon_OpenNet_Click);
            // 
            // miCon_Separator1
            // 
            this.miCon_Separator1.Index = 1;
            this.miCon_Separator1.Text = "-";    
            // 
            // miCon_DeleteNet
            // 
            this.miCon_DeleteNet.Index = 2;
            this.miCon_DeleteNet.Text = "D&elete network";
            this.miCon_DeleteNet.Click += new System.EventHandler(this.miCon_DeleteNet_Click);
            // 
            // miCon_Separator2
            // 
            this.miCon_Separator2.Index = 3;
            this.miCon_Separator2.Text = "-"; 
            // 
            // miCon_Connect
            // 
            this.miCon_Connect.Index = 4;
            this.miCon_Connect.Text = "C&onnect";
            this.miCon_Connect.Click += new System.EventHandler(this.miCon_Connect_Click);
            // 
            // miCon_LeaveNetwork
            // 
            this.miCon_LeaveNetwork.Index = 5;
            this.miCon_LeaveNetwork.Text = "L&eave network";
            this.miCon_LeaveNetwork.Click += new System.EventHandler(this.miCon_LeaveNetwork_Click);
            // 
            // progBarConnect
            // 
            this.progBarConnect.Location = new System.Drawing.Point(90, 4);
            this.progBarConnect.Name = "progBarConnect";
            this.progBarConnect.Size = new System.Drawing.Size(140, 16);
            this.progBarConnect.TabIndex = 2;
            this.progBarConnect.Marquee = true;
            this.progBarConnect.Visible = false;
            this.progBarConnect.Delay = 3;
            // 
            // statusBar
            // 
            this.statusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.statusBar.Location = new System.Drawing.Point(0, 374);
            this.statusBar.Name = "statusBar";
            this.statusBar.TabIndex = 2;
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.stbPnlState,
            this.stbPnlPicture});
            this.statusBar.ShowPanels = true;
            this.statusBar.Dock = DockStyle.Bottom;
            this.statusBar.Controls.Add(progBarConnect);   
            this.statusBar.DoubleClick += new System.EventHandler(this.statusBar_DoubleClick);
            this.statusBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.statusBar_MouseDown);
            // 
            // stbPnlState
            // 
            this.stbPnlState.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            this.stbPnlState.MinWidth = 70;
            this.stbPnlState.Text = STBARCAPTION_NORMAL;
            this.stbPnlState.Width = 70;
            // 
            // stbPnlPicture
            // 
            this.stbPnlPicture.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            this.stbPnlPicture.MinWidth = 22;
            this.stbPnlPicture.Width = 22;
            this.stbPnlPicture.Icon = null;
            
            // 
            // pnlMain
            // 
            this.Controls.Add(this.pnlChild);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.tlbMain);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "pnlMain";
            this.tlbMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.tlbMain.AutoSize = true;
            this.tlbMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                    this.tlbBtnMember,
                                                                                    this.tlbBtnNetwork});
            this.tlbMain.ButtonSize = new System.Drawing.Size(81, 48);
            this.tlbMain.ImageList = this.imglTlb;
            this.tlbMain.Location = new System.Drawing.Point(0, 0);
            this.tlbMain.Name = "tlbMain";
            this.tlbMain.ShowToolTips = true;
            this.tlbMain.TabIndex = 0;
            this.tlbMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tlbMain_ButtonClick);
            // 
            // tlbBtnMember
            // 
            this.tlbBtnMember.Text = "Add Member";
            this.tlbBtnMember.Tag = "tlbBtnMember";
            // 
            // tlbBtnNetwork
            // 
            this.tlbBtnNetwork.Text = "Create Network";
            this.tlbBtnNetwork.Tag = "tlbBtnNetwork";
            // 
            // imglTlb
            // 
            this.imglTlb.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imglTlb.ImageSize = new System.Drawing.Size(32, 32);
            this.imglTlb.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pnlChild
            // 
            this.pnlChild.Controls.Add(this.tabCtrl);   
            this.pnlChild.Dock = DockStyle.Fill;
            this.pnlChild.Location = new System.Drawing.Point(0, 52);
            this.pnlChild.Name = "pnlChild";
            this.pnlChild.TabIndex = 1;
            this.pnlChild.AutoScroll = false;

            // tabCtrl
            this.tabCtrl.Controls.Add(this.tpNetworks);
            this.tabCtrl.Controls.Add(this.tpShare);
            this.tabCtrl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
            this.tabCtrl.Location = new System.Drawing.Point(-4, 0);
            this.tabCtrl.Name = "tabCtrl";
            this.tabCtrl.SelectedIndex = 0;
            this.tabCtrl.TabIndex = 0;

            // tpNetworks
            this.tpNetworks.Controls.Add(this.barCollection);
            this.tpNetworks.Cursor = System.Windows.Forms.Cursors.Default;
            this.tpNetworks.Location = new System.Drawing.Point(0, 22);
            this.tpNetworks.Name = "tpNetworks";
            this.tpNetworks.TabIndex = 0;
            this.tpNetworks.Text = "Networks";

            // tpShare
            this.tpShare.Location = new System.Drawing.Point(0, 22);
            this.tpShare.Name = "tpShare";
            this.tpShare.TabIndex = 1;
            this.tpShare.Text = "Share";
            this.tpShare.Controls.Add(this.pnlShare);

            // tpPlugins
            this.tpPlugins.Location = new System.Drawing.Point(0, 22);
            this.tpPlugins.Name = "tpPlugins";
            this.tpPlugins.TabIndex = 2;
            this.tpPlugins.Text = "Plugins";

            this.pnlChild.ResumeLayout(false);
            this.tabCtrl.ResumeLayout(false);
            this.tpNetworks.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		
        /// <summary>
        /// Toolbar image 0 is the member icon and image 1 is the network icon, so the config list
        /// must keep that order.
        /// </summary>
        private void LoadResources()
        {    
            // Each configured bitmap is appended to the toolbar image list in the order the
            // configuration gives.
            ArrayList icons = ConfigurationManager.GetArrayImage(@"MAINPANEL_TOOLBAR_ICONS");
            foreach(Bitmap icon in icons)this.imglTlb.Images.Add(icon);
            
            // Clearing the ArrayList only empties that list. The image list keeps the entries
            // already added to it.
            icons.Clear();

            this.tlbBtnMember.ImageIndex = 0;
            this.tlbBtnNetwork.ImageIndex = 1;
        }

		 

		/// <summary>
		/// Unhooks the handlers on the toolbar, the explorer bar, three menu items and the status
		/// bar, then lets the base class dispose the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            // Removing a newly built delegate works because delegates compare equal when their
            // target and method match.
            this.tlbMain.ButtonClick -= new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tlbMain_ButtonClick);
            this.barCollection.BarClick -= new vbAccelerator.Components.Controls.ExplorerBarClickEventHandler(this.barCollection_BarClick);

            this.miCon_OpenNet.Click -= new System.EventHandler(this.miCon_OpenNet_Click);
            this.miCon_DeleteNet.Click -= new System.EventHandler(this.miCon_DeleteNet_Click);
            this.miCon_Connect.Click -= new System.EventHandler(this.miCon_Connect_Click);

			this.statusBar.DoubleClick -= new System.EventHandler(this.statusBar_DoubleClick);
			this.statusBar.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.statusBar_MouseDown);
       
			base.Dispose( disposing );
		}
		#endregion
        
        /// <summary>
        /// Plugins and route rules start when the form enters Main mode and stop on LogIn. Start
        /// and stop errors are ignored so that switching modes always finishes.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // The base handler runs first so that VisibleChanged subscribers see the change before
            // the plugins and route rules react.
            base.OnVisibleChanged(e);

            // Owner must be a MainForm, or this cast throws.
            if (((MainForm)Owner).DISPLAY_MODE == DISPLAY_MODE.Main)
            {
                // A failure to start the plugins is ignored, so the share container and the route
                // rules below are still set up.
                try
                {
                    LeafClientApp.PluginManager.Start();
                }
                catch{}

                //initialize
                LeafShareContainer.SCManager.InitializePluginManager(LeafClientApp.PluginManager);

                // Passing true applies the route rules for Main mode. The Login branch below
                // passes false.
                try
                {
                    LeafClientApp.P2PManager.P2PClient.ApplyRouteRules(true);
                }
                catch { }

                // The tab control is sized to the panel each time Main mode is shown. Its four
                // anchors then follow later resizes.
                this.ResizeTabCtrl();
            }

            // This is a separate check rather than an else, so a mode that is neither Main nor
            // Login only runs the base handler.
            if (((MainForm)Owner).DISPLAY_MODE == DISPLAY_MODE.Login)
            {
                try
                {
                    // Plugins are stopped before the share container drops its plugin manager,
                    // which is the reverse of the start order above.
                    LeafClientApp.PluginManager.Stop();
                }
                catch { }
                
                //destroy
                LeafShareContainer.SCManager.DestroyPluginManager();

                try
                {
                    LeafClientApp.P2PManager.P2PClient.ApplyRouteRules(false);
                }
                catch { }

                // Returning to the login screen clears any connection warning left from the
                // session.
                UIResetP2PConnError();
            }
        }

        /// <summary>
        /// Sends each UI message to its handler by message id. Every hash key must be present with
        /// the expected type. Any exception is logged to the console, so one bad message never
        /// stops later ones.
        /// </summary>
        public void MPUpdate(UIEventArgs args_)
        {
            // A single try covers every case. A missing key unboxed to bool or int, or a wrong
            // argument type, ends only the current message, in the catch below.
            try
            {
                // The message id is an int compared against MP_MESSAGE_ID values. An unknown id
                // matches no case and does nothing.
                switch (args_.MsgId)
                {
                    //MP_MESSAGE_ID.CHANGESHARE
                    case (int)MP_MESSAGE_ID.CHANGESHARE:
                        {
                            ChangeRemShareList((string)args_.hash["NetID"], (string)args_.hash["IP"]);
                            break;
                        }
                    //Xbox
                    //client want connect
                    case (int)MP_MESSAGE_ID.XBOX_CONNECT:
                        {
                            // The Xbox cases read lowercase userId and netId keys and hand them to
                            // helpers that forward to the viewer of the matching bar.
                            ConnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
                            break;
                        }
                    //remote client start game
                    case (int)MP_MESSAGE_ID.XBOX_REMOTE_CLIENT_CONNECT:
                        {
                            ClientConnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
                            break;
                        }
                    //remote client close game
                    case (int)MP_MESSAGE_ID.XBOX_REMOTE_CLIENT_DISCONNECT:
                        {
                            ClientDisconnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
                            break;
                        }
                    case (int)MP_MESSAGE_ID.XBOX_REMOTE_CLIENT_WAS_CONNECTED:
                        {
                            ClientWasConnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
                            break;
                        }
                    case (int)MP_MESSAGE_ID.XBOX_REMOTE_CLIENT_WAS_DISCONNECTED:
                        {
                            ClientWasDisconnectedXbox((string)args_.hash["userId"], (string)args_.hash["netId"]);
                            break;
                        }
                    case (int)MP_MESSAGE_ID.AUTO_BECON:
                        {
                            // AUTO_BECON must arrive as NetworkEventArgs. Any other type throws
                            // InvalidCastException, and the catch below logs it.
                            NetworkEventArgs args = (NetworkEventArgs)args_;
                            SetAutoConnect((string)args.hash["NetID"], (bool)args.hash["Autocon"]);  
                            break;
                        }
                    //Invite To Network List
                    case (int)MP_MESSAGE_ID.INVITE_TO_DEFAULT_NET:
                        {
                            // args.hash: 
                            // hash["NetOwner"]: UserId of Owner,
                            // hash["NetName"]: the name of Net
                            InviteNetwork(args_.hash);
                            break;
                        }

                    // The same id adds either a network or a member. The argument type decides
                    // which, and an argument of neither type does nothing.
                    case (int)MP_MESSAGE_ID.ADD_NEW_NETWORK:
                        {
                            // Stays empty for a network add, so only a member add can raise a
                            // popup.
                            string message = String.Empty;
                            if (args_ is NetworkEventArgs)
                            {
                                bool autoConnect = false;
                                // A network without an AutoConnect key is treated as
                                // auto-connecting.
                                if (!args_.hash.ContainsKey("AutoConnect"))
                                {
                                    autoConnect = true;
                                }
                                else
                                    autoConnect = (bool)args_.hash["AutoConnect"];

                                // A duplicate NetID makes AddNetworkToExpBar return false, and the
                                // message is then ignored.
                                AddNetworkToExpBar((string)args_.hash["NetID"], 
                                                   (string)args_.hash["NetName"],
                                                   (string)args_.hash["NetOwner"],
                                                   autoConnect);
                            }
                            if (args_ is ContactEventArgs)
                            {
                                // The text is built before the node is added. For a broadcast type
                                // it reads the network's full name, so the network must already be
                                // listed.
                                message = GetAddMemberMessage(args_.hash);
                                AddMemberToExpBar((IContact)args_.hash["User"], (string)args_.hash["NetID"]);
                            }
                            if (message != string.Empty)
                            {
                                // A popup is shown only when a handler produced text.
                                PopUpForm.Show(Owner, message, ConfigurationManager.GetString("DEFAULT_CAPTION"));
                            }
                            break;
                        }
                    // Deletes either a whole network or one member of it, chosen again by the
                    // argument type.
                    case (int)MP_MESSAGE_ID.DELETE_NETWORK:
                        {
                            string message = string.Empty;
                            if (args_ is NetworkEventArgs)
                            {
                                // The message is built before the bar is removed, because
                                // GetDeleteNetworkMessage finds the network through LookUpNetwork.
                                message = GetDeleteNetworkMessage(args_.hash);
                                RemoveNetworkFromExpBar((string)args_.hash["NetID"]);
                            }
                            if (args_ is ContactEventArgs)
                            {
                                // Built before removal for the same reason: GetDeleteMemberMessage
                                // needs both the network and the member to be found.
                                message = GetDeleteMemberMessage(args_.hash);
                                RemoveMemberFromExpBar((string)args_.hash["UserID"], (string)args_.hash["NetID"]);
                            }
                            if (message != string.Empty)
                            {
                                PopUpForm.Show(Owner, message, ConfigurationManager.GetString("DEFAULT_CAPTION"));
                            }
                            break;
                        }

                    // Status must be a boxed int. The tree is updated before the message is built,
                    // so the message reads the member's new state.
                    case (int)MP_MESSAGE_ID.MEMBER_STATUS:
                        {
                            ChangeMemberStatus((string)args_.hash["NetID"], (string)args_.hash["UserID"], (int)args_.hash["Status"]);
                            string message = GetNewStatusMessage(args_.hash);
                            if (message != string.Empty)
                            {
                                PopUpForm.Show(Owner, message, ConfigurationManager.GetString("DEFAULT_CAPTION"));
                            }
                            break;
                        }
                    // ChangeMemberIdMessage returns an empty string, so this case never shows a
                    // popup.
                    case (int)MP_MESSAGE_ID.CHANGE_MEMBER_ID:
                        {
                            ChangeMemberId((string)args_.hash["NetID"], (IContact)args_.hash["User"], (string)args_.hash["PrevUserID"]);
                            string message = ChangeMemberIdMessage(args_.hash);
                            if (message != string.Empty)
                            {
                                PopUpForm.Show(Owner, message, ConfigurationManager.GetString("DEFAULT_CAPTION"));
                            }
                            break;
                        }

                    // Registers a pending attempt for the user and network pair. The first pending
                    // pair disables the buttons.
                    case (int)MP_MESSAGE_ID.ENABLE_PROGRESS:
                        {
                            EnableProgress((string)args_.hash["UserID"], (string)args_.hash["NetID"]);
                            break;
                        }
                    case (int)MP_MESSAGE_ID.DISABLE_PROGRESS:
                        {
                            // With both ids present, only that pair is released. Otherwise all
                            // pending progress is cleared and the buttons are enabled again.
                            if (args_.hash["UserID"] != null && args_.hash["NetID"] != null)
                                DisableProgress((string)args_.hash["UserID"], (string)args_.hash["NetID"]);
                            else
                                DisableProgress(true);
                            break;
                        }
                    // AutoConnect only reaches networks that have not auto-connected yet, so a
                    // repeated retry message does not reconnect the same networks.
                    case (int)MP_MESSAGE_ID.RETRY_CONN:
                        {
                            AutoConnect();
                            break;
                        }

                    //NOTIFY: client reserve open connection request
                    case (int)MP_MESSAGE_ID.CONN_OPEN:
                        {
                            // IncomConn tells OpenConnection whether the remote side started the
                            // connection. Only outgoing connections spread to the user's other
                            // networks.
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            OpenConnection((string)args.hash["NetID"], (string)args.hash["UserID"], (bool)args.hash["IncomConn"]);
                            break;
                        }
                    // client (or member) reject really connection
                    case (int)MP_MESSAGE_ID.CONN_REJECT:
                        {
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            // Only the real link's state in ReallyP2PConnMap changes. No viewer is
                            // updated.
                            RejectConntction((string)args.hash["UserID"]);
                            break;
                        }
                    //MP_MESSAGE.CONN_CLOSE
                    case (int)MP_MESSAGE_ID.CONN_CLOSE:
                        {
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            // Closes one virtual connection in one network. CloseConnection
                            // decides whether the member stays marked for reconnecting.
                            CloseConnection((string)args.hash["UserID"], (string)args.hash["NetID"]);
                            break;
                        }

                    case (int)MP_MESSAGE_ID.CONN_CLOSE_REALLY:
                        {
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            // Closes the real link, so every network that lists the user is
                            // updated.
                            CloseReallyConnection((string)args.hash["UserID"]);
                            break;
                        }

                    case (int)MP_MESSAGE_ID.CONN_OFFLINE:
                        {
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            // Marks the user offline in the given network only.
                            OfflineConnection((string)args.hash["UserID"], (string)args.hash["NetID"]);
                            break;
                        }

                    //NOTIFY: client reserve offline really connection
                    case (int)MP_MESSAGE_ID.CONN_OFFLINE_REALLY:
                        {
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            // An empty NetID means the event applies to the user in every network.
                            if ((string)args.hash["NetID"] != string.Empty)
                            {
                                OfflineReallyConnection((string)args.hash["UserID"], (string)args.hash["NetID"]);
                            }
                            else
                            {
                                OfflineReallyConnection((string)args.hash["UserID"]);
                            }
                            break;  
                        }

                    //MP_MESSAGE.CONN_ERROR
                    case (int)MP_MESSAGE_ID.CONN_ERROR:
                        {
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            // Same split as CONN_OFFLINE_REALLY: an empty NetID selects the
                            // overload that records the error for the user in every network.
                            if ((string)args.hash["NetID"] != string.Empty)
                            {
                                ErrorConnection((string)args.hash["UserID"], (string)args.hash["NetID"], (string)args.hash["Conn_Error"]);
                            }
                            else
                            {
                                ErrorConnection((string)args.hash["UserID"], (string)args.hash["Conn_Error"]);
                            }
                            break;
                        }


                    //NOTIFY true connection
                    case (int)MP_MESSAGE_ID.CONN_OPEN_REALLY:
                        {
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            // RESULT goes through Convert.ToInt32, so any convertible boxed number
                            // is accepted, and a null value becomes 0.
                            OpenReallyConntction((string)args.hash["UserID"],
                                                 (string)args.hash["NetID"],
                                                 (string)args.hash["IP"],
                                                 Convert.ToInt32(args.hash["RESULT"]));
                            break;
                        }

                    //MP_MESSAGE.P2P_CONN_MEMBER
                    case (int)MP_MESSAGE_ID.P2P_CONN_MEMBER:
                        {
                            // NConn names the connection the remote client asked for. It is passed
                            // on to the message map unchanged.
                            P2PConnForMember((string)args_.hash["UserID"],
                                             (string)args_.hash["NConn"]);
                            break;
                        }

                    //MP_MESSAGE.P2P_DISCONN_MEMBER
                    case (int)MP_MESSAGE_ID.P2P_DISCONN_MEMBER:
                        {
                            // A disconnect request for which no member matches is ignored. Unlike
                            // the connect case, it sends no reject.
                            P2PDisConnForMember((string)args_.hash["UserID"],
                                                (string)args_.hash["NConn"]);
                            break;
                        }

                    case (int)MP_MESSAGE_ID.ERROR_P2PCONN:
                        {
                            ChangeConnectionEventArgs args = (ChangeConnectionEventArgs)args_;
                            // The single-argument ErrorConnection marks the user offline only in
                            // networks flagged as connected, and it records no error text.
                            ErrorConnection((string)args.hash["UserID"]);
                            break;
                        }


                    case (int)MP_MESSAGE_ID.CLEAR_ALL_NETWORKS:
                        // Saves the network list when it was fully loaded, then removes every bar
                        // and clears the real link map.
                        ClearNetworks();
                        break;

                    case (int)MP_MESSAGE_ID.USR_MSG:
                        // Chat text is delivered only to members with a live virtual connection.
                        // ReceiveCHMessage drops anything else.
                        ReceiveCHMessage((string)args_.hash["userId"],
                                            (string)args_.hash["Message"]);
                        break;

                    case (int)MP_MESSAGE_ID.TCP_CONN_LOST:
                        // Lost and restored web links toggle the buttons and every viewer's
                        // toolbar together.
                        WebConnectionLost();
                        break;

                    case (int)MP_MESSAGE_ID.TCP_CONN_RESTORE:
                        WebConnectionRestore();
                        break;
                }
            }
            catch (Exception e)
            {
                // Both the exception message and the stack trace go to the console, and the
                // message is then dropped.
                string s = @"On layer MainPanel occured the exception: {0}";
                ConfigurationManager.ToConsole(s, e.Message);
                s = @"Stack trace: {0}";
                ConfigurationManager.ToConsole(s, e.StackTrace);
            }
        }

        #region openp2p and closep2p connection

        /// <summary>
        /// Marks members for connecting by setting their task to CONECT. With a contact given, only
        /// that online, accepted, real member is marked, and net.P2PConnected is not changed.
        /// Without one, every eligible member not yet CONNECTED is marked and the network is
        /// flagged connected.
        /// </summary>
        private void Openp2pConnection(INetwork net, IContact cont)
        {
            if (!LeafClientApp.P2PManager.IsP2PConnect)
            {
                MessageForm.Show(Owner,
                                 ConfigurationManager.GetString("P2P_CONN_ERROR"),
                                 ConfigurationManager.GetString("DEFAULT_CAPTION"),
                                 TypeIcon.ERROR);
                // Nothing is changed when the peer layer is down, so the network's connected flag
                // keeps its value.
                return;
            }

            // The single-contact path is used by CheckConnectionStatus when it retries one member
            // after another network connected.
            if (cont != null)
            {
                // Here the contact must be ACCEPT exactly, while the bulk path below accepts any
                // status other than INVITE.
                if (cont.Status == Convert.ToInt32(NETSTATUS.ONLINE) && cont.InviteStatus == Convert.ToInt32(CONTSTATUS.ACCEPT) && cont.UserID != DEFAULTID.DefMember)
                    cont.VirtualConn.ConnTask = P2PCONN_TASK.CONECT;
                return;
            }

            foreach (MemberNode member in net.Contacts)
            {
                // The placeholder node is skipped by its DefMember id, so a network showing only
                // "No members" still gets flagged as connected.
                if (member.Status == Convert.ToInt32(NETSTATUS.ONLINE) && member.InviteStatus != Convert.ToInt32(CONTSTATUS.INVITE) && member.UserID != DEFAULTID.DefMember)
                {
                    // Members already CONNECTED keep their task, so an open link is not restarted.
                    if (member.VirtualConn.ConnState != P2PCONN_STATE.CONNECTED)
                        member.VirtualConn.ConnTask = P2PCONN_TASK.CONECT;
                }
            }

            // The flag is what AutoConnect's counterpart WebConnectionRestore,
            // CloseReallyConnection and the context menu read to treat the network as connected.
            net.P2PConnected = true;
        }

        /// <summary>
        /// Marks every eligible member for disconnecting by setting its task to DISCONNECT. It also
        /// clears each member's pending progress and flags the network disconnected.
        /// </summary>
        private void Closep2pConnection(INetwork net)
        {
            if (!LeafClientApp.P2PManager.IsP2PConnect)
            {
                MessageForm.Show(Owner,
                                 ConfigurationManager.GetString("P2P_CONN_ERROR"),
                                 ConfigurationManager.GetString("DEFAULT_CAPTION"),
                                 TypeIcon.ERROR);
                return;
            }

            foreach (MemberNode member in net.Contacts)
            {
                // Uses the same filter as the bulk connect path, so the placeholder and
                // invite-only members are never touched.
                if (member.Status == Convert.ToInt32(NETSTATUS.ONLINE) && member.InviteStatus != Convert.ToInt32(CONTSTATUS.INVITE) && member.UserID != DEFAULTID.DefMember)
                {
                    // The node is shown as disconnected at once, before any reply from the peer
                    // layer.
                    member.DisableNode(P2PCONN_STATUS.DISCONNECTED);
                    member.VirtualConn.ConnTask = P2PCONN_TASK.DISCONNECT;
                    // Releases this member's pending attempt for this network, so the marquee bar
                    // can stop when nothing else is pending.
                    DisableProgress(member.UserID, net.NetID);
                }
            }

            net.P2PConnected = false;
        }

        #endregion openp2p and closep2p connection

        #region help methods

        //return true if "Add to expl. bar"
        private bool AddNetworkToExpBar(string netId, string netName, string netOwner, bool autoconnect)
        {
            // A network already listed is not added again. InviteNetwork relies on the false
            // result to skip the accept notification.
            if (Networks.GetObjectById(netId) != null)
            {
                return false;
            }


            // Layout is suspended while the bar and its viewer are built and resumed once they are
            // in place.
            barCollection.SuspendLayout();

            //create ExplorerBar
            ExplorerBar exBar = new ExplorerBar();
            // The viewer is given this panel so that it can call back into it.
            NetworkViewer viewer = new NetworkViewer(this);

            //set data
            exBar.Tag = netId;
            // The viewer's NetID matches the bar's Tag. Lookups by bar use Tag, and lookups
            // through Networks use NetID.
            viewer.NetID = netId;
            viewer.NetworkOwner = netOwner;
            viewer.NetworkName = netName;
            viewer.AutoConnect = autoconnect;
            // The viewer is registered with the share container before any member is added to it.
            LeafShareContainer.SCManager.AddNetwork(viewer);

            // Example: a network named Home gets the tooltip "Home network".
            exBar.ToolTipText = string.Format("{0} network", netName);
            exBar.IsSpecial = true;

            // Placeholder node with image 0. AddMemberToExpBar replaces it with the first real
            // member, and RemoveMemberFromExpBar puts it back when the list empties.
            MemberNode member = new MemberNode(DEFAULTID.DefMember, "No members", 0, 0);
            member.ForeColor = Color.Red;
            viewer.Contacts.Add(member);


            //Add to Expl.Bar Collection
            ExplorerBarControlHolderItem item = new ExplorerBarControlHolderItem();
            item.Control = viewer;
            exBar.Items.Add(item);
            // Once added to Bars, the viewer appears in every later Networks snapshot, which
            // LoadNetConfig and the lookups rely on.
            barCollection.Bars.Add(exBar);


            //set for Bar
            exBar.State = ExplorerBarState.Closed;
            exBar.TitleBackColorEnd = SystemColors.InactiveCaption;
            exBar.TitleBackColorStart = SystemColors.ActiveCaption;
            exBar.BackColor = SystemColors.ControlLight;


            // Passing false resumes layout without forcing an immediate layout pass.
            barCollection.ResumeLayout(false);
            
            //Load last net configuration
            LoadNetConfig(viewer);

            // True tells InviteNetwork that the members and the accept notification may follow.
            return true;
        }

        /// <summary>
        /// Inserts a contact into the bar for netID, with a label and colour set by its state. Red
        /// means accepted but offline (not joined), light gray means accepted and online with share
        /// nodes, and purple means invited only. The local user is never added as a node; for the
        /// local user only the owner title may change.
        /// </summary>
        private void AddMemberToExpBar(IContact contact, string netID)
        {
            // Every bar is scanned, but only the one whose Tag equals netID is changed.
            barCollection.SuspendLayout();

            foreach (ExplorerBar exBar in barCollection.Bars)
            {
                if (((string)exBar.Tag).ToString() == netID)
                {
                    MemberNode member = null;
                    // Owner and name come from the viewer, so they reflect what AddNetworkToExpBar
                    // stored.
                    string owner = ((INetwork)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).NetworkOwner;
                    string name = ((INetwork)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).NetworkName;

                    // The local user is never added as a node. Only the owner title below may
                    // change for that contact.
                    if (contact.UserID != ConfigurationManager.UserSettings.Name)
                    {
                        //new_member := not owner and not accepted
                        if (owner != ConfigurationManager.UserSettings.Name && contact.Status == Convert.ToInt32(NETSTATUS.OFFLINE))
                        {
                            // This break leaves the loop over bars. The owner title update below
                            // is then skipped for this contact, and layout resumes.
                            break;
                        }

                        // If the first contact is the placeholder, it is replaced; otherwise the
                        // member is appended unless already present. When none of the three state
                        // branches match, member stays null and the calls below depend on that.
                        string firstuser = ((IContact)((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts[0]).UserID;

                        // offline member node (not joined)
                        if (contact.Status == Convert.ToInt32(NETSTATUS.OFFLINE) && contact.InviteStatus == Convert.ToInt32(CONTSTATUS.ACCEPT))
                        {
                            member = new MemberNode(contact, string.Format("{0} {1} (not joined)", contact.FirstName,
                                                                                           contact.LastName), 2, 2);
                            member.ForeColor = Color.Red;
                            // Registers the real peer link entry that OpenReallyConntction and
                            // OpenConnection later read through GetConn.
                            ReallyP2PConnMap.AddUser(contact.UserID, contact.FirstName, contact.LastName);
                        }
                        // online member node (accepted and online)
                        else if (contact.Status == Convert.ToInt32(NETSTATUS.ONLINE) && contact.InviteStatus == Convert.ToInt32(CONTSTATUS.ACCEPT))
                        {
                            member = new MemberNode(contact, string.Format("{0} {1}", contact.FirstName,
                                                                                           contact.LastName), 2, 2);
                            member.ForeColor = Color.LightGray;

                            // An online member gets its three share nodes as children of its node.
                            AddShareToExpBar(ref member);
                            ReallyP2PConnMap.AddUser(contact.UserID, contact.FirstName, contact.LastName);
                        }

                        // invited members (not accepted)
                        else if (contact.InviteStatus == Convert.ToInt32(CONTSTATUS.INVITE))
                        {
                            // An invited contact with an email shows the email. Otherwise it shows
                            // its first and last name.
                            if (contact.Email != string.Empty)
                            {
                                member = new MemberNode(contact, contact.Email, 2, 2);
                            }
                            else
                            {
                                member = new MemberNode(contact, string.Format("{0} {1}", contact.FirstName,
                                                                                           contact.LastName), 2, 2);
                            }
                            member.ForeColor = Color.Purple;
                        }

                        // The SyncContacts check means adding the same user again does not produce
                        // a second node.
                        if (firstuser != DEFAULTID.DefMember)
                        {
                            //show on contact list
                            if (((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).SyncContacts.GetObjectById(member.UserID) == null)
                            {
                                ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts.Add(member);
                            }
                        }
                        else if (firstuser == DEFAULTID.DefMember)
                        {
                            ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts.RemoveAt(0);
                             ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts.Add(member);
                        }

                    }

                    //update change the owner
                    if (owner == contact.UserID)
                    {
                        // Example: if the owner is the local user and the network is named Home,
                        // the title becomes "My Home". For another owner named Ann it becomes
                        // "Ann's Home".
                        if (contact.UserID == ConfigurationManager.UserSettings.Name)
                        {
                            exBar.Text = String.Format("My {0}", name);
                        }
                        else
                        {
                            exBar.Text = String.Format("{0}'s {1}", contact.FirstName, name);
                        }
                    }
                }
            }
            barCollection.ResumeLayout(false);
        }

        /// <summary>
        /// Returns a popup text only for broadcast add-member messages. Any other type, or no type,
        /// returns an empty string and no popup is shown.
        /// </summary>
        private string GetAddMemberMessage(System.Collections.Hashtable hash)
        {
            // With no MESSAGE_TYPE key, nothing is looked up and no text is produced.
            if (hash["MESSAGE_TYPE"] != null)
            {
                INetwork net = LookUpNetwork((string)hash["NetID"]);
                IContact cont = (IContact)hash["User"];

                // MESSAGE_TYPE must be a boxed Int32, or the unboxing cast throws.
                if ((Int32)hash["MESSAGE_TYPE"] == (Int32)CONTACT_MESSAGE_TYPE.ADD_MEMBER_MESSAGE_FOR_BROADCAST)
                {
                    return ConfigurationManager.GetString("ADD_MEMBER_MESSAGE", net.FullNetworkName,
                                                                                string.Format("{0} {1} [{2}]", cont.FirstName,
                                                                                                               cont.LastName,
                                                                                                               cont.UserID));
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Releases progress and map entries for the members of every bar, not only the bar being
        /// deleted. Only the matching bar is closed, destroyed and removed.
        /// </summary>
        private void RemoveNetworkFromExpBar(string netID)
        {
            barCollection.SuspendLayout();
            ExplorerBar tmp = null;
            // Each bar's contacts are released before the bar's Tag is compared.
            foreach (ExplorerBar exBar in barCollection.Bars)
            {
                foreach (MemberNode cont in ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts)
                {
                    // The netID of the network being deleted is passed for contacts of every bar,
                    // so only pairs under that network id are released.
                    DisableProgress(cont.UserID, netID);
                    // RemoveMemberFromMap skips netID while counting, so a user who is listed only
                    // in the deleted network loses the real link entry.
                    RemoveMemberFromMap(cont.UserID, netID);
                }

                if (((string)exBar.Tag).ToString() == netID)
                {
                    // The bar is closed and its viewer destroyed while it is still in the
                    // collection. Removal waits until the loop ends.
                    exBar.State = ExplorerBarState.Closed;
                    tmp = exBar;


                    ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Destroy(true);
                }

                
            }

            // The bar is removed after the loop, because removing it inside the foreach would
            // change the collection being enumerated.
            if (tmp != null)
            {
                barCollection.Bars.Remove(tmp);
            }

            barCollection.ResumeLayout(false);
        }

        /// <summary>
        /// Two message types map to two configured texts. Any other type, or no type, gives an
        /// empty string and no popup.
        /// </summary>
        private string GetDeleteNetworkMessage(System.Collections.Hashtable hash)
        {
            if (hash["MESSAGE_TYPE"] != null)
            {
                INetwork net = LookUpNetwork((string)hash["NetID"]);

                if ((Int32)hash["MESSAGE_TYPE"] == (Int32)NETWORK_MESSAGE_TYPE.DEL_NETWORK_MESSAGE)
                {
                    return ConfigurationManager.GetString("DELETE_NETWORK_MESSAGE", net.FullNetworkName);
                }
                if ((Int32)hash["MESSAGE_TYPE"] == (Int32)NETWORK_MESSAGE_TYPE.DEL_NETWORK_MESSAGE_FOR_HIMSELF_BY_ANOTHER)
                {
                    return ConfigurationManager.GetString("DELETE_MEMBER_MESSAGE_FOR_LOGGEDUSER",
                                                          net.FullNetworkName);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Removes one member from one network's list. If the list becomes empty, the "No members"
        /// placeholder is put back, so a bar always shows at least one node.
        /// </summary>
        private void RemoveMemberFromExpBar(string userID, string netID)
        {
            // Progress and the map entry are released before the node goes, while the counting in
            // RemoveMemberFromMap still sees this network skipped.
            DisableProgress(userID, netID);
            RemoveMemberFromMap(userID, netID);

            barCollection.SuspendLayout();
            foreach (ExplorerBar exBar in barCollection.Bars)
            {
                if (((string)exBar.Tag).ToString() == netID)
                {
                    MemberNode memeber = null;
                    // The whole list is scanned, so with duplicate ids the last match is the one
                    // removed.
                    foreach (MemberNode cont in ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts)
                    {
                        if (cont.UserID.ToString() == userID) 
                        {
                            memeber = cont;
                        }
                    }
                    // The member is shown as disconnected before its node is removed, so the
                    // viewer can finish its connection display for that id.
                    if (memeber != null)
                    {
                        ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).ChangeConnectionStatus(memeber.UserID, P2PCONN_STATUS.DISCONNECTED, string.Empty);

                        ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts.Remove(memeber);
                    }

                    // Example: removing the only member leaves Count at 0, so a red "No members"
                    // node is added.
                    if (((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts.Count == 0)
                    {
                        MemberNode tmp = new MemberNode(DEFAULTID.DefMember, "No members", 0, 0);
                        tmp.ForeColor = Color.Red;
                        ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).Contacts.Add(tmp);
                    }
                }
            }
            barCollection.ResumeLayout(false);
        }

        private string GetDeleteMemberMessage(System.Collections.Hashtable hash)
        {
            if (hash["MESSAGE_TYPE"] != null)
            {
                INetwork net = LookUpNetwork((string)hash["NetID"]);
                IContact cont = LookUpMember((string)hash["UserID"]);
                // No text is produced when the network or member is no longer listed, because
                // RemoveMemberFromExpBar may already have run.
                if (net == null || cont == null)
                {
                    return string.Empty;
                }

                // The broadcast type uses text already in the hash under MESSAGE. The direct type
                // formats a configured text from the network and member names.
                if ((Int32)hash["MESSAGE_TYPE"] == (Int32)CONTACT_MESSAGE_TYPE.DEL_MEMBER_MESSAGE_FOR_BROADCAST)
                {
                    return (string)hash["MESSAGE"];
                }
                if ((Int32)hash["MESSAGE_TYPE"] == (Int32)CONTACT_MESSAGE_TYPE.DEL_MEMBER_MESSAGE)
                {
                    return ConfigurationManager.GetString("DELETE_MEMBER_MESSAGE", net.FullNetworkName,
                                                                                   cont.FirstName,
                                                                                   cont.LastName);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The real peer link is dropped from the map only when no other network still lists this
        /// user. Example: if the user is also a member of two other networks, count becomes 3 and
        /// the link is kept.
        /// </summary>
        private void RemoveMemberFromMap(string userId, string netId)
        {
            // The count starts at 1 to include the network being removed, which the loop skips.
            int count = 1;

            // Networks is a snapshot, so bars added or removed while counting do not affect this
            // loop.
            foreach (INetwork net in Networks)
            {
                if (netId != net.NetID)
                {
                    foreach (IContact cont in net.Contacts)
                    {
                        // Each matching contact adds one, so duplicate entries in a single network
                        // count more than once.
                        if (cont.UserID == userId)
                        {
                            count++;
                        }
                    }
                }
            }

            // Only 1 means no other network lists the user, and only then is the real link entry
            // dropped.
            if (count == 1)
            {
                ReallyP2PConnMap.RemoveUser(userId);
            }
        }

        //for Shares
        private void AddShareToExpBar(ref MemberNode node)
        {
            barCollection.SuspendLayout();
            // The node gets its own fresh set of share nodes from FillShares.
            node.Nodes.AddRange(FillShares());
            barCollection.ResumeLayout(false);
        }

        private void ChangeMemberStatus(string netId, string userId, int status)
        {
            barCollection.SuspendLayout();
            foreach (INetwork net in Networks)
            {
                if (net.NetID == netId)
                {
                    // A fresh set of share nodes goes with every status change. ChangeStatus
                    // decides whether to attach them.
                    net.ChangeStatus(userId, status, FillShares());
                }
            }
            barCollection.ResumeLayout(false);
        }

        /// <summary>
        /// Builds a new set of three share nodes for each call, so member nodes never share node
        /// instances.
        /// </summary>
        private ShareNode[] FillShares()
        {
            ShareNode[] tmpShareNodes = new ShareNode[3];

            // The order is files, Xbox and media, with image indexes 3, 5 and 4.
            tmpShareNodes[0] = new ShareNode("View shared files", 3, 3, DEFAULTID.File);
            tmpShareNodes[1] = new ShareNode(GAMETEXTSTATE.X_on, 5, 5, DEFAULTID.XBox);
            tmpShareNodes[2] = new ShareNode(VPNTEXTSTATE.X_on, 4, 4, DEFAULTID.WMedia);

            return tmpShareNodes;
        }

        private string GetNewStatusMessage(System.Collections.Hashtable hash)
        {
            if (hash["MESSAGE_TYPE"] != null)
            {
                INetwork net = LookUpNetwork((string)hash["NetID"]);
                IContact cont = LookUpMember((string)hash["UserID"]);

                // Only ADD_MEMBER_MESSAGE yields text, which is the owner's notice that a member
                // joined.
                if ((Int32)hash["MESSAGE_TYPE"] == (Int32)CONTACT_MESSAGE_TYPE.ADD_MEMBER_MESSAGE)
                {
                    return ConfigurationManager.GetString("ADD_MEMBER_MESSAGE_FOR_OWNER", net.FullNetworkName,
                                                                                                   string.Format("{0} {1} [{2}]",
                                                                                                                 cont.FirstName,
                                                                                                                 cont.LastName,
                                                                                                                 cont.UserID));
                }
            }
            return string.Empty;
        }

        private void ChangeMemberId(string netID, IContact cont, string prevmember)
        {
            barCollection.SuspendLayout();
            foreach (INetwork net in Networks)
            {
                if (net.NetID == netID)
                {
                    // The node is found under its previous id. If the old id is not listed,
                    // nothing changes.
                    IContact member = net.SyncContacts.GetObjectById(prevmember);
                    if (member != null)
                    {
                        ((MemberNode)member).ChangeUserId(cont);
                        ((NetworkViewer)net).RefreshTreeView();
                        // The new id gets its own real link entry, so later GetConn calls with the
                        // new id find one.
                        ReallyP2PConnMap.AddUser(cont.UserID, cont.FirstName, cont.LastName);
                    }
                }
            }
            barCollection.ResumeLayout(false);
        }

        /// <summary>
        /// Always returns an empty string, so MPUpdate shows no popup after an id change.
        /// </summary>
        private string ChangeMemberIdMessage(System.Collections.Hashtable hash)
        {
            return string.Empty;
        }

        /// <summary>
        /// The network list is saved before the bars are destroyed. It is saved only if it was
        /// fully loaded, so a partial or empty list never overwrites the saved file.
        /// </summary>
        private void ClearNetworks()
        {
            // The buttons are enabled again and every pending attempt is dropped before the bars
            // go away.
            DisableProgress(true);

            if (LeafClientApp.IsInitNetList)
            {
                SaveNetConfig(Networks); // save the list of networks and users
            }

            // Cleared here, so no later save can write the list until the app sets this flag again
            // after reloading it.
            LeafClientApp.IsInitNetList = false;

            barCollection.SuspendLayout();

            // Always removes index 0 until none are left, which avoids changing the collection
            // while a foreach is iterating it.
            while (barCollection.Bars.Count > 0)
            {
                // Each bar is closed and its viewer destroyed with false, unlike the true passed
                // when a single network is deleted.
                barCollection.Bars[0].State = ExplorerBarState.Closed;
                ((NetworkViewer)((ExplorerBarControlHolderItem)barCollection.Bars[0].Items[0]).Control).Destroy(false);

                barCollection.Bars.RemoveAt(0);
            }

            barCollection.ResumeLayout(false);
            // Once every bar is gone, no network refers to any real peer link, so the whole map is
            // cleared.
            ReallyP2PConnMap.Clear();
        }

        /// <summary>
        /// Every network with a matching NetID is told to refresh the share state for the given id.
        /// </summary>
        private void ChangeRemShareList(string netId, string userId)
        {
            foreach (INetwork net in Networks)
            {
                if (net.NetID == netId)
                {
                    ((NetworkViewer)net).ChangeShareState(userId);
                }
            }
        }

        /// <summary>
        /// Asks the user whether to join. The default network is accepted without a dialog.
        /// DialogResult 6 is Yes and 7 is No. Accept is sent only if the bar was actually added,
        /// and decline only if the network is not already listed.
        /// </summary>
        private void InviteNetwork(System.Collections.Hashtable hash)
        {
            string owner = string.Empty;

            // The owner's display name is taken from the invite's contact list. If the owner is
            // not in it, the name stays empty.
            int localIndex = ((ContactCollection)hash["Contacts"]).IndexOf((string)hash["NetOwner"]);
            if (localIndex != -1)
            {
                IContact cont = ((ContactCollection)hash["Contacts"])[localIndex];
                owner = string.Format("{0} {1}",cont.FirstName, cont.LastName);
            }
            
            //show message box and if res = 6

            DialogResult res = DialogResult.No;
            // The default network is recognised by name alone and is accepted without a dialog.
            if (((string)hash["NetName"]) != ConfigurationManager.DefaultFBNetworkName)
            {
                res = client.ui.msgwindow.InviteForm.Show(Owner, ConfigurationManager.GetString("INVITE_MESSAGE",
                                                                                                       owner,
                                                                                                       hash["NetOwner"],
                                                                                                       hash["NetName"]),
                                                                          ConfigurationManager.GetString("MESSAGE_CAPTION"),
                                                                          (ContactCollection)hash["Contacts"]);
            }
            else
            {
                res = DialogResult.Yes;
            }

            

            try
            {
                // Short-circuit evaluation means the bar is added only on Yes, and the members and
                // notification follow only when the add succeeded.
                if (res == DialogResult.Yes && AddNetworkToExpBar((string)hash["NetID"], (string)hash["NetName"], (string)hash["NetOwner"], false))
                {
                    // Every invited contact is passed on. AddMemberToExpBar itself skips the local
                    // user and the offline contacts of a network the user does not own.
                    foreach (IContact cont in (ContactCollection)hash["Contacts"])
                    {
                        AddMemberToExpBar(cont, (string)hash["NetID"]);
                    }
                    // Example: accepting network "42" queues an accept notification with network
                    // 42 and the local user name.
                    LocalAcceptNetworkNotification msg = new LocalAcceptNetworkNotification();
                    // NetID must be a decimal number string, or Convert throws and the outer catch
                    // drops the notification.
                    msg.network = Convert.ToInt32((string)hash["NetID"]);
                    msg.username = ConfigurationManager.UserSettings.Name;

                    ((MainForm)Owner).MsgMap.AddMessage(msg);
                }

                // A result other than Yes or No, such as Cancel, sends neither notification.
                if (res == DialogResult.No && Networks.GetObjectById((string)hash["NetID"]) == null)
                {
                    LocalDeclineNetworkNotification msg = new LocalDeclineNetworkNotification();
                    msg.network = Convert.ToInt32((string)hash["NetID"]);
                    msg.username = ConfigurationManager.UserSettings.Name;

                    ((MainForm)Owner).MsgMap.AddMessage(msg);
                }
            }
            catch { }

        }

        /// <summary>
        /// Calls the viewer of each bar whose Tag equals netId. A netId that matches no bar does
        /// nothing.
        /// </summary>
        private void ConnectedXbox(string userId, string netId)
        {
            foreach (ExplorerBar exBar in barCollection.Bars)
            {
                if (((string)exBar.Tag).ToString() == netId)
                {
                    ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).ConnectedXbox(userId);
                }
            }
        }    

        /// <summary>
        /// Same forwarding as ConnectedXbox, for a remote client that started a game.
        /// </summary>
        private void ClientConnectedXbox(string userId, string netId)
        {
            foreach (ExplorerBar exBar in barCollection.Bars)
            {
                if (((string)exBar.Tag).ToString() == netId)
                {
                    ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).ClientConnectedXbox(userId);
                }
            }
        } 

        /// <summary>
        /// Same forwarding, for a remote client that closed its game.
        /// </summary>
        private void ClientDisconnectedXbox(string userId, string netId)
        {
            foreach (ExplorerBar exBar in barCollection.Bars)
            {
                if (((string)exBar.Tag).ToString() == netId)
                {
                    ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).ClientDisconnectedXbox(userId);
                }
            }
        } 

        /// <summary>
        /// Same forwarding, for a remote client that has finished disconnecting.
        /// </summary>
        private void ClientWasDisconnectedXbox(string userId, string netId)
        {
            foreach (ExplorerBar exBar in barCollection.Bars)
            {
                if (((string)exBar.Tag).ToString() == netId)
                {
                    ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).ClientWasDisconnectedXbox(userId);
                }
            }
        }

        /// <summary>
        /// Same forwarding, for a remote client that has finished connecting.
        /// </summary>
        private void ClientWasConnectedXbox(string userId, string netId)
        {
            foreach (ExplorerBar exBar in barCollection.Bars)
            {
                if (((string)exBar.Tag).ToString() == netId)
                {
                    ((NetworkViewer)((ExplorerBarControlHolderItem)exBar.Items[0]).Control).ClientWasConnectedXbox(userId);
                }
            }
        }

        #region open\close connection methods

        /// <summary>
        /// Runs when a real peer link is up. It records the address and marks the link Established.
        /// A proxy result sets IsProxy to true and a routed result sets it to false; any other
        /// result leaves IsProxy as it was.
        /// </summary>
        private void OpenReallyConntction(string userId, string netId, string ip, int result)
        {
            // The attempt is released first, so the marquee bar can stop even if a map step below
            // throws.
            DisableProgress(userId, netId);
      
            // GetConn must already hold an entry for this user, which AddMemberToExpBar or
            // ChangeMemberId creates through AddUser.
            ReallyP2PConnMap.GetConn(userId).IP = ip;
            // Only the real link state changes here. Each network's node turns connected later,
            // through OpenConnection.
            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.CONNECTED);

            if (result == (Int32)NAT_TRAVERSAL_TYPE.ProxyConnection)
            {
                ReallyP2PConnMap.GetConn(userId).IsProxy = true;
            }
            // Any result other than these two leaves IsProxy as it was.
            if (result == (Int32)NAT_TRAVERSAL_TYPE.RouteConnection)
            {
                ReallyP2PConnMap.GetConn(userId).IsProxy = false;
            }
        }

        private void RejectConntction(string userId)
        {
            // Marks only the real link as disconnected. Member nodes and pending progress are left
            // as they are.
            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.DISCONECTED);
        }

        private void OfflineReallyConnection(string userId, string netId)
        {
            DisableProgress(userId, netId);

            foreach (INetwork net in Networks)
            {
                // The OFFLINE status is applied only to the given network.
                if (net.NetID == netId)
                {
                    net.ChangeConnectionStatus(userId, P2PCONN_STATUS.OFFLINE, string.Empty);
                }

                // Every network's contacts are scanned, but the NetID test restricts the change to
                // the given network.
                foreach (IContact cont in net.Contacts)
                {
                    if (cont.UserID == userId && net.NetID == netId)
                    {
                        cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
                        cont.VirtualConn.SetConnState(P2PCONN_STATE.DISCONECTED);

                        ConfigurationManager.ToConsole("++++++++++++++++++OfflineReallyConnection for member {0}, network {1}+++++++++++++++++++",
                                                       cont.UserID,
                                                       netId);
                    }
                }
            }
            // The real link is marked disconnected even if the user is still listed in other
            // networks.
            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.DISCONECTED);
        }

        private void OfflineReallyConnection(string userId)
        {
            foreach (INetwork net in Networks)
            {
                // Every network releases this user's pending attempt and shows the user as
                // OFFLINE.
                DisableProgress(userId, net.NetID);

                net.ChangeConnectionStatus(userId, P2PCONN_STATUS.OFFLINE, string.Empty);

                foreach (IContact cont in net.Contacts)
                {
                    if (cont.UserID == userId)
                    {
                        cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
                        cont.VirtualConn.SetConnState(P2PCONN_STATE.DISCONECTED);

                        ConfigurationManager.ToConsole("++++++++++++++++++OfflineReallyConnection for member {0}+++++++++++++++++++", cont.UserID);
                    }
                }
            }
            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.DISCONECTED);
        }

        private void ErrorConnection(string userId, string netId, string error)
        {
            // The error text is recorded before progress is released, so VerifyP2PConnect can show
            // it once the last attempt ends.
            AddP2PConnectErrorString(userId, error);
            DisableProgress(userId, netId);

            foreach (INetwork net in Networks)
            {
                if (net.NetID == netId)
                {
                    // ERROR status is shown only in the given network. The real link below is
                    // still marked disconnected.
                    net.ChangeConnectionStatus(userId, P2PCONN_STATUS.ERROR, string.Empty);
                }

                foreach (IContact cont in net.Contacts)
                {
                    if (cont.UserID == userId && net.NetID == netId)
                    {
                        cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
                        cont.VirtualConn.SetConnState(P2PCONN_STATE.DISCONECTED);

                        ConfigurationManager.ToConsole("++++++++++++++++++OfflineReallyConnection for member {0}, network {1}+++++++++++++++++++",
                                                       cont.UserID,
                                                       netId);
                    }
                }
            }
            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.DISCONECTED);
        }

        private void ErrorConnection(string userId, string error)
        {
            // Records the error once, then marks the user as ERROR in every network.
            AddP2PConnectErrorString(userId, error);
            foreach (INetwork net in Networks)
            {
                DisableProgress(userId, net.NetID);

                net.ChangeConnectionStatus(userId, P2PCONN_STATUS.ERROR, string.Empty);

                foreach (IContact cont in net.Contacts)
                {
                    if (cont.UserID == userId)
                    {
                        cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
                        cont.VirtualConn.SetConnState(P2PCONN_STATE.DISCONECTED);

                        ConfigurationManager.ToConsole("++++++++++++++++++ErrorConnection for member {0}+++++++++++++++++++", cont.UserID);
                    }
                }
            }
            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.DISCONECTED);
        }

        private void CloseReallyConnection(string userId)
        {
            foreach (INetwork net in Networks)
            {
                // Each network releases this user's pending attempt for its own NetID.
                DisableProgress(userId, net.NetID); 
                
                // A network the user disconnected shows DISCONNECTED. A connected network shows
                // OFFLINE, which CheckConnectionStatus treats as a state to retry.
                if (!net.P2PConnected)
                    net.ChangeConnectionStatus(userId, P2PCONN_STATUS.DISCONNECTED, string.Empty);
                else
                    net.ChangeConnectionStatus(userId, P2PCONN_STATUS.OFFLINE, string.Empty);

                foreach (IContact cont in net.Contacts)
                {
                    if (cont.UserID == userId)
                    {
                        // The task becomes Error in every network, so no CONECT or DISCONNECT task
                        // survives the closed link.
                        cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
                        cont.VirtualConn.SetConnState(P2PCONN_STATE.DISCONECTED);

                        ConfigurationManager.ToConsole("++++++++++++++++++CloseReallyConnection for member {0}+++++++++++++++++++", cont.UserID);
                    }
                }
            }
            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.DISCONECTED);
        }

       


        //for success and normal connections
        private void OpenConnection(string netId, string userId, bool IsIncomConn)
        {
            // Progress is released before the network lookup, so an unknown network still frees
            // the pending pair.
            DisableProgress(userId, netId);

            

            INetwork net = Networks.GetObjectById(netId);
            if (net == null)
            {
                return;
            }

            // The address comes from the real link entry that OpenReallyConntction filled.
            net.ChangeConnectionStatus(userId, P2PCONN_STATUS.CONNECTED, ReallyP2PConnMap.GetConn(userId).IP);

            // The member is looked up without a null check, so it must exist in the network's
            // contacts.
            IContact cont = net.SyncContacts.GetObjectById(userId);
            // A pending CONECT task is replaced by Error once the connection opens. Any other task
            // is left as it is.
            if (cont.VirtualConn.ConnTask == P2PCONN_TASK.CONECT)
            {
                cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
            }
            cont.VirtualConn.SetConnState(P2PCONN_STATE.CONNECTED);
            
            // For an outgoing connection, every other network is checked as well. That member is
            // retried in any network where it is Offline or in Error, so all shared networks
            // follow the one that succeeded.
            if (!IsIncomConn)
            {
                // Example: user bob connects outward in network 1; if bob is OFFLINE in network 2,
                // network 2 marks him for a new attempt.
                foreach (INetwork nnet in Networks)
                {
                    if (nnet != net)
                    {
                        CheckConnectionStatus(nnet, userId);
                    }
                }
            }
        }

        /// <summary>
        /// A member is retried only from the Offline or Error states. Members that are already
        /// online or waiting to connect are left alone.
        /// </summary>
        public void CheckConnectionStatus(INetwork net, string userId)
        {
            IContact cont = net.SyncContacts.GetObjectById(userId);
            // The id is compared again after the lookup, so only an exact match is retried.
            if (cont != null && cont.UserID == userId)
            {
                if (cont.VirtualConn.ConnStatus == P2PCONN_STATUS.OFFLINE ||
                    cont.VirtualConn.ConnStatus == P2PCONN_STATUS.ERROR)
                {
                    // The contact is passed, so only this member is marked, and the network's
                    // P2PConnected flag is not changed.
                    Openp2pConnection(net, cont);
                }
            }
        }

        private void OfflineConnection(string userId, string netId)
        {
            DisableProgress(userId, netId);

            // Only the given network's node and task change. The real link in ReallyP2PConnMap is
            // left alone.
            foreach (INetwork net in Networks)
            {
                if (net.NetID == netId)
                {
                    net.ChangeConnectionStatus(userId, P2PCONN_STATUS.OFFLINE, string.Empty);

                    foreach (IContact cont in net.Contacts)
                    {
                        if (cont.UserID == userId)
                        {
                            cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
                            cont.VirtualConn.SetConnState(P2PCONN_STATE.DISCONECTED);
                        }
                    }
                }
            }
        }

        private void ErrorConnection(string userId)
        {
            foreach (INetwork net in Networks)
            {
                // Networks the user disconnected are skipped, so their members keep their shown
                // state.
                if (net.P2PConnected)
                {
                    DisableProgress(userId, net.NetID);

                    // Shown as OFFLINE rather than ERROR, so CheckConnectionStatus can retry the
                    // member later.
                    net.ChangeConnectionStatus(userId, P2PCONN_STATUS.OFFLINE, string.Empty);

                    foreach (IContact cont in net.Contacts)
                    {
                        if (cont.UserID == userId)
                        {
                            cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
                            cont.VirtualConn.SetConnState(P2PCONN_STATE.DISCONECTED);
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// When a virtual connection closes, the task is kept in one of three ways. CONECT stays as
        /// it is, so the member is retried. DISCONNECT stays as it is when no virtual connections
        /// are left on the real link. DISCONNECT becomes Error when other networks still use that link.
        /// </summary>
        private void CloseConnection(string userId, string netId)
        {
            DisableProgress(userId, netId);

            foreach (INetwork net in Networks)
            {
                if (net.NetID == netId)
                {
                    // Only the given network shows DISCONNECTED. The state is set before the task
                    // is chosen.
                    net.ChangeConnectionStatus(userId, P2PCONN_STATUS.DISCONNECTED, string.Empty);

                    foreach (IContact cont in net.Contacts)
                    {
                        if (cont.UserID == userId)
                        {
                            cont.VirtualConn.SetConnState(P2PCONN_STATE.DISCONECTED);
                            // The assignments to the same value are intentional. Only the
                            // DISCONNECT-with-live-links case actually changes the task.
                            if (cont.VirtualConn.ConnTask == P2PCONN_TASK.CONECT)
                            {
                                cont.VirtualConn.ConnTask = P2PCONN_TASK.CONECT;
                            }
                            else if (cont.VirtualConn.ConnTask == P2PCONN_TASK.DISCONNECT &&
                                        ReallyP2PConnMap.GetConn(userId).CountVirtualP2PConn == 0)
                            {
                                cont.VirtualConn.ConnTask = P2PCONN_TASK.DISCONNECT;
                            }
                            else if (cont.VirtualConn.ConnTask == P2PCONN_TASK.DISCONNECT &&
                                        ReallyP2PConnMap.GetConn(userId).CountVirtualP2PConn > 0)
                            {
                                cont.VirtualConn.ConnTask = P2PCONN_TASK.Error;
                            }
                        }
                    }
                }
            }
        }

        //connection for members
        private void P2PConnForMember(string userId, string nconn)
        {
            foreach (INetwork net in Networks)
            {
                // Only networks flagged connected can accept an incoming connection.
                if (net.P2PConnected)
                {
                    foreach (MemberNode member in net.Contacts)
                    {
                        // The member must be accepted and not offline, so invited or offline
                        // members are rejected below.
                        if (member.UserID == userId && member.InviteStatus == (Int32)CONTSTATUS.ACCEPT && member.Status != (Int32)NETSTATUS.OFFLINE)
                        {
                            ConfigurationManager.ToConsole("Connection from remote client {0}.", userId);

                            // The real link is set to PROCESSING before the message map opens the
                            // named connection.
                            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.PROCESSING);
                            
                            ((MainForm)Owner).MsgMap.OpenNamedConn(
                                                                    userId,
                                                                    net.NetID,
                                                                    nconn,
                                                                    String.Format("{0} {1}",
                                                                                  member.FirstName,
                                                                                  member.LastName));
                            // The first matching network wins, so one incoming request opens a
                            // single named connection.
                            return;
                        }
                    }
                }
            }

            // The real link is set to PROCESSING even when the request is rejected, so it can accept
            // a later attempt.
            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.PROCESSING);
            
            ((MainForm)Owner).MsgMap.RejectNamedConn(
                                                                userId,
                                                                null,
                                                                nconn,
                                                                null);
        }

        //there is no **Established** virtual connections
        private void P2PDisConnForMember(string userId, string nconn)
        {
            foreach (INetwork net in Networks)
            {
                if (net.P2PConnected)
                {
                    foreach (MemberNode member in net.Contacts)
                    {
                        if (member.UserID == userId &&
                            member.Status != (int)NETSTATUS.OFFLINE && member.InviteStatus == (Int32)CONTSTATUS.ACCEPT)
                        {
                            ConfigurationManager.ToConsole("Disconnection from remote client {0}.", userId);

                            // Set to PROCESSING while the named connection is closing, the same as
                            // for an open.
                            ReallyP2PConnMap.SetNewP2PConnState(userId, P2PCONN_STATE.PROCESSING);
                            ((MainForm)Owner).MsgMap.CloseNamedConn(userId,
                                                                    net.NetID,
                                                                    nconn,
                                                                    String.Format("{0} {1}",
                                                                                  member.FirstName,
                                                                                  member.LastName));
                            // Only the first matching network closes its named connection.
                            return;
                        }
                    }
                }
            }
        }
        #endregion open\close connection methods

        /// <summary>
        /// Opens the chat window and passes on the message only for an accepted, not offline member
        /// with a virtual connection in a connected network. Messages from anyone else are dropped.
        /// </summary>
        private void ReceiveCHMessage(string userId, string message)
        {
            foreach (INetwork net in Networks)
            {
                // Only connected networks are searched. The first matching member receives the
                // message, and the loop ends there.
                if (net.P2PConnected)
                {
                    foreach (MemberNode member in net.Contacts)
                    {
                        if (member.UserID == userId && member.InviteStatus == Convert.ToInt32(CONTSTATUS.ACCEPT) && member.Status != Convert.ToInt32(NETSTATUS.OFFLINE)
                            && member.VirtualConn.IsVirtualConn)
                        {
                            ConfigurationManager.ToConsole("Received chat-message from {0}.", userId);

                            // Passing false for isBottom opens or flashes the chat window the same
                            // way for every incoming message.
                            IIMManager IM = ShowChat(member, false);

                            if (IM != null)
                            {
                                // A missing IM plug-in drops the message after the chat window
                                // call.
                                IM.Chat.Receiver.Receive(new MsgContent(member, message));
                            }

                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the chat window with a member, or flashes it, with this user as its owner and
        /// the program's Sender. Null when no IM plug-in is loaded.
        /// </summary>
        internal static IIMManager ShowChat(IContact member, bool isBottom)
        {
            // The IM plug-in is fetched on each call. If it is not loaded, nothing is shown and
            // null is returned.
            IIMManager IM = (IIMManager)PluginManager.Instance.GetPlugin(PLUGINID.IM);

            if (IM != null)
            {
                // The sender and the owner node are set again on every call, so the plug-in always
                // uses the current user settings.
                IM.Chat.Sender = Sender.GetInstance();
                IM.Owner = new MemberNode(ConfigurationManager.UserSettings.Name,
                                          ConfigurationManager.UserSettings.FirstName,
                                          ConfigurationManager.UserSettings.LastName,
                                          ConfigurationManager.UserSettings.Email,
                                          Convert.ToInt32(NETSTATUS.ONLINE));

                IM.IMWindow.Show(member, isBottom);
            }
            return IM;
        }

        /// <summary>
        /// Each network auto-connects at most once, because IsRanAutoConn is set before connecting
        /// and never cleared here.
        /// </summary>
        private void AutoConnect()
        {
            // Each network is checked once per call. Only networks with AutoConnect set that have
            // not run yet connect.
            foreach (INetwork net in Networks)
            {
                if (net.AutoConnect && !net.IsRanAutoConn)
                {
                    // The flag is set before connecting, so if the connection fails the network is
                    // still not tried again here.
                    net.IsRanAutoConn = true;
                    Openp2pConnection(net, null);
                }
            }
        }

        #region help methods (P2P Connect Error)

        private void AddP2PConnectErrorString(string userId, string error)
        {
            // The member and the error text are stored separately. The double-click dialog later
            // lists members and errors from them.
            P2PErrorManager.AddMember(userId);
            P2PErrorManager.AddError(error);
        }

        /// <summary>
        /// Shows the warning caption and icon when any P2P error has been recorded; otherwise it
        /// returns to the normal state.
        /// </summary>
        private void VerifyP2PConnect()
        {
            if (P2PErrorManager.IsError)
            {
                stbPnlState.Text = STBARCAPTION_WARNING;
                // The warning icon is loaded at 11 by 11 pixels to fit the 22-pixel picture panel.
                stbPnlPicture.Icon = ConfigurationManager.GetIconNewSize(@"WARNING_P2PCONNECTION_ICON", 
                                                                          11, 
                                                                          11);
                
            }
            else
            {
                stbPnlState.Text = STBARCAPTION_NORMAL;
                stbPnlPicture.Icon = null;
            }
        }
        #endregion

        /// <summary>
        /// The default network's auto-connect setting cannot be changed, but the file is saved
        /// either way.
        /// </summary>
        private void SetAutoConnect(string netId, bool autoconn)
        {
            foreach (INetwork net in Networks)
            {
                if (net.NetID == netId)
                {
                    // The default network is matched by name and keeps its auto-connect value.
                    if (net.NetworkName != ConfigurationManager.DefaultFBNetworkName)
                    {
                        net.AutoConnect = autoconn;
                    }
                }
            }
            // The whole network list is saved, not just the changed network.
            SaveNetConfig(Networks); // save the autoconnect option of networks
        }

        /// <summary>
        /// The status bar shows the warning only after the P2P error state is reset. The reset
        /// would otherwise clear the icon that is set here.
        /// </summary>
        private void WebConnectionLost()
        {
            UIResetP2PConnError();
            this.stbPnlPicture.Icon = ConfigurationManager.GetIconNewSize(@"WARNING_P2PCONNECTION_ICON",
                                                                           11, 11);

            stbPnlState.Text = STBARCAPTION_BADCONNECTION;
            
            EnableButton(false);

            // Every viewer's toolbar is disabled, along with this panel's buttons.
            foreach (NetworkViewer viewer in Networks)
            {
                viewer.EnableToolBar(false);
            }

        }

        /// <summary>
        /// Networks that were connected before the web link dropped are reconnected. Networks the
        /// user disconnected stay disconnected.
        /// </summary>
        private void WebConnectionRestore()
        {
            // Buttons come back first, and recorded errors are cleared before the reconnect
            // attempts.
            EnableButton(true);
            UIResetP2PConnError();
            foreach (NetworkViewer viewer in Networks)
            {
                viewer.EnableToolBar(true);

                // P2PConnected is not cleared when the web link drops, so it still shows which
                // networks the user had connected.
                if (viewer.P2PConnected)
                {
                    // Openp2pConnection skips members already CONNECTED, so only dropped links are
                    // retried.
                    Openp2pConnection(viewer, null);
                }        

            }
        }

        /// <summary>
        /// Also forwards the enabled state to the owner form, so its controls match this toolbar.
        /// </summary>
        private void EnableButton(bool enable)
        {
            // Both toolbar buttons follow the same enabled state.
            this.tlbBtnMember.Enabled = enable;
            this.tlbBtnNetwork.Enabled = enable;

            // The enabled state goes to the owner in the hash under Enable, with the ENABLE_BUTTON
            // message id.
            UIEventArgs MPEventArgs = new UIEventArgs((Int32)MP_MESSAGE_ID.ENABLE_BUTTON);
            MPEventArgs.hash["Enable"] = enable;
            ((MainForm)Owner).UpdateBInvoke(MPEventArgs);
        } 

        /// <summary>
        /// The tab control sits at x = -4 and is made 8 pixels wider, and its height is what is
        /// left after the status bar and toolbar. Example: a 300x500 panel with a 22-pixel bar and
        /// a 54-pixel toolbar gives 308x428.
        /// </summary>
        private void ResizeTabCtrl()
        {
            tabCtrl.Size = new Size(this.Size.Width + 8, this.Size.Height + 4 - (this.statusBar.Size.Height + this.tlbMain.Size.Height));
        }

        /// <summary>
        /// Clears the recorded members and errors and shows the normal caption with no icon. The
        /// mode switch, the web link handlers, p2pConnect and the double-click handler all call it.
        /// </summary>
        private void UIResetP2PConnError()
        {
            P2PErrorManager.Clear();

            stbPnlPicture.Icon = null;
            stbPnlState.Text = STBARCAPTION_NORMAL;
        }
        #endregion
        #region save and load config. methods

        //load configuration (set 'add' and 'file_index') for all network
        private void LoadNetConfig(INetwork net)
        {
            // Settings are read from NetConfig.xml in the user's local settings folder. A missing
            // or empty file leaves the network's defaults in place.
            string Filename = Path.Combine(ConfigurationManager.UserSettings.LocalSettings, @"NetConfig.xml");

            // The file is read with a fresh document for each network being added.
            XmlDocument document = new XmlDocument();
            // Setting XmlResolver to null stops the document from loading external entities or
            // DTDs.
            document.XmlResolver = null;

            try
            {
                // FileMode.Open throws when the file is missing. The catch logs it and leaves the
                // network's defaults.
                using (FileStream stream = File.Open(Filename, FileMode.Open))
                {
                    // Returning inside the using block still closes the stream.
                    if (stream.Length == 0)
                        return;

                    document.Load(stream);

                    // Network elements are found at any depth of the document.
                    XmlNodeList xmlnetlist = document.GetElementsByTagName("Network");

                    foreach (XmlNode node in xmlnetlist)
                    {
                        // Every Network element whose NetId matches is applied in order, so a
                        // later entry overrides an earlier one.
                        if (node.Attributes["NetId"].InnerText.Equals(net.NetID))
                        {
                            // The viewer gets the full markup of the matching element and reads
                            // its own settings from it.
                            net.FromXml(node.OuterXml);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any read or parse error is only logged. A Network element without a NetId
                // attribute also ends up here and stops the scan.
                ConfigurationManager.ToConsole("The function LoadNetConfig throw exception: {0}", e.Message);
            }
        }

        //save configuration (set 'add' and 'file_index') for all network
        //save the autoconnect option of networks (i.e., check/uncheck)
        private void SaveNetConfig(ReadOnlyNetworkCollection nets)
        {
            string Filename = Path.Combine(ConfigurationManager.UserSettings.LocalSettings, @"NetConfig.xml");

            // The document is built entirely in memory before the file is opened for writing.
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            XmlTextWriter writer = null;

            try
            {
                // The declaration names utf-8 and comes before the Config root.
                XmlDeclaration xmldecl = document.CreateXmlDeclaration("1.0", "utf-8", null);
                document.AppendChild(xmldecl);

                XmlElement confignode = document.CreateElement("Config");

                foreach (INetwork net in nets)
                {
                    XmlDocumentFragment fragment = document.CreateDocumentFragment();
                    // Each network's ToXml output is parsed as a fragment. Malformed output throws
                    // here, before the writer exists, so the old file is kept.
                    fragment.InnerXml = net.ToXml();

                    confignode.AppendChild(fragment);
                }

                // The root is attached after all networks are in it. An empty list gives an empty
                // Config element.
                document.AppendChild(confignode);

                // Opening the writer creates the file or replaces its contents.
                writer = new XmlTextWriter(Filename, null);
                writer.Formatting = Formatting.Indented;
                // WriteContentTo writes the declaration and the Config element, which are the
                // document's children.
                document.WriteContentTo(writer);
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole("The function SaveNetConfig throws exception: {0}", e.Message);
            }
            finally
            {
                // The writer is closed even when writing fails, so the file is not left open.
                if (writer != null)
                    writer.Close();
            }

        }
        #endregion save and load config. methods
        #region Preparation progress bar
        /// <summary>
        /// Tracks in-flight connection attempts as a map from user id to the list of network ids
        /// being attempted. The first entry turns on the marquee bar and greys out the buttons;
        /// later entries only add to the map.
        /// </summary>
        private void EnableProgress(string key, string subkey)
        {
            try
            {
                // The lock guards against progress requests and releases arriving from different
                // threads at once. PulseAll wakes any waiter before Exit so it can read the
                // updated counter.
                Monitor.Enter(hitcounter.SyncRoot);

                if (hitcounter.ContainsKey(key))
                {
                    // The ArrayList is changed in place. Storing it back stores the same
                    // reference.
                    ArrayList arr = (ArrayList)hitcounter[key];
                    // Adding the same user and network pair twice is ignored. One DisableProgress
                    // call for that pair therefore always releases it.
                    if (!arr.Contains(subkey))
                    {
                        arr.Add(subkey);
                    }
                    hitcounter[key] = arr;

                }
                else
                {
                    // A first attempt for a user starts a new list holding one network id.
                    ArrayList arr = new ArrayList();
                    arr.Add(subkey);
                    hitcounter[key] = arr;
                }

                // The timer is switched on only when the map goes from empty to one user. With
                // more users it is already running and is left alone.
                if (hitcounter.Count == 1 && !progBarConnect.EnableTimer)
                {
                    // Example: EnableProgress("bob", "1") on an empty map gives Count 1 with the
                    // timer off, so the buttons are disabled and the bar shown. A later ("carol",
                    // "1") gives Count 2 and changes nothing here.
                    EnableButton(false);
                    progBarConnect.EnableTimer = progBarConnect.Visible = true;
                }
            }
            finally
            {
                Monitor.PulseAll(hitcounter.SyncRoot);
                Monitor.Exit(hitcounter.SyncRoot);
            }
        }

        /// <summary>
        /// Releases one user and network pair. The bar stops and the buttons come back only when no
        /// user has a pending attempt left.
        /// </summary>
        private void DisableProgress(string key, string subkey)
        {     
            try
            {
                Monitor.Enter(hitcounter.SyncRoot);

                // A user with no entry leaves the map unchanged, but the empty-map check below
                // still runs.
                if (hitcounter.ContainsKey(key))
                {
                    ArrayList arr = (ArrayList)hitcounter[key];
                    // Removing a network id that is not in the list does nothing.
                    if (arr.Contains(subkey))
                    {
                        arr.Remove(subkey);
                    }
                    // An emptied list is dropped from the map so that hitcounter.Count counts only
                    // users who still have a pending attempt.
                    if (arr.Count == 0)
                    {
                        hitcounter.Remove(key);
                    }
                    else
                    {
                        hitcounter[key] = arr;
                    }
                }

                // Example: with {bob: [1, 2]}, releasing (bob, 1) leaves Count 1 and the bar
                // running; releasing (bob, 2) removes bob, Count becomes 0, and the buttons and
                // bar reset.
                if (hitcounter.Count == 0 && progBarConnect.EnableTimer)
                {
                    // The EnableTimer test means a release when nothing was pending does not
                    // enable the buttons or refresh the status bar.
                    EnableButton(true);
                    progBarConnect.EnableTimer = progBarConnect.Visible = false;

                    // The status bar is refreshed from the error manager only once every attempt
                    // has finished. Errors collected during a batch therefore show together.
                    VerifyP2PConnect();
                }
            }
            finally
            {
                Monitor.PulseAll(hitcounter.SyncRoot);
                Monitor.Exit(hitcounter.SyncRoot);
            }
        }

        /// <summary>
        /// Drops every pending attempt in one step, for example on logout or when the list is
        /// cleared. The caller decides whether the buttons come back.
        /// </summary>
        private void DisableProgress(bool enableButton)
        {
            try
            {
                Monitor.Enter(hitcounter.SyncRoot);

                // Unlike the pair overload, this one does not call VerifyP2PConnect, so the status
                // bar keeps its current caption.
                hitcounter.Clear();
                // After Clear the count is always zero, so this branch always runs.
                if (hitcounter.Count == 0)
                {
                    EnableButton(enableButton);
                    progBarConnect.EnableTimer = progBarConnect.Visible = false;
                }
            }
            finally
            {
                Monitor.PulseAll(hitcounter.SyncRoot);
                Monitor.Exit(hitcounter.SyncRoot);
            }
        }
        #endregion Preparation progress bar

        /// <summary>
        /// The error dialog opens only after a MouseDown inside mouseClickRec while the warning
        /// icon was showing. The flag is cleared so that one double-click shows one dialog.
        /// </summary>
        private void statusBar_DoubleClick(object sender, EventArgs e)
        {
            if (IsValidMouseClick == true)
            {
                IsValidMouseClick = false;
                // With recorded errors, the dialog lists the affected members and their errors.
                // Without any, the same icon is taken to mean a lost web link.
                if (P2PErrorManager.IsError)
                {
                    ConnectionErrorForm.Show(this.Owner,
                                             ConfigurationManager.GetString("P2PCONNECTION_ERROR", P2PErrorManager.GetStringMembers()),
                                             P2PErrorManager.GetStringErrors(),
                                             ConfigurationManager.GetString("CONNECTION_ERROR_CAPTION"),
                                             TypeIcon.ERROR);
                }
                else
                {
                    ConnectionErrorForm.Show(Owner,
                                             ConfigurationManager.GetString("WEB_CONNECTION_ERROR"),
                                             null,
                                             ConfigurationManager.GetString("CONNECTION_ERROR_CAPTION"),
                                             TypeIcon.ERROR);
                }
                // Errors are cleared once the dialog is shown, so the icon and caption return to
                // normal.
                UIResetP2PConnError();
            }
        }

        /// <summary>
        /// Arms the double-click only while the warning icon is displayed.
        /// </summary>
        private void statusBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (stbPnlPicture.Icon != null)
            {
                // The press point is in status bar coordinates and is tested against
                // mouseClickRec.
                if (mouseClickRec.Contains(e.X, e.Y))
                {
                    IsValidMouseClick = true;
                }
            }
        }

        private void tlbMain_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // The Tag strings compared here are the ones set in InitializeComponent.
            if (e.Button.Tag.ToString().Equals(@"tlbBtnMember"))
            {
                AddRemoveMemberDlg();
            }

            if (e.Button.Tag.ToString().Equals(@"tlbBtnNetwork"))
            {
                CreateNetworkDlg();
            }
        }

        /// <summary>
        /// On right-click the context menu is updated for the bar under the cursor. The first item
        /// is Open or Close. Item 4 is Connect or Disconnect. Delete is enabled only for the
        /// network's owner and Leave only for other members.
        /// </summary>
        private void barCollection_BarClick(object sender, ExplorerBarClickEventArgs args)
        {
            // Only right-clicks are handled. Other buttons leave the menu and selectedBar
            // untouched.
            if (args.Button.Equals(MouseButtons.Right))
            {
                acclExplorerBar canvas = (acclExplorerBar)sender;
                
                // The clicked bar is focused and remembered, so the menu handlers act on it.
                args.Bar.Focused = true;
                selectedBar = args.Bar;

                // Item 0 shows the action that toggles the bar's current state.
                if (selectedBar.State == ExplorerBarState.Closed)
                {
                    contMenu.MenuItems[0].Text = "O&pen network";
                }
                else
                {
                    contMenu.MenuItems[0].Text = "C&lose network";
                }

                // These two tests cover both values of P2PConnected, so item 4 always names the
                // opposite of the current state.
                if (((INetwork)((ExplorerBarControlHolderItem)selectedBar.Items[0]).Control).P2PConnected)
                {
                    contMenu.MenuItems[4].Text = "D&isconnect";
                }
                if (!((INetwork)((ExplorerBarControlHolderItem)selectedBar.Items[0]).Control).P2PConnected)
                {
                    contMenu.MenuItems[4].Text = "C&onnect";
                }
                // Ownership is decided by comparing the network owner with the local user name.
                if (((INetwork)((ExplorerBarControlHolderItem)selectedBar.Items[0]).Control).NetworkOwner.Equals(ConfigurationManager.UserSettings.Name))
                {
                    miCon_DeleteNet.Enabled = true;
                    miCon_LeaveNetwork.Enabled = false;
                }
                else
                {
                    miCon_DeleteNet.Enabled = false;
                    miCon_LeaveNetwork.Enabled = true;
                }

                // The menu opens at the click point, relative to the explorer bar control.
                contMenu.Show(canvas, args.Location);
            }
        }

        private void miCon_OpenNet_Click(object sender, EventArgs e)
        {
            // Toggles the bar between open and closed.
            if (selectedBar.State == ExplorerBarState.Closed)
            {
                selectedBar.State = ExplorerBarState.Open;
            }
            else
            {
                selectedBar.State = ExplorerBarState.Closed;
            }

            // selectedBar is cleared, so the next menu action needs a new right-click.
            selectedBar = null;
        }

        private void miCon_DeleteNet_Click(object sender, EventArgs e)
        {
            // The bar's title text is used in the question.
            DialogResult res = QuestionForm.Show( Owner, ConfigurationManager.GetString("DELETE_NETWORK_QUESTION",
                                                                                selectedBar.Text ),
                                                         ConfigurationManager.GetString("DEFAULT_CAPTION"),
                                                         TypeIcon.WARNING);

            if (res == DialogResult.Yes)
            {
                LocalDeleteNetworkNotification msg = new LocalDeleteNetworkNotification();
                // The bar's Tag is converted to an int for the notification. The bar itself stays
                // until a DELETE_NETWORK message removes it.
                msg.network = Convert.ToInt32(selectedBar.Tag);
                msg.username = ConfigurationManager.UserSettings.Name;

                ((MainForm)Owner).MsgMap.AddMessage(msg);
            }
        }

        /// <summary>
        /// The action is chosen from the menu caption set in barCollection_BarClick, so these
        /// strings must match those captions exactly.
        /// </summary>
        private void miCon_Connect_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            // The network comes from the viewer inside the right-clicked bar.
            INetwork network = (INetwork)((ExplorerBarControlHolderItem)selectedBar.Items[0]).Control;

            if (item.Text.Equals(@"C&onnect"))
            {
                // Connecting asks no question. Disconnecting passes true, so p2pConnect asks
                // first.
                p2pConnect(network, true, true);
                
            }
            if (item.Text.Equals(@"D&isconnect"))
            {
                p2pConnect(network, false, true);
            }

            selectedBar = null;
        }

        private void miCon_LeaveNetwork_Click(object sender, EventArgs e)
        {
            DialogResult res = QuestionForm.Show(Owner, ConfigurationManager.GetString("DELETE_MEMBER_QUESTION",
                                                                                selectedBar.Text ),
                                                         ConfigurationManager.GetString("DEFAULT_CAPTION"),
                                                         TypeIcon.WARNING);

            if (res == DialogResult.Yes)
            {
                // Leaving is sent as a delete-member notification for the local user in that
                // network.
                LocalDeleteMemberNotification msg = new LocalDeleteMemberNotification();
                msg.network = Convert.ToInt32(selectedBar.Tag);
                msg.username = ConfigurationManager.UserSettings.Name;

                ((MainForm)Owner).MsgMap.AddMessage(msg);
            }
        }


        #region IData Members


        #region Properties

        /// <summary>
        /// Each read builds a new snapshot through GetNetworks, so a loop that reads Networks again
        /// gets a separate collection.
        /// </summary>
        public ReadOnlyNetworkCollection Networks
        {
            get
            {
                return GetNetworks();
            }
        }

        /// <summary>
        /// Also built on each read. It holds at most the local user's own default network.
        /// </summary>
        public ReadOnlyNetworkCollection FBNetworks
        {
            get
            {
                return GetFBNetworks();
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds a new snapshot of the viewers under the bars' lock, so callers can iterate while
        /// bars are added or removed. Any failure returns whatever was collected so far.
        /// </summary>
        private NetworkCollection GetNetworks()
        {
            NetworkCollection nets = new NetworkCollection();
            
            try
            {
                // The lock is held only while the viewers are copied into the new collection.
                Monitor.Enter(barCollection.Bars.SyncRoot);
                foreach (ExplorerBar bar in barCollection.Bars)
                {
                    // Each bar adds its viewer, so the snapshot follows the bar order.
                    INetwork net = (INetwork)((ExplorerBarControlHolderItem)bar.Items[0]).Control;
                    nets.Add(net);
                }

                return nets;
            }
            catch
            {
                return nets;
            }
            finally
            {
                Monitor.PulseAll(barCollection.Bars.SyncRoot);
                Monitor.Exit(barCollection.Bars.SyncRoot);
            }
        }

        private NetworkCollection GetFBNetworks()
        {
            NetworkCollection nets = new NetworkCollection();

            try
            {
                Monitor.Enter(barCollection.Bars.SyncRoot);
                foreach (ExplorerBar bar in barCollection.Bars)
                {
                    INetwork net = (INetwork)((ExplorerBarControlHolderItem)bar.Items[0]).Control;

                    // Every network name is logged while it is checked.
                    ConfigurationManager.ToConsole("FBNetwork name = {0}", net.FullNetworkName);
                    
                    // Only the local user's own default network matches, because its full name
                    // starts with "My ".
                    if (net.FullNetworkName == String.Format("My {0}", ConfigurationManager.DefaultFBNetworkName))
                    {
                        nets.Add(net);
                    }
                }
                return nets;
            }
            catch
            {
                return nets;
            }
            finally
            {
                Monitor.PulseAll(barCollection.Bars.SyncRoot);
                Monitor.Exit(barCollection.Bars.SyncRoot);
            }
        }
        
        /// <summary>
        /// Returns a new MemberNode copy, so changes the caller makes do not affect the displayed
        /// node.
        /// </summary>
        public IContact LookUpMemberForNetwork(string userID, string netID)
        {
            return InnerLookUpMemberForNetwork(userID, netID);
        }

        private IContact InnerLookUpMemberForNetwork(string userID, string netID)
        {
            // Returns a copy of the first match in the matching network, or null when none is
            // found.
            foreach (INetwork net in Networks)
            {
                if (net.NetID == netID)
                {
                    foreach (IContact member in net.Contacts)
                    {
                        if (member.UserID == userID)
                        {
                            // The copy carries the id, names, email and status. InviteStatus is
                            // not passed to this constructor.
                            return new MemberNode(member.UserID, member.FirstName, member.LastName,
                                                  member.Email, member.Status);
                        }
                    }
                }
            }

            return null;
        }

        public IContact LookUpMember(string userID)
        {
            string netid = string.Empty;
            // Status -1 matches any status. The network id output is discarded.
            return InnerLookUpMember(userID, -1, out netid);
        }

        /// <summary>
        /// A specific status finds only a contact whose status equals it, and NetID reports where
        /// that contact is listed.
        /// </summary>
        public IContact LookUpMember(string userID, Int32 status, out string NetID)
        {
            return InnerLookUpMember(userID, status, out NetID);
        }

        /// <summary>
        /// A status of -1 matches any status. NetID is overwritten for every contact it checks, so
        /// it holds the network of the returned contact, or the last one checked if none match.
        /// </summary>
        private IContact InnerLookUpMember(string userID, Int32 status, out string NetID)
        {
            NetID = string.Empty;

            foreach (INetwork net in Networks)
            {
                foreach (IContact member in net.Contacts)
                {
                    NetID = net.NetID;
                    // Example: status 1 returns a copy of the first contact with this id and
                    // status 1 in any network, in bar order.
                    if (member.UserID == userID && status == member.Status && status != -1)
                    {
                        return new MemberNode(member.UserID, member.FirstName, member.LastName,
                                              member.Email, member.Status, member.InviteStatus);
                    }

                    if (member.UserID == userID && status == -1)
                    {
                        return new MemberNode(member.UserID, member.FirstName, member.LastName,
                                              member.Email, member.Status, member.InviteStatus);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the live viewer, not a copy, unlike the member lookups.
        /// </summary>
        public INetwork LookUpNetwork(string netID)
        {
            return InnerLookUpNetwork(netID);
        }

        private INetwork InnerLookUpNetwork(string netID)
        {
            foreach (INetwork net in Networks)
            {
                if (net.NetID == netID)
                {
                    return net;
                }
            }

            return null;
        }
        #endregion Methods
        #endregion

        /// <summary>
        /// Connecting is immediate. Disconnecting asks first when IsQuestion is set and goes ahead
        /// only on Yes. The connection warning is reset in both cases.
        /// </summary>
        public void p2pConnect(INetwork network, bool IsConnect, bool IsQuestion)
        {
            if (IsConnect)
            {
                Openp2pConnection(network, null);
            }

            if (!IsConnect)
            {
                // Without a question the answer defaults to Yes, so the network disconnects at
                // once.
                DialogResult res = DialogResult.Yes;
                if (IsQuestion)
                {
                    res = QuestionForm.Show(Owner,
                                            ConfigurationManager.GetString("DISCONNECT_NETWORK_QUESTION",
                                            network.NetworkName),
                                            ConfigurationManager.GetString("DEFAULT_CAPTION"),
                                            TypeIcon.WARNING);
                }
                if (res == DialogResult.Yes)
                {
                    Closep2pConnection(network);
                }
            }
            // Recorded errors are cleared on every call, whatever was chosen.
            UIResetP2PConnError();
        }

        public void AddRemoveMemberDlg()
        {
            // A modal add or remove member dialog, owned by Owner, with the current network
            // snapshot.
            UserForm ev = new UserForm(TypeWindow.AddRemUser, string.Empty, Networks);
            ev.ShowDialog(this.Owner);
        }

        public void CreateNetworkDlg()
        {
            // The same dialog class, opened in network creation mode.
            UserForm ev = new UserForm(TypeWindow.CreateNet, string.Empty, Networks);
            ev.ShowDialog(this.Owner);
        }

        public void DeleteNetworkDlg()
        {
        }

        public void NetworkPropertiesDlg(INetwork net)
        {
            // The property dialog receives the chosen network's id and the current snapshot.
            UserForm ev = new UserForm(TypeWindow.Property, net.NetID, Networks);
            ev.ShowDialog(this.Owner);
        }

        /// <summary>
        /// Must be assigned a MainForm before the panel is shown, because OnVisibleChanged and
        /// several handlers cast it.
        /// </summary>
        public Form Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                this.owner = value;
            }
        }

    }
}
