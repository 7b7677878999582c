/*
 * Runs a contact look-up dialog. The static Show fills a search contact from the given strings and
 * shows the form modally. On load the form switches to a progress page and queues RunLookUp on a
 * pool thread, which calls the contact service and hands the result list back to the form's thread
 * through Invoke. LookUpSuccessful then picks one of three hidden tab pages: a list of matches, a
 * none-found notice that offers another look-up, or an email entry page for email searches. The
 * field regPage records the current page and decides what the Select and Cancel buttons do, while
 * the chosen or typed contact goes back through the owner's OnLookup, whose answer sets the
 * DialogResult.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using utils.helpers;
using utils.controls;
using client.CalmeTrovc;
using Leaf.ThreadPool;

namespace client.ui
{
	/// <summary>
	/// Look up dialog showing the contacts found.
	/// </summary>
	public class LookupForm : System.Windows.Forms.Form
	{

		private System.Windows.Forms.ListView lookupList;
		private System.Windows.Forms.ColumnHeader chFirstName;
		private System.Windows.Forms.ColumnHeader chLastName;
		private System.Windows.Forms.ColumnHeader chUser;
        private System.Windows.Forms.ColumnHeader chEmail;
        private System.Windows.Forms.Button btnSelect;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.TabControl tbLookUp;
		private System.Windows.Forms.TabPage tpProgress;
		private System.Windows.Forms.TabPage tpSelect;

		/// <summary>
		/// Starts as Progress, so the close box, Esc and Cancel are refused until a look-up result
		/// arrives; btnSelect_Click also branches on it.
		/// </summary>
		private LookUpPage regPage =  LookUpPage.Progress;
		/// <summary>
		/// Decides which fields of lcontact are filled and which page an empty result leads to.
		/// </summary>
		private LookUpType lookupType = LookUpType.UserId;
		
		/// <summary>
		/// Search criteria sent to the service; ShowDialog fills only the field for the search kind
		/// and nulls the others.
		/// </summary>
		private client.CalmeTrovc.Contact lcontact = new client.CalmeTrovc.Contact();
	
		//all objects that need to be referenced in the delegate method should be member variables
		private System.Windows.Forms.Label lbText;
		private System.Windows.Forms.TabPage tpSEmail;
		private System.Windows.Forms.Label lblEmailMessage;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.Label lblExplain;
		private System.Windows.Forms.TextBox tbEmail;
		private System.Windows.Forms.ProgressBar prBar;
		private System.Windows.Forms.GroupBox grpBox;
		private System.Windows.Forms.ColumnHeader chUserSt;
		
		/// <summary>
		/// Set from the owner in ShowDialog, so the owner must implement ILookupContainer or the
		/// cast throws.
		/// </summary>
		private ILookupContainer lookUpCont = null; //to return results outside

		public LookupForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
		}
		
		/// <summary>
		/// This can run twice, once from PreCloseForm and once from the framework. Removing the
		/// handlers and clearing the list must therefore tolerate a repeat call. The finalizer runs
		/// it too, after the list's columns are gone, so the list is cleared only when disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            // Removing a handler that is no longer attached does nothing in C#, which is what lets
            // a second call pass without error.
            lookupList.SelectedIndexChanged -= new EventHandler(this.lookupList_SelectedIndexChanged);
			btnSelect.Click -= new EventHandler(this.btnSelect_Click);
			btnClose.Click -= new EventHandler(this.btnClose_Click);
			base.Load -= new EventHandler(this.LookupResults_Load);
			
			if (disposing)
				lookupList.Items.Clear();
			base.Dispose( disposing );
		}
		
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if (m.Msg == Win32API.WM_SYSCOMMAND)
			{
				// The system uses the low four bits of a WM_SYSCOMMAND wParam, so they are masked
				// off before comparing with SC_CLOSE.
				if (((int)m.WParam & 0xFFF0) == Win32API.SC_CLOSE)
				{
					// Close button, system menu close
					if (VrfyCancelButtonClick())
						return; // ignore close
				}
			}
			
			//catch the session end and the window close
			if (m.Msg == Win32API.WM_QUERYENDSESSION || m.Msg == Win32API.WM_ENDSESSION || m.Msg == Win32API.WM_CLOSE)
			{
				// Unregisters the form from the main form's list and disposes it before the
				// default handling runs.
				PreCloseForm();
			}
			
			// Normal processing otherwise.
			base.WndProc (ref m);
		}

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			// KeyPreview is set, so Esc reaches the form from any control and follows the same
			// rule as Cancel, including the block on the progress page.
			if (e.KeyChar == 27)//ESC key
			{
				btnClose_Click(this, e);
			}
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// The tab control sits at y -24, so its button strip lies above the client area and pages
		/// change only through UpdateTabPage setting SelectedTab. The zero-width chUserSt column
		/// keeps each contact's status hidden so btnSelect_Click can read it back.
		/// </summary>
		private void InitializeComponent()
		{
			this.lookupList = new System.Windows.Forms.ListView();
			this.chFirstName = new System.Windows.Forms.ColumnHeader();
			this.chLastName = new System.Windows.Forms.ColumnHeader();
			this.chUser = new System.Windows.Forms.ColumnHeader();
            this.chEmail = new System.Windows.Forms.ColumnHeader();
            this.btnSelect = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.prBar = new System.Windows.Forms.ProgressBar();
			this.lbText = new System.Windows.Forms.Label();
			this.tbLookUp = new System.Windows.Forms.TabControl();
			this.tpProgress = new System.Windows.Forms.TabPage();
			this.tpSelect = new System.Windows.Forms.TabPage();
			this.tpSEmail = new System.Windows.Forms.TabPage();
			this.lblExplain = new System.Windows.Forms.Label();
			this.lblEmail = new System.Windows.Forms.Label();
			this.lblEmailMessage = new System.Windows.Forms.Label();
			this.tbEmail = new System.Windows.Forms.TextBox();
			this.grpBox = new System.Windows.Forms.GroupBox();
			this.chUserSt = new System.Windows.Forms.ColumnHeader();
			this.tbLookUp.SuspendLayout();
			this.tpProgress.SuspendLayout();
			this.tpSelect.SuspendLayout();
			this.tpSEmail.SuspendLayout();
			this.SuspendLayout();
			// 
			// lookupList
			// 
			this.lookupList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.chFirstName,
																						 this.chLastName,
																						 this.chUser,
																						 this.chEmail,
																						 this.chUserSt});
			this.lookupList.FullRowSelect = true;
			this.lookupList.Location = new System.Drawing.Point(8, 8);
			this.lookupList.MultiSelect = false;
			this.lookupList.Name = "lookupList";
			this.lookupList.Size = new System.Drawing.Size(400, 120);
			this.lookupList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lookupList.TabIndex = 0;
			this.lookupList.View = System.Windows.Forms.View.Details;
			this.lookupList.SelectedIndexChanged += new System.EventHandler(this.lookupList_SelectedIndexChanged);
			// 
			// chFirstName
			// 
			this.chFirstName.Text = "First name";
			this.chFirstName.Width = 90;
			// 
			// chLastName
			// 
			this.chLastName.Text = "Last name";
			this.chLastName.Width = 90;
			// 
			// chUser
			// 
			this.chUser.Text = "User ID";
			this.chUser.Width = 90;
			// 
			// chEmail
			// 
			this.chEmail.Text = "Email Address";
			this.chEmail.Width = 126;
			// 
			// btnSelect
			// 
			this.btnSelect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSelect.Location = new System.Drawing.Point(272, 151);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size(62, 20);
			this.btnSelect.TabIndex = 1;
			this.btnSelect.Text = "Select";
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// btnClose
			// 
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(336, 151);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(62, 20);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "Cancel";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// prBar
			// 
			this.prBar.Location = new System.Drawing.Point(32, 72);
			this.prBar.Maximum = 8;
			this.prBar.Minimum = 1;
			this.prBar.Name = "prBar";
			this.prBar.Size = new System.Drawing.Size(352, 23);
			this.prBar.Step = 2;
			this.prBar.TabIndex = 3;
			this.prBar.Value = 1;
			// 
			// lbText
			// 
			this.lbText.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lbText.Location = new System.Drawing.Point(32, 16);
			this.lbText.Name = "lbText";
			this.lbText.Size = new System.Drawing.Size(352, 40);
			this.lbText.TabIndex = 4;
			this.lbText.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// tbLookUp
			// 
			this.tbLookUp.Appearance = System.Windows.Forms.TabAppearance.Buttons;
			this.tbLookUp.Controls.Add(this.tpProgress);
			this.tbLookUp.Controls.Add(this.tpSelect);
			this.tbLookUp.Controls.Add(this.tpSEmail);
			this.tbLookUp.Location = new System.Drawing.Point(0, -24);
			this.tbLookUp.Name = "tbLookUp";
			this.tbLookUp.SelectedIndex = 0;
			this.tbLookUp.Size = new System.Drawing.Size(424, 160);
			this.tbLookUp.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.tbLookUp.TabIndex = 5;
			// 
			// tpProgress
			// 
			this.tpProgress.Controls.Add(this.prBar);
			this.tpProgress.Controls.Add(this.lbText);
			this.tpProgress.Location = new System.Drawing.Point(4, 25);
			this.tpProgress.Name = "tpProgress";
			this.tpProgress.Size = new System.Drawing.Size(416, 131);
			this.tpProgress.TabIndex = 0;
			// 
			// tpSelect
			// 
			this.tpSelect.Controls.Add(this.lookupList);
			this.tpSelect.Location = new System.Drawing.Point(4, 25);
			this.tpSelect.Name = "tpSelect";
			this.tpSelect.Size = new System.Drawing.Size(416, 131);
			this.tpSelect.TabIndex = 1;
			// 
			// tpSEmail
			// 
			this.tpSEmail.Controls.Add(this.lblExplain);
			this.tpSEmail.Controls.Add(this.lblEmail);
			this.tpSEmail.Controls.Add(this.lblEmailMessage);
			this.tpSEmail.Controls.Add(this.tbEmail);
			this.tpSEmail.Location = new System.Drawing.Point(4, 25);
			this.tpSEmail.Name = "tpSEmail";
			this.tpSEmail.Size = new System.Drawing.Size(416, 131);
			this.tpSEmail.TabIndex = 2;
			// 
			// lblExplain
			// 
			this.lblExplain.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblExplain.Location = new System.Drawing.Point(64, 96);
			this.lblExplain.Name = "lblExplain";
			this.lblExplain.Size = new System.Drawing.Size(328, 16);
			this.lblExplain.TabIndex = 3;
			// 
			// lblEmail
			// 
			this.lblEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblEmail.Location = new System.Drawing.Point(24, 74);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(40, 16);
			this.lblEmail.TabIndex = 2;
			this.lblEmail.Text = "Email: ";
			// 
			// lblEmailMessage
			// 
			this.lblEmailMessage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblEmailMessage.Location = new System.Drawing.Point(24, 24);
			this.lblEmailMessage.Name = "lblEmailMessage";
			this.lblEmailMessage.Size = new System.Drawing.Size(368, 32);
			this.lblEmailMessage.TabIndex = 1;
			// 
			// tbEmail
			// 
			this.tbEmail.Location = new System.Drawing.Point(64, 72);
			this.tbEmail.Name = "tbEmail";
			this.tbEmail.Size = new System.Drawing.Size(328, 20);
			this.tbEmail.TabIndex = 0;
			this.tbEmail.Text = "";
			// 
			// grpBox
			// 
			this.grpBox.Location = new System.Drawing.Point(1, 134);
			this.grpBox.Name = "grpBox";
			this.grpBox.Size = new System.Drawing.Size(423, 4);
			this.grpBox.TabIndex = 6;
			this.grpBox.TabStop = false;
			// 
			// chUserSt
			// 
			this.chUserSt.Text = "";
			this.chUserSt.Width = 0;
			// 
			// LookupForm
			// 
			this.AcceptButton = this.btnSelect;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(424, 184);
			this.KeyPreview = true;
			this.Controls.Add(this.tbLookUp);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.grpBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LookupForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Look up results";
			this.Load += new System.EventHandler(this.LookupResults_Load);
			this.tbLookUp.ResumeLayout(false);
			this.tpProgress.ResumeLayout(false);
			this.tpSelect.ResumeLayout(false);
			this.tpSEmail.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		private void lookupList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lookupList.SelectedIndices.Count > 0)
			{
				SelectItem(lookupList.SelectedIndices[0], true);
				btnSelect.Enabled = true;
			}
			// A row keeps its highlight colour until an event arrives with nothing selected; then
			// every row is reset and Select is disabled, so Select is enabled only while a row is
			// chosen.
			if (lookupList.SelectedIndices.Count == 0)
			{
				for (int ii=0;ii<lookupList.Items.Count;ii++)
				{
					SelectItem(ii, false);
				}
				btnSelect.Enabled = false;
			}
		}

		private void SelectItem(int index, bool select)
		{
			// Only an empty list is guarded; otherwise index must be a valid row.
			if (lookupList.Items.Count==0) return;
			if (select)
			{
				lookupList.Items[index].BackColor = System.Drawing.SystemColors.Highlight;
			}
			else
				lookupList.Items[index].BackColor = System.Drawing.SystemColors.Window;
		}
		
		// private delegate to invoke a UI update
		private delegate void UIUpdateDelegate(object param);
		
		/// <summary>
		/// The progress page is shown before the look-up is queued, so closing is blocked from the
		/// moment the pool thread can report back.
		/// </summary>
		private void LookupResults_Load(object sender, System.EventArgs e)
		{
			// Registers with the owner's owner, which must implement IMainFormContainer;
			// PreCloseForm removes the entry again.
			if (base.Owner != null)
				((utils.controls.Helpers.IMainFormContainer) base.Owner.Owner).ActiveFormsList.Add( this );
			
			//show progress at start
			this.UpdateTabPage(LookUpPage.Progress); 
			//start looking up
			LeafThreadPool.QueueUserWorkItem(new WorkItemCallback(this.RunLookUp),null);
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			// While the progress page is shown the click is ignored and the dialog stays open.
			if (VrfyCancelButtonClick())
				return; // ignore cancelation

			//return result
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		private void btnSelect_Click(object sender, System.EventArgs e)
		{
			//return result
			if (regPage == LookUpPage.Select)
			{
				// Rebuilds the contact from the selected row's five sub-items in the order
				// LookUpSuccessful wrote them; a status written as "2" is parsed back to 2.
				client.CalmeTrovc.Contact nc = new client.CalmeTrovc.Contact();
					
				nc.fname = lookupList.SelectedItems[0].SubItems[0].Text;
				nc.lname = lookupList.SelectedItems[0].SubItems[1].Text;
				nc.username = lookupList.SelectedItems[0].SubItems[2].Text;
				nc.email = lookupList.SelectedItems[0].SubItems[3].Text;
				nc.userStatus = Convert.ToInt32(lookupList.SelectedItems[0].SubItems[4].Text);
				
				// The owner decides whether the contact is accepted: true gives OK and false gives
				// Cancel, and the form closes either way.
				if (lookUpCont.OnLookup(nc))//send contact back
					this.DialogResult = DialogResult.OK;
				else
					this.DialogResult = DialogResult.Cancel;
					
				this.Close();
				return;
			}
			
			// On the none-found page this button reads "Look up", and Retry tells the caller to
			// start another search.
			if (regPage == LookUpPage.None)
			{
				this.DialogResult = System.Windows.Forms.DialogResult.Retry;
				this.Close();
				return;
			}

			if (regPage == LookUpPage.Email)
			{
				//verify email string
				if (!ConfigurationManager.Constraint.VerifyEmail(tbEmail.Text))
				{
					// A bad address keeps the email page, which re-enables both buttons, and shows
					// a warning.
					this.UpdateTabPage(LookUpPage.Email);
					MessageForm.Show(this, ConfigurationManager.GetString("REGISTRATION_DLG_ERR_EMAIL_FORMAT", "Email" ),ConfigurationManager.GetString("MSGBOX_CAPTION_VALIDATE"),TypeIcon.WARNING);
					return;
				}
				
				// Both buttons are disabled while the owner handles the address, and the bar is
				// shown full because no search runs.
				this.UpdateTabPage(LookUpPage.Progress);
				this.UpdateProgressBar(true);

				//return result, just the email
				client.CalmeTrovc.Contact nc = new client.CalmeTrovc.Contact();
					
				nc.fname = string.Empty;
				nc.lname = string.Empty;
				nc.username = string.Empty;
				nc.email = tbEmail.Text;
				// Only the email is known here, so the status is set to 1.
				nc.userStatus = 1;
				
				// Unlike the list path, a refusal here returns Retry rather than Cancel.
				if (lookUpCont.OnLookup(nc))//send contact back
					this.DialogResult = DialogResult.OK;
				else
					this.DialogResult = DialogResult.Retry;
					
				this.Close();
			}
	    }
		
		//lookup
		private System.Windows.Forms.DialogResult ShowDialog(Form owner, string[] search, LookUpType ltp)
		{
			// Called only by the static Show. FLName needs search to hold at least two strings,
			// and the other kinds need one.
			this.lookUpCont = (ILookupContainer)owner;
						
			lookupType = ltp;
			
			// For any other LookUpType value no case matches, and lcontact keeps its constructed
			// fields.
			switch (ltp)
			{
				case LookUpType.UserId:
					lcontact.username = search[0];
					lcontact.fname = null;
					lcontact.lname = null;
					lcontact.email = null;
					break;
				case LookUpType.FLName:
					lcontact.username = null;
					lcontact.fname = search[0];
					lcontact.lname = search[1];
					lcontact.email = null;
					break;
				case LookUpType.Email:
					lcontact.username = null;
					lcontact.fname = null;
					lcontact.lname = null;
					lcontact.email = search[0];
					break;
			}
			
			return base.ShowDialog( owner );
		}
		
		//cancel from button parameters
		private bool VrfyCancelButtonClick()
		{
			// Only the progress page blocks cancelling.
			if (regPage == LookUpPage.Progress) 
				return true;//cannot cancel

			return false;
		}

		//free resourses
		private void PreCloseForm()
		{
			// Any exception from unregistering or disposing is swallowed, so window handling goes
			// on.
			try
			{
				if (base.Owner != null )
					((utils.controls.Helpers.IMainFormContainer) base.Owner.Owner).ActiveFormsList.Remove( this );
				
				this.Dispose(true);//Extremely important!!!!
			}
			catch {}
		}

		private void UpdateProgressBar(bool full)
		{
			// The look-up's pool thread moves the bar through the form's thread.
			if (InvokeRequired)
			{
				Invoke(new Action<bool>(UpdateProgressBar), full);
				return;
			}
			// With Minimum 1, Step 2 and Maximum 8, the two steps in RunLookUp move the bar from 1
			// to 3 and then to 5, and a full update sets it to 8.
			if (!full)
				this.prBar.PerformStep();
			else
				this.prBar.Value = this.prBar.Maximum;
				
			this.prBar.Update();
		}
		
		private void UpdateTabPage(LookUpPage newPage)
		{
			switch (newPage)
			{
				case LookUpPage.Progress:
					// The bar restarts at its minimum of 1 each time the progress page is entered.
					prBar.Value = 1;
					tbLookUp.SelectedTab = tpProgress;
					btnSelect.Enabled = false;
					btnClose.Enabled = false;
					lbText.Text = ConfigurationManager.GetString("STRING_HEADBAND_LOOKUP");
					break;
						
				case LookUpPage.Select:
					tbLookUp.SelectedTab = tpSelect;
					btnSelect.Enabled = false;
					btnSelect.Text = "Select";
					btnClose.Enabled = true;
					btnClose.Text = "Cancel";
					break;
					
				case LookUpPage.Email:
					tbLookUp.SelectedTab = tpSEmail;
					btnSelect.Enabled = true;
					btnSelect.Text = "Add";
					btnClose.Enabled = true;
					btnClose.Text = "Cancel";
					lblEmailMessage.Text = ConfigurationManager.GetString("STRING_NONE_LOOKUP_EMAIL",lcontact.email);
					lblExplain.Text = ConfigurationManager.GetString("STRING_EXPLAININPUT_LOOKUP");
					tbEmail.Text = lcontact.email;
					tbEmail.Focus();
					break;

				// Reuses the progress page with the bar hidden to show the none-found text; for an
				// Email search this text is not set.
				case LookUpPage.None:
					tbLookUp.SelectedTab = tpProgress;
					btnSelect.Enabled = true;
					btnSelect.Text = "Look up";
					btnClose.Enabled = true;
					btnClose.Text = "Cancel";
					prBar.Visible = false;
					if (this.lookupType == LookUpType.UserId)
						lbText.Text = ConfigurationManager.GetString("STRING_NONE_LOOKUP_USER",lcontact.username);
					else
						if (this.lookupType == LookUpType.FLName)
							lbText.Text = ConfigurationManager.GetString("STRING_NONE_LOOKUP_USER",lcontact.fname +" "+lcontact.lname);
					break;

				default:
					// regPage is assigned only after a valid case, so an unknown page leaves the
					// state unchanged.
					throw new IndexOutOfRangeException("Invalid registration page state");
			}
			this.regPage = newPage;
		}

		private void SelectFirstItem()
		{
			// The list sorts ascending by first name, so item 0 is the alphabetically first match.
			// Selecting it raises SelectedIndexChanged, which highlights the row and enables
			// Select.
			if (lookupList.Items.Count > 0)
				lookupList.Items[0].Selected = true;
			this.lookupList.Refresh();
		}
		
		#region Methods to show form and do asynchronous updates
		private void ShowMessageWindow(Object param)
		{
			ConnectionErrorForm.Show( this, ConfigurationManager.GetString("WEB_CONNECTION_ERROR"), null, ConfigurationManager.GetString("CONNECTION_ERROR_CAPTION"), TypeIcon.WARNING );	
		}
	
		//start searching at web service
		private object RunLookUp(Object state)
		{
			// Stays empty if the service call throws, so a failure ends on the none-found or email
			// page like an empty result.
			ArrayList lstht = new ArrayList();
			
			try
			{
				this.UpdateProgressBar(false);
				
				//check if local p2p node has been initialized
				LeafClientApp.Locker.P2PLocker.Check();
					
				// This runs on a pool thread. Every control update goes through Invoke.
				lstht.AddRange(LeafClientApp.CalmeTroService.lookupContacts(lcontact));
				
				this.UpdateProgressBar(false);
			}
			catch (Exception)
			{
				// On any failure the bar is filled and the connection error is shown on the form's
				// thread before the empty list is handed on.
				this.UpdateProgressBar(true);
				UIUpdateDelegate sw = new UIUpdateDelegate(this.ShowMessageWindow);
				base.Invoke( sw, new object[] { null } ); 
			}	
			
			// Runs whether or not the call succeeded, and Invoke blocks this pool thread until
			// LookUpSuccessful finishes on the form's thread.
			OnStopLookUp(lstht);
			
			return null;
		}
	
		//show the contacts found
		private void LookUpSuccessful(Object param)
		{
			this.UpdateProgressBar(true);
			
			//update list
			if (param is ArrayList)
			{
				foreach (Contact c in (ArrayList)param)
				{
					// The signed-in user's own entry is left out of the list.
					if (c.username == ConfigurationManager.UserSettings.Name)
						continue;
       
					string[] subItems = new string[]{
						c.fname, 
						c.lname,
						c.username, 
						c.email, 
						c.userStatus.ToString()};//must always add 
					ListViewItem newitem = new ListViewItem(subItems, -1);
					
					lookupList.Items.AddRange(new ListViewItem[] {newitem});
				}
				
				((ArrayList)param).Clear();
			}
			
			//select first item
			if (lookupList.Items.Count > 0)
			{
				// Any match switches to the list page. With none, UserId and FLName searches go to
				// the none-found page, and Email searches go to the email page below.
				this.UpdateTabPage(LookUpPage.Select);
				this.SelectFirstItem(); 
			}
			else
				if (lookupList.Items.Count==0)
			{
				if (this.lookupType == LookUpType.UserId || this.lookupType == LookUpType.FLName)//user id or first/last name does 
				{
					//show that the user doesn't exist, normal
					UpdateTabPage(LookUpPage.None);
				}
			}
				
			if (lookupList.Items.Count == 0)
			{
				if (this.lookupType == LookUpType.Email)//email, show input dialog 
				{
					//go to edit email form
					UpdateTabPage(LookUpPage.Email);
				}
			}
		}
		
		private void OnStopLookUp(Object param)
		{
			UIUpdateDelegate sw = new UIUpdateDelegate(this.LookUpSuccessful);
			
			base.Invoke( sw, new object[] { param } );    		
		}
		#endregion
	
		/// <summary>
		/// Show the look up form, on loading, it launches the look up
		/// </summary>
		public static System.Windows.Forms.DialogResult Show(Form owner, string[] search, LookUpType ltp)
		{	
			//create form
			LookupForm loginResults = new LookupForm();
			
			// The result is whatever DialogResult the button handlers set before the form closed.
			return loginResults.ShowDialog(owner, search, ltp);
		}
	}
}
