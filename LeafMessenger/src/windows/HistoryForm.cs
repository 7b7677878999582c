/*
 * Shows and edits the stored message history between the owner and one partner contact, reading
 * and writing through the DBConnection singleton. MessagesFilter stores the current direction in
 * fltype, syncs the toolbar toggles with the Data menu checks and reloads the list. The delete
 * actions and AddToHistory follow that filter. AddToHistory stores new messages when the partner's
 * history flag is set, and adds them to the view while the form is open. Menu and toolbar clicks
 * are dispatched by Tag string, and each one ends by enabling Save only when the list has rows.
 */
using System;
using System.Resources;

using System.Windows.Forms;
using System.Drawing;

using LeafMessenger.windows.controls;

using DataModelBase.Beans;

using utils.controls;
using utils.helpers;

namespace LeafMessenger.windows
{
	public class HistoryForm : Form
	{
		#region Components

		private System.ComponentModel.IContainer	components;
		private MainMenu			mainMenu;
		private MenuItemExt			miFile;
		private MenuItemExt			miTools;
		private MenuItemExt			miData;
		private ToolBar				toolBar;
		private Panel				pnlMain;
		private ColumnHeader		clmDate;
		private ColumnHeader		clmName;
		private ColumnHeader		clnData;
		private MenuItemExt			miSFExit;
		private MenuItemExt			miSFSeparator1;
		private MenuItemExt			miSave;
		private MenuItemExt			miSaveHistory;
		private MenuItemExt			miIncoming;
		private MenuItemExt			miOutgoing;
		private MenuItemExt			miAllMes;
		private MenuItemExt			miDelete;
		private MenuItemExt			miSelDelete;
		private MenuItemExt			miSFSeparator2;
		private ToolBarButton		tlbbIncoming;
		private ToolBarButton		tlbbOutgoing;
		private ToolBarButton		tlbbAllMes;
		private ToolBarButton		tlbbSeparator;
		private ToolBarButton		tlbbSelDelete;
		private ToolBarButton		tlbbAllDelete;
		private ContextMenu			lvCotextMn;
		private MenuItemExt			miConDeleteMessage;
		private ImageList			imlTlbBar;
		private ListView			listView;

		#endregion // Components

		#region Privat Fields

		private IContact partner = null;
		private IContact owner = null;
		/// <summary>
		/// True from Load until the close messages handled in WndProc; AddToHistory adds rows to
		/// the view only while it is set.
		/// </summary>
		private bool	IsShowing = false;

		#endregion // Privat Fields

		#region Constructors

		/// <summary>
		/// LoadResources runs after InitializeComponent because it fills imlTlbBar and sets image
		/// indexes on buttons created there.
		/// </summary>
		public HistoryForm(IContact partner, IContact owner)
		{
			this.partner = partner;
			this.owner = owner;

			InitializeComponent();
			InitializeCustom();

			LoadResources();
		}

		#endregion // Constructors

		#region Events

		/// <summary>
		/// On session end or WM_CLOSE the list is cleared and the filter reset to None before
		/// default handling, so later AddToHistory calls stop adding rows.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == Win32API.WM_QUERYENDSESSION || m.Msg == Win32API.WM_ENDSESSION || m.Msg == Win32API.WM_CLOSE)
			{
				PreCloseForm();
			}
			base.WndProc (ref m);
		}

