/*
 * A modal options dialog that shows and edits stored settings on three tab pages: application
 * priority; connection retries, port forwarding, protocol, port and proxy choices; and firewall
 * make, model and count. On load it fills every combo box from fixed lists, copies the stored
 * values from Options into the controls, then sets which controls are enabled. OK checks the port,
 * copies the controls back into Options and saves them, then closes with DialogResult.OK. Cancel
 * and Escape close without writing anything. The static Show builds the form, picks the starting
 * tab and shows it modally, and the form disposes itself from its Closed event.
 */
using System;
using System.Web;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using client.ui.helpers;
using utils.helpers;
using utils.controls;
using utils.controls.Helpers;

namespace client.ui
{
	/// <summary>
	/// While the dialog is open, settings are held only in its controls. LoadSettings and
	/// SaveSettings are the only places that move them from Options and back.
	/// </summary>
	public class OptionsForm : System.Windows.Forms.Form
	{
      private System.Windows.Forms.Button btnCancel;
      private System.Windows.Forms.Button btnNext;
      private System.Windows.Forms.GroupBox grpBxMain;
      private System.Windows.Forms.TabControl tcOptions;
      private System.Windows.Forms.TabPage tbpFireWall;
      private System.Windows.Forms.TabPage tbpConnSett;
      private System.Windows.Forms.PictureBox pboxSidebar;
      private System.Windows.Forms.Panel pnlMain;
      private System.Windows.Forms.GroupBox grbChilde1;
      private System.Windows.Forms.Label lblMake;
      private System.Windows.Forms.ComboBox cbMake;
      private System.Windows.Forms.GroupBox grbChilde2;
      private System.Windows.Forms.Label lblModel;
      private System.Windows.Forms.TextBox txtModel;
      private System.Windows.Forms.Label lblNmfr;
      private System.Windows.Forms.Label lblNmrt;
      private System.Windows.Forms.ComboBox cbNumFW;
      private System.Windows.Forms.ComboBox cbNumR;
      private System.Windows.Forms.TabPage tbpAppSett;
      private System.Windows.Forms.GroupBox grbChilde3;
      private System.Windows.Forms.ComboBox cbPriority;
      private System.Windows.Forms.Label lblPriority;
      private System.Windows.Forms.GroupBox grbChilde5;
      private System.Windows.Forms.TextBox txtPort;
      private System.Windows.Forms.Label lblPort;
      private System.Windows.Forms.ComboBox cbProtocol;
      private System.Windows.Forms.Label lblProtocol;
      /// <summary>
      /// Besides its check state, this box's Tag works as a bool switch for the notice in
      /// chBoxFRWRD_CheckedChanged. The designer starts it at true.
      /// </summary>
      private System.Windows.Forms.CheckBox chBoxFRWRD;
      private System.Windows.Forms.GroupBox grbPStngs;
      private System.Windows.Forms.Button btnServer;
      private System.Windows.Forms.CheckBox chbManually;
      private System.Windows.Forms.CheckBox chbAutoDetect;
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only the controls and the sidebar image are set up here. The combo lists and the stored
		/// values wait for the Load event, so a form that is built but never shown reads nothing
		/// from Options.
		/// </summary>
		public OptionsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
         LoadResources();
      }

      protected override void WndProc(ref Message m)
      {
         base.WndProc(ref m);
      }
 
