/*
 * Modal dialog that asks for a new folder name and hands it back only when it passes validation.
 * Show opens the dialog and reads NewName after it closes. OK stores the text and sets Yes only if
 * ValidateName accepts it; otherwise it shows a warning and keeps the dialog open. Cancel or any
 * other way of closing leaves the name empty. On load the form adds itself to the active-form list
 * of its owner's owner's owner, and it removes itself again on close messages and in the Closed
 * handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using utils.helpers;
using utils.controls;
using utils.controls.Helpers;

namespace LeafShareContainer.ui
{
	/// <summary>
	/// A dialog form for entering a new folder name.
	/// </summary>
	internal class NewNameForm : Form
	{
		private const char ESC = (char)27;

		private Button btnYes = null;
		private Button btnNo = null;		
		private TextBox txbName = null;		
		private Label lblName = null;
		private Container components = null;
		/// <summary>
		/// Stays empty unless OK accepted the text.
		/// </summary>
		private string NewName = string.Empty;

		/// <summary>Initializes a new instance of the NewNameForm class.</summary>
		public NewNameForm()
		{
			InitializeComponent();
			LoadResources();
		}


		protected override void Dispose( bool disposing )
		{
			btnYes.Click -= new EventHandler(btnYes_Click);
			btnNo.Click -= new EventHandler(btnNo_Click);
			this.Closed-=new EventHandler(NewNameForm_Closed);
			this.Load-=new EventHandler(NewNameForm_Load);
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		protected override void WndProc(ref Message m)
		{
			// On these messages the form leaves the active-form list before default handling runs.
			if(m.Msg == Win32API.WM_QUERYENDSESSION || m.Msg == Win32API.WM_ENDSESSION || m.Msg == Win32API.WM_CLOSE)
				PreCloseForm();
			base.WndProc(ref m);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if(e.KeyChar == ESC)
				Close();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.txbName = new System.Windows.Forms.TextBox();
			this.lblName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnYes
			// 
			this.btnYes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnYes.Location = new System.Drawing.Point(190, 65);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(62, 20);
			this.btnYes.TabIndex = 0;
			this.btnYes.Text = "OK";
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			// 
			// btnNo
			// 
			this.btnNo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.Location = new System.Drawing.Point(260, 65);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(62, 20);
			this.btnNo.TabIndex = 1;
			this.btnNo.Text = "Cancel";
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			// 
			// txbName
			// 
			this.txbName.Location = new System.Drawing.Point(20, 38);
			this.txbName.Name = "txbName";
			this.txbName.Size = new System.Drawing.Size(328, 20);
			this.txbName.TabIndex = 2;
			this.txbName.Text = "";
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(19, 13);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(328, 16);
			this.lblName.TabIndex = 3;
			this.lblName.Text = "Please enter new network name for folder.";
			// 
			// NewNameForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(368, 102);
			this.KeyPreview = true;
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txbName);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.AcceptButton = this.btnYes;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "NewNameForm";
			this.Closed += new System.EventHandler(this.NewNameForm_Closed);
			this.Load += new System.EventHandler(this.NewNameForm_Load);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>Shows the <b>NewNameForm</b> dialog box.</summary>
		/// <param name="owner">A form that owns this form</param>
		/// <param name="newName">The new name</param>
		/// <returns>Yes(Ok) or no (Cancel)</returns>
		public static DialogResult Show(Form owner, out string newName)
		{
			NewNameForm frm = new NewNameForm();
			frm.Owner = owner;
			DialogResult res = frm.ShowDialog(owner);
			// Read after ShowDialog returns, so it holds either the accepted text or an empty
			// string.
			newName = frm.NewName;
			return res;
		}

		private void NewNameForm_Closed(object sender, EventArgs e)
		{
			// Under Mono a dialog closed by its DialogResult gets no WM_CLOSE, and the main
			// window's CloseChildeForms would wait for it forever.
			PreCloseForm();
			this.Dispose(true);
		}
		private void btnYes_Click(object sender, EventArgs e)
		{
			// Invalid input keeps the dialog open and returns focus to the text box for
			// correction.
			if(!ValidateName(txbName.Text))
			{
				MessageForm.Show(this.Owner, ConfigurationManager.GetString("NEW_NAME_ERROR"), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.WARNING);
				txbName.Focus();
			}
			else
			{
				// The result is set before Close so that ShowDialog returns Yes.
				this.DialogResult = System.Windows.Forms.DialogResult.Yes;
				NewName = txbName.Text;
				this.Close();
			}
		}
		private void NewNameForm_Load(object sender, EventArgs e)
		{
			// The list lives three owners up, so the owner chain must reach a form that implements
			// IMainFormContainer.
			if(Owner != null) ((IMainFormContainer)this.Owner.Owner.Owner).ActiveFormsList.Add(this);
		}
		private void btnNo_Click(object sender, EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.No;
			NewName = string.Empty;
			this.Close();
		}
		private void LoadResources()
		{
			this.Text = ConfigurationManager.GetString("MSGBOX_CAPTION_VALIDATE");
		}
		private void PreCloseForm()
		{
			// This can run twice, from WndProc and from the Closed handler. Exceptions are
			// swallowed so that closing is never blocked.
			try{if(Owner != null) ((IMainFormContainer)this.Owner.Owner.Owner).ActiveFormsList.Remove(this);}
			catch{}
		}
		/// <summary>
		/// Rejects a blank name or one that contains any listed character: "a.b" fails and "docs"
		/// passes.
		/// </summary>
		private bool ValidateName(string name)
		{
			char[] uic = ".\\/|,=*+[];:\"<>?".ToCharArray();
			// Trim applies only to the blank test. A non-blank name keeps its leading and trailing
			// spaces and can still pass, for example " docs".
			if(name.Trim().Length == 0 || name.IndexOfAny(uic) != -1) return false;
			else return true;
		}
	}
}
