/*
 * Shows a modal question dialog with a message, an icon and two buttons whose DialogResult values
 * are Yes and No. Show creates a new form for each call and passes the text to ResizeTextControl
 * before setting it. It then picks the image and, for P2PERROR and WARNING, relabels and widens
 * the buttons through DisplaceButton. NewSize widens the window and moves both buttons when the
 * message box grows. The Closed handler disposes the form, so an instance serves only one Show
 * call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using utils.helpers;

namespace utils.controls
{
	public class QuestionForm : BaseMsgForm
	{
		private const int maxHeightWindow = 128;
		private const int maxWidthWindow = 650;		

		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.PictureBox pctrBox;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.TextBox lblMessage;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent runs first because it sets the designer caption; LoadResources then
		/// replaces that caption and sets the icon.
		/// </summary>
		private QuestionForm()
		{
			InitializeComponent();		
			LoadResources();	
		}

		protected override void WndProc( ref Message m )
		{
			base.WndProc( ref m );
		}

		/// <summary>
		/// KeyPreview lets the form see Esc before the focused button; closing this way sets no
		/// button result, so ShowDialog returns Cancel.
		/// </summary>
		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			if (e.KeyChar==(char)27)
				Close();
		}

		protected override void Dispose( bool disposing )
		{
			Closed -= new System.EventHandler(this.QuestionForm_Closed);			
			btnYes.Click -= new EventHandler(this.btn_Click);            
			btnNo.Click -= new EventHandler(this.btn_Click);            
			if( disposing )
				if(components != null)				
					components.Dispose();			
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Enter clicks Yes through AcceptButton; no CancelButton is set, so Esc depends on
		/// OnKeyPress.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnYes = new System.Windows.Forms.Button();
			this.pctrBox = new System.Windows.Forms.PictureBox();
			this.btnNo = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btnYes
			// 
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnYes.Location = new System.Drawing.Point(118, 70);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(62, 20);
			this.btnYes.TabIndex = 10;
			this.btnYes.Text = "Yes";			
			this.btnYes.Click +=new EventHandler(this.btn_Click);
			// 
			// pctrBox
			// 
			this.pctrBox.Location = new System.Drawing.Point(8, 7);
			this.pctrBox.Name = "pctrBox";
			this.pctrBox.Size = new System.Drawing.Size(32, 32);
			this.pctrBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pctrBox.TabIndex = 9;
			this.pctrBox.TabStop = false;
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNo.Location = new System.Drawing.Point(182, 70);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(62, 20);
			this.btnNo.TabIndex = 8;
			this.btnNo.Text = "No";			
			this.btnNo.Click +=new EventHandler(this.btn_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.AutoSize = false;
			this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
			this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblMessage.Location = new System.Drawing.Point(44, 7);
			this.lblMessage.Multiline = true;
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.ReadOnly = true;
			this.lblMessage.Size = new System.Drawing.Size(200, 56);
			this.lblMessage.TabIndex = 11;
			this.lblMessage.Text = "";
			// 
			// QuestionForm
			// 
			this.AcceptButton = this.btnYes;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(249, 96);
			this.KeyPreview = true;
			this.ControlBox = false;
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.pctrBox);
			this.Controls.Add(this.btnNo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "QuestionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Leaf";			
			this.Closed +=new EventHandler(this.QuestionForm_Closed);
			this.TopLevel = true;			
			this.ResumeLayout(false);
		}
		#endregion

		private void LoadResources()
		{				
			this.Text = ConfigurationManager.GetString("DEFAULT_CAPTION");
	
			Icon defaulticon = ConfigurationManager.GetIconNewSize("WINDOW_ICON",16,16);
			if (defaulticon != null)
				this.Icon = defaulticon;	
			
			// This assignment replaces the one above; Show overrides it only when it gets a
			// non-empty caption.
			this.Text = ConfigurationManager.AppName;
		}

		protected override void NewSize(Size newSize)
		{							
			// Growth of the message box width; the window and both buttons shift right by the same
			// amount.
			int deltasize = newSize.Width - lblMessage.Width;			
			SuspendLayout();
		
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			// Resets to the designer size first so repeated calls do not keep adding the width
			// delta.
			ClientSize = new System.Drawing.Size(249, 96);
			lblMessage.Width = newSize.Width;
			// The box keeps its height; a vertical scroll bar is added only when the needed height
			// is greater.
			if (lblMessage.Height<newSize.Height)
				lblMessage.ScrollBars = ScrollBars.Vertical;
			Width += deltasize;
			btnNo.Location = new System.Drawing.Point(182 + deltasize, 70);
			btnYes.Location = new System.Drawing.Point(118 + deltasize, 70);						

			ResumeLayout(false);
		}

		private void DisplaceButton(string yestxt, string notxt)
		{
			Graphics g1 = btnYes.CreateGraphics();
			Graphics g2 = btnNo.CreateGraphics();
			SizeF yesstring = g1.MeasureString(yestxt,btnYes.Font);
			SizeF nostring = g2.MeasureString(notxt,btnNo.Font);
			g1.Dispose();
			g2.Dispose();
			// Extra width the longer label needs, with 6 px padding, beyond the current button width;
			// no resize when it already fits.
			int deltawdth = Convert.ToInt32(Math.Max(yesstring.Width,nostring.Width)) + 6 - btnYes.Width;
			// Labels are set before the early return, so short labels still replace Yes and No.
			btnYes.Text = yestxt;
			btnNo.Text = notxt;

			if (deltawdth<0) 
				return;
						
			// Example: labels measuring 70 and 40 px with 62 px buttons give a delta of 14; both
			// buttons become 76 px wide, No moves 14 px right and Yes stays in place.
			if (yesstring.Width>=nostring.Width)
			{
				btnYes.Width = Convert.ToInt32(yesstring.Width)+6;
				btnNo.Width = Convert.ToInt32(yesstring.Width)+6;
			}

			if (yesstring.Width<nostring.Width)
			{
				btnYes.Width = Convert.ToInt32(nostring.Width)+6;
				btnNo.Width = Convert.ToInt32(nostring.Width)+6;
			}

			btnNo.Location = new System.Drawing.Point(btnNo.Location.X + deltawdth,btnNo.Location.Y);		
			// Both buttons widen by the delta, so the form grows by twice that.
			Width += deltawdth * 2;
		}	

		/// <summary>
		/// Each button's DialogResult supplies the value Show returns.
		/// </summary>
		private void btn_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void QuestionForm_Closed(object sender, System.EventArgs e)
		{
			// Disposes on Closed, so the form must not be touched after ShowDialog returns.
			Dispose(true);
		}

		public static DialogResult Show(Form parent,string text,string caption, TypeIcon iCon, params string[] names)
		{			
			QuestionForm msgQuestion = new QuestionForm();
			if (text!=null && text!=String.Empty)
			{				
				msgQuestion.ResizeTextControl(text,msgQuestion.lblMessage);					
				msgQuestion.lblMessage.Text = text;
			}

			if (caption!=null && caption!=String.Empty)
				msgQuestion.Text = caption;

			Bitmap image = null;
			// QUESTION keeps the Yes and No labels; a type that matches none of the three checks
			// leaves the picture box empty.
			if (iCon.Equals(TypeIcon.QUESTION))
				image = ConfigurationManager.GetImage("ICON_QUESTION_MESSAGE");    
			
			if (iCon.Equals(TypeIcon.P2PERROR))
			{
				// Custom labels need at least two names; otherwise the defaults are used.
				if (names.Length>1)
					msgQuestion.DisplaceButton(names[0],names[1]);
				else
					msgQuestion.DisplaceButton("OK","Cuncel");
				image = ConfigurationManager.GetImage("ICON_ERROR_MESSAGE");    
			}

			if (iCon.Equals(TypeIcon.WARNING))
			{
				// With two or more names the WARNING buttons read Quit and Continue; the given
				// names are not used.
				if (names.Length>1)
					msgQuestion.DisplaceButton("Quit","Continue");
				else
					msgQuestion.DisplaceButton("OK","Cuncel");

				image = ConfigurationManager.GetImage("ICON_WARNING_MESSAGE");				
			}

			if (image!=null)
				msgQuestion.pctrBox.Image = image;   

			DialogResult result = DialogResult.None;
			// Without a visible parent, the designer's CenterScreen position applies.
			if (parent!=null)
			{
				if (parent.Visible)
					msgQuestion.StartPosition = FormStartPosition.CenterParent;
				result = msgQuestion.ShowDialog(parent);
				// Gives focus back to the parent after the modal dialog closes.
				parent.Activate();
			}

			else result = msgQuestion.ShowDialog();
			
			return result;
		}
	}
}
