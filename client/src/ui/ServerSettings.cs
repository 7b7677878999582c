/*
 * Shows the proxy settings dialog. On Load, LoadSetting fills every box from Options through
 * GetProxy. OK runs ValidateInput, and only if all four port boxes pass does it run SaveSettings
 * and close the form. Cancel, the close box and Escape close the form without writing anything.
 * The checkbox and LoadSetting both drive grbAccount.Enabled, so the credential boxes are editable
 * only while authentication is on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using utils.controls;
using utilsHelpers = utils.helpers;

using client.ui.helpers;

namespace client.ui
{
	/// <summary>
	/// Proxy settings dialog. It loads each proxy type's address and port from Options on Load, and
	/// writes them back only when OK passes port validation.
	/// </summary>
	public class ServerSettings : Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.GroupBox grbServers;
		private System.Windows.Forms.Label lblHttp;
		private System.Windows.Forms.TextBox txtHttp;
		private System.Windows.Forms.TextBox txtHttps;
		private System.Windows.Forms.Label lblHttps;
		private System.Windows.Forms.Label lblSocks;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.Label lblAdr;
		private System.Windows.Forms.Label blbPort;
		/// <summary>
		/// Each port box has a Tag naming its field, and ValidtePort puts that name into its error
		/// message.
		/// </summary>
		private System.Windows.Forms.TextBox txtHttpPort;
		private System.Windows.Forms.TextBox txtHttpsPort;
		private System.Windows.Forms.Label lblSocks5;
		private System.Windows.Forms.TextBox txtSocks4Port;
		private System.Windows.Forms.TextBox txtSocks4;
		private System.Windows.Forms.TextBox txtSocks5Port;
		private System.Windows.Forms.TextBox txtSocks5;
		private System.Windows.Forms.GroupBox grbAccount;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.TextBox tbUserName;
		private System.Windows.Forms.CheckBox chbAth;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ServerSettings()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Passes every message to the base form and adds no handling of its own.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m) 
		{ 
			base.WndProc(ref m); 
		} 

		/// <summary>
		/// KeyPreview is on, so Escape (char 27) closes the form from any focused control without
		/// saving.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{ 
			if(e.KeyChar == (char)27)
			{ 
				this.Close();
			} 
		} 

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are disposed only on explicit disposal, when disposing is true.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerSettings));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.grbServers = new System.Windows.Forms.GroupBox();
			this.txtSocks5Port = new System.Windows.Forms.TextBox();
			this.lblSocks5 = new System.Windows.Forms.Label();
			this.txtSocks5 = new System.Windows.Forms.TextBox();
			this.txtSocks4Port = new System.Windows.Forms.TextBox();
			this.txtHttpsPort = new System.Windows.Forms.TextBox();
			this.txtHttpPort = new System.Windows.Forms.TextBox();
			this.blbPort = new System.Windows.Forms.Label();
			this.lblAdr = new System.Windows.Forms.Label();
			this.lblType = new System.Windows.Forms.Label();
			this.lblSocks = new System.Windows.Forms.Label();
			this.txtHttps = new System.Windows.Forms.TextBox();
			this.lblHttps = new System.Windows.Forms.Label();
			this.txtHttp = new System.Windows.Forms.TextBox();
			this.lblHttp = new System.Windows.Forms.Label();
			this.txtSocks4 = new System.Windows.Forms.TextBox();
			this.grbAccount = new System.Windows.Forms.GroupBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.lblUserName = new System.Windows.Forms.Label();
			this.tbUserName = new System.Windows.Forms.TextBox();
			this.chbAth = new System.Windows.Forms.CheckBox();
			this.grbServers.SuspendLayout();
			this.grbAccount.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.CausesValidation = false;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnCancel.Location = new System.Drawing.Point(248, 294);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(62, 20);
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "Cancel";
			// 
			// btnNext
			// 
			this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnNext.Location = new System.Drawing.Point(176, 294);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(62, 20);
			this.btnNext.TabIndex = 9;
			this.btnNext.Text = "OK";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// grbServers
			// 
			this.grbServers.Controls.Add(this.txtSocks5Port);
			this.grbServers.Controls.Add(this.lblSocks5);
			this.grbServers.Controls.Add(this.txtSocks5);
			this.grbServers.Controls.Add(this.txtSocks4Port);
			this.grbServers.Controls.Add(this.txtHttpsPort);
			this.grbServers.Controls.Add(this.txtHttpPort);
			this.grbServers.Controls.Add(this.blbPort);
			this.grbServers.Controls.Add(this.lblAdr);
			this.grbServers.Controls.Add(this.lblType);
			this.grbServers.Controls.Add(this.lblSocks);
			this.grbServers.Controls.Add(this.txtHttps);
			this.grbServers.Controls.Add(this.lblHttps);
			this.grbServers.Controls.Add(this.txtHttp);
			this.grbServers.Controls.Add(this.lblHttp);
			this.grbServers.Controls.Add(this.txtSocks4);
			this.grbServers.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbServers.Location = new System.Drawing.Point(17, 12);
			this.grbServers.Name = "grbServers";
			this.grbServers.Size = new System.Drawing.Size(296, 180);
			this.grbServers.TabIndex = 17;
			this.grbServers.TabStop = false;
			this.grbServers.Text = "Servers";
			// 
			// txtSocks5Port
			// 
			this.txtSocks5Port.Location = new System.Drawing.Point(192, 141);
			this.txtSocks5Port.Name = "txtSocks5Port";
			this.txtSocks5Port.Size = new System.Drawing.Size(73, 20);
			this.txtSocks5Port.TabIndex = 8;
			this.txtSocks5Port.Tag = "Socks5 port";
			// 
			// lblSocks5
			// 
			this.lblSocks5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSocks5.Location = new System.Drawing.Point(32, 143);
			this.lblSocks5.Name = "lblSocks5";
			this.lblSocks5.Size = new System.Drawing.Size(40, 16);
			this.lblSocks5.TabIndex = 12;
			this.lblSocks5.Text = "Socks5:";
			// 
			// txtSocks5
			// 
			this.txtSocks5.Location = new System.Drawing.Point(88, 141);
			this.txtSocks5.Name = "txtSocks5";
			this.txtSocks5.Size = new System.Drawing.Size(80, 20);
			this.txtSocks5.TabIndex = 7;
			// 
			// txtSocks4Port
			// 
			this.txtSocks4Port.Location = new System.Drawing.Point(192, 112);
			this.txtSocks4Port.Name = "txtSocks4Port";
			this.txtSocks4Port.Size = new System.Drawing.Size(73, 20);
			this.txtSocks4Port.TabIndex = 6;
			this.txtSocks4Port.Tag = "Socks4 port";
			// 
			// txtHttpsPort
			// 
			this.txtHttpsPort.Location = new System.Drawing.Point(192, 85);
			this.txtHttpsPort.Name = "txtHttpsPort";
			this.txtHttpsPort.Size = new System.Drawing.Size(73, 20);
			this.txtHttpsPort.TabIndex = 4;
			this.txtHttpsPort.Tag = "Secure port";
			// 
			// txtHttpPort
			// 
			this.txtHttpPort.Location = new System.Drawing.Point(192, 57);
			this.txtHttpPort.Name = "txtHttpPort";
			this.txtHttpPort.Size = new System.Drawing.Size(72, 20);
			this.txtHttpPort.TabIndex = 2;
			this.txtHttpPort.Tag = "Http port";
			// 
			// blbPort
			// 
			this.blbPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.blbPort.Location = new System.Drawing.Point(216, 24);
			this.blbPort.Name = "blbPort";
			this.blbPort.Size = new System.Drawing.Size(22, 16);
			this.blbPort.TabIndex = 8;
			this.blbPort.Text = "Port";
			// 
			// lblAdr
			// 
			this.lblAdr.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblAdr.Location = new System.Drawing.Point(108, 24);
			this.lblAdr.Name = "lblAdr";
			this.lblAdr.Size = new System.Drawing.Size(40, 16);
			this.lblAdr.TabIndex = 7;
			this.lblAdr.Text = "Address";
			// 
			// lblType
			// 
			this.lblType.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblType.Location = new System.Drawing.Point(33, 24);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(40, 16);
			this.lblType.TabIndex = 6;
			this.lblType.Text = "Type";
			// 
			// lblSocks
			// 
			this.lblSocks.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSocks.Location = new System.Drawing.Point(32, 115);
			this.lblSocks.Name = "lblSocks";
			this.lblSocks.Size = new System.Drawing.Size(40, 16);
			this.lblSocks.TabIndex = 4;
			this.lblSocks.Text = "Socks4:";
			// 
			// txtHttps
			// 
			this.txtHttps.Location = new System.Drawing.Point(88, 85);
			this.txtHttps.Name = "txtHttps";
			this.txtHttps.Size = new System.Drawing.Size(80, 20);
			this.txtHttps.TabIndex = 3;
			// 
			// lblHttps
			// 
			this.lblHttps.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHttps.Location = new System.Drawing.Point(32, 87);
			this.lblHttps.Name = "lblHttps";
			this.lblHttps.Size = new System.Drawing.Size(48, 16);
			this.lblHttps.TabIndex = 2;
			this.lblHttps.Text = "Secure:";
			// 
			// txtHttp
			// 
			this.txtHttp.Location = new System.Drawing.Point(88, 57);
			this.txtHttp.Name = "txtHttp";
			this.txtHttp.Size = new System.Drawing.Size(80, 20);
			this.txtHttp.TabIndex = 1;
			// 
			// lblHttp
			// 
			this.lblHttp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHttp.Location = new System.Drawing.Point(32, 60);
			this.lblHttp.Name = "lblHttp";
			this.lblHttp.Size = new System.Drawing.Size(40, 16);
			this.lblHttp.TabIndex = 0;
			this.lblHttp.Text = "HTTP:";
			// 
			// txtSocks4
			// 
			this.txtSocks4.Location = new System.Drawing.Point(88, 112);
			this.txtSocks4.Name = "txtSocks4";
			this.txtSocks4.Size = new System.Drawing.Size(80, 20);
			this.txtSocks4.TabIndex = 5;
			// 
			// grbAccount
			// 
			this.grbAccount.Controls.Add(this.lblPassword);
			this.grbAccount.Controls.Add(this.tbPassword);
			this.grbAccount.Controls.Add(this.lblUserName);
			this.grbAccount.Controls.Add(this.tbUserName);
			this.grbAccount.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grbAccount.Location = new System.Drawing.Point(17, 195);
			this.grbAccount.Name = "grbAccount";
			this.grbAccount.Size = new System.Drawing.Size(296, 88);
			this.grbAccount.TabIndex = 24;
			this.grbAccount.TabStop = false;
			// 
			// lblPassword
			// 
			this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblPassword.Location = new System.Drawing.Point(16, 53);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(64, 13);
			this.lblPassword.TabIndex = 25;
			this.lblPassword.Text = "Password:";
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(128, 51);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(152, 20);
			this.tbPassword.TabIndex = 24;
			// 
			// lblUserName
			// 
			this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblUserName.Location = new System.Drawing.Point(16, 26);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(64, 16);
			this.lblUserName.TabIndex = 23;
			this.lblUserName.Text = "User Name:";
			// 
			// tbUserName
			// 
			this.tbUserName.Location = new System.Drawing.Point(128, 22);
			this.tbUserName.Name = "tbUserName";
			this.tbUserName.Size = new System.Drawing.Size(152, 20);
			this.tbUserName.TabIndex = 22;
			// 
			// chbAth
			// 
			this.chbAth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbAth.Location = new System.Drawing.Point(25, 194);
			this.chbAth.Name = "chbAth";
			this.chbAth.Size = new System.Drawing.Size(131, 16);
			this.chbAth.TabIndex = 35;
			this.chbAth.Tag = "";
			this.chbAth.Text = "Authentication Required";
			this.chbAth.CheckedChanged += new System.EventHandler(this.chbAth_CheckedChanged);
			// 
			// ServerSettings
			// 
			this.AcceptButton = this.btnNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(330, 327);
			this.Controls.Add(this.chbAth);
			this.Controls.Add(this.grbAccount);
			this.Controls.Add(this.grbServers);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnNext);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServerSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Proxy settings";
			this.Load += new System.EventHandler(this.PAccountForm_Load);
			this.grbServers.ResumeLayout(false);
			this.grbServers.PerformLayout();
			this.grbAccount.ResumeLayout(false);
			this.grbAccount.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Only the four port boxes are validated. The address, user and password boxes are saved
		/// exactly as typed.
		/// </summary>
		private bool ValidateInput()
		{
			// Uses &= rather than && so every port box is checked, and each invalid one shows its
			// own message box.
			bool result = ValidtePort(txtHttpPort);
			result &= ValidtePort(txtHttpsPort);
			result &= ValidtePort(txtSocks4Port);
			result &= ValidtePort(txtSocks5Port);
			return result;
		}

		/// <summary>
		/// An empty box is valid and means no port. Otherwise the text must parse as an integer
		/// from 0 to 65535, so "80" passes while "70000" or "abc" fails. The box's Tag supplies the
		/// field name shown in the error.
		/// </summary>
		private bool ValidtePort(TextBox txtBox)
		{
			bool result = true;
			try
			{
				// This early return keeps an empty box from reaching Convert.ToInt32, which would
				// throw and report the box as an error.
				if(txtBox.Text == String.Empty)
					return true;
				// Convert.ToInt32 accepts surrounding whitespace and a sign, so " 80" passes,
				// while "-1" parses and is then rejected by the range check.
				int i = Convert.ToInt32(txtBox.Text);
				if(i < 0 || i > 65535)
					result = false;
			}
			catch
			{
				// A non-numeric entry such as "abc" and an entry too large for int such as
				// "99999999999" both end up here.
				result = false;
			}
			// One message box appears for each failed port, so three bad ports give three boxes.
			if(!result)
				MessageForm.Show(this, utilsHelpers.ConfigurationManager.GetString("ERROR_VALUE", (string)txtBox.Tag), utilsHelpers.ConfigurationManager.GetString("MSGBOX_CAPTION_VALIDATE"),TypeIcon.ERROR);
			return result;
		}

		private void LoadSetting()
		{
			// GetProxy is called once per box, so each proxy type is read from Options twice.
			// Index 0 is the address and index 1 is the port.
			this.txtHttp.Text = this.GetProxy(ProxyType.Http)[0];
			this.txtHttpPort.Text = this.GetProxy(ProxyType.Http)[1];
			this.txtHttps.Text = this.GetProxy(ProxyType.Https)[0];
			this.txtHttpsPort.Text = this.GetProxy(ProxyType.Https)[1];
			this.txtSocks4.Text = this.GetProxy(ProxyType.Socks4)[0];
			this.txtSocks4Port.Text = this.GetProxy(ProxyType.Socks4)[1];
			this.txtSocks5.Text = this.GetProxy(ProxyType.Socks5)[0];
			this.txtSocks5Port.Text = this.GetProxy(ProxyType.Socks5)[1];

			// When no Socks4 or Socks5 address is stored, the generic Socks entry is shown in the
			// Socks4 fields, and saving then writes it to the Socks4 options.
			if(this.txtSocks4.Text == String.Empty && this.txtSocks5.Text == String.Empty)
			{
				// The Socks4 boxes are filled here only when both stored Socks addresses are
				// empty.
				this.txtSocks4.Text = this.GetProxy(ProxyType.Socks)[0];
				this.txtSocks4Port.Text =  this.GetProxy(ProxyType.Socks)[1];
			}
			// The stored password goes into a box that masks it with '*'.
			this.tbUserName.Text = Options.ProxyUser; 
			this.tbPassword.Text = Options.ProxyPassword;
			// Enabled is set directly because CheckedChanged does not fire when the stored value
			// equals the checkbox's current state.
			this.grbAccount.Enabled = chbAth.Checked = Options.EnableProxyAccount;
		}

		/// <summary>
		/// Every box is copied into Options as raw text, ports included, with no trimming. The
		/// generic Socks entry is not written here.
		/// </summary>
		private void SaveSettings()
		{
			// Any exception from an Options setter is swallowed, and the assignments made before
			// it stay in effect.
			try
			{
				Options.HttpProxyAddress = this.txtHttp.Text;
				Options.HttpProxyPort = this.txtHttpPort.Text;
				Options.HttpsProxyAddress = this.txtHttps.Text;
				Options.HttpsProxyPort = this.txtHttpsPort.Text;
				Options.Socks4ProxyAddress = this.txtSocks4.Text;
				Options.Socks4ProxyPort = this.txtSocks4Port.Text;
				Options.Socks5ProxyAddress = this.txtSocks5.Text;
				Options.Socks5ProxyPort = this.txtSocks5Port.Text;
				Options.ProxyUser = tbUserName.Text;
				Options.ProxyPassword = tbPassword.Text;
				Options.EnableProxyAccount = chbAth.Checked;
			}
			catch{}
		}

		/// <summary>
		/// Returns {address, port}. A result with fewer than two entries becomes two empty strings.
		/// </summary>
		private string[] GetProxy(ProxyType type)
		{
			// A result with more than two entries is returned as it is, and callers read only
			// indexes 0 and 1.
			string[] proxy = Options.GetUserProxySettings(type);
			if(proxy.Length > 1)
				return proxy;
			else
				return new string[2]{String.Empty, String.Empty};
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// When validation fails the dialog stays open with the entered values, so they can be
			// corrected and OK pressed again.
			if(ValidateInput())
			{
				SaveSettings();
				this.Close();
			}
		}

		/// <summary>
		/// Load runs before the form is first shown, so the boxes are filled before the user sees
		/// them.
		/// </summary>
		private void PAccountForm_Load(object sender, System.EventArgs e)
		{
			LoadSetting();
		}

		private void chbAth_CheckedChanged(object sender, System.EventArgs e)
		{
			// This handler reads the checkbox through sender and is wired only to chbAth.
			grbAccount.Enabled = ((CheckBox)sender).Checked;
		}

	}
}
