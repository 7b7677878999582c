/*
 * Dialog that adds a folder share to a network or edits an existing one, choosing which of the
 * network's contacts may use it and whether they get write access. Show fills the network,
 * description and path fields, and a non-empty path puts the dialog in edit mode. Load then fills
 * the contact list through LoadList and sets the Done button. On Done, edit mode finds the share
 * by path and applies only the per-user changes that GetRulesForUsers works out. Add mode refuses
 * a path already shared in this network, or shared as a non-plugin share in another; otherwise it
 * makes sure a Windows share exists through VerifySelectedShare and CreateShareFolder, registers
 * the new share and allows each checked contact. The form joins its owner's owner's active-form
 * list on load, leaves it on close, and is disposed when closed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using LeafShareContainer.utils;

using utils.controls;
using utils.controls.Helpers;
using utils.helpers;

using ShareManager.p2p.Share;

using DataModelBase.Beans;
using DataModelBase.Beans.Colections;


namespace LeafShareContainer.ui
{
	/// <summary>
	/// Share.
	/// </summary>
	public class FShareEditor : System.Windows.Forms.Form
	{
		#region Windows Forms Designer - Fields
		/// <summary>
		/// Network whose shares and contacts the dialog works on; Show sets it before the form
		/// loads, and Load, LoadList and Done all read it.
		/// </summary>
		private INetwork selectNetwork = null;
		private ReadOnlyNetworkCollection networks = null;

		/// <summary>
		/// Remark passed to AddShareFolder for a new Windows share and shown in the other-network
		/// message; Show sets it to "Shared files".
		/// </summary>
		private string description = string.Empty;

		private System.Windows.Forms.Label lblShare;
		private System.Windows.Forms.TextBox tbShared;
		private System.Windows.Forms.CheckBox chbReadWrite;
		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.Button btnBrowse;
		private ListView chlbHost;
		private ColumnHeader clmnAllow;
		private ColumnHeader clmnName;
		private ColumnHeader clmnID;
		private ColumnHeader clmnEmail;
		private Button btnClose;
		private Label lblSelectUser;

		/// <summary>
		/// True edits the share at tbShared's path, false adds a new one; Show sets it from whether
		/// the path it gets is empty.
		/// </summary>
		private bool IsEdit = true;
		private System.ComponentModel.Container components = null;
		#endregion

		#region A Constructor and destructor.
		/// <summary>
		/// Constructor.
		/// </summary>
		public FShareEditor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		/// <param name="disposing">if true - enabled, if false - disabled.</param>
		protected override void Dispose(bool disposing)
		{
			// Reached from the Closed handler as well as normal disposal. The controls are cleared
			// (not from the finalizer) and the handlers unhooked before the components are disposed.
			if( disposing )
			{
				chbReadWrite.Checked = false;
				tbShared.Text = string.Empty;
				chlbHost.Items.Clear();
			}
			
			btnBrowse.Click -= new System.EventHandler(this.btnBrowse_Click);
			btnDone.Click -= new System.EventHandler(this.btnDone_Click);
			btnClose.Click -= new System.EventHandler(this.btnClose_Click);
			chlbHost.ColumnClick -= new ColumnClickEventHandler(this.chlbHost_ColumnClick);
			this.Load -= new System.EventHandler(this.EditingForm_Load);
			this.Closed -= new System.EventHandler(this.EditingForm_Closed);

			this.chlbHost.ItemCheck -= new System.Windows.Forms.ItemCheckEventHandler(this.chlbHost_ItemCheck);
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}

			base.Dispose( disposing );
		}
		#endregion

		#region	Override key down event. Overriding must be before InitializeComponent.
		/// <summary>
		/// Overriding key down message.
		/// </summary>
		/// <param name="m">A message's state.</param>
		protected override void WndProc(ref Message m)
		{
			//WM_QUERYENDSESSION, WM_ENDSESSION, WM_CLOSE
			if (m.Msg == Win32API.WM_QUERYENDSESSION || m.Msg == Win32API.WM_ENDSESSION || m.Msg == Win32API.WM_CLOSE)
			{
				// The form leaves the active-form list before the message is handled, so this also
				// runs on session end, not just on a normal close.
				this.PreCloseForm();
			}
			base.WndProc (ref m);
		}
		#endregion

		#region The Windows Forms Designer - InitializeComponent

		/// <summary>
		//Retreived handle key down.
		/// </summary>
		/// <param name="e">The parammeters.</param>
		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			// Character code 27 is Escape; KeyPreview lets the form see it first, and with
			// ControlBox off, Escape and the Close button are the ways to dismiss the dialog.
			if( e.KeyChar == 27 )
			{
				this.Close();
			}
		}

		/// <summary>
		/// InitializeComponent.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblShare = new System.Windows.Forms.Label();
			this.tbShared = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.chbReadWrite = new System.Windows.Forms.CheckBox();
			this.btnDone = new System.Windows.Forms.Button();
			this.chlbHost = new ListView();
			this.clmnAllow = new ColumnHeader();
			this.clmnName = new ColumnHeader();
			this.clmnID = new ColumnHeader();
			this.clmnEmail = new ColumnHeader();
			this.btnClose = new Button();
			this.lblSelectUser = new Label();
			this.SuspendLayout();
			// 
			// lblShare
			// 
			this.lblShare.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblShare.Location = new System.Drawing.Point(18, 11);
			this.lblShare.Name = "lblShare";
			this.lblShare.Size = new System.Drawing.Size(80, 16);
			this.lblShare.TabIndex = 0;
			this.lblShare.Text = "Shared folder:";
			this.lblShare.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbShared
			// 
			this.tbShared.Location = new System.Drawing.Point(92, 10);
			this.tbShared.Name = "tbShared";
			this.tbShared.Size = new System.Drawing.Size(200, 20);
			this.tbShared.TabIndex = 1;
			this.tbShared.Text = "";
			this.tbShared.TextChanged += new System.EventHandler(this.tbShared_TextChanged);
			// 
			// btnBrowse
			// 
			this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowse.Location = new System.Drawing.Point(297, 10);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(62, 20);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "Browse";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// chbReadWrite
			// 
			this.chbReadWrite.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbReadWrite.Location = new System.Drawing.Point(16, 181);
			this.chbReadWrite.Name = "chbReadWrite";
			this.chbReadWrite.TabIndex = 6;
			this.chbReadWrite.Text = "Write access";
			// 
			// btnDone
			// 
			this.btnDone.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDone.Location = new System.Drawing.Point(229, 202);
			this.btnDone.Name = "btnDone";
			this.btnDone.Size = new System.Drawing.Size(62, 20);
			this.btnDone.TabIndex = 7;
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// chlbHost
			// 
			this.chlbHost.Activation = ItemActivation.OneClick;
			this.chlbHost.CheckBoxes = true;
			this.chlbHost.Columns.AddRange(new ColumnHeader[] {
																  this.clmnAllow,
																  this.clmnName,
																  this.clmnID,
																  this.clmnEmail});
			this.chlbHost.FullRowSelect = true;
			this.chlbHost.Location = new System.Drawing.Point(16, 57);
			this.chlbHost.MultiSelect = false;
			this.chlbHost.Name = "chlbHost";
			this.chlbHost.Size = new System.Drawing.Size(344, 120);
			this.chlbHost.TabIndex = 8;
			this.chlbHost.View = View.Details;
			this.chlbHost.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chlbHost_ItemCheck);
			this.chlbHost.ColumnClick += new ColumnClickEventHandler(this.chlbHost_ColumnClick);
			// 
			// clmnAllow
			// 
			this.clmnAllow.Text = "Allow";
			this.clmnAllow.Width = 40;
			// 
			// clmnName
			// 
			this.clmnName.Text = "Name";
			this.clmnName.Width = 120;
			// 
			// clmnID
			// 
			this.clmnID.Text = "ID";
			this.clmnID.Width = 80;
			// 
			// clmnEmail
			// 
			this.clmnEmail.Text = "Email address";
			this.clmnEmail.Width = 100;
			// 
			// btnClose
			// 
			this.btnClose.FlatStyle = FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(297, 202);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 9;
			this.btnClose.Text = "Close";
			this.btnClose.Size = new System.Drawing.Size(62,20);
			this.btnClose.Click +=new EventHandler(this.btnClose_Click);
			// 
			// lblSelectUser
			// 
			this.lblSelectUser.FlatStyle = FlatStyle.System;
			this.lblSelectUser.Location = new System.Drawing.Point(16, 38);
			this.lblSelectUser.Name = "lblSelectUser";
			this.lblSelectUser.Size = new System.Drawing.Size(112, 16);
			this.lblSelectUser.TabIndex = 10;
			this.lblSelectUser.Text = "Please select users:";
			// 
			// EditingForm
			// 
			this.AcceptButton = this.btnDone;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 234);
			this.ControlBox = false;
			this.KeyPreview = true;
			this.Controls.AddRange(new Control[] { 
													 lblSelectUser,
													 this.btnClose,
													 this.chlbHost,
													 this.btnDone,
													 this.chbReadWrite,
													 this.btnBrowse,
													 this.tbShared,
													 this.lblShare});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditingForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load +=new EventHandler(this.EditingForm_Load);
			this.Closed +=new EventHandler(this.EditingForm_Closed);
			this.ResumeLayout(false);
		}
		#endregion

		#region Window form
		#region UI controls' events
		/// <summary>
		/// EditingForm closed event.
		/// </summary>
		/// <param name="sender">EditingForm as sender.</param>
		/// <param name="e">Arguments.</param>
		private void EditingForm_Closed(object sender, System.EventArgs e)
		{
			// Closing disposes the dialog, which clears its controls and unhooks its handlers;
			// Show does not touch the dialog after ShowDialog returns.
			this.Dispose();
		}
		
		/// <summary>
		/// EditingForm load event.
		/// </summary>
		/// <param name="sender">EditingForm as sender.</param>
		/// <param name="e">Arguments.</param>
		private void EditingForm_Load(object sender, System.EventArgs e)
		{
			// Registers with the grandparent owner's list; PreCloseForm removes it again.
			if(this.Owner != null && this.Owner.Owner != null)
				((IMainFormContainer)this.Owner.Owner).ActiveFormsList.Add(this);

			// In edit mode the path identifies the share, so it cannot be changed.
			if (this.IsEdit)
			{
				this.tbShared.Enabled = false;
				this.btnBrowse.Enabled = false;

				this.Text = string.Format("Edit Folder Share for {0} network", selectNetwork.FullNetworkName);
			}
			else
			{
				this.tbShared.Enabled = true;
				this.btnBrowse.Enabled = true;

				this.Text = string.Format("Add Folder Share to {0} network", selectNetwork.FullNetworkName);
			}

			// LoadList must run first, because EnableDoneButton counts the checked items it
			// creates.
			LoadList();
			EnableDoneButton();
		}
		/// <summary>
		/// Sets the Done button when tbShared changes.
		/// </summary>
		/// <param name="sender">tbShared as sender.</param>
		/// <param name="e">Arguments.</param>
		private void tbShared_TextChanged(object sender, System.EventArgs e)
		{
			EnableDoneButton();
		}
		/// <summary>
		/// Sets the Done button when chlbHost changes.
		/// </summary>
		/// <param name="sender">chlbHost as sender.</param>
		/// <param name="e">Arguments.</param>
		private void chlbHost_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the item's state changes, so this overload weighs the pending
			// value together with the old checked count.
			EnableDoneButton(e);
		}
		/// <summary>
		/// Set list item sort.
		/// </summary>
		/// <param name="sender">ListView.</param>
		/// <param name="e">Arguments.</param>
		private void chlbHost_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Each header click builds a new comparer for that column and re-sorts the list.
			chlbHost.ListViewItemSorter = new global::utils.controls.Helpers.ListViewItemComparer(e.Column);
			chlbHost.Sort();
		}
		/// <summary>
		/// Event of browsing Button.
		/// </summary>
		/// <param name="sender">Button</param>
		/// <param name="e">Event parameters.</param>
		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			using (FolderBrowserDialog dlgBrowser = new FolderBrowserDialog())
			{
				dlgBrowser.Description = "Select the directory that you want to use as the share.";
				dlgBrowser.ShowNewFolderButton = false;
				dlgBrowser.RootFolder = System.Environment.SpecialFolder.Desktop;
				DialogResult result = dlgBrowser.ShowDialog(this);

				// Only OK changes the path; setting Text fires TextChanged, which re-evaluates
				// Done.
				if(result == DialogResult.OK)
					this.tbShared.Text = dlgBrowser.SelectedPath;
			}
		}
		/// <summary>
		/// Event of Done Button.
		/// </summary>
		/// <param name="sender">Button</param>
		/// <param name="e">Event parameters.</param>
		private void btnDone_Click(object sender, System.EventArgs e)
		{
			// An empty path closes the dialog without touching any share.
			if(tbShared.Text.Equals(string.Empty))
			{
				this.Close();
				return;
			}
			SCManager.EnableGuest();
			// Last path segment, used as the alias and the proposed Windows share name;
			// VerifySelectedShare may replace it.
			string nameShare = GetNameFolder(tbShared.Text);
			bool ok = false;
			
			if (IsEdit)
			{
				// Shares are matched by exact path string within this network; a match sets ok, so
				// the add branch below is skipped.
				foreach (Share each in SCManager.ShareManager.GetShares(selectNetwork.NetID))
				{
					if(each.Path != tbShared.Text)
						continue;
					ok = true;
					each.Access = chbReadWrite.Checked;
					SCManager.ShareManager.AddShare(each);

					// The change set is worked out against a copy of the access list. With old
					// {A,B} and checked {B,C}, A is disallowed, C is allowed and B is left alone.
					ArrayList oldrules = new ArrayList(each.Alist.Accesses);
					foreach (DictionaryEntry rule in GetRulesForUsers(oldrules, GetStringArray(chlbHost.CheckedItems)))
					{
						if((bool)rule.Value == false)
						{
							SCManager.ShareManager.DisallowShare(each, (string)rule.Key);
							SCManager.SetFileRule((string)rule.Key, selectNetwork.NetID, false, true);
						}
						if((bool)rule.Value == true)
						{
							SCManager.ShareManager.AllowShare(each, (string)rule.Key);
							SCManager.SetFileRule((string)rule.Key, selectNetwork.NetID, true, true);
						}
					}
					// After the rule changes, the selected network's contacts are notified.
					SendNotify(this.selectNetwork.Contacts);
					NetApi32Helper.SetSecurityAttr(tbShared.Text);
					// The share's own name, which a taken name replaced when it was added.
					NetApi32Helper.SetPermissionsAttr(each.Name, chbReadWrite.Checked);
				}
			}

			// Reached in add mode, or in edit mode when no share in this network has this path.
			if (ok == false)
			{
				// A share with this path in this network only shows a message. A share with this
				// path in another network does the same unless it is a plugin share. Either case
				// sets ok, so nothing is created and the form closes.
				foreach (Share each in SCManager.ShareManager.GetShares())
				if(each.NetId == selectNetwork.NetID && each.Path == tbShared.Text)
				{
					MessageForm.Show(this, ConfigurationManager.GetString("SHARE_ALREADY_EXIST_CURR_NET"), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.MESSAGE);
					ok = true;
				}
				foreach (Share each in SCManager.ShareManager.GetShares())
				if(each.NetId != selectNetwork.NetID && each.Path == tbShared.Text && each.Type != (byte)TypeOfShareList.SHARE_PLUGIN)
				{
					MessageForm.Show(this, ConfigurationManager.GetString("SHARE_ALREADY_EXIST_OTHER_NET", each.Name, description, selectNetwork.NetworkName), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.MESSAGE);
					ok = true;
				}
					
				if (!ok) // ok != true
				{
					// False returns without closing, so the dialog stays open. On success,
					// nameShare may now hold an existing Windows share name or one the user chose.
					if (!VerifySelectedShare(this, tbShared.Text, ref nameShare))
						return;

					IShare share = new FileShare(tbShared.Text, chbReadWrite.Checked);
					share.NetId = selectNetwork.NetID;
					share.Alias = nameShare;
					
					SCManager.ShareManager.AddShare((Share)share);

					// Column 2 holds the contact's UserID, following the column layout in LoadList
					// and GetDefNetworks.
					foreach (ListViewItem i in this.chlbHost.CheckedItems)
					{
						SCManager.ShareManager.AllowShare((Share)share, i.SubItems[2].Text);
						SCManager.SetFileRule(i.SubItems[2].Text, selectNetwork.NetID, true, true);
					}
					SendNotify(share.Contacts);
					NetApi32Helper.SetSecurityAttr(tbShared.Text);
					NetApi32Helper.SetPermissionsAttr(nameShare, chbReadWrite.Checked);
				}
			}
			this.Close();
		}
		/// <summary>
		/// Event of close Button.
		/// </summary>
		/// <param name="sender">Button</param>
		/// <param name="e">Event parameters.</param>
		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion
		#region External members for EditingForm
		/// <summary>
		/// Pre close form.
		/// </summary>
		private void PreCloseForm()
		{
			try
			{
				// Failures are swallowed so that a close or a session end is not interrupted.
				if(this.Owner != null && this.Owner.Owner != null && this.Owner.Owner is IMainFormContainer)
					((IMainFormContainer)this.Owner.Owner).ActiveFormsList.Remove(this);
			}
			catch
			{}
		}
		/// <summary>
		/// Gets array of string.
		/// </summary>
		/// <param name="coll">Collection of list view items.</param>
		/// <returns>Returns array of string, that obtains from IEnumerable object.</returns>
		private ArrayList GetStringArray(ICollection coll)
		{
			// Collects the UserID column of each item, in collection order.
			ArrayList result = new ArrayList();

			foreach(ListViewItem item in coll)
				result.Add(item.SubItems[2].Text);

			return result;
		}
		/// <summary>
		/// Gets Hashtable, that key is id of user and value is identify on/off access state.
		/// </summary>
		/// <param name="oldRules">Old list of rules for current share.</param>
		/// <param name="newRules">New list of users rules.</param>
		/// <returns>Returns Hashtable.</returns>
		private System.Collections.Hashtable GetRulesForUsers(ICollection oldRules, ICollection newRules)
		{
			// Builds a change set. IDs found only in oldRules map to false (remove) and IDs found
			// only in newRules map to true (add); IDs in both lists are omitted. IDs are compared
			// by string value, and an ID repeated in one list and missing from the other would
			// make Hashtable.Add throw.
			bool ok = false;
			System.Collections.Hashtable result = new Hashtable();

			foreach(object oldUserID in oldRules)
			{
				ok = false;
				foreach(object newUserId in newRules)
					if((string)oldUserID == (string)newUserId)
						ok = true;
				if(!ok)
					result.Add(oldUserID, false);
			}

			foreach(object newUserId in newRules)
			{
				ok = false;
				foreach(object oldUserID in oldRules)
					if((string)oldUserID == (string)newUserId)
						ok = true;
				if(!ok)
					result.Add(newUserId, true);
			}

			return result;
		}
		/// <summary>
		/// Processes Done button's Enabled state.
		/// </summary>
		/// <param name="e">Item obj is ItemcheckEventArgs, for checking the certain member of listview.</param>
		private void EnableDoneButton(ItemCheckEventArgs e)
		{
			// && binds tighter than ||, so the first test reads: empty path, or no checked items
			// and this one being unchecked. With a path set, 0 checked and one being checked
			// enables Done, 1 checked and being unchecked disables it, and more than 1 keeps it
			// enabled. No branch matches 1 checked while another is being checked, so Enabled
			// stays as it was.
			if( this.tbShared.Text == string.Empty ||
				 this.chlbHost.CheckedItems.Count == 0 && 
				 e.NewValue == CheckState.Unchecked )
				this.btnDone.Enabled = false;
			else if( this.tbShared.Text != string.Empty &&
				 this.chlbHost.CheckedItems.Count == 0 && 
				 e.NewValue == CheckState.Checked )
				this.btnDone.Enabled = true;
			else if( this.tbShared.Text == string.Empty ||
						this.chlbHost.CheckedItems.Count == 1 && 
						e.NewValue == CheckState.Unchecked )
				this.btnDone.Enabled = false;
			else if( this.tbShared.Text != string.Empty &&
						this.chlbHost.CheckedItems.Count > 1 && 
						e.NewValue == CheckState.Unchecked )
				this.btnDone.Enabled = true;
			else if( this.tbShared.Text != string.Empty &&
						this.chlbHost.CheckedItems.Count > 1 && 
						e.NewValue == CheckState.Checked )
				this.btnDone.Enabled = true;
		}
		/// <summary>
		/// Processes Done button's Enabled state.
		/// </summary>
		private void EnableDoneButton()
		{
			// Done needs both a path and at least one checked contact.
			if( this.tbShared.Text == string.Empty ||
				this.chlbHost.CheckedItems.Count == 0 )
				this.btnDone.Enabled = false;
			else
				this.btnDone.Enabled = true;
		}
		/// <summary>
		/// Sends notify.
		/// </summary>
		/// <param name="users">A list of user IDs.</param>
		private void SendNotify(ICollection users)
		{
			// For each user ID, every contact of the selected network with that UserID is notified
			// at its IP; an ID with no matching contact sends nothing.
			string emails = string.Empty;

			foreach(string userID in users)
				foreach(IContact contact in this.selectNetwork.Contacts)
					if(contact.UserID == userID)
						SCManager.ShareManager.SendNotification(contact.IP, this.selectNetwork.NetID);
		}
		/// <summary>
		/// Sends notify.
		/// </summary>
		/// <param name="newarray">A list of TreeNodeCollection, for checking.</param>
		private void SendNotify(TreeNodeCollection newarray)
		{
			// Items are cast to IContact, and contacts with an empty IP are skipped.
			foreach(IContact contact in newarray)
				if(contact.IP != string.Empty)
					SCManager.ShareManager.SendNotification(contact.IP, this.selectNetwork.NetID);
		}
		#region External members for ReadyForSharingForm
		/// <summary>
		/// Verifyes selected share folder.
		/// </summary>
		/// <param name="pathtofolder">Path to folder that selected for sharing.</param>
		/// <param name="name">Folder name.</param>
		/// <returns>Returns true, if done.</returns>
		private bool VerifySelectedShare(Form owner, string pathtofolder, ref string name)
		{
			// Reuses a Windows share that already exists on this path and takes its name;
			// otherwise creates one, which may ask the user for a new name.
			if(!VerifyExistenceOfShare(pathtofolder, ref name))
			{
				if(!CreateShareFolder(this, pathtofolder, ref name))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Verifyes existance of share.
		/// </summary>
		/// <param name="pathtofolder">Path to folder that selected for sharing.</param>
		/// <param name="name">Folder name.</param>
		/// <returns>Returns true, if share exists.</returns>
		private bool VerifyExistenceOfShare(string pathtofolder, ref string name)
		{
			// Lists local shares (null server) and matches the exact path string; the net name of
			// the first match replaces name.
			foreach(DictionaryEntry entry in NetApi32Helper.GetShareFolderList(null))
				if(pathtofolder == ((SHARE_INFO_2)entry.Value).shi2_path)
				{
					name = ((SHARE_INFO_2)entry.Value).shi2_netname;
					return true;
				}
			return false;
		}
		/// <summary>
		/// Creates new folder.
		/// </summary>
		/// <param name="owner">Owner form.</param>
		/// <param name="pathtofolder">Path to folder.</param>
		/// <param name="name">Folder name.</param>
		/// <returns>Returns true, if done.</returns>
		private bool CreateShareFolder(Form owner, string pathtofolder, ref string name)
		{
			// Tries to create the Windows share under name, with description as its remark.
			NetError netError = NetApi32Helper.AddShareFolder(null, pathtofolder, name, description, false, selectNetwork.NetID);
			if(NetError.NERR_DuplicateShare == netError || NetError.NERR_PredefinedName == netError)
			{
				string msg = string.Empty;

				if(NetError.NERR_DuplicateShare == netError)
					msg = ConfigurationManager.GetString("SHARE_NAME_ALREADY_PRESENT");
				else if(NetError.NERR_PredefinedName == netError)
					msg = ConfigurationManager.GetString("SHARE_NAME_EQUAL_PREDEFINED");

				#region MessageBox
				// If the user agrees, a new name is asked for and creation is retried recursively,
				// so this repeats until it succeeds or the user declines.
				if(QuestionForm.Show(owner, msg, ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.QUESTION, new string[] { }) == DialogResult.Yes)
				#endregion
				{
					name = string.Empty;
					if(NewNameForm.Show(owner, out name) == DialogResult.Yes)
						return CreateShareFolder(owner, pathtofolder, ref name);
					else
						return false;
				}
				else
					return false;
			}
			// For other errors, ServerNotStarted and DeviceNotShared first get their own message;
			// every failure then also shows the general message and returns false.
			if(netError == NetError.NERR_Success)
				return true;
			else
			{
				#region MessageBox
				if(NetError.NERR_ServerNotStarted == netError)
					MessageForm.Show(owner, ConfigurationManager.GetString("ERR_ADD_SHARE2", pathtofolder), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.MESSAGE);
				else if(NetError.NERR_DeviceNotShared == netError)
					MessageForm.Show(owner, ConfigurationManager.GetString("ERR_ADD_SHARE3", pathtofolder), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.MESSAGE);
				#endregion

				MessageForm.Show(owner, ConfigurationManager.GetString("ERR_ADD_SHARE1", pathtofolder), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.MESSAGE);
				return false;
			}
		}
		#endregion
		#endregion
		#region Private members for EditingForm
		/// <summary>
		/// Returns the last path segment to use as the share name. For example, "C:\Docs\Work"
		/// gives "Work", and a drive root such as "D:\" is cut to "D". The loop stops before index
		/// 0, so with no separator past the first character, position stays -1 and the whole string
		/// is returned.
		/// </summary>
		private string GetNameFolder(string path)
		{
			int position = -1;
			if(path.Length == 3)
				path = path.Replace(@":\", "");
			for(int i = path.Length - 1; i > 0; i--)
			{
				// IndexOf with count 1 tests only the character at i, scanning back from the end
				// of the path.
				position = path.IndexOf(System.IO.Path.DirectorySeparatorChar.ToString(), i, 1);
				if(position != -1)
					break;
			}
			return path.Substring(position + 1);
		}
		/// <summary>
		/// Fills the contact list. In edit mode, each eligible contact of the selected network is
		/// listed for the share with this path, checked when its UserID is in the share's access
		/// list, and the write box follows the share. Default-member contacts, contacts with status
		/// 0 and contacts with invite status 1 are left out. Add mode, or an empty result, falls
		/// back to GetDefNetworks.
		/// </summary>
		private void LoadList()
		{
			chlbHost.Items.Clear();

			if(!IsEdit)
			{
				GetDefNetworks();
				return;
			}

			ShareCollection shares = SCManager.ShareManager.GetShares(selectNetwork.NetID);
			if(shares.Count > 0)
			{
				foreach(Share share in shares)
				{
					if(share.Path == tbShared.Text)
					{
						chbReadWrite.Checked = share.Access;
						foreach(IContact contact in selectNetwork.Contacts)
						{
							if(contact.UserID == DEFAULTID.DefMember || contact.Status == 0 || contact.InviteStatus == 1)
								continue;

							ListViewItem item = new ListViewItem(new string[]{ string.Empty,
																				string.Format("{0} {1}", contact.FirstName, contact.LastName),
																				contact.UserID,
																				contact.Email});
							if(!share.Alist.Contains(contact.UserID))
								item.Checked = false;
							else
								item.Checked = true;

							chlbHost.Items.AddRange(new ListViewItem[] { item });
						}
					}
				}
			}
			if( chlbHost.Items.Count == 0 )
				GetDefNetworks();
		}
		/// <summary>
		/// Lists the same eligible contacts, all unchecked, and clears write access; used for add
		/// mode and when edit mode finds nothing.
		/// </summary>
		private void GetDefNetworks()
		{
			foreach(IContact contact in selectNetwork.Contacts)
			{
				if(contact.UserID == DEFAULTID.DefMember || contact.Status == 0 || contact.InviteStatus == 1)
					continue;

				ListViewItem item = new ListViewItem(new string[]{ string.Empty,
																	  string.Format("{0} {1}", contact.FirstName, contact.LastName),
																	  contact.UserID,
																	  contact.Email});
				item.Checked = false;

				chlbHost.Items.AddRange(new ListViewItem[] { item });
			}

			chbReadWrite.Checked = false;
		}
		#endregion
		#endregion

		#region Public static members for ShareForm
		/// <summary>
		/// Entry point. The fields are filled before ShowDialog because Load reads them, and
		/// setting the path also fires TextChanged. An empty path means add mode, and the call
		/// blocks until the dialog closes.
		/// </summary>
		public static void Show(Form parent, string selectShare, ref INetwork SelectNetwork, ReadOnlyNetworkCollection Networks)
		{
			FShareEditor dialog = new FShareEditor();
			dialog.selectNetwork = SelectNetwork;
			dialog.networks = Networks;
			dialog.description = "Shared files";

			dialog.tbShared.Text = selectShare;

			if(selectShare.Equals(string.Empty))
				dialog.IsEdit = false;
			else
				dialog.IsEdit = true;
			dialog.ShowDialog(parent);
		}
		#endregion
	}
}
