/*
 * Shows a fixed-size About dialog, kept off the taskbar, whose sidebar image, body text and title
 * come from ConfigurationManager. The constructor runs InitializeComponent before LoadResources,
 * so the controls exist when the configured image and text are applied. LoadResources then
 * estimates how many rendered lines the text needs. If that estimate is taller than the read-only
 * text box, it switches on a vertical scroll bar instead of growing the box. The dialog closes
 * through the OK button or the Esc key.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using ShapeLibrary;
using utils.helpers;
using System.Resources;
using System.Threading;

namespace client.ui.controls
{
	/// <summary>
	/// Summary description for AboutForm.
	/// </summary>
	public class AboutForm : Form
	{
		private System.Windows.Forms.PictureBox      pboxSidebar;
		private ShapeAboutDlg            shapeAboutDlg;
		private System.Windows.Forms.TextBox lblMessage;
        private System.Windows.Forms.Button btnCancel;

		public AboutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            LoadResources();
        }

        #region Overridden methods

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc (ref m);
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so this override also sees keys typed while
        /// the text box or button has focus.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e) 
        {
            // Close Window on Esc
            if (e.KeyChar == 27)
                this.Close();
        }


        /// <summary>
        /// Detaches the three handlers that InitializeComponent attached, before the base form
        /// releases its controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            btnCancel.Click				-= new EventHandler( btnCancel_Click );
            Load						-= new EventHandler( AboutForm_Load );
            Closing						-= new CancelEventHandler( AboutForm_Closing );

            base.Dispose (disposing);
        }

        #endregion

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ShapeLibrary.WindowsFormsAdapter windowsFormsAdapter1 = new ShapeLibrary.WindowsFormsAdapter();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
            this.shapeAboutDlg = new client.ui.controls.ShapeAboutDlg();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pboxSidebar = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // shapeAboutDlg
            // 
            windowsFormsAdapter1.Connect(this, this.shapeAboutDlg);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(284, 192);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(62, 20);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "OK";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pboxSidebar
            // 
            this.pboxSidebar.BackColor = System.Drawing.Color.LimeGreen;
            this.pboxSidebar.Location = new System.Drawing.Point(8, 18);
            this.pboxSidebar.Name = "pboxSidebar";
            this.pboxSidebar.Size = new System.Drawing.Size(56, 158);
            this.pboxSidebar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pboxSidebar.TabIndex = 2;
            this.pboxSidebar.TabStop = false;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = false;
            this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblMessage.Location = new System.Drawing.Point(75, 25);
            this.lblMessage.Multiline = true;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.ReadOnly = true;
            this.lblMessage.Size = new System.Drawing.Size(269, 143);
            this.lblMessage.TabIndex = 7;
            this.lblMessage.Text = "";
            // 
            // AboutForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.KeyPreview = true;
            this.ClientSize = new System.Drawing.Size(354, 222);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.pboxSidebar);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.AboutForm_Closing);
            this.Load += new System.EventHandler(this.AboutForm_Load);
            this.ResumeLayout(false);

        }
        #endregion
		#region Event handlers

		private void AboutForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void AboutForm_Load(object sender, System.EventArgs e)
		{
        }

		#endregion
		#region Private methods

		/// <summary>
		/// loads runtime resources from configuration file
		/// </summary>
		private void LoadResources() 
		{
			// Image
			Bitmap image = ConfigurationManager.GetImage("DIALOG_IMAGE");
			// When no DIALOG_IMAGE is configured, the sidebar keeps its lime-green designer
			// background and shows no image.
			if( image!=null) pboxSidebar.Image = image;

			// The current version from LeafRegistryHelper is passed to GetString together with the
			// key for the about text.
			lblMessage.Text = ConfigurationManager.GetString( "ABOUT_DLG_TEXT",LeafRegistryHelper.CurrentVersion);
			
			// This must follow the text assignment, because the estimate measures the final
			// message text.
			ResizeTextControl(lblMessage.Text);
			this.Text = String.Format("About {0}", ConfigurationManager.AppName);
		}
		/// <summary>
		/// display fading out window
		/// </summary>
		/// <returns>ever false</returns>
		private bool CloseForm() 
		{
			// Fades the form out in steps of 0.02 opacity, about 50 steps, with a 5 ms pause each;
			// DoEvents and Refresh let every step repaint while the loop holds the UI thread.
			for( double i = 1; i > 0; i -= 0.02)
			{
				Thread.Sleep(5);
				Application.DoEvents();
				this.Opacity = i;
				this.Refresh();
			}
			return false;
		}


        /// <summary>
        /// Estimates the height in lines: each newline-separated segment counts as one line, except
        /// a segment wider than the box, which counts as the ceiling of its width divided by the
        /// box width.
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

                // Convert.ToInt32 rounds to nearest, and with this comparison the branch yields
                // the ceiling: 600 px over a 269 px box gives 2.23, which rounds to 2, and since
                // 2.23 > 2 it adds 3 lines.
                if (Num > Convert.ToDouble(Convert.ToInt32(Num)))
                {
                    tmp += Convert.ToInt32(Num) + 1;
                }
                else
                {
                    tmp += Convert.ToInt32(Num);
                }
            }
            // Example: five segments, one of them 600 px wide, give 5 - 1 + 3 = 7 lines, which are
            // then multiplied by the measured height of a single character.
            intHeightRichTextBox = intHeightRichTextBox - list.Count;
            intHeightRichTextBox = intHeightRichTextBox + tmp;
            size.Height = intHeightRichTextBox * Convert.ToInt32(graphics.MeasureString("a", lblMessage.Font).Height);
            size.Width = lblMessage.Width;
            graphics.Dispose();
            ArrayClear(strs);
            NewSize(size);

        }
        /// <summary>
        /// Only adds a vertical scroll bar when the estimated height exceeds the box; the sizes of
        /// the box and the form stay unchanged.
        /// </summary>
        private void NewSize(Size newSize)
        {
            base.SuspendLayout();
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
	}
}
