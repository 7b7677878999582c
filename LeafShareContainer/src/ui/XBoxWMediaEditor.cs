/*
 * Shows a modal dialog where the user picks which contacts of one network may access an Xbox
 * share, and saves the choice through SCManager. The static Show sets the network and share id,
 * binds the combo box, then opens the dialog. Load fills the checked list from the network's
 * contacts and ticks those already on the matching share's access list. On Done, a missing share
 * is created and granted to each ticked user; for an existing share only the difference between
 * its old access list and the ticked users is applied. The form registers itself with its owner's
 * active form list on load and unregisters before closing.
 */
using System;
using System.Windows.Forms;
using System.Data;
 
using System.Drawing;
using System.Collections;
using ShareManager.p2p.Share;
using ShareManager.p2p;

namespace LeafShareContainer.ui
{
	/// <summary>
	/// For ShareList GUI
	/// </summary>
	public class XBoxWMediaEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox grpbRegistration;
		private System.Windows.Forms.PictureBox pboxSidebar;
		private System.Windows.Forms.TabControl tcRegister;
		private System.Windows.Forms.TabPage tpEntry;
		private System.Windows.Forms.ListView lvUsers;
		private System.Windows.Forms.ColumnHeader chKey;
		private System.Windows.Forms.Label lblNetwork;
		private System.Windows.Forms.ColumnHeader chAllow;
		private System.Windows.Forms.ColumnHeader chUserName;
		private System.Windows.Forms.Label lblForViewList;
		private System.Windows.Forms.ComboBox cbType;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnDone;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Network whose contacts fill the list and whose NetID scopes every share lookup; set only
		/// by Show and read without a null check by LoadList and Done, so it must be set before
		/// Load runs.
		/// </summary>
		DataModelBase.Beans.INetwork selectNetwork = null;
		/// <summary>
		/// Value of the single combo box entry, compared against share names by VrfyShare and
		/// VrfyUser.
		/// </summary>
		string shareId=string.Empty;


		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public XBoxWMediaEditor()
		{
			InitializeComponent();
			LoadResources();
		}

		#endregion 
  
		#region Dispose unmanaged/managed resourses 
 
		/// <summary>
		/// Event handlers are unhooked on every call, whether or not disposing is true; designer
		/// components are freed only on a managed dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				lvUsers.Items.Clear();
  
			btnDone.Click -= new EventHandler(btnDone_Click);
			btnClose.Click -= new EventHandler(btnClose_Click);
  
