/*
 * Defines a borderless, fixed-size startup window. A white bordered panel holds the logo picture
 * and a TextProgressBar. Load gives the bar its list of "Initializing" frames, starts it and shows
 * it. Closed stops and hides it.
 */
using System; 
using System.Drawing; 
using System.ComponentModel; 
using System.Windows.Forms; 
using client.ui.controls;

namespace client.ui 
{ 
	/// <summary>
	/// Borderless startup window with no taskbar entry that shows the logo and a cycling
	/// "Initializing" text.
	/// </summary>
	public class SplashForm : Form
	{
		private System.Windows.Forms.Panel logoContainer;
		private System.Windows.Forms.PictureBox pctLogo;
		/// <summary>
		/// Stays null until InitializeComponent creates the bar, so Load and Closed rely on the
		/// constructor having run first.
		/// </summary>
		private client.ui.controls.TextProgressBar txtPrgBar = null;
		private System.ComponentModel.IContainer components;

		public SplashForm() 
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// The finalizer calls Dispose(false), so on that path the component container is left
		/// alone.
		/// </summary>
		~SplashForm()
		{
			Dispose(false);
		}

		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on explicit disposal, and may be null when no
			// designer components were added.
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SplashForm));
			this.logoContainer = new System.Windows.Forms.Panel();
			this.pctLogo = new System.Windows.Forms.PictureBox();
			this.txtPrgBar = new client.ui.controls.TextProgressBar();
			this.logoContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// logoContainer
			// 
			this.logoContainer.BackColor = System.Drawing.Color.White;
			this.logoContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.logoContainer.Controls.Add(this.pctLogo);
			this.logoContainer.Controls.Add(this.txtPrgBar);
			this.logoContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.logoContainer.Location = new System.Drawing.Point(0, 0);
			this.logoContainer.Name = "logoContainer";
			this.logoContainer.Size = new System.Drawing.Size(440, 239);
			this.logoContainer.TabIndex = 0;
			// 
			// pctLogo
			// 
			this.pctLogo.Image = ((System.Drawing.Image)(resources.GetObject("pctLogo.Image")));
			this.pctLogo.Location = new System.Drawing.Point(112, 83);
			this.pctLogo.Name = "pctLogo";
			this.pctLogo.Size = new System.Drawing.Size(214, 41);
			this.pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pctLogo.TabIndex = 0;
			this.pctLogo.TabStop = false;
			// 
			// txtPrgBar
			// 
			this.txtPrgBar.BackColor = System.Drawing.Color.Transparent;
			this.txtPrgBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.txtPrgBar.Location = new System.Drawing.Point(123, 139);
			this.txtPrgBar.Name = "txtPrgBar";
			this.txtPrgBar.Size = new System.Drawing.Size(192, 16);
			this.txtPrgBar.TabIndex = 1;
			// 
			// SplashForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(440, 239);
			this.ControlBox = false;
			this.Controls.Add(this.logoContainer);
			this.ForeColor = System.Drawing.SystemColors.WindowText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashForm";
			this.Load += new System.EventHandler(this.SplashForm_Load);
			this.Closed += new System.EventHandler(this.SplashForm_Closed);
			this.logoContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void FillingTextPrgBar()
		{
			// Frames for the text bar, each one dot longer than the previous, so the ellipsis
			// grows as it cycles.
			this.txtPrgBar.AppendText(new string[] {"Initializing. . .",
				"Initializing. . . .",
				"Initializing. . . . .",
				"Initializing. . . . . .",
				"Initializing. . . . . . .",
				"Initializing. . . . . . . .",
				"Initializing. . . . . . . . .",
				"Initializing. . . . . . . . . .",
				"Initializing. . . . . . . . . . .",
				"Initializing. . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . . . . . . . . .",
				"Initializing. . . . . . . . . . . . . . . . . . . . . . . ."});
		}

		private void SplashForm_Load(object sender, System.EventArgs e)
		{
			// Frames are supplied before Start so the animation begins with its full set.
			FillingTextPrgBar();
			txtPrgBar.Start();
			txtPrgBar.Visible = true;
		}

		private void SplashForm_Closed(object sender, System.EventArgs e)
		{
			// Stops the animation once the splash has closed.
			txtPrgBar.Stop();
			// Hiding the bar after Stop leaves it invisible if the form is ever shown again.
			txtPrgBar.Visible = false;
		}
	} 
}
