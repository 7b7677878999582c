/*
 * Modal dialog that checks a new account's fields, registers the user and contact with the
 * registration web service, and on success passes the id and clear password to the log-in manager.
 * Run does the same registration without the dialog. Both paths go through Register, which hashes
 * the password and turns a service fault into the first line of its message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using client.LeafRegSvc;
using utils.controls;
using utils.helpers;

namespace client.ui
{
	/// <summary>
	/// Registers a new account with the directory's registration service and hands the new id and
	/// password back to the log-in manager, so that the user is logged in with them.
	/// </summary>
	public class RegistrationForm : Form
	{
		private ILoginManager loginManager;

		private TextBox tbUserId = new TextBox();
		private TextBox tbPassword = new TextBox();
		private TextBox tbConfirm = new TextBox();
		private TextBox tbFirstName = new TextBox();
		private TextBox tbLastName = new TextBox();
		private TextBox tbEmail = new TextBox();
		private Button btnRegister = new Button();
		private Button btnCancel = new Button();

		private RegistrationForm(ILoginManager loginManager)
		{
			this.loginManager = loginManager;

			this.Text = "New account";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(300, 215);

			// Rows are 28 pixels apart, starting at y 10; the buttons sit at 182, below the last
			// row at 150.
			AddField("User ID:", tbUserId, 10);
			AddField("Password:", tbPassword, 38);
			AddField("Confirm password:", tbConfirm, 66);
			AddField("First name:", tbFirstName, 94);
			AddField("Last name:", tbLastName, 122);
			AddField("E-mail:", tbEmail, 150);
			tbPassword.PasswordChar = tbConfirm.PasswordChar = '*';

			btnRegister.Text = "Register";
			btnRegister.SetBounds(130, 182, 75, 25);
			btnRegister.Click += new EventHandler(btnRegister_Click);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(215, 182, 75, 25);
			this.AcceptButton = btnRegister;
			this.CancelButton = btnCancel;
			this.Controls.AddRange(new Control[] { btnRegister, btnCancel });
		}

		private void AddField(string text, TextBox box, int y)
		{
			Label label = new Label();
			label.Text = text;
			// The label is moved 3 pixels down so it lines up with the text inside its box.
			label.SetBounds(10, y + 3, 110, 18);
			box.SetBounds(125, y, 165, 20);
			this.Controls.AddRange(new Control[] { label, box });
		}

		private void btnRegister_Click(object sender, EventArgs e)
		{
			ConstraintContainer constraint = ConfigurationManager.Constraint;
			string error = null;

			// Checks run in order and only the first failure is reported; the first and last names
			// are never checked.
			if (StringUtils.IsEmpty(tbUserId.Text) || !constraint.VerifyUserName(tbUserId.Text))
				error = "The user ID is empty or holds a character that is not allowed.";
			else if (!constraint.VerifyPassword(tbPassword.Text))
				error = "The password must have 6 to 20 characters, none of them \\/|,=[];:\"<>().";
			else if (tbPassword.Text != tbConfirm.Text)
				error = "The passwords do not match.";
			else if (!constraint.VerifyEmail(tbEmail.Text))
				error = "The e-mail address is not valid.";

			if (error == null)
				error = Register(tbUserId.Text, tbPassword.Text, tbFirstName.Text, tbLastName.Text, tbEmail.Text);

			if (error != null)
			{
				MessageForm.Show(this, error, ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.ERROR);
				return;
			}

			// The log-in manager gets the clear password, while Register sent only its hash.
			loginManager.OnChangeSettings(tbUserId.Text, tbPassword.Text);
			// Setting DialogResult closes the modal dialog; after an error it stays open for
			// correction.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Returns null when the service registered the account, else the reason it refused.
		/// </summary>
		private static string Register(string userId, string password, string firstName, string lastName, string email)
		{
			User user = new User();
			user.username = userId;
			// The account stores the SHA-1 hash, the same one CalmeTroService.InitializeService
			// sends at log-in.
			user.password = Crypt.GetHash_SHA1(password);

			Contact contact = new Contact();
			contact.username = userId;
			contact.fname = firstName;
			contact.lname = lastName;
			contact.email = email;

			try
			{
				CalmeTroRegWebServiceService service = new CalmeTroRegWebServiceService();
				service.Url = ConfigurationManager.GetString("LINK_REG_WEB_SERVICE");
				service.Proxy = client.ui.helpers.Options.WebProxy;
				service.registerUser(user, contact);
				return null;
			}
			catch (Exception ex)
			{
				ConfigurationManager.ToConsole("Registration of {0} failed: {1}", userId, ex.Message);
				// Only the first line of the fault message is returned, for a short error box; the
				// full message goes to the console.
				return ex.Message.Split('\n')[0];
			}
		}

		public static DialogResult Show(Form owner, ILoginManager loginManager)
		{
			// The form is disposed when the dialog closes, whatever its result.
			using (RegistrationForm form = new RegistrationForm(loginManager))
			{
				return form.ShowDialog(owner);
			}
		}

		/// <summary>
		/// Registers, without the form, a user the local control service names ("First;Last"),
		/// with the password derived from his id.
		/// </summary>
		public static bool Run(ILoginManager loginManager, string userId, string name, string email)
		{
			// "Ann;Lee" gives first name Ann and last name Lee; "Ann" gives Ann and an empty last
			// name.
			string[] names = name.Split(';');
			// The password is derived from the id and skips the form's checks; a failure returns
			// false with no message shown.
			string password = ConfigurationManager.Constraint.GetRemotePassword(userId);
			if (Register(userId, password, names[0], names.Length > 1 ? names[1] : string.Empty, email) != null)
				return false;

			loginManager.OnChangeSettings(userId, password);
			return true;
		}
	}
}
