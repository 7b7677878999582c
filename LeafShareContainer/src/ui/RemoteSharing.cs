/*
 * Lets the user pick one of the Leaf networks passed in and then opens FShareEditor for that
 * network and a folder path. The constructor builds the controls, applies configured text and
 * image, and fills the list with one row per network, keeping the INetwork in each row's Tag. The
 * static Show sets the folder path and caption, then hands ShowDialogHelper to
 * LeafThreadPool.QueueUserWorkItem with the owner window handle as state. Choosing a row enables
 * OK; OK reads the row's Tag, opens the editor, then clears the selection so another network can
 * be picked without closing the dialog.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DataModelBase.Beans;
using DataModelBase.Beans.Colections;
using Leaf.ThreadPool;
using ShareManager.p2p.Share;
using utils.controls.Helpers;
using utils.helpers;
using NetReadOnlyCollection = DataModelBase.Beans.Colections.ReadOnlyNetworkCollection;
using NetworkReadOnlyCollection = DataModelBase.Beans.Colections.ReadOnlyNetworkCollection;

#endregion

namespace LeafShareContainer.ui
{
    public class RemoteSharing : Form
    {
        #region Constants and Fields


        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private readonly Container components = null;

        private ColumnHeader chNetName;
        private Button btnClose;
        private Button btnDone;

        private GroupBox grpbRegistration;
        private Label lblForViewList;
        private ListView lvUsers;
        private PictureBox pboxSidebar;
        /// <summary>
        /// Folder path given to FShareEditor. It stays empty unless Show sets it through the object
        /// initializer after the constructor has run.
        /// </summary>
        private string sharepath = string.Empty;

        /// <summary>
        /// Replaced by LoadList with the collection given to the constructor, and passed whole to
        /// FShareEditor alongside the chosen network.
        /// </summary>
        private NetReadOnlyCollection networks = new NetReadOnlyCollection();
        private TabControl tcRegister;
        private TabPage tpEntry;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// InitializeComponent must run first because LoadResources and LoadList write into the
        /// controls it creates.
        /// </summary>
        public RemoteSharing(NetworkReadOnlyCollection networks)
        {
            InitializeComponent();
            LoadResources();
            LoadList(networks);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the rows and detaches every handler that InitializeComponent attached before the
        /// container and the base form are disposed; the Closed handler reaches this through
        /// Dispose().
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                lvUsers.Items.Clear();
            lvUsers.SelectedIndexChanged -=
                (lvUsers_SelectedIndexChanged);
            btnDone.Click -= (btnDone_Click);
            btnClose.Click -= (btnClose_Click);
            lvUsers.ColumnClick -=
                (lvUsers_ColumnClick);
            Load -= (XBoxWMediaEditor_Load);
            Closed -= (XBoxWMediaEditor_Closed);
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources =
                new ResourceManager(typeof (RemoteSharing));
            grpbRegistration = new GroupBox();
            pboxSidebar = new PictureBox();
            tcRegister = new TabControl();
            tpEntry = new TabPage();
            lblForViewList = new Label();
            lvUsers = new ListView();
            chNetName = new ColumnHeader();
            btnClose = new Button();
            btnDone = new Button();
            grpbRegistration.SuspendLayout();
            tcRegister.SuspendLayout();
            tpEntry.SuspendLayout();
            SuspendLayout();
            //
            // grpbRegistration
            //
            grpbRegistration.Controls.Add(pboxSidebar);
            grpbRegistration.Controls.Add(tcRegister);
            grpbRegistration.Location =
                new Point(-5, -16);
            grpbRegistration.Name = "grpbRegistration";
            grpbRegistration.Size =
                new Size(430, 280);
            grpbRegistration.TabIndex = 10;
            grpbRegistration.TabStop = false;
            //
            // pboxSidebar
            //
            pboxSidebar.BackColor = Color.LimeGreen;
            pboxSidebar.Dock = DockStyle.Fill;
            pboxSidebar.Location =
                new Point(3, 16);
            pboxSidebar.Name = "pboxSidebar";
            pboxSidebar.Size = new Size(85, 261);
            pboxSidebar.SizeMode = PictureBoxSizeMode.StretchImage;
            pboxSidebar.TabIndex = 9;
            pboxSidebar.TabStop = false;
            //
            // tcRegister
            //
            tcRegister.Appearance =
                TabAppearance.Buttons;
            tcRegister.Controls.Add(tpEntry);
            tcRegister.Dock = DockStyle.Right;
            tcRegister.ItemSize = new Size(0, 1);
            tcRegister.Location =
                new Point(88, 16);
            tcRegister.Name = "tcRegister";
            tcRegister.SelectedIndex = 0;
            tcRegister.Size =
                new Size(339, 261);
            tcRegister.SizeMode = TabSizeMode.Fixed;
            tcRegister.TabIndex = 10;
            //
            // tpEntry
            //
            tpEntry.Controls.Add(lblForViewList);
            tpEntry.Controls.Add(lvUsers);
            tpEntry.Location =
                new Point(4, 5);
            tpEntry.Name = "tpEntry";
            tpEntry.Size = new Size(331, 252);
            tpEntry.TabIndex = 0;
            tpEntry.Text = "tabPage1";
            //
            // lblForViewList
            //
            lblForViewList.FlatStyle = FlatStyle.System;
            lblForViewList.Location =
                new Point(13, 16);
            lblForViewList.Name = "lblForViewList";
            lblForViewList.Size = new Size(307, 24);
            lblForViewList.TabIndex = 10;
            lblForViewList.Text =
                "Please select the network that contains the member(s) you want to give access to this folder:";
            lblForViewList.TextAlign = ContentAlignment.MiddleLeft;
            //
            // lvUsers
            //
            lvUsers.Columns.AddRange(
                new[] {chNetName});
            lvUsers.FullRowSelect = true;
            lvUsers.Location =
                new Point(13, 52);
            lvUsers.MultiSelect = false;
            lvUsers.Name = "lvUsers";
            lvUsers.Size = new Size(307, 180);
            lvUsers.TabIndex = 6;
            lvUsers.View = View.Details;
            lvUsers.ColumnClick +=
                (lvUsers_ColumnClick);
            lvUsers.SelectedIndexChanged +=
                (lvUsers_SelectedIndexChanged);
            //
            // chNetName
            //
            chNetName.Text = "Network";
            chNetName.Width = 302;
            //
            // btnClose
            //
            btnClose.FlatStyle = FlatStyle.System;
            btnClose.Location =
                new Point(346, 276);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(62, 20);
            btnClose.TabIndex = 12;
            btnClose.Text = "Close";
            btnClose.Click += (btnClose_Click);
            //
            // btnDone
            //
            btnDone.FlatStyle = FlatStyle.System;
            btnDone.Location =
                new Point(278, 276);
            btnDone.Name = "btnDone";
            btnDone.Size = new Size(62, 20);
            btnDone.TabIndex = 11;
            btnDone.Text = "OK";
            btnDone.Click += (btnDone_Click);
            //
            // RemoteSharing
            //
            AcceptButton = btnDone;
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(420, 306);
            Controls.Add(btnClose);
            Controls.Add(btnDone);
            Controls.Add(grpbRegistration);
            Icon = ((Icon) (resources.GetObject("$this.Icon")));
            KeyPreview = true;
            MaximizeBox = false;
            MaximumSize = new Size(428, 340);
            MinimizeBox = false;
            MinimumSize = new Size(428, 340);
            Name = "RemoteSharing";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Leaf networks";
            Load += (XBoxWMediaEditor_Load);
            Closed += (XBoxWMediaEditor_Closed);
            grpbRegistration.ResumeLayout(false);
            tcRegister.ResumeLayout(false);
            tpEntry.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// A new comparer built from the clicked column index replaces the previous sorter, and
        /// Sort reorders the rows by that column.
        /// </summary>
        private void lvUsers_ColumnClick(object sender,
            ColumnClickEventArgs e)
        {
            (lvUsers).ListViewItemSorter =
                new ListViewItemComparer(e.Column);
            (lvUsers).Sort();
        }

        /// <summary>
        /// Starts with OK disabled, because no row is selected when the form first appears.
        /// </summary>
        private void XBoxWMediaEditor_Load(object sender,
            EventArgs e)
        {
            EnableDoneButton();
        }

        private void XBoxWMediaEditor_Closed(object sender,
            EventArgs e)
        {
            // Disposing here means the instance cannot be shown again once it has closed.
            Dispose();
        }

        private void btnDone_Click(object sender,
            EventArgs e)
        {
            try
            {
                // MultiSelect is off, so one selected row or none are the only cases; with none,
                // OK only resets the button state.
                if (lvUsers.SelectedItems.Count == 1)
                {
                    var net =
                        (INetwork)
                            lvUsers.SelectedItems[0].Tag;
                    // The network object comes back from the row's Tag, which LoadList set to the
                    // INetwork for that row.
                    FShareEditor.Show(this, sharepath, ref net,
                        networks);
                }
                // Clearing the selection disables OK until the user picks a network again.
                lvUsers.SelectedItems.Clear();
                EnableDoneButton();
            }
            finally
            {
            }
        }

        private void btnClose_Click(object sender,
            EventArgs e)
        {
            Close();
        }

        private void lvUsers_SelectedIndexChanged(object sender,
            EventArgs e)
        {
            EnableDoneButton();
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

        //Проверка нажатий клавиш
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Character 27 is Escape; KeyPreview is on, so the form receives it even while the
            // list has focus.
            if (e.KeyChar == (Char) (27))
            {
                Close();
            }
        }

        private void PreCloseForm()
        {
        }

        private void LoadResources()
        {
            var image =
                ConfigurationManager.GetImage("DIALOG_IMAGE");
            // With no configured image the sidebar keeps its LimeGreen background; the label text
            // is always replaced by the configured string.
            if (image != null)
            {
                pboxSidebar.Image = image;
            }
            lblForViewList.Text =
                ConfigurationManager.GetString(
                    "REMOTE_SHARE_LABELE");
        }

        /// <summary>
        /// Keeps the OK button and the column caption in line with the selection. For example,
        /// selecting a row whose text is "Home" sets the header to "Network Home" and enables OK,
        /// while no selection restores "Network" and disables OK.
        /// </summary>
        private void EnableDoneButton()
        {
            if (lvUsers.SelectedItems.Count == 0)
            {
                chNetName.Text = "Network";
                btnDone.Enabled = false;
            }
            else
            {
                chNetName.Text =
                    String.Format("Network {0}",
                        lvUsers.SelectedItems[0].Text);
                btnDone.Enabled = true;
            }
        }

        private void LoadList(NetworkReadOnlyCollection networks)
        {
            this.networks = networks;
            lvUsers.Items.Clear();
            foreach (
                INetwork network in networks)
            {
                // The first column shows FullNetworkName; the Tag holds the network itself so
                // btnDone_Click can read it back without a lookup.
                var lstVwItem =
                    new ListViewItem(new[] {network.FullNetworkName})
                        {Tag = network};
                lvUsers.Items.AddRange(new[] {lstVwItem});
            }
        }

        /// <summary>
        /// State is the boxed IntPtr window handle from Show. When it is present it is wrapped in
        /// Win32Window and used as the dialog's owner; with null the dialog is shown without an
        /// explicit owner.
        /// </summary>
        private object ShowDialogHelper(object state)
        {
            if (null != state)
            {
                return
                    ShowDialog(new Win32Window((IntPtr) (state)));
            }
            else
            {
                return ShowDialog();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// </summary>
        /// <param name="hWnd">wrapped in API constructor.</param>
        public static void Show(IntPtr hWnd, string sharepath,
            NetReadOnlyCollection networks)
        {
            ConfigurationManager.ToConsole(
                "Path to folder: {0}", sharepath);
            // The path is set after the constructor has finished, so LoadList and LoadResources
            // never see it.
            var instance =
                new RemoteSharing(networks) {sharepath = sharepath};
            instance.Text =
                ConfigurationManager.GetString("DEFAULT_CAPTION");
            // A zero handle is sent as null so ShowDialogHelper takes the branch without an owner.
            if (IntPtr.Zero != hWnd)
            {
                LeafThreadPool.QueueUserWorkItem(
                    instance.ShowDialogHelper, hWnd);
            }
            else
            {
                LeafThreadPool.QueueUserWorkItem(
                    instance.ShowDialogHelper, null);
            }
        }

        #endregion
    }
}
