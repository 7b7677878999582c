/*
 * Presents a modal invitation dialog that lists contacts and offers Accept and Decline; because
 * the constructor is private, forms are created only through the static Show method. Show sizes
 * the message to the caller's text, replaces the caption, fills the list view from a
 * ContactCollection and runs the form modally against a parent. While open, the form registers
 * itself in its owner's ActiveFormsList on Load. PreCloseForm removes it again and runs both from
 * WndProc on close or session-end messages and from the Closed handler. The Closed handler also
 * disposes the form, so a form cannot be shown twice.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using DataModelBase.Beans;
using DataModelBase.Beans.Colections;
using utils.helpers;
using utils.controls.Helpers;

namespace client.ui.msgwindow
{
    /// <summary>
    /// Summary description for InviteForm.
    /// </summary>
    public class InviteForm : Form
    {
        #region Private Definitions

        /// <summary>
        /// These two values size the message text box; the 42 px height is the limit that NewSize
        /// compares the estimated text height against.
        /// </summary>
        private const int maxHeightWindow = 42;
        private const int maxWidthWindow = 290;
        private System.Windows.Forms.Button btnDecline;
        private System.Windows.Forms.ColumnHeader clmnEmail;
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.ListView lvMember;
        private System.Windows.Forms.ColumnHeader clmnUserName;
        private System.Windows.Forms.TextBox lblMessage;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        private InviteForm()
        {

            InitializeComponent();
            LoadResources();

        }

        #endregion

        #region Destructor

        /// <summary>
        /// Detaches the handlers wired in InitializeComponent, then disposes the designer container
        /// if one exists; this also runs from InviteForm_Closed.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            Load			-= new EventHandler( InviteForm_Load );
            btnDecline.Click-= new EventHandler( btn_Click );
            btnAccept.Click -= new EventHandler( btn_Click );
            lvMember.ColumnClick -= new ColumnClickEventHandler( lvMember_ColumnClick );
            Closed			-= new EventHandler( InviteForm_Closed );

            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }

            base.Dispose( disposing );
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// catch before system events e.g. WM_QUERYENDSESSION
        /// </summary>
        /// <param name="m">event message</param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Close and session-end messages take the form out of the owner's active list before
            // the base window procedure handles them.
            switch (m.Msg)
            {
                case	Win32API.WM_QUERYENDSESSION:
                case	Win32API.WM_ENDSESSION:
                case	Win32API.WM_CLOSE:
                    PreCloseForm();
                    break;
                default:
                    break;
            }
            base.WndProc (ref m);
        }

        protected override void OnKeyPress(KeyPressEventArgs e) 
        {
            // Close Window on Esc
            if (e.KeyChar == 27)
                this.Close();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
            this.btnDecline = new System.Windows.Forms.Button();
            this.clmnEmail = new System.Windows.Forms.ColumnHeader();
            this.btnAccept = new System.Windows.Forms.Button();
            this.lvMember = new System.Windows.Forms.ListView();
            this.clmnUserName = new System.Windows.Forms.ColumnHeader();
            this.lblMessage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnDecline
            // 
            this.btnDecline.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnDecline.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDecline.Location = new System.Drawing.Point(168, 168);
            this.btnDecline.Name = "btnDecline";
            this.btnDecline.Size = new System.Drawing.Size(62, 20);
            this.btnDecline.TabIndex = 23;
            this.btnDecline.Text = "Decline";
            this.btnDecline.Click += new System.EventHandler(this.btn_Click);
            // 
            // clmnEmail
            // 
            this.clmnEmail.Text = "Email address";
            this.clmnEmail.Width = 146;
            // 
            // btnAccept
            // 
            this.btnAccept.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnAccept.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAccept.Location = new System.Drawing.Point(232, 168);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(62, 20);
            this.btnAccept.TabIndex = 22;
            this.btnAccept.Text = "Accept";
            this.btnAccept.Click += new System.EventHandler(this.btn_Click);
            // 
            // lvMember
            // 
            this.lvMember.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmnUserName,
            this.clmnEmail});
            this.lvMember.FullRowSelect = true;
            this.lvMember.Location = new System.Drawing.Point(1, 48);
            this.lvMember.Name = "lvMember";
            this.lvMember.Size = new System.Drawing.Size(296, 112);
            this.lvMember.TabIndex = 24;
            this.lvMember.View = System.Windows.Forms.View.Details;
            this.lvMember.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvMember_ColumnClick);
            // 
            // clmnUserName
            // 
            this.clmnUserName.Text = "Name";
            this.clmnUserName.Width = 146;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = false;
            this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblMessage.Location = new System.Drawing.Point(6, 1);
            this.lblMessage.Multiline = true;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.ReadOnly = true;
            this.lblMessage.Size = new System.Drawing.Size(maxWidthWindow, maxHeightWindow);
            this.lblMessage.TabIndex = 25;
            this.lblMessage.Text = "";
            // 
            // InviteForm
            // 
            this.AcceptButton = this.btnAccept;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(298, 194);
            this.KeyPreview = true;
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnDecline);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.lvMember);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "InviteForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.InviteForm_Load);
            this.Closed += new System.EventHandler(this.InviteForm_Closed);
            this.ResumeLayout(false);

        }

        #endregion

        #region Private methods
        private void PreCloseForm() 
        {
            // Any exception, including a failed cast when the owner does not implement
            // IMainFormContainer, is swallowed, so closing never fails at this step.
            try 
            {
                // remove active forms reference on close
                if (this.Owner!=null)
                    ((IMainFormContainer) this.Owner).ActiveFormsList.Remove( this );
            } 
            catch 
            {
            }

		}

		/// <summary>
		/// loads runtime resources from configuration file
		/// </summary>
		private void LoadResources() 
		{
            // Sets the default caption, which Show replaces when it receives a non-empty caption.
            this.Text = ConfigurationManager.GetString( "DEFAULT_CAPTION" );
			// Window icon
			Icon icon = ConfigurationManager.GetIconNewSize("WINDOW_ICON",16,16);
			if( icon!=null) Icon = icon;
		}

        /// <summary>
        /// Adds one row per contact, except the current user, matched by UserID against the
        /// configured user name. Joined contacts (Status 1, InviteStatus 0) show their full name
        /// plainly. Contacts not yet joined (Status 0, InviteStatus 0) show their name in red with
        /// a note. Email invitees (InviteStatus 1, any Status) show a fixed label in purple.
        /// Contacts that match none of these cases get no row.
        /// </summary>
        private void AddItemToListView(ContactCollection contacts)
        {

            foreach (IContact contact in contacts)
            {
                if (contact.Status == 1 && contact.UserID != ConfigurationManager.UserSettings.Name && contact.InviteStatus==0)
                {
                    System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(
                        new string[] {String.Format("{0} {1}",contact.FirstName,contact.LastName),
                                         contact.Email});
                    lvMember.Items.AddRange(new System.Windows.Forms.ListViewItem[] { item });
                }
                else if (contact.Status == 0 && contact.UserID != ConfigurationManager.UserSettings.Name && contact.InviteStatus==0)
                {
                    System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(
                        new string[] {String.Format("{0} {1} (not joined)",contact.FirstName,contact.LastName),
                                         contact.Email},-1,Color.Red,Color.Transparent,lvMember.Font);
                    lvMember.Items.AddRange(new System.Windows.Forms.ListViewItem[] { item });
                }
                else if (contact.UserID != ConfigurationManager.UserSettings.Name && contact.InviteStatus == 1)
                {
                    System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(
                        new string[] {"Invited by email",
                                         contact.Email},-1,Color.Purple,Color.Transparent,lvMember.Font);
                    lvMember.Items.AddRange(new System.Windows.Forms.ListViewItem[] { item });
                }
            }

        }
        /// <summary>
        /// Uses the same line estimate as the about dialog: each newline-separated segment counts
        /// as one line, and a segment wider than the box counts as the ceiling of its width over
        /// the box width, so 600 px over a 290 px box counts as 3 lines.
        /// </summary>
        private void ResizeTextControl(string text)
        {

            string[] strs = GetSubString(text);

            System.Drawing.Graphics graphics = lblMessage.CreateGraphics();
            System.Drawing.Size size = new Size(0, 0); ;
            int intHeightRichTextBox = strs.Length;
            ArrayList list = new System.Collections.ArrayList();

            foreach (string str in strs)
            {
                int intWidthString = Convert.ToInt32(
                    graphics.MeasureString(str, lblMessage.Font).Width);

                if (lblMessage.Width < intWidthString)
                {
                    list.Add(intWidthString);
                }
            }

            int tmp = 0;
            foreach (int i in list)
            {
                double Num = (Convert.ToDouble(i) / Convert.ToDouble(lblMessage.Width));

                // Rounding by Convert.ToInt32 together with this comparison gives the ceiling for
                // any fractional ratio, e.g. 2.07 rounds to 2 and becomes 3.
                if (Num > Convert.ToDouble(Convert.ToInt32(Num)))
                {
                    tmp += Convert.ToInt32(Num) + 1;
                }
                else
                {
                    tmp += Convert.ToInt32(Num);
                }
            }
            intHeightRichTextBox = intHeightRichTextBox - list.Count;
            intHeightRichTextBox = intHeightRichTextBox + tmp;
            size.Height = intHeightRichTextBox * Convert.ToInt32(graphics.MeasureString("a", lblMessage.Font).Height);
            size.Width = lblMessage.Width;
            graphics.Dispose();
            ArrayClear(strs);
            NewSize(size);

        }
        /// <summary>
        /// Restores the designer client size, so the form never grows; a long message only gets a
        /// vertical scroll bar, for example when four lines at a 13 px line height need 52 px,
        /// above the 42 px box.
        /// </summary>
        private void NewSize(Size newSize)
        {

            base.SuspendLayout();
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(298, 194);
            if (lblMessage.Height < newSize.Height)
            {
                lblMessage.ScrollBars = ScrollBars.Vertical;
            }
            base.ResumeLayout(false);

        }

        private string[] GetSubString(string text)
        {
            char[] charNL = "\n".ToCharArray();
            return text.Split(charNL);
        }
        private void ArrayClear(string[] Text)
        {
            for (int i = 0; Text.Length > i; i++)
            {
                Text[i] = null;
            }
            Text = null;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// sort by diffrent columns ascending or descending
        /// </summary>
        /// <param name="sender">source ctrl</param>
        /// <param name="e">columns eventargs</param>
        private void lvMember_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            // Create an instance of a ListView column sorter and assign it 
            // to the ListView.
            lvMember.ListViewItemSorter = new ListViewItemComparer(e.Column);
            // Call the sort method to manually sort.
            lvMember.Sort();
        }

        /// <summary>
        /// Registers with the owner here; PreCloseForm undoes this when the form closes.
        /// </summary>
        private void InviteForm_Load(object sender, System.EventArgs e)
        {
            // add to owner forms
            if (this.Owner!=null)
                ((IMainFormContainer) this.Owner).ActiveFormsList.Add( this );
        }

        private void btn_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// After this Dispose the form cannot be shown again; Show only uses the value that
        /// ShowDialog returns.
        /// </summary>
        private void InviteForm_Closed(object sender, EventArgs e)
        {
            // Mono closes a modal form without a WM_CLOSE through WndProc, so the form leaves the
            // active list here as well.
            PreCloseForm();
            // dispose for removing unmanaged objects
            Dispose();
        }


		#endregion

        public static DialogResult Show(Form parent, 
            string text, 
            string caption, 
            ContactCollection contacts)
        {
            InviteForm frm = new InviteForm();

            // A null or empty text leaves the message box empty and skips the size estimate.
            if (text!=null && text!=string.Empty)
            {
                frm.ResizeTextControl(text);
                frm.lblMessage.Text=text;
            }
            if (caption!=string.Empty)
                frm.Text=caption;

            // The list is emptied before filling, so only rows from this call's contacts appear.
            frm.lvMember.Items.Clear();
            frm.AddItemToListView(contacts);


            DialogResult result=DialogResult.None;


            // Without a parent, the form is disposed without being shown and DialogResult.None is
            // returned.
            if (parent!=null) 
            {
                // if parent window is hidden then set dialog to center of screen 
                // else to center of parent window
                if (!parent.Visible)
                    frm.StartPosition=FormStartPosition.CenterScreen;
                else
                    frm.StartPosition=FormStartPosition.CenterParent;

                // Accept and Decline return Yes and No through their DialogResult settings;
                // closing with Esc returns Cancel, as WinForms does for a modal form closed
                // without a result.
                result=frm.ShowDialog(parent);
                parent.Activate();
            }
            else
                frm.Dispose();

			return result;
        }
    }
}
