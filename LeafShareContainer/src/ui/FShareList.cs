/*
 * Shows the shared folders of one network in a modal dialog and lets the user add, edit and remove
 * them. The static Show sets the network and network collection before the dialog opens. Every
 * change goes through SCManager.ShareManager, and UpdateSFList then rebuilds the whole list from
 * the manager instead of patching rows. Add and Edit pass the network by ref to FShareEditor, so a
 * network chosen there replaces selectNetwork and is handed back to Show's caller. While open, the
 * form is listed in the owner's ActiveFormsList, and it is taken out again when a close or
 * end-session message arrives.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using utils.controls;
using utils.controls.Helpers;
using ShareManager.p2p.Share;
using DataModelBase.Beans;
using DataModelBase.BaseCollection;
using DataModelBase.Beans.Colections;
using utils.helpers;

namespace LeafShareContainer.ui
{
	public class FShareList:Form
	{
		private const char ESC = (char)27;

		private ListView lvShare;
		private Button btnAdd;
		private Button btnEdit;
		private Button btnRemove;
		private Button btnClose;
		private ColumnHeader chFolder;
		private ColumnHeader chMembers;		

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Network whose shares are listed. Show sets it before the form loads, and UpdateSFList
		/// dereferences it, so it must not be null when the dialog opens.
		/// </summary>
		private INetwork selectNetwork = null;
		private ReadOnlyNetworkCollection networks = null;

		private ColumnHeader chNetwork;
		
		public  FShareList()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				lvShare.Items.Clear();

			btnEdit.Click -= new EventHandler(btnEdit_Click);
			btnAdd.Click -= new EventHandler(btnAdd_Click);
			btnRemove.Click -= new EventHandler(btnRemove_Click);
			btnClose.Click -= new EventHandler(btnClose_Click);
			lvShare.ColumnClick -=new ColumnClickEventHandler(lvShare_ColumnClick);
			this.Load-= new EventHandler(FShareList_Load);
			this.Closed-=new EventHandler(FShareList_Closed);
			lvShare.SelectedIndexChanged-= new EventHandler(lvShare_SelectedIndexChanged);
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void WndProc(ref Message m)
		{
			// On these messages the form leaves the owner's active-form list before default
			// handling runs.
			if(m.Msg == Win32API.WM_QUERYENDSESSION || m.Msg == Win32API.WM_ENDSESSION || m.Msg == Win32API.WM_CLOSE)
				PreCloseForm();
			base.WndProc(ref m);
		}

		/// <summary>
		/// KeyPreview is true, so Esc pressed on any child control also reaches here and closes the
		/// form.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if(e.KeyChar == ESC)
				Close();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lvShare = new System.Windows.Forms.ListView();
			this.chFolder = new System.Windows.Forms.ColumnHeader();
			this.chMembers = new System.Windows.Forms.ColumnHeader();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.chNetwork = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvShare
			// 
			this.lvShare.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.chFolder,
																					   this.chMembers,
																					   this.chNetwork});
			this.lvShare.FullRowSelect = true;
			this.lvShare.Location = new System.Drawing.Point(8, 8);
			this.lvShare.MultiSelect = false;
			this.lvShare.Name = "lvShare";
			this.lvShare.Size = new System.Drawing.Size(545, 144);
			this.lvShare.TabIndex = 0;
			this.lvShare.View = System.Windows.Forms.View.Details;
			this.lvShare.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvShare_ColumnClick);
			this.lvShare.SelectedIndexChanged += new System.EventHandler(this.lvShare_SelectedIndexChanged);
			// 
			// chFolder
			// 
			this.chFolder.Text = "Folder";
			this.chFolder.Width = 345;
			// 
			// chMembers
			// 
			this.chMembers.Text = "Members";
			this.chMembers.Width = 100;
			// 
			// btnAdd
			// 
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnAdd.Location = new System.Drawing.Point(27, 164);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(62, 20);
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnEdit.Location = new System.Drawing.Point(91, 164);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(62, 20);
			this.btnEdit.TabIndex = 2;
			this.btnEdit.Text = "Edit";
			this.btnEdit.Enabled = false;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnRemove.Location = new System.Drawing.Point(155, 164);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(62, 20);
			this.btnRemove.TabIndex = 3;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Enabled = false;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnClose
			// 
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Location = new System.Drawing.Point(472, 164);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(62, 20);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "Ok";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// chNetwork
			// 
			this.chNetwork.Text = "Network";
			this.chNetwork.Width = 95;
			// 
			// FShareList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(562, 194);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.btnClose,
																		   this.btnRemove,
																		   this.btnEdit,
																		   this.btnAdd,
																		   this.lvShare});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShareViewList";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Share share for  network";
			this.Load += new System.EventHandler(this.FShareList_Load);
			this.Closed += new System.EventHandler(this.FShareList_Closed);
			this.ResumeLayout(false);

		}
		#endregion
			
		private void lvShare_SelectedIndexChanged(object sender, EventArgs e)
		{
			// MultiSelect is false, so at most one row is selected, and Edit and Remove are
			// enabled only while one is.
			if(((ListView)sender).SelectedIndices.Count > 0)
			{
				btnEdit.Enabled = true;
				btnRemove.Enabled = true;
			}
			if(((ListView)sender).SelectedIndices.Count == 0)
			{
				btnEdit.Enabled = false;
				btnRemove.Enabled = false;
			}
		}

		private void lvShare_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// A new comparer for the clicked column index is installed on each click, and the rows
			// are then sorted with it.
			lvShare.ListViewItemSorter=new ListViewItemComparer(e.Column);
			lvShare.Sort();
		}
		private void btnAdd_Click(object sender, EventArgs e)
		{
			// An empty path opens the editor for a new share, and the ref lets the editor switch
			// the network.
			FShareEditor.Show(this, string.Empty, ref selectNetwork, networks);
			UpdateSFList();
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			// The first column holds the folder path, which identifies the share to edit. The list
			// is rebuilt even when nothing was selected.
			if(lvShare.SelectedIndices.Count > 0)
				FShareEditor.Show(this, lvShare.SelectedItems[0].Text, ref selectNetwork, networks);
			UpdateSFList();
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			if(lvShare.SelectedIndices.Count > 0)
			{
				// Every shared folder whose path equals the selected row's text is removed, and
				// each user in its access list is notified.
				foreach(Share share in SCManager.ShareManager.GetShares(selectNetwork.NetID, ShareTypes.SharedFolder))
				{
					if(share.Path == lvShare.SelectedItems[0].Text)
					{
						SCManager.ShareManager.RemoveShare(share);
						SendNotify(share.Alist.Accesses);
					}
				}
			}

			UpdateSFList();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			lvShare.Items.Clear();
			Close();
		}

		private void FShareList_Load(object sender, EventArgs e)
		{
			UpdateSFList();
			// The cast requires the owner to implement IMainFormContainer.
			if(Owner != null) ((IMainFormContainer)Owner).ActiveFormsList.Add(this);
		}
		private void FShareList_Closed(object sender, EventArgs e)
		{
			this.Dispose();
		}
		private void PreCloseForm()
		{
			// Any error while unregistering is swallowed so that closing goes on.
			try{if(Owner != null) ((IMainFormContainer)Owner).ActiveFormsList.Remove(this);}
			catch{}
		}
		private void SendNotify(ICollection users)
		{						
			// For each user name, a notification goes to the IP of every network contact with that
			// UserID. SetFileRule is then called for that user on this network with false and
			// true.
			foreach(string username in users)
			{
				foreach(IContact contact in selectNetwork.Contacts)
					if(contact.UserID == username)
						SCManager.ShareManager.SendNotification(contact.IP, selectNetwork.NetID);
				SCManager.SetFileRule(username, selectNetwork.NetID, false, true);
			}			
		}

		/// <summary>
		/// Joins the IDs with ", ". For example, {"a","b"} gives "a, b", and an empty collection
		/// gives an empty string.
		/// </summary>
		private string GetHostes(ICollection contacts)
		{			
			string hostes = string.Empty;
			int j = 0;			
			foreach(string userID in contacts)
			{
				hostes += userID;
				if(j+1 != contacts.Count) hostes += ", ";
				j++;
			}			
			return hostes;
		}
		
		/// <summary>
		/// Each row holds the path, the joined contacts and the network name. Clearing first drops
		/// any selection, so the check below finds none and disables Edit and Remove.
		/// </summary>
		private void UpdateSFList()
		{
			lvShare.Items.Clear();
			string hostes;
				
			ListViewItem lvItem;
			//Print share folder
			foreach(Share share in SCManager.ShareManager.GetShares(selectNetwork.NetID, ShareTypes.SharedFolder))
			{
				hostes = GetHostes(share.Contacts);
				lvItem = new ListViewItem(new string[]{share.Path, hostes, selectNetwork.NetworkName});
				lvShare.Items.AddRange(new ListViewItem[]{lvItem});
			}			

			//If no one share folder then disable btns
			if(lvShare.SelectedIndices.Count == 0)
			{
				btnEdit.Enabled = false;
				btnRemove.Enabled = false;
			}						
		}
		public static void Show(Form parent, ref INetwork SelectNetwork, ReadOnlyNetworkCollection Networks)
		{
			FShareList frm = new FShareList();
			frm.selectNetwork = SelectNetwork;
			frm.networks = Networks;
			// Replaces the caption set by the designer with the network's full name.
			frm.Text = string.Format("Folder share for {0} network", frm.selectNetwork.FullNetworkName);
			frm.ShowDialog(parent);
			// Hands back the network, which the editor may have switched.
			SelectNetwork = frm.selectNetwork;
		}
	}
}
