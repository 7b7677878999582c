/*
 * Shows a modal login dialog that collects a user ID, password and two preference checkboxes, then
 * reports them back through an ILoginManager. The static Show creates a fresh form, and the
 * private ShowDialog overload fills the user list and checkboxes before opening it modally.
 * Picking a saved user fills in the password from the table passed in. Only an OK close, which
 * needs a non-empty user ID, sends the settings to the manager from the Closed handler, which then
 * disposes the form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using utils.helpers;
using utils.controls;
using System.Drawing;
using System.ComponentModel;
using System.Collections;

namespace client.ui
{
	/// <summary>
	/// Summary description for LoginForm.
	/// </summary>
	public class LoginForm : Form, ILoginManager
	{
		private ComboBox cbUserName;
		private TextBox tbPassword;
		private Label lblUserName;
		private Label lblPassword;
		private Label lblHeading;
		private CheckBox chkAutoLogin;
		private CheckBox chkRememberID;
		private Button btnConnect;
		private LinkLabel lnklblNewUser;
		private PictureBox pctHeading;
		private LinkLabel lnklblForgotPass;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		
		/// <summary>
		/// Private copy of the user-to-password table passed to Show, used to fill in the password
		/// when a saved user is picked.
		/// </summary>
		private Hashtable UserMap = new Hashtable();
		private string lastUser = string.Empty;
		private string password = string.Empty;
		private bool autoLogin = false;
		private bool rememberID = false;

		/// <summary>
		/// Stays null until the private ShowDialog sets it, so the Closed handler depends on the
		/// form being opened through Show.
		/// </summary>
		private ILoginManager loginManager = null;

		public LoginForm()
		{
			InitializeComponent();
			LoadResources();

			// Defaults to Cancel so that closing by Escape or the title bar reports Cancel, and
			// only btnConnect_Click sets OK.
			this.DialogResult = DialogResult.Cancel;			

		}		

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Character 27 is Escape; KeyPreview is set in InitializeComponent so the form sees
			// the key before the focused control.
			if(e.KeyChar == 27)
			{
				this.Close();
			}
		}

		/// <summary>
		/// Detaches every handler wired in InitializeComponent and clears the user table;
		/// LoginForm_Closed calls this after reporting the result.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// cleanup the handlers
			cbUserName.SelectedIndexChanged -= new EventHandler(cbUserName_SelectedIndexChanged);
			this.btnConnect.Click -= new EventHandler(btnConnect_Click);
			this.lnklblNewUser.LinkClicked -= new LinkLabelLinkClickedEventHandler(lnklblNewUser_LinkClicked);
			this.lnklblForgotPass.LinkClicked -= new LinkLabelLinkClickedEventHandler(lnklblNewUser_LinkClicked);
			this.Load -= new EventHandler(LoginForm_Load);
			this.lnklblForgotPass.MouseMove -= new MouseEventHandler(this.lnklblNewUser_MouseMove);
			this.lnklblForgotPass.MouseLeave -= new EventHandler(this.lnklblNewUser_MouseLeave);
			this.lnklblNewUser.MouseMove -= new MouseEventHandler(this.lnklblNewUser_MouseMove);
			this.lnklblNewUser.MouseLeave -= new EventHandler(this.lnklblNewUser_MouseLeave);
			this.Closed -= new EventHandler(LoginForm_Closed);

			// empty the map
			UserMap.Clear();
			if( disposing )
				cbUserName.Items.Clear();
			
			// call base's Dispose()
			if( disposing && (components != null) ) 
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblUserName = new System.Windows.Forms.Label();
			this.cbUserName = new System.Windows.Forms.ComboBox();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.chkAutoLogin = new System.Windows.Forms.CheckBox();
			this.btnConnect = new System.Windows.Forms.Button();
			this.lnklblNewUser = new System.Windows.Forms.LinkLabel();
			this.pctHeading = new System.Windows.Forms.PictureBox();
			this.lblHeading = new System.Windows.Forms.Label();
			this.chkRememberID = new System.Windows.Forms.CheckBox();
			this.lnklblForgotPass = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// lblUserName
			// 
			this.lblUserName.BackColor = System.Drawing.SystemColors.Control;
			this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.lblUserName.Location = new System.Drawing.Point(8, 60);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(56, 14);
			this.lblUserName.TabIndex = 35;
			this.lblUserName.Text = "User ID:";
			this.lblUserName.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbUserName
			// 
			this.cbUserName.Location = new System.Drawing.Point(72, 56);
			this.cbUserName.Name = "cbUserName";
			this.cbUserName.Size = new System.Drawing.Size(173, 21);
			this.cbUserName.TabIndex = 36;
			this.cbUserName.SelectedIndexChanged += new EventHandler(this.cbUserName_SelectedIndexChanged);
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(72, 84);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(173, 20);
			this.tbPassword.TabIndex = 37;
			this.tbPassword.Text = "";
			// 
			// lblPassword
			// 
			this.lblPassword.BackColor = System.Drawing.SystemColors.Control;
			this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.lblPassword.Location = new System.Drawing.Point(8, 87);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(56, 16);
			this.lblPassword.TabIndex = 34;
			this.lblPassword.Text = "Password:";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// chkAutoLogin
			// 
			this.chkAutoLogin.BackColor = System.Drawing.SystemColors.Control;
			this.chkAutoLogin.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.chkAutoLogin.Location = new System.Drawing.Point(72, 131);
			this.chkAutoLogin.Name = "chkAutoLogin";
			this.chkAutoLogin.Size = new System.Drawing.Size(173, 21);
			this.chkAutoLogin.TabIndex = 39;
			this.chkAutoLogin.Text = "Log me in automatically";
			// 
			// btnConnect
			// 
			this.btnConnect.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnConnect.Location = new System.Drawing.Point(76, 160);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(106, 23);
			this.btnConnect.TabIndex = 40;
			this.btnConnect.Text = "Get Connected";
			this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
			// 
			// lnklblNewUser
			// 
			this.lnklblNewUser.BackColor = System.Drawing.Color.Transparent;
			this.lnklblNewUser.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.lnklblNewUser.Location = new System.Drawing.Point(8, 192);
			this.lnklblNewUser.Name = "lnklblNewUser";
			this.lnklblNewUser.Size = new System.Drawing.Size(104, 16);
			this.lnklblNewUser.TabIndex = 41;
			this.lnklblNewUser.TabStop = true;
			this.lnklblNewUser.Text = "Get a new account";
			this.lnklblNewUser.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.lnklblNewUser.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
			this.lnklblNewUser.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnklblNewUser_LinkClicked);
			this.lnklblNewUser.MouseMove += new MouseEventHandler(this.lnklblNewUser_MouseMove);
			this.lnklblNewUser.MouseLeave += new EventHandler(this.lnklblNewUser_MouseLeave);
			// 
			// pctHeading
			// 
			this.pctHeading.BackColor = System.Drawing.Color.Transparent;
			this.pctHeading.Location = new System.Drawing.Point(8, 8);
			this.pctHeading.Name = "pctHeading";
			this.pctHeading.Size = new System.Drawing.Size(36, 36);
			this.pctHeading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pctHeading.TabIndex = 41;
			this.pctHeading.TabStop = false;
			// 
			// lblHeading
			// 
			this.lblHeading.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.lblHeading.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.lblHeading.Location = new System.Drawing.Point(56, 19);
			this.lblHeading.Name = "lblHeading";
			this.lblHeading.Size = new System.Drawing.Size(200, 16);
			this.lblHeading.TabIndex = 43;
			this.lblHeading.Text = "Log in to Fabrikam";
			this.lblHeading.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// chkRememberID
			// 
			this.chkRememberID.BackColor = System.Drawing.SystemColors.Control;
			this.chkRememberID.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.chkRememberID.Location = new System.Drawing.Point(72, 111);
			this.chkRememberID.Name = "chkRememberID";
			this.chkRememberID.Size = new System.Drawing.Size(184, 21);
			this.chkRememberID.TabIndex = 38;
			this.chkRememberID.Text = "Remember my ID && password";
			// 
			// lnklblForgotPass
			// 
			this.lnklblForgotPass.BackColor = System.Drawing.Color.Transparent;
			this.lnklblForgotPass.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.lnklblForgotPass.Location = new System.Drawing.Point(8, 211);
			this.lnklblForgotPass.Name = "lnklblForgotPass";
			this.lnklblForgotPass.Size = new System.Drawing.Size(96, 16);
			this.lnklblForgotPass.TabIndex = 42;
			this.lnklblForgotPass.TabStop = true;
			this.lnklblForgotPass.Text = "Forgot password";
			this.lnklblForgotPass.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.lnklblForgotPass.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
			this.lnklblForgotPass.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnklblNewUser_LinkClicked);
			this.lnklblForgotPass.MouseMove += new MouseEventHandler(this.lnklblNewUser_MouseMove);
			this.lnklblForgotPass.MouseLeave += new EventHandler(this.lnklblNewUser_MouseLeave);
			// 
			// LoginForm
			// 
			this.AcceptButton = this.btnConnect;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(258, 238);
			this.Controls.Add(this.lnklblForgotPass);
			this.Controls.Add(this.chkRememberID);
			this.Controls.Add(this.lblHeading);
			this.Controls.Add(this.pctHeading);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.cbUserName);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.chkAutoLogin);
			this.Controls.Add(this.btnConnect);
			this.Controls.Add(this.lnklblNewUser);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LoginForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Login to Fabrikam";
			this.Load += new EventHandler(this.LoginForm_Load);
			this.Closed += new EventHandler(this.LoginForm_Closed);
			this.ResumeLayout(false);
		}
		#endregion

		#region delegates
		/// <summary>
		/// Fires when the mouse leaves the link area. This is used to simulate the
		/// hot cursor effect
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lnklblNewUser_MouseLeave(object sender, EventArgs e)
		{
			// Setting LinkVisited back to false restores the normal link color when the pointer
			// leaves.
			LinkLabel lnk = (LinkLabel)sender;

			lnk.LinkVisited = false;
		}

		/// <summary>
		/// Fires when the mouse moves in the link area. This is used to simulate the
		/// hot cursor effect
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lnklblNewUser_MouseMove(object sender, MouseEventArgs e)
		{
			LinkLabel lnk = (LinkLabel)sender;

			// Shows the link in its VisitedLinkColor while hovered, giving a hover color.
			lnk.LinkVisited = true;
		}

		private void btnConnect_Click(object sender, EventArgs e)
		{
			// Only the user ID is checked; an empty password is accepted.
			if(ValidateInput(cbUserName.Text, "User Name") == true)
			{
				this.DialogResult = DialogResult.OK;

				this.Close();
			}
		}

		private void lnklblNewUser_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Both link labels share this handler, so it branches on the control's Name; renaming
			// either control in the designer would silently break its action.
			if(((LinkLabel)sender).Name == "lnklblNewUser")
			{
				// Passes this form as the ILoginManager so the registration form can push a new
				// user ID back through OnChangeSettings.
				RegistrationForm.Show(this, this);
			}
			if(((LinkLabel)sender).Name == "lnklblForgotPass")
			{
				StartProcess();
			}
		}
		private void cbUserName_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.lastUser = cbUserName.Text;
			// Looks the password up by the selected name; a name with no entry in the table gives
			// null from the Hashtable.
			this.password = tbPassword.Text = (string)UserMap[lastUser];
		}

		private void LoginForm_Load(object sender, System.EventArgs e)
		{
			cbUserName.Focus();
		}

		private void LoginForm_Closed(object sender, EventArgs e)
		{
			if(this.DialogResult == DialogResult.OK)
			{
				// The text boxes are read rather than the cached fields, so a user ID typed by
				// hand is reported as well.
				loginManager.OnChangeSettings(this.cbUserName.Text, this.tbPassword.Text,
					chkAutoLogin.Checked, chkRememberID.Checked);
			}

			// The form disposes itself here, so it must not be reused after it closes.
			this.Dispose(true);
		}
		#endregion
		
		#region private methods
		/// <summary>
		/// Run the process for forgot password
		/// </summary>
		private void StartProcess()
		{
			// Opens whatever target is configured under LINK_FORGOT_PASSWORD with the system's
			// default handler.
			Process.Start(ConfigurationManager.GetString("LINK_FORGOT_PASSWORD"));
		}
		#endregion

		#region private helpers
		/// <summary>
		/// Update the Combo Box with items from
		/// the userName hash (passed to ShowDialog as argument)
		/// </summary>
		/// <param name="usermap">A Hashtable with user information</param>
		private void UpdateComboBox(Hashtable usermap)
		{
			foreach(DictionaryEntry de in usermap)
			{
				cbUserName.Items.Add(de.Key);
				// Hashtable.Add throws on a duplicate key, so this relies on the form being new
				// for each Show and the table starting empty.
				UserMap.Add(de.Key, de.Value);
			}
		}

		/// <summary>
		/// Validate the input e.g. check for an empty user ID.
		/// </summary>
		/// <returns>true when valid, false otherwise</returns>
		private bool ValidateInput(string validateText, string nameField)
		{
			if(StringUtils.IsEmpty(validateText) == true)
			{
				MessageForm.Show(this,
					ConfigurationManager.GetString("ERR_TB_ID_OR_PASSWORD"),
					ConfigurationManager.GetString("CAPTION_TB_ID_OR_PASSWORD"),
					TypeIcon.WARNING);
				// Moves focus back to the user ID box so the user can correct it right away.
				cbUserName.Focus();
				return false;
			}
			return true;
		}
		/// <summary>
		/// Load All Resources
		/// </summary>
		private void LoadResources()
		{
			Bitmap bmp = ConfigurationManager.GetImage("LOGIN_DIALOG_IMAGE");
			// If no image is configured, the heading picture stays empty.
			if(bmp != null)
				this.pctHeading.Image = bmp;
		}
		#endregion

		#region public methods
		private DialogResult ShowDialog(Form owner,
			ILoginManager loginManager,
			Hashtable usermap,
			string lastUser,
			bool autoLogin,
			bool rememberID
			)
		{
			// update the combo box
			UpdateComboBox(usermap);
			cbUserName.Text = this.lastUser = lastUser;
			chkAutoLogin.Checked = this.autoLogin = autoLogin;
			this.rememberID = rememberID;

			this.loginManager = loginManager;

			// check for rememberID
			if(lastUser != string.Empty && rememberID != false)
			{
                this.chkRememberID.Checked = true;
            }
			else
			{
                this.chkRememberID.Checked = false;
				// Auto-login is cleared together with remember-ID, so it cannot stay on without a
				// remembered user.
				this.chkAutoLogin.Checked = false;
			}
				

			// display the form
			return ShowDialog(owner);
		}
		/// <summary>
		/// Static show dialog. Creates a new instance of the LoginForm class
		/// and show it in modal state. 
		/// </summary>
		/// <param name="owner">The form to serve as owner for the dialog</param>
		/// <param name="loginManager">The manager to inform of user actions</param>
		/// <returns></returns>
        public static DialogResult Show(Form owner,
			ILoginManager loginManager,
			Hashtable usermap,
			string lastUser,
			bool autoLogin,
			bool rememberID)
		{
			// Each call builds a new form, since a closed form has already disposed itself.
			LoginForm dlg = new LoginForm();
			return dlg.ShowDialog(owner, loginManager, usermap, lastUser, autoLogin, rememberID);
		}

		public void OnChangeSettings(bool rememberId)
		{
			//Do nothing since the preferences is in the Login Manager and does not
			//need to be passed back here.  It is only local to the login form for now
		}

		void ILoginManager.OnChangeSettings(string userId, string password)
		{
			// Used when another form reports a new account: it shows the new user ID and clears
			// the password box instead of taking the password passed in.
			this.lastUser = cbUserName.Text = userId;
			this.password = tbPassword.Text = string.Empty;
		}

		void ILoginManager.OnChangeSettings(string userId, string password, bool autologin, bool rememberId)
		{
			
		}
		#endregion
	}
}