		/// <summary>
		/// Escape (character 27) closes the form; KeyPreview, set in InitializeComponent, lets this
		/// fire whichever control has focus.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar == 27)
				this.Close();
		}

		#endregion // Events

		#region Dispose

		/// <summary>
		/// Handlers are detached whether or not disposing is true; only the component container
		/// depends on that flag, and base.Dispose runs last.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			listView.ColumnClick -= new ColumnClickEventHandler(listView_ColumnClick);
			miSave.Click -= new EventHandler(menu_Click);
			miSFExit.Click -= new EventHandler(menu_Click);
			miSaveHistory.Click -= new EventHandler(menu_Click);
			this.Load -= new EventHandler(HistoryForm_Load);
			miDelete.Click -= new EventHandler(menu_Click);
			miAllMes.Click -= new EventHandler(menu_Click);
			miOutgoing.Click -= new EventHandler(menu_Click);
			miIncoming.Click -= new EventHandler(menu_Click);
			toolBar.ButtonClick -= new ToolBarButtonClickEventHandler(toolBar_ButtonClick);
			miConDeleteMessage.Click -= new EventHandler(menu_Click);
			miSelDelete.Click -= new EventHandler(menu_Click);

			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion // Dispose

		#region InitializeComponent

		/// <summary>
		/// Builds the menus, toolbar, list view and layout, giving each clickable item a Tag string
		/// that menu_Click or toolBar_ButtonClick matches to choose an action.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (HistoryForm));
			this.mainMenu = new MainMenu();
			this.miFile = new MenuItemExt();
			this.miSave = new MenuItemExt();
			this.miSFSeparator1 = new MenuItemExt();
			this.miSFExit = new MenuItemExt();
			this.miTools = new MenuItemExt();
			this.miSaveHistory = new MenuItemExt();
			this.miData = new MenuItemExt();
			this.miIncoming = new MenuItemExt();
			this.miOutgoing = new MenuItemExt();
			this.miAllMes = new MenuItemExt();
			this.miSFSeparator2 = new MenuItemExt();
			this.miSelDelete = new MenuItemExt();
			this.miDelete = new MenuItemExt();
			this.toolBar = new ToolBar();
			this.tlbbIncoming = new ToolBarButton();
			this.tlbbOutgoing = new ToolBarButton();
			this.tlbbAllMes = new ToolBarButton();
			this.tlbbSeparator = new ToolBarButton();
			this.tlbbSelDelete = new ToolBarButton();
			this.tlbbAllDelete = new ToolBarButton();
			this.imlTlbBar = new ImageList(this.components);
			this.pnlMain = new Panel();
			this.listView = new ListView();
			this.clmDate = new ColumnHeader();
			this.clmName = new ColumnHeader();
			this.clnData = new ColumnHeader();
			this.lvCotextMn = new ContextMenu();
			this.miConDeleteMessage = new MenuItemExt();
			this.pnlMain.SuspendLayout();
			this.SuspendLayout();
			this.mainMenu.MenuItems.AddRange(new MenuItem[] {
																this.miFile,
																this.miTools,
																this.miData});
			this.miFile.Index = 0;
			this.miFile.MenuItems.AddRange(new MenuItem[] {
															  this.miSave,
															  this.miSFSeparator1,
															  this.miSFExit});
			this.miFile.Tag = null;
			this.miFile.Text = "&File";
			this.miSave.Index = 0;
			this.miSave.Tag = "miSave";
			this.miSave.Text = "&Save As...";
			this.miSave.Click += new EventHandler(this.menu_Click);
			this.miSFSeparator1.Index = 1;
			this.miSFSeparator1.Tag = null;
			this.miSFSeparator1.Text = "-";
			this.miSFExit.Index = 2;
			this.miSFExit.Tag = "miSFExit";
			this.miSFExit.Text = "E&xit";
			this.miSFExit.Click += new EventHandler(this.menu_Click);
			this.miTools.Index = 1;
			this.miTools.MenuItems.AddRange(new MenuItem[] {
															   this.miSaveHistory});
			this.miTools.Tag = null;
			this.miTools.Text = "&Tools";
			this.miSaveHistory.Index = 0;
			this.miSaveHistory.Tag = "miSaveHistory";
			this.miSaveHistory.Text = "&Save user's history";
			this.miSaveHistory.Click += new EventHandler(this.menu_Click);
			this.miData.Index = 2;
			this.miData.MenuItems.AddRange(new MenuItem[] {
															  this.miIncoming,
															  this.miOutgoing,
															  this.miAllMes,
															  this.miSFSeparator2,
															  this.miSelDelete,
															  this.miDelete});
			this.miData.Tag = null;
			this.miData.Text = "D&ata";
			this.miIncoming.Index = 0;
			this.miIncoming.Tag = "miIncoming";
			this.miIncoming.Text = "&Incoming";
			this.miIncoming.Click += new EventHandler(this.menu_Click);
			this.miOutgoing.Index = 1;
			this.miOutgoing.Tag = "miOutgoing";
			this.miOutgoing.Text = "&Outgoing";
			this.miOutgoing.Click += new EventHandler(this.menu_Click);
			this.miAllMes.Index = 2;
			this.miAllMes.Tag = "miAllMes";
			this.miAllMes.Text = "&All messages";
			this.miAllMes.Click += new EventHandler(this.menu_Click);
			this.miSFSeparator2.Index = 3;
			this.miSFSeparator2.Tag = null;
			this.miSFSeparator2.Text = "-";
			this.miSelDelete.Index = 4;
			this.miSelDelete.Tag = "miSelDelete";
			this.miSelDelete.Text = "Delete Select messages";
			this.miSelDelete.Click += new EventHandler(this.menu_Click);
			this.miDelete.Index = 5;
			this.miDelete.Tag = "miDelete";
			this.miDelete.Text = "Delete All messages";
			this.miDelete.Click += new EventHandler(this.menu_Click);
			this.toolBar.Buttons.AddRange(new ToolBarButton[] {
																  this.tlbbIncoming,
																  this.tlbbOutgoing,
																  this.tlbbAllMes,
																  this.tlbbSeparator,
																  this.tlbbSelDelete,
																  this.tlbbAllDelete});
			this.toolBar.ButtonSize = new Size(70, 36);
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imlTlbBar;
			this.toolBar.Location = new Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new Size(622, 42);
			this.toolBar.TabIndex = 0;
			this.toolBar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			this.tlbbIncoming.Style = ToolBarButtonStyle.ToggleButton;
			this.tlbbIncoming.Tag = "tlbbIncoming";
			this.tlbbIncoming.Text = "Incoming";
			this.tlbbOutgoing.Style = ToolBarButtonStyle.ToggleButton;
			this.tlbbOutgoing.Tag = "tlbbOutgoing";
			this.tlbbOutgoing.Text = "Outgoing";
			this.tlbbAllMes.Style = ToolBarButtonStyle.ToggleButton;
			this.tlbbAllMes.Tag = "tlbbAllMes";
			this.tlbbAllMes.Text = "All";
			this.tlbbSeparator.Style = ToolBarButtonStyle.Separator;
			this.tlbbSelDelete.Tag = "tlbbSelDelete";
			this.tlbbSelDelete.Text = "Delete";
			this.tlbbAllDelete.Tag = "tlbbAllDelete";
			this.tlbbAllDelete.Text = "Delete All";
			this.imlTlbBar.ColorDepth = ColorDepth.Depth32Bit;
			this.imlTlbBar.ImageSize = new Size(16, 16);
			this.imlTlbBar.TransparentColor = Color.Transparent;
			this.pnlMain.Controls.Add(this.listView);
			this.pnlMain.Dock = DockStyle.Fill;
			this.pnlMain.DockPadding.Bottom = 5;
			this.pnlMain.DockPadding.Left = 1;
			this.pnlMain.DockPadding.Right = 1;
			this.pnlMain.Location = new Point(0, 42);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new Size(622, 234);
			this.pnlMain.TabIndex = 1;
			this.listView.Columns.AddRange(new ColumnHeader[] {
																  this.clmDate,
																  this.clmName,
																  this.clnData});
			this.listView.ContextMenu = this.lvCotextMn;
			this.listView.Dock = DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.Location = new Point(1, 0);
			this.listView.Name = "listView";
			this.listView.Size = new Size(620, 229);
			this.listView.TabIndex = 0;
			this.listView.View = View.Details;
			this.listView.ColumnClick += new ColumnClickEventHandler(this.listView_ColumnClick);
			this.clmDate.Text = "Date";
			this.clmDate.Width = 120;
			this.clmName.Text = "User ID";
			this.clmName.Width = 80;
			this.clnData.Text = "Message";
			this.clnData.Width = 415;
			this.lvCotextMn.MenuItems.AddRange(new MenuItem[] {
																  this.miConDeleteMessage});
			this.miConDeleteMessage.Index = 0;
			this.miConDeleteMessage.Tag = "miConDeleteMessage";
			this.miConDeleteMessage.Text = "Delete message";
			this.miConDeleteMessage.Click += new EventHandler(this.menu_Click);
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(622, 276);
			this.Controls.Add(this.pnlMain);
			this.Controls.Add(this.toolBar);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Menu = this.mainMenu;
			this.MinimumSize = new Size(440, 215);
			this.Name = "HistoryForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "History";
			this.Load += new EventHandler(this.HistoryForm_Load);
			this.pnlMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion // InitializeComponent

		#region InitializeCustom

		/// <summary>
		/// Sets tooltips for the three filter toggles only; the delete buttons show just their
		/// text.
		/// </summary>
		private void InitializeCustom()
		{
			tlbbIncoming.ToolTipText	= "Incoming Messages";
			tlbbOutgoing.ToolTipText	= "Outgoing Messages";
			tlbbAllMes.ToolTipText		= "All Messages";
		}

		/// <summary>
		/// A new comparer for the clicked column replaces the previous one, then every row is
		/// re-sorted.
		/// </summary>
		private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			listView.ListViewItemSorter = new utils.controls.Helpers.ListViewItemComparer(e.Column);
			listView.Sort();
		}

		#endregion // InitializeCustom

		#region Private Properties

		/// <summary>
		/// Set at the end of MessagesFilter. DeleteMessages uses it to choose which direction to
		/// remove, and AddToHistory uses it to decide whether a new row belongs in view.
		/// </summary>
		private FilterType fltype = FilterType.All;

		#endregion // Private Properties

		#region Properties

		public IContact Partner
		{
			get{return partner;}
		}

		public IContact Owner
		{
			get{return owner;}
		}

		#endregion // Properties

		#region EventsHandling

		/// <summary>
		/// Tags are compared by reference against string literals. This matches because the Tag
		/// values are the same literals assigned in InitializeComponent, so a tag built at runtime
		/// would not match. Both the Data menu's selected-delete entry and the context entry delete
		/// the selected rows, while Delete All clears the filtered set.
		/// </summary>
		private void menu_Click(object sender, EventArgs e)
		{
			if (((MenuItemExt)sender).Tag == "miSave")
			{
				SaveAS();
			}
			if (((MenuItemExt)sender).Tag == "miSFExit")
			{
				this.Close();
			}
			if (((MenuItemExt)sender).Tag == "miSaveHistory")
			{
				// Flips the check mark and stores the partner's history flag, which AddToHistory
				// reads to decide whether to record later messages.
				if (((MenuItemExt)sender).Checked == true)
				{
					((MenuItemExt)sender).Checked = false;
					DBConnection.Instance.SetHistoryFlag(Partner.UserID, false);
				}
				else
				{
					((MenuItemExt)sender).Checked = true;
					DBConnection.Instance.SetHistoryFlag(Partner.UserID, true);
				}
			}
			if (((MenuItemExt)sender).Tag == "miDelete")
			{
				DeleteMessages();
			}
			if (((MenuItemExt)sender).Tag == "miIncoming")
			{
				MessagesFilter(FilterType.Incoming);
			}
			if (((MenuItemExt)sender).Tag == "miOutgoing")
			{
				MessagesFilter(FilterType.Outgoing);
			}
			if (((MenuItemExt)sender).Tag == "miAllMes")
			{
				MessagesFilter(FilterType.All);
			}
			if (((MenuItemExt)sender).Tag == "miConDeleteMessage")
			{
				DeleteMessage();
			}
			if (((MenuItemExt)sender).Tag == "miSelDelete")
			{
				DeleteMessage();
			}
			EnableSaveMenu();
		}

		/// <summary>
		/// Marks the form as showing, restores the saved history flag and loads all messages, which
		/// also sets fltype to All.
		/// </summary>
		private void HistoryForm_Load(object sender, EventArgs e)
		{
			IsShowing = true;
			miSaveHistory.Checked = DBConnection.Instance.GetHistoryFlag(Partner.UserID);
			MessagesFilter(FilterType.All);
			EnableSaveMenu();
		}

		/// <summary>
		/// Clicking a toggle that is already pushed re-runs the same filter, and MessagesFilter
		/// pushes it again, so the chosen toggle stays pushed even when the click released it.
		/// </summary>
		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button.Tag == "tlbbIncoming")
			{
				MessagesFilter(FilterType.Incoming);
			}
			if (e.Button.Tag == "tlbbOutgoing")
			{
				MessagesFilter(FilterType.Outgoing);
			}
			if (e.Button.Tag == "tlbbAllMes")
			{
				MessagesFilter(FilterType.All);
			}
			if (e.Button.Tag == "tlbbSelDelete")
			{
				DeleteMessage();
			}
			if (e.Button.Tag == "tlbbAllDelete")
			{
				DeleteMessages();
			}
			EnableSaveMenu();
		}

		#endregion // EventsHandling

		#region Methods

		private void LoadResources()
		{
			// The image order fixes the indexes below: 0 for All, 1 for Incoming, 2 for Outgoing
			// and 3 for both delete buttons.
			System.Collections.ArrayList aryHTIcons = ConfigurationManager.GetArrayImage("HISTORY_TOOLBAR_ICONS");
			foreach (Bitmap theImage in aryHTIcons)
			{
				imlTlbBar.Images.Add(theImage);
			}
			aryHTIcons.Clear();

			tlbbAllMes.ImageIndex		= 0;
			tlbbIncoming.ImageIndex		= 1;
			tlbbOutgoing.ImageIndex		= 2;
			tlbbSelDelete.ImageIndex	= 3;
			tlbbAllDelete.ImageIndex	= 3;			
		}

		/// <summary>
		/// FilterType.None releases every toggle and check without loading data, and leaves fltype
		/// at None.
		/// </summary>
		private void PreCloseForm()
		{
			IsShowing = false;
			listView.Items.Clear();
			MessagesFilter(FilterType.None);
		}

		private void DeleteMessage()
		{
			if ( listView.SelectedItems.Count > 0)
			{
				// Selected items are copied first, because removing items from the list view while
				// enumerating SelectedItems would change that collection.
				System.Collections.ArrayList list = new System.Collections.ArrayList(listView.SelectedItems);
				foreach (ListViewItem item in list)
				{
					// Rows are matched in the database by owner, partner and the Date text shown
					// in the first column.
					DBConnection.Instance.RemoveMessage(Owner.UserID, Partner.UserID, item.SubItems[0].Text);
					listView.Items.Remove(item);
				}
				list.Clear();
			}
		}

		/// <summary>
		/// Clears the view, removes every stored message for the current direction and reloads.
		/// Incoming passes true and Outgoing passes false, and with fltype None nothing is removed.
		/// </summary>
		private void DeleteMessages()
		{
			listView.Items.Clear();
			if (fltype == FilterType.All)
			{
				DBConnection.Instance.RemoveAllMessages(Owner.UserID, Partner.UserID);
				LoadDataToList(fltype);
			}
			if (fltype == FilterType.Incoming)
			{
				DBConnection.Instance.RemoveAllMessages(Owner.UserID, Partner.UserID, true);
				LoadDataToList(fltype);
			}
			if (fltype == FilterType.Outgoing)
			{
				DBConnection.Instance.RemoveAllMessages(Owner.UserID, Partner.UserID, false);
				LoadDataToList(fltype);
			}
		}

		/// <summary>
		/// Each branch sets the matching toolbar toggle and menu check, clears the other two and
		/// loads rows; None clears all three without loading. fltype is updated last for any value.
		/// </summary>
		private void MessagesFilter(FilterType type)
		{
			if (type == FilterType.All)
			{
				tlbbAllMes.Pushed			= true;
				miAllMes.Checked			= true;
				tlbbOutgoing.Pushed			= false;
				miOutgoing.Checked			= false;
				tlbbIncoming.Pushed			= false;
				miIncoming.Checked			= false;
				LoadDataToList(type);
			}
			else if (type == FilterType.None)
			{
				tlbbAllMes.Pushed			= false;
				miAllMes.Checked			= false;
				tlbbOutgoing.Pushed			= false;
				miOutgoing.Checked			= false;
				tlbbIncoming.Pushed			= false;
				miIncoming.Checked			= false;
			}
			else if (type == FilterType.Outgoing)
			{
				tlbbIncoming.Pushed			= false;
				miIncoming.Checked			= false;
				tlbbAllMes.Pushed			= false;
				miAllMes.Checked			= false;
				tlbbOutgoing.Pushed			= true;
				miOutgoing.Checked			= true;
				LoadDataToList(type);
			}
			else if (type == FilterType.Incoming)
			{
				tlbbAllMes.Pushed			= false;
				miAllMes.Checked			= false;
				tlbbOutgoing.Pushed			= false;
				miOutgoing.Checked			= false;
				tlbbIncoming.Pushed			= true;
				miIncoming.Checked			= true;
				LoadDataToList(type);
			}
			fltype = type;
		}

		/// <summary>
		/// Fills rows as date, user and message. For All, the user column shows Partner_ID on
		/// incoming rows and User_ID otherwise, and the directional queries use Partner_ID for
		/// incoming and User_ID for outgoing. A null table leaves the list empty.
		/// </summary>
		private void LoadDataToList(FilterType type)
		{
			listView.Items.Clear();
			if (type == FilterType.All)
			{
				System.Data.DataTable dt = DBConnection.Instance.GetAllMessages(Owner.UserID, Partner.UserID);
				if (dt == null)
					return;
				foreach (System.Data.DataRow dr in dt.Rows)
				{
					string fromto;
					if ((bool) dr["IsIncomming"])
						fromto = dr["Partner_ID"].ToString();
					else
						fromto = dr["User_ID"].ToString();

					System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new string[]
																										{
																											dr["Date"].ToString(),
																											fromto,
																											dr["Messages"].ToString()
																										});

					listView.Items.AddRange(new System.Windows.Forms.ListViewItem[]{
																						item
																					});
				}
			}
			else if (type == FilterType.Outgoing)
			{
				System.Data.DataTable dt = DBConnection.Instance.GetOutMessages(Owner.UserID, Partner.UserID);
				if (dt == null)
					return;
				foreach (System.Data.DataRow dr in dt.Rows)
				{
					System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new string[]
																										{
																											dr["Date"].ToString(),
																											dr["User_ID"].ToString(),
																											dr["Messages"].ToString()
																										});

					listView.Items.AddRange(new System.Windows.Forms.ListViewItem[]{
																						item
																					});
				}
			}
			else if (type == FilterType.Incoming)
			{
				System.Data.DataTable dt = DBConnection.Instance.GetInMessages(Owner.UserID, Partner.UserID);
				if (dt == null)
					return;
				foreach (System.Data.DataRow dr in dt.Rows)
				{
					System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new string[]
																										{
																											dr["Date"].ToString(),
																											dr["Partner_ID"].ToString(),
																											dr["Messages"].ToString()
																										});

					listView.Items.AddRange(new System.Windows.Forms.ListViewItem[]{
																						item
																					});
				}
			}
		}

		/// <summary>
		/// Writes the list as currently filtered and sorted to a file the user picks; cancelling
		/// the dialog writes nothing.
		/// </summary>
		private void SaveAS()
		{
			System.IO.FileStream myStream = null;
			SaveFileDialog fd = new SaveFileDialog();

			fd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
			fd.FilterIndex = 1;
			fd.RestoreDirectory = true;

			if(fd.ShowDialog() == DialogResult.OK)
			{
				if((myStream = (System.IO.FileStream) fd.OpenFile()) != null)
				{
					FillStram(ref myStream);
					myStream.Close();
				}
			}
		}

		/// <summary>
		/// Truncates first, so overwriting a longer file leaves no old bytes, and writes each row
		/// as "date; user; message". The writer is flushed, not closed, so SaveAS still owns and
		/// closes the stream.
		/// </summary>
		private void FillStram(ref System.IO.FileStream stream)
		{
			stream.SetLength(0);
			System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
				writer.WriteLine("Date;     User;     Message");
				foreach (ListViewItem item in listView.Items)
				{
					writer.WriteLine(item.SubItems[0].Text + "; " + item.SubItems[1].Text + "; " + item.SubItems[2].Text);
				}
			writer.Flush();
		}

		private void EnableSaveMenu()
		{
			if (listView.Items.Count > 0)
				miSave.Enabled = true;
			else
				miSave.Enabled = false;
		}

		#endregion // Methods
		
		#region Public Methods

		/// <summary>
		/// Records one message with this partner and does nothing when the partner's history flag
		/// is off. While showing, the row is added only if the filter admits its direction. Storage
		/// happens only when IsBigDBSize returns false; if it returns true with size set, a warning
		/// is shown instead.
		/// </summary>
		public void AddToHistory(System.DateTime dateTime, string UserId, string text)
		{
			if (! DBConnection.Instance.GetHistoryFlag(Partner.UserID))
				return;

			if (IsShowing)
			{
				// Shown when the filter admits its direction: incoming exactly when the partner sent it.
				if (fltype == FilterType.All || fltype == (UserId == Partner.UserID ? FilterType.Incoming : FilterType.Outgoing))
				{
					ListViewItem item = new ListViewItem(new string[]
						{
							dateTime.ToString(),
							UserId,
							text
						});
					listView.Items.AddRange(new ListViewItem[]{
																  item
															  });
				}
			}

			bool	isIncommingMessage
				= false;

			// Direction comes from the sender ID: with partner ID "42", a message whose UserId is
			// "42" is stored as incoming and any other UserId as outgoing.
			if (UserId == Partner.UserID)
				isIncommingMessage = true;

			bool	size
				= false;

			// IsBigDBSize also reports through its ref argument; when it returns true and leaves
			// size false, the message is neither stored nor reported.
			if (! DBConnection.Instance.IsBigDBSize(ref size))
			{
				DBConnection.Instance.AddMessage(
					Owner.UserID,
					Partner.UserID,
					text,
					dateTime,
					isIncommingMessage);
			}
			else if (size)
			{
				MessageForm.Show(
					this,
					ConfigurationManager.GetString("MESSAGE_BIG_DBSIZE"),
					ConfigurationManager.GetString("DEFAULT_CAPTION"),
					TypeIcon.WARNING);
			}

			EnableSaveMenu();
		}

		#endregion // Public Methods
	}
}