			lvUsers.ColumnClick	-=	new ColumnClickEventHandler(lvUsers_ColumnClick);
			Load				-=	new EventHandler(XBoxWMediaEditor_Load);
			Closed				-=	new EventHandler(XBoxWMediaEditor_Closed);
  
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}
    
		#endregion

		#region Metod-overrides for Clean up resources

		/// <summary>
		/// Unregisters from the owner on a close or session end message, before the base handler
		/// acts on it.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case global::utils.helpers.Win32API.WM_CLOSE:
				case global::utils.helpers.Win32API.WM_QUERYENDSESSION:
				case global::utils.helpers.Win32API.WM_ENDSESSION:
					PreCloseForm();
					break;
			}
			base.WndProc(ref m);
		}  
  
		/// <summary>
		/// KeyPreview is on, so Escape pressed in any child control reaches here and closes the
		/// dialog.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if(e.KeyChar==(int)Keys.Escape)
				Close();
		}                 
    
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grpbRegistration = new System.Windows.Forms.GroupBox();
			this.pboxSidebar = new System.Windows.Forms.PictureBox();
			this.tcRegister = new System.Windows.Forms.TabControl();
			this.tpEntry = new System.Windows.Forms.TabPage();
			this.lblForViewList = new System.Windows.Forms.Label();
			this.cbType = new System.Windows.Forms.ComboBox();
			this.lblNetwork = new System.Windows.Forms.Label();
			this.lvUsers = new System.Windows.Forms.ListView();
			this.chAllow = new System.Windows.Forms.ColumnHeader();
			this.chUserName = new System.Windows.Forms.ColumnHeader();
			this.chKey = new System.Windows.Forms.ColumnHeader();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnDone = new System.Windows.Forms.Button();
			this.grpbRegistration.SuspendLayout();
			this.tcRegister.SuspendLayout();
			this.tpEntry.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpbRegistration
			// 
			this.grpbRegistration.Controls.Add(this.pboxSidebar);
			this.grpbRegistration.Controls.Add(this.tcRegister);
			this.grpbRegistration.Location = new System.Drawing.Point(-5, -16);
			this.grpbRegistration.Name = "grpbRegistration";
			this.grpbRegistration.Size = new System.Drawing.Size(430, 280);
			this.grpbRegistration.TabIndex = 10;
			this.grpbRegistration.TabStop = false;
			// 
			// pboxSidebar
			// 
			this.pboxSidebar.BackColor = System.Drawing.Color.LimeGreen;
			this.pboxSidebar.Dock = System.Windows.Forms.DockStyle.Left;
			this.pboxSidebar.Location = new System.Drawing.Point(3, 16);
			this.pboxSidebar.Name = "pboxSidebar";
			this.pboxSidebar.Size = new System.Drawing.Size(85, 261);
			this.pboxSidebar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pboxSidebar.TabIndex = 9;
			this.pboxSidebar.TabStop = false;
			// 
			// tcRegister
			// 
			this.tcRegister.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tcRegister.Controls.Add(this.tpEntry);
			this.tcRegister.Dock = System.Windows.Forms.DockStyle.Right;
			this.tcRegister.ItemSize = new System.Drawing.Size(0, 1);
			this.tcRegister.Location = new System.Drawing.Point(88, 16);
			this.tcRegister.Name = "tcRegister";
			this.tcRegister.SelectedIndex = 0;
			this.tcRegister.Size = new System.Drawing.Size(339, 261);
			this.tcRegister.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.tcRegister.TabIndex = 10;
			// 
			// tpEntry
			// 
			this.tpEntry.Controls.Add(this.lblForViewList);
			this.tpEntry.Controls.Add(this.cbType);
			this.tpEntry.Controls.Add(this.lblNetwork);
			this.tpEntry.Controls.Add(this.lvUsers);
			this.tpEntry.Location = new System.Drawing.Point(4, 5);
			this.tpEntry.Name = "tpEntry";
			this.tpEntry.Size = new System.Drawing.Size(331, 252);
			this.tpEntry.TabIndex = 0;
			this.tpEntry.Text = "tabPage1";
			// 
			// lblForViewList
			// 
			this.lblForViewList.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblForViewList.Location = new System.Drawing.Point(13, 56);
			this.lblForViewList.Name = "lblForViewList";
			this.lblForViewList.Size = new System.Drawing.Size(307, 16);
			this.lblForViewList.TabIndex = 10;
			this.lblForViewList.Text = "Select users that are allowed to access your game server :";
			this.lblForViewList.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbType
			// 
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Location = new System.Drawing.Point(48, 16);
			this.cbType.Name = "cbType";
			this.cbType.Size = new System.Drawing.Size(272, 21);
			this.cbType.TabIndex = 9;
			this.cbType.SelectedIndexChanged += new System.EventHandler(this.cbType_SelectedIndexChanged);
			// 
			// lblNetwork
			// 
			this.lblNetwork.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNetwork.Location = new System.Drawing.Point(13, 19);
			this.lblNetwork.Name = "lblNetwork";
			this.lblNetwork.Size = new System.Drawing.Size(27, 16);
			this.lblNetwork.TabIndex = 8;
			this.lblNetwork.Text = "Type :";
			this.lblNetwork.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lvUsers
			// 
			this.lvUsers.CheckBoxes = true;
			this.lvUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.chAllow,
																					  this.chUserName,
																					  this.chKey});
			this.lvUsers.FullRowSelect = true;
			this.lvUsers.Location = new System.Drawing.Point(13, 80);
			this.lvUsers.Name = "lvUsers";
			this.lvUsers.Size = new System.Drawing.Size(307, 152);
			this.lvUsers.TabIndex = 6;
			this.lvUsers.View = System.Windows.Forms.View.Details;
			this.lvUsers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvUsers_ColumnClick);
			// 
			// chAllow
			// 
			this.chAllow.Text = "Allow";
			this.chAllow.Width = 40;
			// 
			// chUserName
			// 
			this.chUserName.Text = "User name";
			this.chUserName.Width = 262;
			// 
			// chKey
			// 
			this.chKey.Width = 0;
			// 
			// btnClose
			// 
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(346, 276);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(62, 20);
			this.btnClose.TabIndex = 12;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnDone
			// 
			this.btnDone.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDone.Location = new System.Drawing.Point(278, 276);
			this.btnDone.Name = "btnDone";
			this.btnDone.Size = new System.Drawing.Size(62, 20);
			this.btnDone.TabIndex = 11;
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// XBoxWMediaEditor
			// 
			this.AcceptButton = this.btnDone;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(420, 304);
			this.ControlBox = false;
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnDone);
			this.Controls.Add(this.grpbRegistration);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(428, 340);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(428, 340);
			this.Name = "XBoxWMediaEditor";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Game server for network";
			this.Load += new System.EventHandler(this.XBoxWMediaEditor_Load);
			this.Closed += new System.EventHandler(this.XBoxWMediaEditor_Closed);
			this.grpbRegistration.ResumeLayout(false);
			this.tcRegister.ResumeLayout(false);
			this.tpEntry.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
  
		#region Events

		/// <summary>
		/// Sort by ColumnHeader
		/// </summary>
		private void lvUsers_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// A new comparer is built for the clicked column index on each click.
			lvUsers.ListViewItemSorter=new global::utils.controls.Helpers.ListViewItemComparer(e.Column);
			lvUsers.Sort();
		}

		/// <summary>
		/// Load List
		/// </summary>
		private void XBoxWMediaEditor_Load(object sender, System.EventArgs e)
		{
			// SelectedValue here is the shareId bound by UpdateComboBox during Show.
			LoadList((string)cbType.SelectedValue);
			EnableDoneButton();
			if(Owner!=null)
				((global::utils.controls.Helpers.IMainFormContainer)Owner).ActiveFormsList.Add(this);
		}

		/// <summary>
		/// Release all resourses on closing dlg
		/// </summary>
		private void XBoxWMediaEditor_Closed(object sender, System.EventArgs e)
		{
			// A form shown with ShowDialog is not disposed by closing, so disposal is triggered
			// here.
			Dispose();
		}
 
		/// <summary>
		/// Click to "Done button"
		/// </summary>
		private void btnDone_Click(object sender, System.EventArgs e)
		{
			// Looks for a share of this network whose Name equals the selected value; null means
			// none exists yet.
			Share share=VrfyShare(selectNetwork.NetID,(string)cbType.SelectedValue);
   

			if(share==null)
			{
				// The new share is registered first so that AllowShare and SetXBoxRule have a
				// share to act on.
				DataModelBase.Beans.IShare sh=new XboxShare();
				sh.NetId=selectNetwork.NetID;
				sh.Alias=(string)cbType.SelectedValue;
				SCManager.ShareManager.AddShare((Share)sh); 
				foreach(ListViewItem lvi in lvUsers.CheckedItems)
				{
					// SubItems[2] is the hidden key column, which LoadList fills with the
					// contact's UserID.
					SCManager.ShareManager.AllowShare((Share)sh,lvi.SubItems[2].Text);                    
					SCManager.SetXBoxRule(lvi.SubItems[2].Text,true,true,sh);
				}
				SendNotify(sh.Contacts);
			}
			else
			{
				// The old access list is copied before any change, so later Allow and Disallow
				// calls do not alter the list being compared. Example: old {a, b} and ticked {b,
				// c} give a:false and c:true, while b is left untouched.
				ArrayList oldRules=new ArrayList(share.Alist.Accesses);
				foreach(System.Collections.DictionaryEntry entry in GetRulesForUsers(oldRules, GetStringArray(lvUsers.CheckedItems)))
				{
					if(!(bool)entry.Value)
					{
						SCManager.ShareManager.DisallowShare(share,(string)entry.Key); 
						SCManager.SetXBoxRule((string)entry.Key,false,true,(DataModelBase.Beans.IShare)share);
					}
					if((bool)entry.Value)
					{
						SCManager.ShareManager.AllowShare(share,(string)entry.Key); 
						SCManager.SetXBoxRule((string)entry.Key,true,true,(DataModelBase.Beans.IShare)share);
					}
				}
				SendNotify(selectNetwork.Contacts);      
			}
			Close();
		}
  
		/// <summary>
		/// Click to "Close button"
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void cbType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Skips reloading when SelectedValue is not a string, as happens while the data source
			// is bound before ValueMember is set; the Done button state is still refreshed.
			if(cbType.SelectedItem!=null && cbType.SelectedItem!=(object)string.Empty && cbType.SelectedValue is string)
				LoadList((string)cbType.SelectedValue);
			EnableDoneButton();
		}
		
		private void PreCloseForm()
		{
			try
			{
				// Errors are swallowed, including a failed cast when the owner does not implement
				// IMainFormContainer.
				if(Owner!=null)
					((global::utils.controls.Helpers.IMainFormContainer)Owner).ActiveFormsList.Remove(this);
			}catch{}
		}
		#endregion

		#region Private methods for Events
  
		/// <summary>
		/// Returns the UserID from the hidden key column of each item, in collection order.
		/// </summary>
		private ArrayList GetStringArray(System.Collections.ICollection coll)
		{
			ArrayList ar=new ArrayList();

			foreach(ListViewItem lvi in coll)
				ar.Add(lvi.SubItems[2].Text);
    
			return ar;
		}
        
		/// <summary>
		/// Returns only the users whose access changes: old entries absent from the new set map to
		/// false, new entries absent from the old set map to true. Comparison is exact,
		/// case-sensitive string equality. Each value may appear only once per collection, as
		/// Hashtable.Add throws on a repeated key.
		/// </summary>
		private Hashtable GetRulesForUsers(System.Collections.ICollection oldRules, System.Collections.ICollection newRules)
		{
			bool flag=false;

			Hashtable rules=new Hashtable();
    
			foreach(object o in oldRules)
			{
				flag=false;
				foreach(object n in newRules)
					if((string)o==(string)n) flag=true; 
				if(!flag)
					rules.Add(o,false);      
			}

			foreach(object n in newRules)
			{
				flag=false;
				foreach(object o in oldRules)
					if((string)o==(string)n) flag=true;
				if(!flag)
					rules.Add(n,true);      
			}

			return rules;
		}

		/// <summary>
		/// Update ComboBox of defined directory
		/// </summary>
		private void UpdateComboBox()
		{
			ArrayList dstype=new ArrayList();
			// The display name is fixed; its Value is shareId, which becomes cbType.SelectedValue.
			dstype.Add(new global::utils.controls.Helpers.ComboBoxMember("Xbox",shareId));
			if(dstype.Count>0)
			{
				cbType.DataSource=dstype;
				cbType.DisplayMember="Name";
				cbType.ValueMember="Value";
			}

			if(dstype.Count==0)
			{
				cbType.DataSource=null;
				cbType.DisplayMember=string.Empty;
				cbType.ValueMember=string.Empty;
			}
		}

		/// <summary>
		/// Notifies every contact in the collection that has a non-empty IP address.
		/// </summary>
		private void SendNotify(System.Windows.Forms.TreeNodeCollection newarray)
		{
			foreach(DataModelBase.Beans.IContact contact in newarray)
				if(contact.IP!=string.Empty)
					SCManager.ShareManager.SendNotification(contact.IP,selectNetwork.NetID); 
		}

		/// <summary>
		/// Notifies each network contact whose UserID matches one of the given ids; a user with no
		/// matching contact is skipped.
		/// </summary>
		private void SendNotify(System.Collections.ICollection users)
		{
			string ID=string.Empty;
			foreach(string userid in users)
				foreach(DataModelBase.Beans.IContact contact in selectNetwork.Contacts)
					if (contact.UserID==userid)
						SCManager.ShareManager.SendNotification(contact.IP,selectNetwork.NetID); 
		}

		private void LoadResources()
		{
			// The sidebar keeps its designer appearance when no image is configured.
			Bitmap si = global::utils.helpers.ConfigurationManager.GetImage("DIALOG_IMAGE");
			if(si != null)
				pboxSidebar.Image=si;
			lblForViewList.Text=global::utils.helpers.ConfigurationManager.GetString("XBOX_WMEDIA_FORM_LABLE");
		}

		/// <summary>
		/// if type is empty then "Done" button disabled
		/// </summary>
		private void EnableDoneButton()
		{
			// Text is empty when nothing is selected, so Done stays disabled until a type is
			// chosen.
			if(cbType.Text==string.Empty)
				btnDone.Enabled=false;
			else
				btnDone.Enabled=true;
		}

		private void LoadList( string selectedValue )
		{
			lvUsers.Items.Clear();
			foreach( DataModelBase.Beans.IContact contact in selectNetwork.Contacts )
			{
				if( contact.UserID == global::utils.helpers.DEFAULTID.DefMember 
					|| contact.Status == 0 || contact.InviteStatus == 1 )
					continue;
				ListViewItem lvi;	
				// Column layout matters: index 2 holds the UserID read back by Done, and Email is
				// a fourth value with no visible column.
				lvi = new ListViewItem(new string[]{string.Empty,
														   string.Format("{0} {1}",contact.FirstName,contact.LastName),
														   contact.UserID,
														   contact.Email});
				// Ticked when any share of this network with the selected name lists the user in
				// its access list.
				lvi.Checked = VrfyUser(selectNetwork.NetID,selectedValue,contact.UserID);						   										   
				lvUsers.Items.AddRange(new ListViewItem[]{lvi});
			}
		}

		/// <summary>
		/// Returns the first share of the network whose Name matches, or null.
		/// </summary>
		private Share VrfyShare(string netId, string shareId)
		{
			foreach( Share s in SCManager.ShareManager.GetShares( netId) )
			{
				if( s.Name == shareId )
					return s;
			}
			return null;
		}

		private bool VrfyUser(string netId, string shareId, string userId)
		{
			foreach(Share s in SCManager.ShareManager.GetShares(netId))
			{
				if(s.Name==shareId && s.Alist.Contains(userId) )
					return true;
			}
			return false;
		}
 
		#endregion 

		public static void Show(System.Windows.Forms.IWin32Window parent, DataModelBase.Beans.INetwork SelectNetwork)
		{
			XBoxWMediaEditor dlg = new XBoxWMediaEditor();
			dlg.selectNetwork = SelectNetwork;
			// The share id is the XBox default prefix followed by the network id, so each network
			// gets its own share name.
			dlg.shareId=string.Format("{0}{1}",global::utils.helpers.DEFAULTSHARENAME.XBox,SelectNetwork.NetID);
			dlg.Text=global::utils.helpers.ConfigurationManager.GetString("XBOX_WMEDIA_FORM_TITLE",SelectNetwork.FullNetworkName);			
			// Binding happens before ShowDialog so that Load already sees a selected value.
			dlg.UpdateComboBox();
			dlg.ShowDialog(parent);
		}
	}
}
