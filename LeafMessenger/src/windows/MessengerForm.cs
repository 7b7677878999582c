/*
 * Runs one chat window between an owner and a partner contact: a read-only pane shows the
 * conversation, and a writing pane with font, size, style and colour controls composes outgoing
 * text. The static Show builds the form and shows it through a Win32 helper. The constructor
 * creates a HistoryForm for the pair, then lays out the controls, applies custom settings and
 * loads the toolbar icons. Each WM_SHOWWINDOW runs LoadWindow, which refills the combo boxes and
 * sets the title and Send state. Outgoing text goes to the IMWindow parent and is echoed through
 * SetText, the same path incoming messages take through SetMessage, and every message is also
 * recorded in the history dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using vbAccelerator.Components.Controls;

using utils.helpers;
using utils.controls;
using LeafMessenger.tools;
using DataModelBase.Beans;
using utils.controls.Helpers;

namespace LeafMessenger.windows
{
	public class MessengerForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Width floor in pixels for MinimumSize, used both at start and on every splitter move, so
		/// only the height floor ever changes.
		/// </summary>
		private const int MinWidth = 335;

		/// <summary>
		/// Starting height floor; splitterBottom_SplitterMoved replaces it after the first drag.
		/// </summary>
		private const int DefMinHeight = 232;


		/// <summary>
		/// Passed as the insert-after handle to SetWindowPosHelper so the window goes to the bottom
		/// of the z-order.
		/// </summary>
		private const int HWND_BOTTOM = 1;

		/// <summary>
		/// Owns the image list and the tool tip, and is disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Anchored on all four sides, so the reading pane, splitter and writing pane inside it
		/// resize with the form.
		/// </summary>
		private System.Windows.Forms.Panel pnlHolder;

		private System.Windows.Forms.Panel pnlBottom;

		private System.Windows.Forms.Panel pnlTop;

		private System.Windows.Forms.Panel pnlButtons;

		private System.Windows.Forms.Panel pnlBottomTools;

		private System.Windows.Forms.Panel pnlTopTools;

		/// <summary>
		/// Sits between the reading and writing panes. MinSize 100 keeps the bottom pane at least
		/// 100 pixels high, and MinExtra 50 keeps the top pane at least 50.
		/// </summary>
		private System.Windows.Forms.Splitter splitterBottom;

		private System.Windows.Forms.Button btnSend;

		private System.Windows.Forms.ContextMenu tlbMenu;

		private System.Windows.Forms.MenuItem miCon_Font;

		private System.Windows.Forms.MenuItem miCon_Separator1;

		private System.Windows.Forms.MenuItem miCon_Color;

		private System.Windows.Forms.Label lblEmail;

		private MainMenu mainMenu;

		private LeafMessenger.windows.controls.MenuItemExt miConvr;

		private LeafMessenger.windows.controls.MenuItemExt miEdit;

		private LeafMessenger.windows.controls.MenuItemExt miView;

		private LeafMessenger.windows.controls.MenuItemExt miSend;

		private LeafMessenger.windows.controls.MenuItemExt miSeparator1;

		private vbAccelerator.Components.Controls.PanelExt pnlHtxtRead;

		/// <summary>
		/// Read-only pane that SetText appends every message to, whether incoming or echoed.
		/// </summary>
		private System.Windows.Forms.RichTextBox txtRead;

		private vbAccelerator.Components.Controls.PanelExt pnlHtxtWrite;

		/// <summary>
		/// Writing box, limited to 255 characters. Its Font and ForeColor set how the owner's
		/// echoed messages look in the reading pane.
		/// </summary>
		private System.Windows.Forms.RichTextBox txtWrite;

		private LeafMessenger.windows.controls.MenuItemExt miExit;

		private LeafMessenger.windows.controls.MenuItemExt miUndo;

		private LeafMessenger.windows.controls.MenuItemExt miRedo;

		private LeafMessenger.windows.controls.MenuItemExt miSeparator2;

		private LeafMessenger.windows.controls.MenuItemExt miCopy;

		private LeafMessenger.windows.controls.MenuItemExt miPaste;

		private LeafMessenger.windows.controls.MenuItemExt miHistory;

		/// <summary>
		/// Bound to a list of installed font families that UpdateCBF rebuilds on each show.
		/// </summary>
		private System.Windows.Forms.ComboBox cbFont;

		/// <summary>
		/// Bound to a fixed list of whole point sizes that UpdateCBS rebuilds on each show.
		/// </summary>
		private System.Windows.Forms.ComboBox cbFSize;

		/// <summary>
		/// Its buttons are told apart by their Tag strings in toolBar_ButtonClick.
		/// </summary>
		private System.Windows.Forms.ToolBar toolBar;

		private System.Windows.Forms.ToolBarButton btnFBold;

		private System.Windows.Forms.ToolBarButton btnFItalic;

		private System.Windows.Forms.ToolBarButton btnFUnderline;

		private System.Windows.Forms.ToolBarButton btnSeparator1;

		private System.Windows.Forms.ToolBarButton btnFColor;

		private System.Windows.Forms.ToolBarButton btnBColor;

		private System.Windows.Forms.ToolBarButton btnSeparator2;

		private System.Windows.Forms.Label lblLastReceivedDate;

		private System.Windows.Forms.ImageList imlTlbBar;

		private System.Windows.Forms.ToolTip toolTip;

		/// <summary>
		/// Receives outgoing messages and the pre-close notice with the partner's id.
		/// </summary>
		private IMWindow parent = null;

		/// <summary>
		/// Besides showing history, it holds the Partner and Owner contacts that the title, label,
		/// Send and SetText read.
		/// </summary>
		private HistoryForm historyDlg = null;

		private bool isActive = true;

		/// <summary>
		/// Fixed at construction. When false, the window is shown without activation and pushed to
		/// the bottom on every show.
		/// </summary>
		private bool isBottom = true;

		/// <summary>
		/// Private, so instances come only from Show. InitializeComponent must run before
		/// InitializeCustom and LoadResources, since both set properties on controls it creates.
		/// </summary>
		private MessengerForm(IMWindow parent, IContact contact, IContact owner, bool isBottom) 
		{
			// Created before anything else, because later steps read Partner and Owner from it.
			this.historyDlg = new HistoryForm(contact, owner);

			this.parent = parent;			
			this.isBottom = isBottom;

			InitializeComponent();		
			InitializeCustom();
			LoadResources();				
		}

		protected override void WndProc(ref Message m)
		{
			// The partner's id is reported to the parent before the window handles close,
			// query-end-session or end-session. It happens before base processing, while
			// historyDlg still holds the partner.
			if ( m.Msg == Win32API.WM_CLOSE || m.Msg == Win32API.WM_QUERYENDSESSION || m.Msg == Win32API.WM_ENDSESSION)
			{								
				this.PreCloseForm();
			}

			// WM_SHOWWINDOW reloads the combo boxes, title and Send state each time the window is
			// shown or hidden, not only the first time.
			if( m.Msg == Win32API.WM_SHOWWINDOW )
			{
				this.LoadWindow();
			}			

			base.WndProc(ref m);

			// Restore is handled after base processing so that focus goes to the writing box once
			// the window is visible again.
			if( m.Msg == Win32API.WM_SYSCOMMAND )
			{								
				// Only the restore command is acted on; other system commands go through base
				// processing alone.
				if( m.WParam.ToInt32() == Win32API.SC_RESTORE )
				{
					this.WRestore();
				}		

			}
		}

		#region	Overwrite methods overrides

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Escape (character 27) closes the window. KeyPreview lets the form see the key before
			// the focused control does.
			if (e.KeyChar == (char)27 )
			{
				this.Close();
			}
		}

		#endregion
	
		protected override void Dispose( bool disposing )
		{
			// Handlers attached in InitializeComponent are detached before disposal. miRedo's
			// Click handler is not detached here.
			this.btnSend.Click -= new System.EventHandler(this.btn_Click);
			this.splitterBottom.SplitterMoved -= new System.Windows.Forms.SplitterEventHandler(this.splitterBottom_SplitterMoved);		
			this.txtWrite.TextChanged -= new System.EventHandler(this.txtWrite_TextChanged);
			this.miSend.Click -= new System.EventHandler(this.menu_Click);
			this.miExit.Click -= new System.EventHandler(this.menu_Click);
			this.miHistory.Click -= new System.EventHandler(this.menu_Click);				
			this.miPaste.Click -= new System.EventHandler(this.menu_Click);
			this.miCopy.Click -= new System.EventHandler(this.menu_Click);			
			this.miUndo.Click -= new System.EventHandler(this.menu_Click);			
			this.cbFSize.SelectedIndexChanged -= new System.EventHandler(this.cbFSize_SelectedIndexChanged);		
			this.cbFont.SelectedIndexChanged -= new System.EventHandler(this.cbFont_SelectedIndexChanged);
			this.toolBar.ButtonClick -= new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			this.Activated -= new EventHandler(this.MessengerForm_Activated);
			this.Deactivate -= new EventHandler(this.MessengerForm_Deactivate);

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The history dialog is created by this form's constructor and is disposed with
				// it.
				historyDlg.Dispose();
			}
			
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// pnlTop fills whatever the bottom-docked splitter and pnlBottom leave, so dragging the
		/// splitter trades height between the two panes. Toolbar buttons and menu items get Tag
		/// strings that the click handlers compare against, so a Tag changed here stops that
		/// action. AcceptButton makes btnSend the form's default button.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessengerForm));
			this.pnlHolder = new System.Windows.Forms.Panel();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.pnlHtxtRead = new vbAccelerator.Components.Controls.PanelExt();
			this.txtRead = new System.Windows.Forms.RichTextBox();
			this.pnlTopTools = new System.Windows.Forms.Panel();
			this.lblEmail = new System.Windows.Forms.Label();
			this.splitterBottom = new System.Windows.Forms.Splitter();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.pnlHtxtWrite = new vbAccelerator.Components.Controls.PanelExt();
			this.txtWrite = new System.Windows.Forms.RichTextBox();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnSend = new System.Windows.Forms.Button();
			this.pnlBottomTools = new System.Windows.Forms.Panel();
			this.cbFSize = new System.Windows.Forms.ComboBox();
			this.cbFont = new System.Windows.Forms.ComboBox();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.btnFBold = new System.Windows.Forms.ToolBarButton();
			this.btnFItalic = new System.Windows.Forms.ToolBarButton();
			this.btnFUnderline = new System.Windows.Forms.ToolBarButton();
			this.btnSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.btnFColor = new System.Windows.Forms.ToolBarButton();
			this.btnBColor = new System.Windows.Forms.ToolBarButton();
			this.btnSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.imlTlbBar = new System.Windows.Forms.ImageList(this.components);
			this.tlbMenu = new System.Windows.Forms.ContextMenu();
			this.miCon_Font = new System.Windows.Forms.MenuItem();
			this.miCon_Separator1 = new System.Windows.Forms.MenuItem();
			this.miCon_Color = new System.Windows.Forms.MenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.miConvr = new LeafMessenger.windows.controls.MenuItemExt();
			this.miSend = new LeafMessenger.windows.controls.MenuItemExt();
			this.miSeparator1 = new LeafMessenger.windows.controls.MenuItemExt();
			this.miExit = new LeafMessenger.windows.controls.MenuItemExt();
			this.miEdit = new LeafMessenger.windows.controls.MenuItemExt();
			this.miUndo = new LeafMessenger.windows.controls.MenuItemExt();
			this.miRedo = new LeafMessenger.windows.controls.MenuItemExt();
			this.miSeparator2 = new LeafMessenger.windows.controls.MenuItemExt();
			this.miCopy = new LeafMessenger.windows.controls.MenuItemExt();
			this.miPaste = new LeafMessenger.windows.controls.MenuItemExt();
			this.miView = new LeafMessenger.windows.controls.MenuItemExt();
			this.miHistory = new LeafMessenger.windows.controls.MenuItemExt();
			this.lblLastReceivedDate = new System.Windows.Forms.Label();
			this.pnlHolder.SuspendLayout();
			this.pnlTop.SuspendLayout();
			this.pnlHtxtRead.SuspendLayout();
			this.pnlTopTools.SuspendLayout();
			this.pnlBottom.SuspendLayout();
			this.pnlHtxtWrite.SuspendLayout();
			this.pnlButtons.SuspendLayout();
			this.pnlBottomTools.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHolder
			// 
			this.pnlHolder.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pnlHolder.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.pnlTop,
																					this.splitterBottom,
																					this.pnlBottom});
			this.pnlHolder.Location = new System.Drawing.Point(8, 0);
			this.pnlHolder.Name = "pnlHolder";
			this.pnlHolder.Size = new System.Drawing.Size(440, 247);
			this.pnlHolder.TabIndex = 0;
			// 
			// pnlTop
			// 
			this.pnlTop.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.pnlHtxtRead,
																				 this.pnlTopTools});
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(440, 140);
			this.pnlTop.TabIndex = 3;
			// 
			// pnlHtxtRead
			// 
			this.pnlHtxtRead.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.txtRead});
			this.pnlHtxtRead.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlHtxtRead.Location = new System.Drawing.Point(0, 25);
			this.pnlHtxtRead.Name = "pnlHtxtRead";
			this.pnlHtxtRead.Size = new System.Drawing.Size(440, 115);
			this.pnlHtxtRead.TabIndex = 1;
			// 
			// txtRead
			// 
			this.txtRead.BackColor = System.Drawing.SystemColors.Window;
			this.txtRead.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtRead.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtRead.Location = new System.Drawing.Point(0, 0);
			this.txtRead.Name = "txtRead";
			this.txtRead.ReadOnly = true;
			this.txtRead.Size = new System.Drawing.Size(440, 115);
			this.txtRead.TabIndex = 6;
			this.txtRead.Text = "";
			// 
			// pnlTopTools
			// 
			this.pnlTopTools.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.lblEmail});
			this.pnlTopTools.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTopTools.Location = new System.Drawing.Point(0, 0);
			this.pnlTopTools.Name = "pnlTopTools";
			this.pnlTopTools.Size = new System.Drawing.Size(440, 25);
			this.pnlTopTools.TabIndex = 0;
			// 
			// lblEmail
			// 
			this.lblEmail.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblEmail.Location = new System.Drawing.Point(2, 4);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(396, 16);
			this.lblEmail.TabIndex = 0;
			this.lblEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// splitterBottom
			// 
			this.splitterBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitterBottom.Location = new System.Drawing.Point(0, 140);
			this.splitterBottom.MinExtra = 50;
			this.splitterBottom.MinSize = 100;
			this.splitterBottom.Name = "splitterBottom";
			this.splitterBottom.Size = new System.Drawing.Size(440, 3);
			this.splitterBottom.TabIndex = 2;
			this.splitterBottom.TabStop = false;
			this.splitterBottom.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterBottom_SplitterMoved);
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.pnlHtxtWrite,
																					this.pnlButtons,
																					this.pnlBottomTools});
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Location = new System.Drawing.Point(0, 143);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(440, 104);
			this.pnlBottom.TabIndex = 1;
			// 
			// pnlHtxtWrite
			// 
			this.pnlHtxtWrite.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.txtWrite});
			this.pnlHtxtWrite.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlHtxtWrite.Location = new System.Drawing.Point(0, 32);
			this.pnlHtxtWrite.Name = "pnlHtxtWrite";
			this.pnlHtxtWrite.Size = new System.Drawing.Size(388, 72);
			this.pnlHtxtWrite.TabIndex = 5;
			// 
			// txtWrite
			// 
			this.txtWrite.BackColor = System.Drawing.SystemColors.Window;
			this.txtWrite.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtWrite.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtWrite.Location = new System.Drawing.Point(0, 0);
			this.txtWrite.MaxLength = 255;
			this.txtWrite.Name = "txtWrite";
			this.txtWrite.Size = new System.Drawing.Size(388, 72);
			this.txtWrite.TabIndex = 2;
			this.txtWrite.Text = "";
			this.txtWrite.TextChanged += new System.EventHandler(this.txtWrite_TextChanged);
			// 
			// pnlButtons
			// 
			this.pnlButtons.BackColor = System.Drawing.SystemColors.Control;
			this.pnlButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.btnSend});
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlButtons.Location = new System.Drawing.Point(388, 32);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(52, 72);
			this.pnlButtons.TabIndex = 4;
			// 
			// btnSend
			// 
			this.btnSend.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSend.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.btnSend.Location = new System.Drawing.Point(4, 0);
			this.btnSend.Name = "btnSend";
			this.btnSend.Size = new System.Drawing.Size(48, 36);
			this.btnSend.TabIndex = 2;
			this.btnSend.Text = "Send";
			this.btnSend.Click += new System.EventHandler(this.btn_Click);
			// 
			// pnlBottomTools
			// 
			this.pnlBottomTools.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.cbFSize,
																						 this.cbFont,
																						 this.toolBar});
			this.pnlBottomTools.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlBottomTools.Location = new System.Drawing.Point(0, 0);
			this.pnlBottomTools.Name = "pnlBottomTools";
			this.pnlBottomTools.Size = new System.Drawing.Size(440, 32);
			this.pnlBottomTools.TabIndex = 0;
			// 
			// cbFSize
			// 
			this.cbFSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFSize.Location = new System.Drawing.Point(270, 6);
			this.cbFSize.Name = "cbFSize";
			this.cbFSize.Size = new System.Drawing.Size(40, 21);
			this.cbFSize.TabIndex = 2;
			this.cbFSize.SelectedIndexChanged += new System.EventHandler(this.cbFSize_SelectedIndexChanged);
			// 
			// cbFont
			// 
			this.cbFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFont.Location = new System.Drawing.Point(160, 6);
			this.cbFont.Name = "cbFont";
			this.cbFont.Size = new System.Drawing.Size(109, 21);
			this.cbFont.TabIndex = 1;
			this.cbFont.SelectedIndexChanged += new System.EventHandler(this.cbFont_SelectedIndexChanged);
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.AutoSize = false;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.btnFBold,
																					   this.btnFItalic,
																					   this.btnFUnderline,
																					   this.btnSeparator1,
																					   this.btnFColor,
																					   this.btnBColor,
																					   this.btnSeparator2});
			this.toolBar.ButtonSize = new System.Drawing.Size(24, 24);
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imlTlbBar;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(440, 30);
			this.toolBar.TabIndex = 3;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// btnFBold
			// 
			this.btnFBold.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.btnFBold.Tag = "btnFBold";
			// 
			// btnFItalic
			// 
			this.btnFItalic.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.btnFItalic.Tag = "btnFItalic";
			// 
			// btnFUnderline
			// 
			this.btnFUnderline.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.btnFUnderline.Tag = "btnFUnderline";
			// 
			// btnSeparator1
			// 
			this.btnSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnFColor
			// 
			this.btnFColor.Style = System.Windows.Forms.ToolBarButtonStyle.PushButton;
			this.btnFColor.Tag = "btnFColor";
			// 
			// btnBColor
			// 
			this.btnBColor.Style = System.Windows.Forms.ToolBarButtonStyle.PushButton;
			this.btnBColor.Tag = "btnBColor";
			// 
			// btnSeparator2
			// 
			this.btnSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// imlTlbBar
			// 
			this.imlTlbBar.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imlTlbBar.ImageSize = new System.Drawing.Size(22, 22);
			this.imlTlbBar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// miCon_Font
			// 
			this.miCon_Font.Index = -1;
			this.miCon_Font.Text = "";
			// 
			// miCon_Separator1
			// 
			this.miCon_Separator1.Index = -1;
			this.miCon_Separator1.Text = "";
			// 
			// miCon_Color
			// 
			this.miCon_Color.Index = -1;
			this.miCon_Color.Text = "";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.miConvr,
																					 this.miEdit,
																					 this.miView});
			// 
			// miConvr
			// 
			this.miConvr.Index = 0;
			this.miConvr.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.miSend,
																					this.miSeparator1,
																					this.miExit});
			this.miConvr.Tag = null;
			this.miConvr.Text = "&Conversation";
			// 
			// miSend
			// 
			this.miSend.Index = 0;
			this.miSend.Tag = "miSend";
			this.miSend.Text = "&Send";
			this.miSend.Click += new System.EventHandler(this.menu_Click);
			// 
			// miSeparator1
			// 
			this.miSeparator1.Index = 1;
			this.miSeparator1.Tag = "miSeparator1";
			this.miSeparator1.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Index = 2;
			this.miExit.Tag = "miExit";
			this.miExit.Text = "E&xit";
			this.miExit.Click += new System.EventHandler(this.menu_Click);
			// 
			// miEdit
			// 
			this.miEdit.Index = 1;
			this.miEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miUndo,
																				   this.miRedo,
																				   this.miSeparator2,
																				   this.miCopy,
																				   this.miPaste});
			this.miEdit.Tag = null;
			this.miEdit.Text = "&Edit";
			// 
			// miUndo
			// 
			this.miUndo.Index = 0;
			this.miUndo.Tag = "miUndo";
			this.miUndo.Text = "&Undo";
			this.miUndo.Click += new System.EventHandler(this.menu_Click);
			// 
			// miRedo
			// 
			this.miRedo.Index = 1;
			this.miRedo.Tag = "miRedo";
			this.miRedo.Text = "&Redo";
			this.miRedo.Click += new System.EventHandler(this.menu_Click);
			// 
			// miSeparator2
			// 
			this.miSeparator2.Index = 2;
			this.miSeparator2.Tag = "miSeparator2";
			this.miSeparator2.Text = "-";
			// 
			// miCopy
			// 
			this.miCopy.Index = 3;
			this.miCopy.Tag = "miCopy";
			this.miCopy.Text = "&Copy";
			this.miCopy.Click += new System.EventHandler(this.menu_Click);
			// 
			// miPaste
			// 
			this.miPaste.Index = 4;
			this.miPaste.Tag = "miPaste";
			this.miPaste.Text = "&Paste";
			this.miPaste.Click += new System.EventHandler(this.menu_Click);
			// 
			// miView
			// 
			this.miView.Index = 2;
			this.miView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miHistory});
			this.miView.Tag = null;
			this.miView.Text = "&View";
			// 
			// miHistory
			// 
			this.miHistory.Index = 0;
			this.miHistory.Tag = "miHistory";
			this.miHistory.Text = "&History";
			this.miHistory.Click += new System.EventHandler(this.menu_Click);
			// 
			// lblLastReceivedDate
			// 
			this.lblLastReceivedDate.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblLastReceivedDate.Location = new System.Drawing.Point(6, 249);
			this.lblLastReceivedDate.Name = "lblLastReceivedDate";
			this.lblLastReceivedDate.Size = new System.Drawing.Size(440, 16);
			this.lblLastReceivedDate.TabIndex = 1;
			// 
			// MessengerForm
			// 
			this.AcceptButton = this.btnSend;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(456, 267);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblLastReceivedDate,
																		  this.pnlHolder});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Menu = this.mainMenu;
			this.TopMost = false;
			this.Name = "MessengerForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Activated += new EventHandler(this.MessengerForm_Activated);
			this.Deactivate += new EventHandler(this.MessengerForm_Deactivate);
			this.pnlHolder.ResumeLayout(false);
			this.pnlTop.ResumeLayout(false);
			this.pnlHtxtRead.ResumeLayout(false);
			this.pnlTopTools.ResumeLayout(false);
			this.pnlBottom.ResumeLayout(false);
			this.pnlHtxtWrite.ResumeLayout(false);
			this.pnlButtons.ResumeLayout(false);
			this.pnlBottomTools.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion	

		/// <summary>
		/// Applies settings that the designer code does not set: line-style frames around both text
		/// boxes, tool tips for the toolbar buttons, and the size floor and starting size.
		/// </summary>
		private void InitializeCustom()
		{
			//pnlHtxtRead
			this.pnlHtxtRead.LineColorStart = SystemColors.ActiveCaption;
			this.pnlHtxtRead.LineColorStop = SystemColors.ActiveCaption;
			this.pnlHtxtRead.PanelType = vbAccelerator.Components.Controls.PanelType.Line;			
			
			//pnlHtxtWrite
			this.pnlHtxtWrite.LineColorStart = SystemColors.ActiveCaption;
			this.pnlHtxtWrite.LineColorStop = SystemColors.ActiveCaption;
			this.pnlHtxtWrite.PanelType = vbAccelerator.Components.Controls.PanelType.Line;
			
			//toolTip
			this.toolTip.ShowAlways = true;
			// Tool tips start at "(Off)", which matches the unpushed toggle buttons. SetFontStyle
			// switches them as the buttons change.
			this.btnFUnderline.ToolTipText = "Underline (Off)";
			this.btnFBold.ToolTipText = "Bold (Off)";
			this.btnFItalic.ToolTipText = "Italic (Off)";
			this.btnFColor.ToolTipText = "Font color";
			this.btnBColor.ToolTipText = "Background color";

			//default Size
			this.MinimumSize = new Size(MinWidth, DefMinHeight);
			// The starting size of 464 by 322 sits above the 335 by 232 floor set on the previous
			// line.
			this.Size = new Size(464, 322); 					
		}

		#region Event methods
			
		private void splitterBottom_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			Splitter sp = (Splitter)sender;
			
			// The form's minimum height follows the splitter. It grows by whatever space the
			// splitter now takes from the bottom so the upper pane keeps MinExtra pixels. Example:
			// with e.Y = 200 and MinExtra = 50, a 322-high form gets a minimum height of 322 - 150
			// = 172.
			int spBottomMin = e.Y - sp.MinExtra;
			this.MinimumSize = new Size(MinWidth, this.Height - spBottomMin);			
		}
			
		private void txtWrite_TextChanged(object sender, System.EventArgs e)
		{
			// Send is enabled only while the writing box holds text. LoadWindow applies the same
			// rule when the window is shown.
			if( ((RichTextBox)sender).Text.Length == 0 )
			{
				this.btnSend.Enabled = false;
				this.miSend.Enabled = false;
			}
			else
			{
				this.btnSend.Enabled = true;
				this.miSend.Enabled = true;
			}
		}
			
		/// <summary>
		/// Shared Click handler for every wired menu item. Each Tag is distinct, so only the branch
		/// that matches the clicked item runs.
		/// </summary>
		private void menu_Click(object sender, System.EventArgs e)
		{
			if( ((controls.MenuItemExt)sender).Tag == "miSend" )
			{
				this.Send();
			}
			if( ((controls.MenuItemExt)sender).Tag == "miExit" )
			{
				this.Close();
			}

			if( ((controls.MenuItemExt)sender).Tag == "miUndo" )
			{
				this.Undo();
			}
			if( ((controls.MenuItemExt)sender).Tag == "miRedo" )
			{
				this.Redo();
			}
			if( ((controls.MenuItemExt)sender).Tag == "miCopy" )
			{
				this.Copy();
			}
			if( ((controls.MenuItemExt)sender).Tag == "miPaste" )
			{
				this.Paste();
			}

			if( ((controls.MenuItemExt)sender).Tag == "miHistory" )
			{
				this.ShowHistoryDlg();
			}			

			// Runs after every item, so after Send, History or an edit action the caret is back in
			// the writing box.
			this.txtWrite.Focus();
		}
		
		/// <summary>
		/// The colour buttons open the colour dialog, and the three toggle buttons pass themselves
		/// to SetFontStyle so it can read Pushed and update their tool tips. Separators carry no
		/// Tag, so clicks on them match no branch.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{		
			if( e.Button.Tag == "btnBColor" )
			{					
				this.ShowColorDlg(true);
			}

			if( e.Button.Tag == "btnFColor" )
			{				
				this.ShowColorDlg(false);				
			}
			
			if( e.Button.Tag == "btnFBold" )
			{				
				this.SetFontStyle(FontStyle.Bold, e.Button);				
			}

			if( e.Button.Tag == "btnFUnderline" )
			{
				this.SetFontStyle(FontStyle.Underline, e.Button);				
			}

			if( e.Button.Tag == "btnFItalic" )
			{				
				this.SetFontStyle(FontStyle.Italic, e.Button);				
			}

			this.txtWrite.Focus();	
		}
		
		/// <summary>
		/// Acts only when the clicked button's Name is btnSend, then returns focus to the writing
		/// box.
		/// </summary>
		private void btn_Click(object sender, System.EventArgs e)
		{
			if( ((Button)sender).Name == "btnSend" )
			{
				this.Send();
			}			

			this.txtWrite.Focus();
		}

		private void cbFont_SelectedIndexChanged(object sender, System.EventArgs e)
		{	
			// A DataSource rebind can raise SelectedIndexChanged with no selection or a value that
			// is not yet typed, so the font is only applied for a real FontFamily value.
			if( cbFont.SelectedItem != null && cbFont.SelectedItem != string.Empty )
			{
				if( cbFont.SelectedValue is FontFamily )
				{	
					this.SetFont((FontFamily)cbFont.SelectedValue);
				}
			}

			this.txtWrite.Focus();			
		}

		private void cbFSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( cbFSize.SelectedItem != null && cbFSize.SelectedItem != string.Empty )
			{
				// Size values are boxed ints from UpdateCBS, and only those are turned into a
				// point size.
				if( cbFSize.SelectedValue is int )
				{
					// The boxed int becomes a float point size, so 12 becomes 12.0.
					this.SetFSize(Convert.ToSingle(cbFSize.SelectedValue));
				}
			}	

			this.txtWrite.Focus();
		}

		/// <summary>
		/// Every activation moves focus to the writing box and sets the flag that IsActive returns.
		/// </summary>
		private void MessengerForm_Activated(object sender, EventArgs e)
		{
			this.txtWrite.Focus();
			isActive = true;
		}

		private void MessengerForm_Deactivate(object sender, EventArgs e)
		{
			isActive = false;
		}

		#endregion
	
		#region EventF methods

		/// <summary>
		/// Called from LoadWindow on each show. The current location and size are passed back
		/// unchanged, so only the z-order changes.
		/// </summary>
		private void SetWindowPos()
		{
			if( !isBottom )
			{			
				// A window that is not the bottom one is pushed to the bottom of the z-order
				// without being activated, so a new chat does not take focus from the user.
				Win32API.SetWindowPosHelper(this.Handle, new IntPtr(HWND_BOTTOM), this.Location.X, this.Location.Y, this.Width, this.Height, Win32API.SWP_NOACTIVATE );		
			}
		}

		/// <summary>
		/// UpdateCBS runs before UpdateCBF. Binding cbFont can raise its change handler, and
		/// SetFont then reads cbFSize.SelectedValue, which has to be filled by then.
		/// EnableRichBox(true) re-enables the controls and sets the title.
		/// </summary>
		private void LoadWindow()
		{
			this.SetWindowPos();
			this.UpdateCBS();
			this.UpdateCBF();
			this.EnableRichBox(true);
									
			// Shows the partner's first and last name, separated by a space.
			lblEmail.Text = String.Format("{0} {1}", this.historyDlg.Partner.FirstName, this.historyDlg.Partner.LastName);
			
			if( this.txtWrite.Text.Length == 0 )
			{
				this.btnSend.Enabled = false;
				this.miSend.Enabled = false;
			}
			else
			{
				this.btnSend.Enabled = true;
				this.miSend.Enabled = true;
			}
		}

		private void WRestore()
		{			
			this.txtWrite.Focus();
		}

		/// <summary>
		/// Applies to every button in the collection, separators included.
		/// </summary>
		private void EnableTlbButtons(bool enable) 
		{
			foreach( ToolBarButton btn in this.toolBar.Buttons )
			{
				btn.Enabled = enable;
			}
		}

		/// <summary>
		/// Each element of the array is cast to Bitmap as it is added, so an element of any other
		/// type throws. The list is emptied once its images are in the image list.
		/// </summary>
		private void LoadResources()
		{
			// The image order is fixed: bold, italic, underline, font colour, background colour.
			// It must match the ImageIndex values below.
			ArrayList imgArr =  ConfigurationManager.GetArrayImage("MESSENGER_TOOLBAR_ICONS");
			foreach(Bitmap icon in imgArr)
			{
				this.imlTlbBar.Images.Add(icon);
			}
			imgArr.Clear();

			this.btnFBold.ImageIndex = 0;		
			this.btnFItalic.ImageIndex = 1;
			this.btnFUnderline.ImageIndex = 2;
			this.btnFColor.ImageIndex = 3;
			this.btnBColor.ImageIndex = 4;		
		}

		/// <summary>
		/// Does nothing when the writing box has nothing to undo.
		/// </summary>
		private void Undo()
		{
			if (this.txtWrite.CanUndo == true)
			{
				this.txtWrite.Undo();
			}
		}

		/// <summary>
		/// Does nothing when the writing box has nothing to redo.
		/// </summary>
		private void Redo()
		{
			if (this.txtWrite.CanRedo == true)
			{
				this.txtWrite.Redo();
			}
		}
	
		/// <summary>
		/// Does nothing when no text is selected.
		/// </summary>
		private void Copy()
		{
			if (this.txtWrite.SelectionLength > 0)
			{
				this.txtWrite.Copy();
			}
		}

		private void Paste()
		{
			IDataObject iData = Clipboard.GetDataObject();

			// Only a clipboard holding text is pasted. Other formats are ignored.
			if (iData.GetDataPresent(DataFormats.Text))
			{
				// Any selected text is deleted first, so the paste replaces it.
				if (this.txtWrite.SelectionLength > 0)
				{
					this.txtWrite.SelectedText = string.Empty;
				}

				this.txtWrite.Paste();
			}
		}

		private void SetFSize(Single size)
		{
			try
			{
				// Builds the font from the selected family, the new size and the current style.
				// Any failure, such as a family that lacks the current style, is swallowed and the
				// old font is kept.
				this.txtWrite.Font = new Font((FontFamily)cbFont.SelectedValue, size, this.txtWrite.Font.Style);
			}
			catch(Exception)
			{							
			}
		}

		private void SetFont(FontFamily fntFM)
		{			
			try
			{
				// Same as SetFSize but with the family changed. If construction fails, the current
				// font stays.
				this.txtWrite.Font = new Font(fntFM, Convert.ToSingle(this.cbFSize.SelectedValue), this.txtWrite.Font.Style);
			}
			catch(Exception)
			{							
			}
		}
		
		private void SetFontStyle(FontStyle fntSt, ToolBarButton btn)
		{
			// ToolBar flips Pushed on a toggle button before ButtonClick fires, so Pushed here is
			// already the new state: not pushed means the style is being turned off.
			if ( !(btn.Pushed) )
			{											
				// Clearing a style by subtracting its flag from the current style relies on the
				// flag being set already; the toggle button's Pushed state is taken as proof that
				// it was. Example: Bold|Italic (3) minus Bold (1) leaves Italic (2).
				int stls = (int)this.txtWrite.Font.Style - (int)fntSt;
				// This Font constructor keeps the family and size of the current font and changes
				// only the style.
				this.txtWrite.Font = new Font(this.txtWrite.Font, (FontStyle)stls);

				if ( btn.Tag == "btnFBold" )
				{
					btn.ToolTipText = "Bold (Off)";
				}
				if ( btn.Tag == "btnFItalic" )
				{
					btn.ToolTipText = "Italic (Off)";
				}
				if ( btn.Tag == "btnFUnderline" )
				{					
					btn.ToolTipText = "Underline (Off)";
				}
				
			}
			else
			{
				// ORing adds the flag. For example, Regular (0) with Bold (1) gives Bold (1), and
				// Bold with Italic (2) gives 3.
				this.txtWrite.Font = new Font(this.txtWrite.Font, this.txtWrite.Font.Style | fntSt);

				if ( btn.Tag == "btnFBold" )
				{
					btn.ToolTipText = "Bold (On)";
				}
				if ( btn.Tag == "btnFItalic" )
				{
					btn.ToolTipText = "Italic (On)";
				}
				if ( btn.Tag == "btnFUnderline" )
				{
					btn.ToolTipText = "Underline (On)";
				}
				
			}
		}

		/// <summary>
		/// Lists one entry per installed family, with the family name shown and the FontFamily
		/// object as the value. Because it is rebuilt on each LoadWindow, the list reflects the
		/// fonts present at that time.
		/// </summary>
		private void UpdateCBF()
		{
			ArrayList list = new ArrayList();
			
			foreach(FontFamily fntFamily in FontFamily.Families)
			{
				list.Add(new ComboBoxMember(fntFamily.Name, fntFamily));
			}

			this.cbFont.DataSource = list;
			this.cbFont.DisplayMember = "Name";
			this.cbFont.ValueMember	= "Value";		

			// Selects the entry whose FontFamily value matches the writing box font. If no entry
			// matches, nothing is selected.
			this.cbFont.SelectedValue = this.txtWrite.Font.FontFamily;
		}
		
		/// <summary>
		/// Offers 14 sizes: 8 through 12, even sizes up to 28, then 36. Values are boxed ints,
		/// which is the type cbFSize_SelectedIndexChanged checks for.
		/// </summary>
		private void UpdateCBS()
		{
			ArrayList list = new ArrayList();
			
			list.Add(new ComboBoxMember("8", 8));
			list.Add(new ComboBoxMember("9", 9));
			list.Add(new ComboBoxMember("10", 10));
			list.Add(new ComboBoxMember("11", 11));
			list.Add(new ComboBoxMember("12", 12));					
			list.Add(new ComboBoxMember("14", 14));
			list.Add(new ComboBoxMember("16", 16));
			list.Add(new ComboBoxMember("18", 18));
			list.Add(new ComboBoxMember("20", 20));
			list.Add(new ComboBoxMember("22", 22));
			list.Add(new ComboBoxMember("24", 24));				
			list.Add(new ComboBoxMember("26", 26));
			list.Add(new ComboBoxMember("28", 28));
			list.Add(new ComboBoxMember("36", 36));
				
			this.cbFSize.DataSource = list;
			this.cbFSize.DisplayMember = "Name";
			this.cbFSize.ValueMember = "Value";

			// Font sizes can be fractional, but the list holds whole numbers, so the current size
			// is rounded to find a match. For example, 8.25 selects 8. A size that is not in the
			// list leaves nothing selected.
			this.cbFSize.SelectedValue = Convert.ToInt32(Math.Round(this.txtWrite.Font.Size));
		}
	
		/// <summary>
		/// Reached only from btnSend and miSend, which txtWrite_TextChanged disables while the box
		/// is empty. The text is read for both calls before Clear empties the box.
		/// </summary>
		private void Send()
		{					
			// The text goes to the partner through the parent first and is then echoed locally
			// under the owner's id before the box is cleared.
			parent.Send(this.historyDlg.Partner, this.txtWrite.Text);

			this.SetText(this.historyDlg.Owner, this.txtWrite.Text);

			this.txtWrite.Clear();			
			this.txtWrite.Focus();
		}
		
		/// <summary>
		/// The dialog starts from the writing box's font and colour. Any result other than Cancel
		/// copies both back to the box.
		/// </summary>
		private void ShowFontDlg()
		{
			FontForm fntDlg = new FontForm(this);

			fntDlg.ShowColor = true;
			fntDlg.Font = this.txtWrite.Font;
			fntDlg.Color = this.txtWrite.ForeColor;
										
			if(fntDlg.ShowDialog() != DialogResult.Cancel)
			{
				this.txtWrite.Font = fntDlg.Font;
				this.txtWrite.ForeColor = fntDlg.Color;
			}			
		}

		/// <summary>
		/// The dialog starts from the colour being edited. Only an OK result applies the new
		/// colour, and any other result leaves both boxes unchanged.
		/// </summary>
		private void ShowColorDlg(bool background)
		{
			ColorForm colorDlg = new ColorForm(this);
			colorDlg.AllowFullOpen = false;
			colorDlg.ShowHelp = true;

			if( !background )
			{
				colorDlg.Color = this.txtWrite.ForeColor;
			}
			else
			{
				colorDlg.Color = this.txtWrite.BackColor;
			}
							
			if( colorDlg.ShowDialog() == DialogResult.OK )
			{
				if( !background )
				{
					this.txtWrite.ForeColor = colorDlg.Color;
				}
				else
				{
					// A background colour applies to both the reading and the writing box so they
					// always match.
					this.txtRead.BackColor = this.txtWrite.BackColor = colorDlg.Color;
				}
			}
		}

		/// <summary>
		/// Shown modally with this form as owner, so the chat window is blocked until the history
		/// dialog closes.
		/// </summary>
		private void ShowHistoryDlg()
		{
			this.historyDlg.ShowDialog(this);			
		}
	
		/// <summary>
		/// Tells the parent, by the partner's UserID, that this conversation window is closing.
		/// </summary>
		private void PreCloseForm()
		{				
			this.parent.PreClose(this.historyDlg.Partner.UserID);
		}

		private void SetText(IContact cont, string text)
		{
			// Null or empty text adds nothing to the conversation or the history.
			if(text == null || text == string.Empty)
			{
				return;
			}

			try
			{				
				// Incoming messages and local sends both arrive here, so the append, history and
				// scroll steps run under a lock on the form. PulseAll wakes any thread waiting on
				// the same monitor before it is released.
				Monitor.Enter(this);

				Color fntClrTR = Color.Empty;
				Color fntClrRD = Color.Empty;

				Font fnt = null;

				// Messages from the partner show a blue header in the reading box's own font and
				// update the last-received label. The owner's own messages show a red header in
				// whatever font and colour the writing box has. For any other sender the font
				// stays null.
				if( cont.UserID == this.historyDlg.Partner.UserID )
				{
					fntClrTR = Color.Blue;

					fntClrRD = this.txtRead.ForeColor;
					fnt = this.txtRead.Font;

					lblLastReceivedDate.Text = String.Format("Last message received on {0} at {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
				}
				else if( cont.UserID == this.historyDlg.Owner.UserID )
				{
					fntClrTR = Color.Red;

					fntClrRD = this.txtWrite.ForeColor;
					fnt = this.txtWrite.Font;
				}
				
				//Append
				this.txtRead.AppendText(""); 			
			
				//...first 
				this.txtRead.SelectionFont = new Font(this.txtRead.Font, FontStyle.Bold);
				this.txtRead.SelectionColor = fntClrTR;
				// A line break goes before the header only when text already exists, so the first
				// message starts at the top with no blank line.
				if( this.txtRead.TextLength > 0 )
				{
					// Each message is written as a bold header line, "id : ", followed by the text
					// on a new line.
					this.txtRead.SelectedText = string.Format("\n{0} : ", cont.UserID);
				}
				else
				{
					this.txtRead.SelectedText = string.Format("{0} : ", cont.UserID);
				}
				//...second
				this.txtRead.SelectionFont = new Font(fnt, fnt.Style);
				this.txtRead.SelectionColor = fntClrRD;
				this.txtRead.SelectedText = string.Format("\n{0}", text);

				//History
				this.historyDlg.AddToHistory(DateTime.Now, cont.UserID, text);
										
				//...scroll				
				Win32API.SendMessageHelper(this.txtRead.Handle, Win32API.WM_VSCROLL, Win32API.SB_BOTTOM, 0);
				//...inner
				if( cont.UserID == this.historyDlg.Owner.UserID )
				{
					this.txtWrite.Focus();
				}
			}
			finally
			{
				Monitor.PulseAll(this);
				Monitor.Exit(this);
			}
		}
		#endregion
		
		#region Members
		public bool IsActive
		{
			// Tracks whether this window is the active one. Set on Activated, cleared on
			// Deactivate.
			get { return isActive; }
		}			
		#endregion

		#region Public methods
		/// <summary>
		/// Public entry point for incoming messages. It runs the same SetText path as the local
		/// echo in Send.
		/// </summary>
		public void SetMessage(IContact cont, string message)
		{
			this.SetText(cont, message);
		}		
		
		/// <summary>
		/// LoadWindow calls this with true on each show. Passing false clears unsent text and locks
		/// every editing control.
		/// </summary>
		public void EnableRichBox(bool enable)
		{
			
			// Disabling also clears the unsent text. In both cases the title shows partner and
			// owner ids.
			if(!enable)
			{
				this.txtWrite.Clear();
				this.Text = String.Format("Leaf Chat: {0} - {1}", this.historyDlg.Partner.UserID, this.historyDlg.Owner.UserID);
			}
			else
			{
				this.Text = String.Format("Leaf Chat: {0} - {1}", this.historyDlg.Partner.UserID, this.historyDlg.Owner.UserID);
			}
				
			// The reading box is enabled or disabled together with the writing controls.
			this.txtRead.Enabled = enable;
			this.txtWrite.Enabled =	enable;
			this.EnableTlbButtons(enable);
			this.cbFont.Enabled =	enable;
			this.cbFSize.Enabled =	enable;
		}

		#endregion
		
		#region Static methods
		/// <summary>
		/// Reading form.Handle creates the window handle, and ShowWindowHelper then makes the
		/// window visible. That sends WM_SHOWWINDOW to WndProc, which runs LoadWindow. The created
		/// form is returned to the caller.
		/// </summary>
		public static Form Show(IMWindow parent, IContact contact, IContact owner, bool isBottom)
	    {	
			MessengerForm form = new MessengerForm(parent, contact, owner, isBottom);
			
			// The window is shown through ShowWindow, not Form.Show. Non-bottom windows use
			// SW_SHOWNOACTIVATE so they appear without taking focus; bottom windows show normally.
			if( !isBottom )
			{
				Win32API.ShowWindowHelper(form.Handle, (int)Win32API.WindowShowStyle.SW_SHOWNOACTIVATE);				
			}
			else 
			{
				Win32API.ShowWindowHelper(form.Handle, (int)Win32API.WindowShowStyle.SW_NORMAL);				
			}
			
			return form;
	    }
		#endregion	
	}
}
