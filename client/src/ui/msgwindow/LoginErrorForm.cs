/*
 * Shows a modal login-failure dialog with a configurable logo, a message label and three buttons,
 * each with its own DialogResult: New User gives OK, Log in Problems? gives Yes and Try Again
 * gives Retry. The private constructor leaves Show as the only entry point. Show sets the title
 * and message, picks an owner, and disposes the form when the dialog ends.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using utils.helpers;

namespace client.ui.msgwindow
{
    /// <summary>
    /// Summary description for LoginErrorForm.
    /// </summary>
    public class LoginErrorForm : Form
    {

        #region Private Definitions

        private System.Windows.Forms.Button btnTryAgain;
        private System.Windows.Forms.Button btnProblems;
        private System.Windows.Forms.Button btnNewUser;
        private System.Windows.Forms.Label lblErrorMessage;

        private System.Windows.Forms.PictureBox pctLogo;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        #region Constructor

        private LoginErrorForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            LoadResources();
        }

        #endregion

        #region Overridden methods

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc (ref m);
        }

        /// <summary>
        /// KeyPreview lets Esc close the dialog from any button; this returns Cancel, a value that
        /// none of the buttons produce.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e) 
        {
            // Close Window on Esc
            if (e.KeyChar == 27)
                this.Close();
        }


        protected override void Dispose( bool disposing )
        {
            btnTryAgain.Click	-= new EventHandler( btn_Click );
            btnProblems.Click	-= new EventHandler( btn_Click );
            btnNewUser.Click	-= new EventHandler( btn_Click );

            if (disposing && (components != null))
			{
				components.Dispose();
            }
			base.Dispose(disposing);
		}

        #endregion

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnTryAgain = new System.Windows.Forms.Button();
            this.btnProblems = new System.Windows.Forms.Button();
            this.btnNewUser = new System.Windows.Forms.Button();
            this.lblErrorMessage = new System.Windows.Forms.Label();
            this.pctLogo = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // btnTryAgain
            // 
            this.btnTryAgain.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.btnTryAgain.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTryAgain.Location = new System.Drawing.Point(221, 95);
            this.btnTryAgain.Name = "btnTryAgain";
            this.btnTryAgain.Size = new System.Drawing.Size(75, 20);
            this.btnTryAgain.TabIndex = 9;
            this.btnTryAgain.Text = "Try Again";
            this.btnTryAgain.Click += new System.EventHandler(this.btn_Click);
            // 
            // btnProblems
            // 
            this.btnProblems.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnProblems.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnProblems.Location = new System.Drawing.Point(100, 95);
            this.btnProblems.Name = "btnProblems";
            this.btnProblems.Size = new System.Drawing.Size(104, 20);
            this.btnProblems.TabIndex = 8;
            this.btnProblems.Text = "Log in Problems?";
            this.btnProblems.Click += new System.EventHandler(this.btn_Click);
            // 
            // btnNewUser
            // 
            this.btnNewUser.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnNewUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnNewUser.Location = new System.Drawing.Point(7, 95);
            this.btnNewUser.Name = "btnNewUser";
            this.btnNewUser.Size = new System.Drawing.Size(75, 20);
            this.btnNewUser.TabIndex = 7;
            this.btnNewUser.Text = "N&ew User";
            this.btnNewUser.Click += new System.EventHandler(this.btn_Click);
            // 
            // lblErrorMessage
            // 
            this.lblErrorMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblErrorMessage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.lblErrorMessage.Location = new System.Drawing.Point(53, 7);
            this.lblErrorMessage.Name = "lblErrorMessage";
            this.lblErrorMessage.Size = new System.Drawing.Size(248, 67);
            this.lblErrorMessage.TabIndex = 6;
            this.lblErrorMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pctLogo
            // 
            this.pctLogo.BackColor = System.Drawing.Color.Transparent;
            this.pctLogo.Location = new System.Drawing.Point(5, 7);
            this.pctLogo.Name = "pctLogo";
            this.pctLogo.Size = new System.Drawing.Size(36, 36);
            this.pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pctLogo.TabIndex = 5;
            this.pctLogo.TabStop = false;
            // 
            // LoginErrorForm
            // 
            this.AcceptButton = this.btnTryAgain;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(304, 126);
            this.KeyPreview = true;
            this.Controls.Add(this.btnTryAgain);
            this.Controls.Add(this.btnProblems);
            this.Controls.Add(this.btnNewUser);
            this.Controls.Add(this.lblErrorMessage);
            this.Controls.Add(this.pctLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginErrorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }
		#endregion

        #region Private methods

        /// <summary>
        /// loads runtime resources from configuration file
        /// </summary>
        private void LoadResources() 
        {

            // Image
			System.Drawing.Bitmap image = ConfigurationManager.GetImage("LOGIN_DIALOG_IMAGE");
            // Without a configured LOGIN_DIALOG_IMAGE, the logo box stays empty and transparent.
            if( image!=null) pctLogo.Image = image;
            
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Each button carries its own DialogResult, so closing here returns that value; Enter
        /// activates Try Again, which is the AcceptButton.
        /// </summary>
        private void btn_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        #endregion

        /// <summary>
        /// displays the login_errorform
        /// </summary>
        /// <param name="parent">parent window for modality</param>
        /// <param name="text">text to display in text control</param>
        /// <param name="caption">text to display as window title</param>
        /// <returns>the dialogresult</returns>
        public static DialogResult Show( IWin32Window parent, string text, string caption)
        {
            // The using block disposes the form after ShowDialog returns, including on the early
            // return inside the parent check.
            using (LoginErrorForm frm = new LoginErrorForm())
            {
                // An empty caption leaves the window title unset.
                if ( !caption.Equals(string.Empty)) frm.Text = caption;

                frm.lblErrorMessage.Text = text;

                if (parent!=null) 
                {
                    // The parent is cast to Control to read Visible, so a non-null parent must be
                    // a Control; a hidden parent is not used as owner and the dialog is shown
                    // unowned instead.
                    if (((Control)parent).Visible)
                        return frm.ShowDialog(parent);
                }
                return frm.ShowDialog();
            }


        }

    }
}
