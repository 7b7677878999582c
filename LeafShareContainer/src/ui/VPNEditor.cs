/*
 * Lets the user choose which contacts of one network may use that network's VPN share, then writes
 * the resulting access changes. Show or Run sets selectNetwork before anything else, because
 * loading the list and applying changes both read it. On Load, each eligible contact becomes a
 * checkable row that starts checked when the contact is already on the VPN share's access list.
 * The form also registers itself with an owner implementing IMainFormContainer and removes itself
 * on close. Done either creates the share and grants every listed user, or compares the old access
 * list with the new one and grants or revokes only the users that differ. In both branches
 * contacts with an IP are notified.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DataModelBase.Beans;
using ShareManager.p2p.Share;
using utils.controls.Helpers;
using utils.helpers;
using System.Collections.Generic;

#endregion

namespace LeafShareContainer.ui
{
    public class VPNEditor : Form
    {
        #region Constants and Fields


        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private readonly Container components = null;

        #endregion

        #region Methods

        /// <summary>
        /// Clears the rows and detaches the handlers that InitializeComponent attached before the
        /// container and the base form are disposed; VPNEditor_Closed reaches this through
        /// Dispose().
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                chlbHost.Items.Clear();
            btnDone.Click -= (btnDone_Click);
            btnClose.Click -= (btnClose_Click);
            chlbHost.ColumnClick -=
                (chlbHost_ColumnClick);
            Load -= (VPNEditor_Load);
            Closed -= (VPNEditor_Closed);
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnClose = new Button();
            btnDone = new Button();
            chlbHost = new ListView();
            clmnAllow = new ColumnHeader();
            clmnName = new ColumnHeader();
            clmnID = new ColumnHeader();
            lblSelectUser = new Label();
            SuspendLayout();
            //
            // btnClose
            //
            btnClose.FlatStyle = FlatStyle.System;
            btnClose.Location =
                new Point(297, 202);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(62, 20);
            btnClose.TabIndex = 11;
            btnClose.Text = "Close";
            btnClose.Click += (btnClose_Click);
            //
            // btnDone
            //
            btnDone.FlatStyle = FlatStyle.System;
            btnDone.Location =
                new Point(229, 202);
            btnDone.Name = "btnDone";
            btnDone.Size = new Size(62, 20);
            btnDone.TabIndex = 10;
            btnDone.Text = "Done";
            btnDone.Click += (btnDone_Click);
            //
            // chlbHost
            //
            chlbHost.Activation = ItemActivation.OneClick;
            chlbHost.CheckBoxes = true;
            chlbHost.Columns.AddRange(
                new[] {clmnAllow, clmnName, clmnID});
            chlbHost.FullRowSelect = true;
            chlbHost.Location =
                new Point(15, 56);
            chlbHost.MultiSelect = false;
            chlbHost.Name = "chlbHost";
            chlbHost.Size = new Size(344, 136);
            chlbHost.TabIndex = 12;
            chlbHost.View = View.Details;
            chlbHost.ColumnClick +=
                (chlbHost_ColumnClick);
            //
            // clmnAllow
            //
            clmnAllow.Text = "Allow";
            clmnAllow.Width = 40;
            //
            // clmnName
            //
            clmnName.Text = "Name";
            clmnName.Width = 300;
            //
            // clmnID
            //
            clmnID.Text = "ID";
            clmnID.Width = 0;
            //
            // lblSelectUser
            //
            lblSelectUser.FlatStyle = FlatStyle.System;
            lblSelectUser.Location =
                new Point(16, 17);
            lblSelectUser.Name = "lblSelectUser";
            lblSelectUser.Size = new Size(344, 31);
            lblSelectUser.TabIndex = 13;
            //
            // VPNEditor
            //
            AcceptButton = btnDone;
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(374, 232);
            ControlBox = false;
            Controls.Add(lblSelectUser);
            Controls.Add(chlbHost);
            Controls.Add(btnClose);
            Controls.Add(btnDone);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            Name = "VPNEditor";
            StartPosition = FormStartPosition.CenterParent;
            Load += (VPNEditor_Load);
            Closed += (VPNEditor_Closed);
            ResumeLayout(false);
        }

        #endregion

        //Проверка нажатий клавиш
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == (Char) (27))
            {
                Close();
            }
        }

        private void VPNEditor_Load(object sender,
                                    EventArgs e)
        {
            // LoadList runs here rather than in the constructor because selectNetwork is assigned
            // only after the constructor returns. The owner is cast to IMainFormContainer, so any
            // other owner type makes the cast throw.
            LoadList();
            if (Owner != null)
            {
                ((IMainFormContainer) Owner).ActiveFormsList.
                    Add(this);
            }
        }

        private void VPNEditor_Closed(object sender,
                                      EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// A new comparer built from the clicked column index replaces the previous sorter, and
        /// Sort reorders the rows by that column.
        /// </summary>
        private void chlbHost_ColumnClick(object sender,
                                          ColumnClickEventArgs e)
        {
            (chlbHost).ListViewItemSorter =
                new ListViewItemComparer(e.Column);
            (chlbHost).Sort();
        }

        private void btnDone_Click(object sender,
                                    EventArgs e)
        {
            // Only the checked rows are passed to Done, which treats them as the complete new
            // access list, so an unchecked row revokes access that already exists.
            Done(GetStringArray(chlbHost.CheckedItems));
            Close();
        }

        private void btnClose_Click(object sender,
                                    EventArgs e)
        {
            Close();
        }

        private void LoadResources()
        {
            lblSelectUser.Text =
                ConfigurationManager.GetString(
                    "VPNDLG_NOTE_TEXT");
        }

        ///<summary>
        ///The WndProc procedure will watch for Windows messages that will indicate that the form is about to be closed.
        ///</summary>
        ///<param name="m">A Windows-based message.</param>
        protected override void WndProc(ref Message m)
        {
            // Calls PreCloseForm for end-of-session queries, end-of-session notices and window
            // close, and always passes the message on to the base form.
            if (m.Msg == Win32API.WM_QUERYENDSESSION ||
                m.Msg == Win32API.WM_ENDSESSION ||
                m.Msg == Win32API.WM_CLOSE)
            {
                PreCloseForm();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Removes the form from the owner's ActiveFormsList that VPNEditor_Load added it to; any
        /// exception, including a failed cast of the owner, is ignored so closing goes ahead.
        /// </summary>
        private void PreCloseForm()
        {
            try
            {
                if (Owner != null)
                {
                    ((IMainFormContainer) Owner).ActiveFormsList.
                        Remove(this);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sub-item 2 is the UserID that LoadList put in the hidden ID column, so the result is a
        /// list of user IDs, one per checked row.
        /// </summary>
        private ArrayList GetStringArray(
            ListView.CheckedListViewItemCollection coll)
        {
            var array = new ArrayList();
            foreach (ListViewItem obj in coll)
            {
                array.Add(obj.SubItems[2].Text);
            }
            return array;
        }

        private ArrayList GetStringArray(
            TreeNodeCollection coll)
        {
            var array = new ArrayList();
            // Each entry in the collection is treated as an IContact and contributes only its
            // UserID.
            foreach (IContact ipc in coll)
            {
                array.Add(ipc.UserID);
            }
            return array;
        }

        /// <summary>
        /// Produces a table mapping each user ID to true (grant) or false (revoke). It marks false
        /// for IDs that are only in oldRules and true for IDs that are only in newRules, leaving
        /// out IDs found in both. For example, old {a, b} and new {b, c} give {a: false, c: true}.
        /// </summary>
        private Hashtable GetRulesForUsers(ICollection oldRules,
                                            ICollection newRules)
        {
            bool found = false;
            var retVal = new Hashtable();

            foreach (object obld in oldRules)
            {
                found = false;
                foreach (object onew in newRules)
                {
                    // Both values are cast to String and compared with ordinal, case-sensitive
                    // equality; an element of any other type makes the cast throw.
                    if ((String) obld == (String) onew)
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    // Hashtable.Add throws ArgumentException on a repeated key, so an ID that
                    // occurs twice on one side and not on the other makes this method fail.
                    retVal.Add(obld, false);
                }
            }

            foreach (object onew in newRules)
            {
                found = false;
                foreach (object obld in oldRules)
                {
                    if ((String) obld == (String) onew)
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    retVal.Add(onew, true);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Sends the network's share notification to each contact that has a non-empty IP; contacts
        /// with an empty IP are skipped.
        /// </summary>
        private void SendNotify(TreeNodeCollection newarray)
        {
            foreach (IContact contact in newarray)
            {
                if (contact.IP != String.Empty)
                {
                    SCManager.ShareManager.SendNotification(
                        contact.IP, selectNetwork.NetID);
                }
            }
        }

        /// <summary>
        /// Finds the contacts of selectNetwork whose UserID matches each given ID and notifies
        /// those that have a non-empty IP.
        /// </summary>
        private void SendNotify(ICollection users)
        {
            string user;
            foreach (string tuser in users)
            {
                user = tuser;
                foreach(IContact contact in selectNetwork.Contacts)
                {
                    if (contact.UserID == user)
                    {
                        if (contact.IP != string.Empty)
                        {
                            SCManager.ShareManager
                                .SendNotification(contact.IP,
                                                  selectNetwork.NetID);    
                        }
                    }
                }
            }
        }

        #region Constants and Fields

        /// <summary>
        /// Network whose contacts and VPN share the form edits; Show and Run set it through the
        /// object initializer.
        /// </summary>
        private INetwork selectNetwork = null;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// LoadResources needs lblSelectUser, which InitializeComponent creates.
        /// </summary>
        public VPNEditor()
        {
            InitializeComponent();
            LoadResources();
        }

        #endregion

        private Button btnClose;
        private Button btnDone;

        private ListView chlbHost;
        private ColumnHeader clmnAllow;
        private ColumnHeader clmnName;
        /// <summary>
        /// Zero width hides the ID column while its text stays readable as sub-item 2.
        /// </summary>
        private ColumnHeader clmnID;
        private Label lblSelectUser;

        private void LoadList()
        {
            // Rows are rebuilt from scratch, so loading again does not produce duplicates.
            chlbHost.Items.Clear();
            foreach (
                IContact contact in
                    selectNetwork.Contacts)
            {
                // Leaves out the contact whose UserID is DEFAULTID.DefMember, contacts with Status
                // 0, and contacts with InviteStatus 1.
                if (contact.UserID == DEFAULTID.DefMember ||
                    contact.Status == 0 ||
                    contact.InviteStatus == 1)
                {
                    continue;
                }

                // Sub-items line up with the columns Allow (empty, holds the checkbox), Name, and
                // hidden ID; Email is a fourth sub-item with no column of its own.
                var lvItem = new ListViewItem(new[]
                                                  {
                                                      string.Empty,
                                                      string.Format("{0} {1}", 
                            contact.FirstName, 
                            contact.LastName), contact.UserID,
                                                      contact.Email
                                                  });
                // A row starts checked only if the VPN share already lists the contact as allowed,
                // so pressing Done without changes produces an empty difference.
                lvItem.Checked =
                    VrfyUser(selectNetwork.NetID,
                             DEFAULTSHARENAME.VPN, contact.UserID);
                chlbHost.Items.AddRange(new[] {lvItem});
            }
        }

        /// <summary>
        /// Returns the first share of the network whose Name equals shareId, or null when there is
        /// none.
        /// </summary>
        private Share VrfyShare(string netId, string shareId)
        {
            foreach (
                Share vpnshare in
                    SCManager.ShareManager.GetShares(netId))
            {
                if (vpnshare.Name == shareId)
                {
                    return vpnshare;
                }
            }
            return null;
        }

        /// <summary>
        /// True when any share named shareId in the network has userId on its access list.
        /// </summary>
        private bool VrfyUser(string netId, string shareId,
                               string userId)
        {
            foreach (
                Share vpnshare in
                    SCManager.ShareManager.GetShares(netId))
            {
                if (vpnshare.Name == shareId)
                {
                    if (vpnshare.Alist.Contains(userId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the chosen user IDs to the network's VPN share, and records each grant or revoke
        /// through SCManager.SetVpnRule as well as on the share itself.
        /// </summary>
        private void Done(ArrayList users)
        {
            var vpnshare =
                VrfyShare(selectNetwork.NetID,
                          DEFAULTSHARENAME.VPN);
            // No VPN share exists yet, so one is created and every user passed in is granted;
            // there is nothing to revoke.
            if (vpnshare == null)
            {
                IShare share = new WindowsMediaShare();
                share.NetId = selectNetwork.NetID;
                share.Alias = DEFAULTSHARENAME.VPN;
                SCManager.ShareManager.AddShare((Share) share);
                foreach (string userId in users)
                {
                    SCManager.ShareManager.AllowShare(
                        (Share) share, userId);
                    SCManager.SetVpnRule(userId,
                        selectNetwork.NetID, true, true);
                }
                SendNotify(share.Contacts);
            }
            else
            {
                // The current access list is copied before any change, so the allow and disallow
                // calls below cannot alter the collection that is being compared.
                var oldRules =
                    new ArrayList(vpnshare.Alist.Accesses);
                Hashtable newRules =
                    GetRulesForUsers(oldRules, users);
                foreach (DictionaryEntry entry in newRules)
                {
                    if (!(bool) entry.Value)
                    {
                        SCManager.ShareManager.DisallowShare(
                            vpnshare, (string) entry.Key);
                        SCManager.SetVpnRule((string) entry.Key,
                            selectNetwork.NetID, false, true);
                    }
                    if ((bool) entry.Value)
                    {
                        SCManager.ShareManager.AllowShare(
                            vpnshare, (string) entry.Key);
                        SCManager.SetVpnRule((string) entry.Key,
                            selectNetwork.NetID, true, true);
                    }
                }
                // Notifies every contact of the network that has an IP, not only the users whose
                // access changed.
                SendNotify(selectNetwork.Contacts);
            }
        }

        /// <summary>
        /// Shows the editor modally over the parent; the caption is the configured title filled
        /// with the network's full name.
        /// </summary>
        public static void Show(Form parent,
                                 INetwork SelectNetwork)
        {
            var instance =
                new VPNEditor() {selectNetwork = SelectNetwork};
            instance.Text =
                ConfigurationManager.GetString(
                    "VPN_FORM_TITLE", SelectNetwork.FullNetworkName);
            instance.ShowDialog(parent);
        }

        /// <summary>
        /// Applies Done without showing the form. Every contact in the network's Contacts
        /// collection, not only those LoadList would list, becomes the new access list.
        /// </summary>
        public static void Run(INetwork SelectNetwork)
        {
            var instance =
                new VPNEditor() {selectNetwork = SelectNetwork};
            instance.Text =
                ConfigurationManager.GetString(
                    "VPN_FORM_TITLE", SelectNetwork.FullNetworkName);
            instance.Done(
                instance.GetStringArray(SelectNetwork.Contacts));
        }

        #endregion
    }
}