      protected override void OnKeyPress(KeyPressEventArgs e)
      {
         // Escape closes the dialog from any control, because KeyPreview is set and lets the form
         // see the key first.
         if(e.KeyChar == (int)Keys.Escape)
            this.Close();
      }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
         // The button, form, combo and forwarding-box handlers are removed before the base
         // disposal runs. Removing with a new delegate works because C# matches delegates by
         // target and method.
         btnCancel.Click -= new EventHandler (btnCancel_Click);
         btnNext.Click -= new EventHandler (btnNext_Click);
         this.Closed -=new EventHandler (OptionsForm_Closed);
         this.Load -=new EventHandler (OptionsForm_Load);
         cbMake.SelectedIndexChanged -=new EventHandler(cb_SelectedIndexChanged);
         cbNumFW.SelectedIndexChanged -=new EventHandler(cb_SelectedIndexChanged);
         cbNumR.SelectedIndexChanged -= new EventHandler(cb_SelectedIndexChanged);
         cbPriority.SelectedIndexChanged -=new EventHandler(cb_SelectedIndexChanged);
         chBoxFRWRD.CheckedChanged -=new EventHandler(chBoxFRWRD_CheckedChanged);
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.grpBxMain = new System.Windows.Forms.GroupBox();
			this.pboxSidebar = new System.Windows.Forms.PictureBox();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.tcOptions = new System.Windows.Forms.TabControl();
			this.tbpAppSett = new System.Windows.Forms.TabPage();
			this.grbChilde3 = new System.Windows.Forms.GroupBox();
			this.cbPriority = new System.Windows.Forms.ComboBox();
			this.lblPriority = new System.Windows.Forms.Label();
			this.tbpConnSett = new System.Windows.Forms.TabPage();
			this.grbPStngs = new System.Windows.Forms.GroupBox();
			this.btnServer = new System.Windows.Forms.Button();
			this.chbManually = new System.Windows.Forms.CheckBox();
			this.chbAutoDetect = new System.Windows.Forms.CheckBox();
			this.chBoxFRWRD = new System.Windows.Forms.CheckBox();
			this.grbChilde5 = new System.Windows.Forms.GroupBox();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.cbProtocol = new System.Windows.Forms.ComboBox();
			this.lblProtocol = new System.Windows.Forms.Label();
			this.grbChilde2 = new System.Windows.Forms.GroupBox();
			this.cbNumR = new System.Windows.Forms.ComboBox();
			this.lblNmrt = new System.Windows.Forms.Label();
			this.tbpFireWall = new System.Windows.Forms.TabPage();
			this.grbChilde1 = new System.Windows.Forms.GroupBox();
			this.cbNumFW = new System.Windows.Forms.ComboBox();
			this.lblNmfr = new System.Windows.Forms.Label();
			this.txtModel = new System.Windows.Forms.TextBox();
			this.lblModel = new System.Windows.Forms.Label();
			this.lblMake = new System.Windows.Forms.Label();
			this.cbMake = new System.Windows.Forms.ComboBox();
			this.grpBxMain.SuspendLayout();
			this.pnlMain.SuspendLayout();
			this.tcOptions.SuspendLayout();
			this.tbpAppSett.SuspendLayout();
			this.grbChilde3.SuspendLayout();
			this.tbpConnSett.SuspendLayout();
			this.grbPStngs.SuspendLayout();
			this.grbChilde5.SuspendLayout();
			this.grbChilde2.SuspendLayout();
			this.tbpFireWall.SuspendLayout();
			this.grbChilde1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.CausesValidation = false;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(345, 276);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(62, 20);
			this.btnCancel.TabIndex = 60;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnNext
			// 
			this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnNext.Location = new System.Drawing.Point(272, 276);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(62, 20);
			this.btnNext.TabIndex = 50;
			this.btnNext.Text = "OK";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// grpBxMain
			// 
			this.grpBxMain.Controls.Add(this.pboxSidebar);
			this.grpBxMain.Controls.Add(this.pnlMain);
			this.grpBxMain.Location = new System.Drawing.Point(-3, -17);
			this.grpBxMain.Name = "grpBxMain";
			this.grpBxMain.Size = new System.Drawing.Size(430, 280);
			this.grpBxMain.TabIndex = 14;
			this.grpBxMain.TabStop = false;
			// 
			// pboxSidebar
			// 
			this.pboxSidebar.BackColor = System.Drawing.Color.LimeGreen;
			this.pboxSidebar.Dock = System.Windows.Forms.DockStyle.Left;
			this.pboxSidebar.Location = new System.Drawing.Point(3, 16);
			this.pboxSidebar.Name = "pboxSidebar";
			this.pboxSidebar.Size = new System.Drawing.Size(85, 261);
			this.pboxSidebar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pboxSidebar.TabIndex = 2;
			this.pboxSidebar.TabStop = false;
			// 
			// pnlMain
			// 
			this.pnlMain.Controls.Add(this.tcOptions);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(88, 16);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(339, 261);
			this.pnlMain.TabIndex = 0;
			// 
			// tcOptions
			// 
			this.tcOptions.Controls.Add(this.tbpAppSett);
			this.tcOptions.Controls.Add(this.tbpConnSett);
			this.tcOptions.Controls.Add(this.tbpFireWall);
			this.tcOptions.ItemSize = new System.Drawing.Size(58, 20);
			this.tcOptions.Location = new System.Drawing.Point(-4, 35);
			this.tcOptions.Multiline = true;
			this.tcOptions.Name = "tcOptions";
			this.tcOptions.SelectedIndex = 0;
			this.tcOptions.Size = new System.Drawing.Size(342, 230);
			this.tcOptions.TabIndex = 13;
			// 
			// tbpAppSett
			// 
			this.tbpAppSett.Controls.Add(this.grbChilde3);
			this.tbpAppSett.Location = new System.Drawing.Point(4, 24);
			this.tbpAppSett.Name = "tbpAppSett";
			this.tbpAppSett.Size = new System.Drawing.Size(334, 202);
			this.tbpAppSett.TabIndex = 2;
			this.tbpAppSett.Text = "Application settings";
			this.tbpAppSett.Validating += new System.ComponentModel.CancelEventHandler(this.tbpAppSett_Validating);
			// 
			// grbChilde3
			// 
			this.grbChilde3.Controls.Add(this.cbPriority);
			this.grbChilde3.Controls.Add(this.lblPriority);
			this.grbChilde3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.grbChilde3.Location = new System.Drawing.Point(16, 8);
			this.grbChilde3.Name = "grbChilde3";
			this.grbChilde3.Size = new System.Drawing.Size(304, 184);
			this.grbChilde3.TabIndex = 2;
			this.grbChilde3.TabStop = false;
			// 
			// cbPriority
			// 
			this.cbPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPriority.Location = new System.Drawing.Point(72, 56);
			this.cbPriority.Name = "cbPriority";
			this.cbPriority.Size = new System.Drawing.Size(192, 21);
			this.cbPriority.TabIndex = 12;
			this.cbPriority.SelectedIndexChanged += new System.EventHandler(this.cb_SelectedIndexChanged);
			// 
			// lblPriority
			// 
			this.lblPriority.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblPriority.Location = new System.Drawing.Point(32, 59);
			this.lblPriority.Name = "lblPriority";
			this.lblPriority.Size = new System.Drawing.Size(42, 16);
			this.lblPriority.TabIndex = 6;
			this.lblPriority.Text = "Priority :";
			// 
			// tbpConnSett
			// 
			this.tbpConnSett.Controls.Add(this.grbPStngs);
			this.tbpConnSett.Controls.Add(this.chBoxFRWRD);
			this.tbpConnSett.Controls.Add(this.grbChilde5);
			this.tbpConnSett.Controls.Add(this.grbChilde2);
			this.tbpConnSett.Location = new System.Drawing.Point(4, 24);
			this.tbpConnSett.Name = "tbpConnSett";
			this.tbpConnSett.Size = new System.Drawing.Size(334, 202);
			this.tbpConnSett.TabIndex = 1;
			this.tbpConnSett.Text = "Connection settings";
			this.tbpConnSett.Visible = false;
			this.tbpConnSett.Validating += new System.ComponentModel.CancelEventHandler(this.tbpConnSett_Validating);
			// 
			// grbPStngs
			// 
			this.grbPStngs.Controls.Add(this.btnServer);
			this.grbPStngs.Controls.Add(this.chbManually);
			this.grbPStngs.Controls.Add(this.chbAutoDetect);
			this.grbPStngs.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.grbPStngs.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.grbPStngs.Location = new System.Drawing.Point(32, 104);
			this.grbPStngs.Name = "grbPStngs";
			this.grbPStngs.Size = new System.Drawing.Size(272, 80);
			this.grbPStngs.TabIndex = 22;
			this.grbPStngs.TabStop = false;
			this.grbPStngs.Text = "Proxy Settings";
			// 
			// btnServer
			// 
			this.btnServer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnServer.Location = new System.Drawing.Point(192, 49);
			this.btnServer.Name = "btnServer";
			this.btnServer.Size = new System.Drawing.Size(72, 20);
			this.btnServer.TabIndex = 35;
			this.btnServer.Text = "Advanced";
			this.btnServer.Click += new System.EventHandler(this.btnServer_Click);
			// 
			// chbManually
			// 
			this.chbManually.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chbManually.Location = new System.Drawing.Point(8, 49);
			this.chbManually.Name = "chbManually";
			this.chbManually.Size = new System.Drawing.Size(152, 16);
			this.chbManually.TabIndex = 34;
			this.chbManually.Tag = "";
			this.chbManually.Text = "Manually Set Proxy Server ";
			this.chbManually.CheckedChanged += new System.EventHandler(chbManually_CheckedChanged);
			// 
			// chbAutoDetect
			// 
			this.chbAutoDetect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chbAutoDetect.Location = new System.Drawing.Point(8, 22);
			this.chbAutoDetect.Name = "chbAutoDetect";
			this.chbAutoDetect.Size = new System.Drawing.Size(184, 16);
			this.chbAutoDetect.TabIndex = 33;
			this.chbAutoDetect.Tag = "";
			this.chbAutoDetect.Text = "Enable Automatic Proxy Detection";
			// 
			// chBoxFRWRD
			// 
			this.chBoxFRWRD.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chBoxFRWRD.ForeColor = System.Drawing.Color.RoyalBlue;
			this.chBoxFRWRD.Location = new System.Drawing.Point(41, 47);
			this.chBoxFRWRD.Name = "chBoxFRWRD";
			this.chBoxFRWRD.Size = new System.Drawing.Size(128, 16);
			this.chBoxFRWRD.TabIndex = 21;
			this.chBoxFRWRD.Tag = true;
			this.chBoxFRWRD.Text = "Enable port forwarding";
			this.chBoxFRWRD.CheckedChanged += new System.EventHandler(this.chBoxFRWRD_CheckedChanged);
			// 
			// grbChilde5
			// 
			this.grbChilde5.Controls.Add(this.txtPort);
			this.grbChilde5.Controls.Add(this.lblPort);
			this.grbChilde5.Controls.Add(this.cbProtocol);
			this.grbChilde5.Controls.Add(this.lblProtocol);
			this.grbChilde5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.grbChilde5.Location = new System.Drawing.Point(32, 48);
			this.grbChilde5.Name = "grbChilde5";
			this.grbChilde5.Size = new System.Drawing.Size(272, 55);
			this.grbChilde5.TabIndex = 21;
			this.grbChilde5.TabStop = false;
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(168, 24);
			this.txtPort.MaxLength = 5;
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(56, 20);
			this.txtPort.TabIndex = 23;
			this.txtPort.Tag = "Forward Port";
			this.txtPort.Text = "6300";
			// 
			// lblPort
			// 
			this.lblPort.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblPort.Location = new System.Drawing.Point(136, 27);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(32, 16);
			this.lblPort.TabIndex = 22;
			this.lblPort.Text = "Port :";
			// 
			// cbProtocol
			// 
			this.cbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbProtocol.Location = new System.Drawing.Point(64, 24);
			this.cbProtocol.Name = "cbProtocol";
			this.cbProtocol.Size = new System.Drawing.Size(48, 21);
			this.cbProtocol.TabIndex = 22;
			// 
			// lblProtocol
			// 
			this.lblProtocol.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblProtocol.Location = new System.Drawing.Point(16, 27);
			this.lblProtocol.Name = "lblProtocol";
			this.lblProtocol.Size = new System.Drawing.Size(48, 16);
			this.lblProtocol.TabIndex = 20;
			this.lblProtocol.Text = "Protocol :";
			// 
			// grbChilde2
			// 
			this.grbChilde2.Controls.Add(this.cbNumR);
			this.grbChilde2.Controls.Add(this.lblNmrt);
			this.grbChilde2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.grbChilde2.Location = new System.Drawing.Point(16, 8);
			this.grbChilde2.Name = "grbChilde2";
			this.grbChilde2.Size = new System.Drawing.Size(304, 184);
			this.grbChilde2.TabIndex = 1;
			this.grbChilde2.TabStop = false;
			// 
			// cbNumR
			// 
			this.cbNumR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbNumR.Location = new System.Drawing.Point(106, 12);
			this.cbNumR.Name = "cbNumR";
			this.cbNumR.Size = new System.Drawing.Size(48, 21);
			this.cbNumR.TabIndex = 12;
			this.cbNumR.SelectedIndexChanged += new System.EventHandler(this.cb_SelectedIndexChanged);
			// 
			// lblNmrt
			// 
			this.lblNmrt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblNmrt.Location = new System.Drawing.Point(18, 15);
			this.lblNmrt.Name = "lblNmrt";
			this.lblNmrt.Size = new System.Drawing.Size(90, 16);
			this.lblNmrt.TabIndex = 6;
			this.lblNmrt.Text = "Number of retries :";
			// 
			// tbpFireWall
			// 
			this.tbpFireWall.Controls.Add(this.grbChilde1);
			this.tbpFireWall.Location = new System.Drawing.Point(4, 24);
			this.tbpFireWall.Name = "tbpFireWall";
			this.tbpFireWall.Size = new System.Drawing.Size(334, 202);
			this.tbpFireWall.TabIndex = 0;
			this.tbpFireWall.Text = "Firewall settings";
			// 
			// grbChilde1
			// 
			this.grbChilde1.Controls.Add(this.cbNumFW);
			this.grbChilde1.Controls.Add(this.lblNmfr);
			this.grbChilde1.Controls.Add(this.txtModel);
			this.grbChilde1.Controls.Add(this.lblModel);
			this.grbChilde1.Controls.Add(this.lblMake);
			this.grbChilde1.Controls.Add(this.cbMake);
			this.grbChilde1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.grbChilde1.Location = new System.Drawing.Point(16, 8);
			this.grbChilde1.Name = "grbChilde1";
			this.grbChilde1.Size = new System.Drawing.Size(304, 184);
			this.grbChilde1.TabIndex = 0;
			this.grbChilde1.TabStop = false;
			// 
			// cbNumFW
			// 
			this.cbNumFW.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbNumFW.Location = new System.Drawing.Point(113, 120);
			this.cbNumFW.Name = "cbNumFW";
			this.cbNumFW.Size = new System.Drawing.Size(48, 21);
			this.cbNumFW.TabIndex = 7;
			this.cbNumFW.SelectedIndexChanged += new System.EventHandler(this.cb_SelectedIndexChanged);
			// 
			// lblNmfr
			// 
			this.lblNmfr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblNmfr.Location = new System.Drawing.Point(15, 123);
			this.lblNmfr.Name = "lblNmfr";
			this.lblNmfr.Size = new System.Drawing.Size(96, 16);
			this.lblNmfr.TabIndex = 6;
			this.lblNmfr.Text = "Number of firewalls :";
			// 
			// txtModel
			// 
			this.txtModel.Location = new System.Drawing.Point(51, 81);
			this.txtModel.MaxLength = 20;
			this.txtModel.Name = "txtModel";
			this.txtModel.Size = new System.Drawing.Size(200, 20);
			this.txtModel.TabIndex = 5;
			// 
			// lblModel
			// 
			this.lblModel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblModel.Location = new System.Drawing.Point(15, 83);
			this.lblModel.Name = "lblModel";
			this.lblModel.Size = new System.Drawing.Size(40, 16);
			this.lblModel.TabIndex = 4;
			this.lblModel.Text = "Model :";
			// 
			// lblMake
			// 
			this.lblMake.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblMake.Location = new System.Drawing.Point(15, 44);
			this.lblMake.Name = "lblMake";
			this.lblMake.Size = new System.Drawing.Size(36, 16);
			this.lblMake.TabIndex = 3;
			this.lblMake.Text = "Make :";
			// 
			// cbMake
			// 
			this.cbMake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMake.Location = new System.Drawing.Point(51, 40);
			this.cbMake.Name = "cbMake";
			this.cbMake.Size = new System.Drawing.Size(200, 21);
			this.cbMake.TabIndex = 2;
			this.cbMake.SelectedIndexChanged += new System.EventHandler(this.cb_SelectedIndexChanged);
			// 
			// OptionsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(420, 306);
			this.Controls.Add(this.grpBxMain);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnNext);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.Closed += new System.EventHandler(this.OptionsForm_Closed);
			this.Load += new System.EventHandler(this.OptionsForm_Load);
			this.grpBxMain.ResumeLayout(false);
			this.pnlMain.ResumeLayout(false);
			this.tcOptions.ResumeLayout(false);
			this.tbpAppSett.ResumeLayout(false);
			this.grbChilde3.ResumeLayout(false);
			this.tbpConnSett.ResumeLayout(false);
			this.grbPStngs.ResumeLayout(false);
			this.grbChilde5.ResumeLayout(false);
			this.grbChilde5.PerformLayout();
			this.grbChilde2.ResumeLayout(false);
			this.tbpFireWall.ResumeLayout(false);
			this.grbChilde1.ResumeLayout(false);
			this.grbChilde1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion


      /// <summary>
      /// If the image lookup returns null, the designer's lime green background stays visible on
      /// the sidebar.
      /// </summary>
      private void LoadResources()
      {
         Bitmap bmpSmDlg = ConfigurationManager.GetImage("DIALOG_IMAGE");
            
         if(bmpSmDlg != null)
            this.pboxSidebar.Image = bmpSmDlg;
      }

      /// <summary>
      /// Each entry uses the same string for its name and value, so the stored options hold the
      /// displayed text.
      /// </summary>
      private void UpdateCBM()
		{
			ArrayList ar = new ArrayList();
			
         ar.Add(new ComboBoxMember("Actiontec", "Actiontec"));
			ar.Add(new ComboBoxMember("D-LINK", "D-LINK" ));
			ar.Add(new ComboBoxMember("Linksys", "Linksys" ));
			ar.Add(new ComboBoxMember("US Robotics", "US Robotics" ));
			ar.Add(new ComboBoxMember("Netgear", "Netgear" ));
         ar.Add(new ComboBoxMember("IP Tables", "IP Tables"));
			ar.Add(new ComboBoxMember("CISCO", "CISCO" ));
			ar.Add(new ComboBoxMember("Watchguard", "Watchguard" ));

			// The data source is set first, and then DisplayMember and ValueMember point at the
			// Name and Value properties of ComboBoxMember. SelectedValue is matched against Value,
			// so a default can only be found once ValueMember is set.
			cbMake.DataSource		= ar;
			cbMake.DisplayMember	= "Name";
			cbMake.ValueMember		= "Value";
			// This sets the default selection, which LoadSettings later overrides with the stored
			// make.
			cbMake.SelectedValue	= "Netgear" ;
		}

		/// <summary>
		/// The counts are strings from "1" to "10". LoadSettings can select an entry only when the
		/// stored count is exactly one of these strings, for example "3".
		/// </summary>
		private void UpdateCBNFW()
		{
			ArrayList ar = new ArrayList();
			
			ar.Add(new ComboBoxMember("1", "1"));
			ar.Add(new ComboBoxMember("2", "2" ));
			ar.Add(new ComboBoxMember("3", "3" ));
			ar.Add(new ComboBoxMember("4", "4" ));
			ar.Add(new ComboBoxMember("5", "5" )); 
			ar.Add(new ComboBoxMember("6", "6" ));
			ar.Add(new ComboBoxMember("7", "7" ));
			ar.Add(new ComboBoxMember("8", "8" ));
			ar.Add(new ComboBoxMember("9", "9" ));
			ar.Add(new ComboBoxMember("10", "10" ));
			
			cbNumFW.DataSource			= ar;
			cbNumFW.DisplayMember		= "Name";
			cbNumFW.ValueMember			= "Value";
			cbNumFW.SelectedValue		= "1";
		}

		private void UpdateCBNR()
		{
			ArrayList ar = new ArrayList();
			
			ar.Add(new ComboBoxMember("1", "1"));
			ar.Add(new ComboBoxMember("2", "2" ));
			ar.Add(new ComboBoxMember("3", "3" ));
			ar.Add(new ComboBoxMember("4", "4" )); 
			
			cbNumR.DataSource			= ar;
			cbNumR.DisplayMember		= "Name";
			cbNumR.ValueMember			= "Value";
			// With four entries, the highest retry count is selected by default.
			cbNumR.SelectedValue		= "4";
		}

		/// <summary>
		/// The four names are stored as plain text in Options.Priority, and nothing in this form
		/// maps them to any other value. High is the default until LoadSettings applies the stored
		/// choice.
		/// </summary>
		private void UpdateCBPr()
		{
			ArrayList ar = new ArrayList();
			
            ar.Add(new ComboBoxMember("Idle", "Idle"));
            ar.Add(new ComboBoxMember("Normal", "Normal"));
			ar.Add(new ComboBoxMember("High", "High" ));
			ar.Add(new ComboBoxMember("RealTime", "RealTime" )); 
			
			cbPriority.DataSource		= ar;
			cbPriority.DisplayMember	= "Name";
			cbPriority.ValueMember		= "Value";
			cbPriority.SelectedValue	= "High";
		}

		private void UpdateCBPrt()
		{
			ArrayList ar = new ArrayList();
			   
			// TCP is the only protocol listed, and no default is set here; LoadSettings picks the
			// stored value.
			ar.Add(new ComboBoxMember("TCP", "TCP"));

			cbProtocol.DataSource		= ar;
			cbProtocol.DisplayMember	= "Name";
			cbProtocol.ValueMember		= "Value";
		}

		private void CheckCHBoxState()
		{
			// Port and protocol follow the forwarding box, and the proxy server button follows the
			// manual proxy box. The check box handlers keep these same rules after load.
			txtPort.Enabled = cbProtocol.Enabled		= chBoxFRWRD.Checked	;
   
            btnServer.Enabled = chbManually.Checked;
		}

		/// <summary>
		/// The port is the only field checked. The other inputs are drop-down lists or txtModel,
		/// whose length is capped at 20 characters by MaxLength.
		/// </summary>
		private bool ValidateInput()
		{
			return ValidtePort(txtPort, chBoxFRWRD.Checked);
		}

		private bool ValidtePort(TextBox txtBox, bool enable)
		{
			bool retValue = true;
 			
			// An unchecked forwarding box always passes, whatever the text. An empty port also
			// passes and is saved as empty text.
			if (!enable) return true;
			
			try 
			{
				if (txtBox.Text == string.Empty) return true;
				int port = Convert.ToInt32(txtBox.Text);
				// The range is inclusive, 0 to 65535. For example, "65535" is accepted and "65536"
				// fails. MaxLength 5 stops longer input, but non-digits and a sign such as "-1"
				// can still reach Convert, so both the exception path and the lower bound are
				// needed.
				if (port < 0 || port > 65535) retValue  = false;
			}
			catch 
			{
				retValue  = false;
			}
 
			// One message covers both bad cases. The field's Tag is passed as the name shown in
			// the error text.
			if(!retValue)
				MessageForm.Show(this, ConfigurationManager.GetString("ERROR_VALUE",(string) txtBox.Tag), ConfigurationManager.GetString("MSGBOX_CAPTION_VALIDATE"), TypeIcon.ERROR);
 
			return retValue;
		}

      /// <summary>
      /// Setting chbManually.Checked fires chbManually_CheckedChanged only when the value actually
      /// changes. If the stored value equals the designer default, no event runs, and
      /// CheckCHBoxState after this method is what sets btnServer correctly.
      /// </summary>
      private void LoadSettings()
      {
         cbMake.SelectedValue			= Options.Make;
         txtModel.Text					= Options.Model;
         cbNumFW.SelectedValue			= Options.FireWall_Num;
         cbNumR.SelectedValue			= Options.Retries_Num;
         // Tag is set to false around the load so that the CheckedChanged handler skips the
         // port-forwarding notice, which should only appear when the user ticks the box; the Tag
         // is set back to true afterwards.
         chBoxFRWRD.Tag					= false;
         chBoxFRWRD.Checked				= Options.Port_frwrd;
         chBoxFRWRD.Tag					= true;
         cbProtocol.SelectedValue		= Options.Protocol;
         txtPort.Text					= Options.Port;	
         cbPriority.SelectedValue		= Options.Priority;
         chbAutoDetect.Checked			= Options.AutoDetectProxy;
         chbManually.Checked			= Options.ManuallyProxy;
      }

      private void SaveSettings()
      {
         try
         {
            // ToString on SelectedValue stores the string Value of the chosen entry, such as
            // "Netgear" or "3", which is the same form LoadSettings expects to read back.
            Options.Make					= cbMake.SelectedValue.ToString();
            Options.Model					= txtModel.Text;		
            Options.FireWall_Num			= cbNumFW.SelectedValue.ToString();	
            Options.Retries_Num			= cbNumR.SelectedValue.ToString();	
            Options.Port_frwrd			= chBoxFRWRD.Checked;				
            Options.Protocol				= cbProtocol.SelectedValue.ToString();				
            Options.Port					= txtPort.Text;				
            Options.Priority				= cbPriority.SelectedValue.ToString();							
            Options.AutoDetectProxy		= chbAutoDetect.Checked;
            Options.ManuallyProxy		= chbManually.Checked;
         }
         catch{}
         finally
         {
            // The options are saved in the finally block even when an assignment above throws. A
            // null SelectedValue, for instance, stops the copy partway, and the values already
            // assigned are still saved while the later ones are not.
            Options.SaveOptions();
         }
      }

		/// <summary>
		/// This runs only from the OK button. Setting DialogResult to OK before Close makes
		/// ShowDialog in Show return OK. The close then raises OptionsForm_Closed, which disposes
		/// the form.
		/// </summary>
		private void btnNext_Click(object sender, System.EventArgs e)
		{
         // When validation fails, nothing is saved and the dialog stays open.
         if(!ValidateInput())
            return;

         SaveSettings();
      
         this.DialogResult = DialogResult.OK;
         this.Close();
		}

		private void OptionsForm_Load(object sender, System.EventArgs e)
		{
			// Each Update method gives its combo a new list and a default selection, except the
			// protocol list, which gets no default.
			UpdateCBM();
			UpdateCBNFW();
			UpdateCBNR();
			UpdateCBPr();
			UpdateCBPrt();

         // Stored values are applied only after every combo box has its data source, because
         // setting SelectedValue on a combo with no items selects nothing. CheckCHBoxState then
         // runs last, so the enabled states match the loaded check boxes.
         LoadSettings();

			CheckCHBoxState();
      }

		/// <summary>
		/// The designer gives btnCancel a DialogResult of Cancel, so ShowDialog returns Cancel and
		/// no value reaches Options. CausesValidation is false on this button, so a bad port does
		/// not stop it.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			
			this.Close();
		}

      private void OptionsForm_Closed(object sender, System.EventArgs e)
      {
         // Closing disposes the form from inside its own Closed event. The Dispose override
         // unhooks the handlers before the base disposal runs.
         this.Dispose(true);
      }


      private void chBoxFRWRD_CheckedChanged(object sender, System.EventArgs e)
      {
         // The notice shows only when the box becomes checked and its Tag holds true. The null
         // check means that clearing the Tag suppresses the notice rather than throwing on the
         // unboxing cast.
         if(((CheckBox)sender).Checked && ((CheckBox)sender).Tag != null && (bool)((CheckBox)sender).Tag)
            MessageForm.Show(this, ConfigurationManager.GetString("ENABLE_PORT_FORWARDING"), ConfigurationManager.GetString("DEFAULT_CAPTION", "1.0.0.1"), TypeIcon.MESSAGE);
            
         // This line runs whether or not the notice appeared. The port and protocol controls
         // therefore follow every change, including the one LoadSettings makes while the Tag is
         // cleared.
         txtPort.Enabled = cbProtocol.Enabled = ((CheckBox)sender).Checked; 
      }

		private void cb_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ComboBox cb = (ComboBox) sender;
			if (cb.Name == "cbPriority")	
			{
			}
		}

      /// <summary>
      /// The proxy server dialog opens modally over this form, and its DialogResult is not read.
      /// This button is enabled only while the manual proxy box is checked.
      /// </summary>
      private void btnServer_Click(object sender, System.EventArgs e)
      {
          ServerSettings ss = new ServerSettings();

          ss.ShowDialog(this);
      }

      /// <summary>
      /// This handler keeps the rule that CheckCHBoxState applies once at load: btnServer is usable
      /// only while manual proxy is chosen.
      /// </summary>
      private void chbManually_CheckedChanged(object sender, System.EventArgs e)
      {
         btnServer.Enabled = ((CheckBox)sender).Checked;
      }


      private void tbpAppSett_Validating(object sender, System.ComponentModel.CancelEventArgs e)
      {
         // Both tab pages run the same port check, so leaving either page with a bad port cancels
         // the focus change. The Cancel button sets CausesValidation to false, so closing through
         // it is never blocked by this check.
         e.Cancel = !ValidateInput();
      }

      /// <summary>
      /// This handler runs the same port check as tbpAppSett_Validating.
      /// </summary>
      private void tbpConnSett_Validating(object sender, System.ComponentModel.CancelEventArgs e)
      {
         e.Cancel = !ValidateInput();
      }
	  
		/// <summary>
		/// The tab is chosen before ShowDialog, so the form opens on it. Any TabFocus value other
		/// than the three pages leaves the designer default, the application settings tab.
		/// </summary>
		public static DialogResult Show(Form owner, TabFocus tbFocus)
		{
         OptionsForm frmOpt		= new OptionsForm();

			// The three tests are separate ifs, but tbFocus holds a single value, so at most one
			// of them changes the selected tab.
			if(tbFocus == TabFocus.Page_1)
            frmOpt.tcOptions.SelectedTab	= frmOpt.tbpAppSett;
         
			if(tbFocus == TabFocus.Page_2)
				frmOpt.tcOptions.SelectedTab = frmOpt.tbpConnSett;

			if(tbFocus == TabFocus.Page_3)
				frmOpt.tcOptions.SelectedTab = frmOpt.tbpFireWall;

			// ShowDialog returns after the form has closed and, through OptionsForm_Closed, has
			// been disposed. Only the returned DialogResult is used after this point.
			return frmOpt.ShowDialog(owner);
		}
   }
}
