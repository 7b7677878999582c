/*
 * Provides a custom modal message box built on BaseMsgForm, with a read-only text area, an icon
 * picture and one button. A static Show creates a fresh instance and fills in the text and
 * caption. It picks an image by TypeIcon, shows the box modally and returns the DialogResult. The
 * form disposes itself when closed, so each instance is used for one display only. Two Show
 * overloads take either a Form owner or a raw window handle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using utils.helpers;

namespace utils.controls
{
	public class MessageForm : BaseMsgForm
	{
		private System.Windows.Forms.TextBox lblMessage;
		private System.Windows.Forms.PictureBox pctrBox;
		private System.Windows.Forms.Button btnCancel;

		private MessageForm()
		{
			InitializeComponent();
			// Sets the default caption and window icon. A caption passed to Show later overrides
			// it.
			LoadResources();
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
		} // EndWinFunc()

		/// <summary>
		/// Character 27 is Escape. KeyPreview is set in the designer, so the form sees the key even
		/// when a child control has focus.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar == 27)
				Close();
		}

		/// <summary>
		/// Unsubscribes both handlers before base disposal. Dispose is also called from the Closed
		/// handler.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			this.btnCancel.Click -= new EventHandler(btnCancel_Click);
			Closed -= new EventHandler(MessageForm_Closed);
			base.Dispose( disposing );
		}

		#region Windows Form Designer
		private void InitializeComponent()
		{
            this.lblMessage = new System.Windows.Forms.TextBox();
            this.pctrBox = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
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
            this.lblMessage.TabIndex = 6;
            this.lblMessage.Text = "";
            // 
            // pctrBox
            // 
            this.pctrBox.Location = new System.Drawing.Point(4, 7);
            this.pctrBox.Name = "pctrBox";
            this.pctrBox.Size = new System.Drawing.Size(32, 32);
            this.pctrBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pctrBox.TabIndex = 5;
            this.pctrBox.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(181, 68);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(62, 20);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "OK";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // MessageForm
            // 
            this.AcceptButton = this.btnCancel;
            this.KeyPreview = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(249, 96);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.pctrBox);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Closed += new System.EventHandler(this.MessageForm_Closed);
            this.TopLevel = true;
            this.ResumeLayout(false);
        } // EndPrivateFunc()
		#endregion

		/// <summary>
		/// Загрузка ресурсов.
		/// </summary>
		private void LoadResources()
		{
			this.Text		= ConfigurationManager.GetString("DEFAULT_CAPTION");
			// If the icon resource is missing, the form keeps its default icon.
			Icon iconMain = ConfigurationManager.GetIconNewSize("WINDOW_ICON", 16, 16);

			if (iconMain != null) { Icon = iconMain; }
		} // EndPrivateFunc()

		/// <summary>
		/// Widens the text box to the requested width and grows the form by the same delta. It also
		/// shifts the button right by that delta. For example, a width of 300 against a 200-wide
		/// box gives delta 100 and a button at x 281. A vertical scrollbar is added when the
		/// requested height exceeds the box height.
		/// </summary>
		protected override void NewSize(Size newSize)
		{
			int delta						= newSize.Width - this.lblMessage.Width;
			this.SuspendLayout();
			this.lblMessage.Width	= newSize.Width;

			if(this.lblMessage.Height < newSize.Height)
				this.lblMessage.ScrollBars	= System.Windows.Forms.ScrollBars.Vertical;
			
			this.Width         += delta;
			this.btnCancel.Location = new Point(181 + delta, 70);
			this.ResumeLayout(false);
		} // EndPrivateFunc()

		private void CenterButton()
		{
			// Integer halving centres the button horizontally. A client width of 249 and a button
			// width of 62 give 124 - 31 = 93.
			this.btnCancel.Location = new Point(Convert.ToInt32(this.ClientSize.Width/2) - Convert.ToInt32(this.btnCancel.Size.Width/2),
				this.btnCancel.Location.Y);
		} // EndPrivateFunc()

		/// <summary>
		/// The button is resized to the measured caption plus 6 px padding, then centred.
		/// </summary>
		private void CenterButton(string text)
		{
			Graphics drawingObject;
			SizeF stringSize;
			drawingObject	= this.btnCancel.CreateGraphics();
			stringSize		= drawingObject.MeasureString(text, this.btnCancel.Font);
			drawingObject.Dispose();
			this.btnCancel.Width = Convert.ToInt32(stringSize.Width) + 6;
			this.btnCancel.Text	= text;
			this.btnCancel.Location = new Point(Convert.ToInt32(this.ClientSize.Width/2) -
											Convert.ToInt32(this.btnCancel.Size.Width/2), this.btnCancel.Location.Y);
		} // EndPrivateFunc()
		#region events

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		} // EndPrivateFunc()

		private void MessageForm_Closed(object sender, EventArgs e)
		{
			// Disposes on close, so the form cannot be shown again. Show takes its result from the
			// ShowDialog return value.
			Dispose(true);
		} // EndPrivateFunc()

		#endregion

		#region public function

		/// <summary>
		/// Empty or null text and caption leave the designer and resource defaults. The TypeIcon
		/// checks are independent, and an unmatched value leaves no image. LOGINERROR and P2PERROR
		/// also reposition the button. CenterParent applies only when the owner is visible, and the
		/// owner is reactivated after the box closes.
		/// </summary>
		public static DialogResult Show(Form owner, string text, string caption, TypeIcon iCon)
		{
			MessageForm message = new MessageForm();

			if((text != null) && (text != String.Empty))
			{
				// Sizing runs before the text is assigned.
				message.ResizeTextControl(text, message.lblMessage);
				message.lblMessage.Text = text;
			}
			if((caption != null) && (caption != String.Empty))
			{ message.Text = caption; }

			Bitmap img = null;

			if(iCon.Equals(TypeIcon.WARNING))
			{ img = ConfigurationManager.GetImage("ICON_WARNING_MESSAGE"); }
			if(iCon.Equals(TypeIcon.MESSAGE))
			{ img = ConfigurationManager.GetImage("ICON_MESSAGE"); }
			if(iCon.Equals(TypeIcon.ERROR))
			{ img = ConfigurationManager.GetImage("ICON_ERROR_MESSAGE"); }
			if(iCon.Equals(TypeIcon.LOGINERROR))
			{
				message.CenterButton();
				img = ConfigurationManager.GetImage("LOGIN_DIALOG_IMAGE");
			} // EndIfStatement
			if(iCon.Equals(TypeIcon.P2PERROR))
			{
				message.CenterButton("Restart Application");
				img = ConfigurationManager.GetImage("ICON_ERROR_MESSAGE");
			} // EndIfStatement

			if(img != null) { message.pctrBox.Image = img; }

			DialogResult resultForm = DialogResult.None;

			if(owner != null)
			{
				if(owner.Visible) { message.StartPosition = FormStartPosition.CenterParent; }
				resultForm = message.ShowDialog(owner);
				owner.Activate();			// location of the focus after message box close
			}
			else
			{ resultForm = message.ShowDialog(); }

			return resultForm;
		} // EndPublicFunc()

		/// <summary>
		/// A non-zero handle is wrapped in Win32Window as the dialog owner, and the box always
		/// centres on it. Unlike the Form overload, nothing is reactivated afterwards. A zero
		/// handle shows the box unowned, centred on screen.
		/// </summary>
		public static DialogResult Show(IntPtr hWnd, string text, string caption, TypeIcon iCon)
		{
			MessageForm message = new MessageForm();

			if((text != null) && (text != String.Empty))
			{
				message.ResizeTextControl(text, message.lblMessage);
				message.lblMessage.Text = text;
			}
			if((caption != null) && (caption != String.Empty))
			{ message.Text = caption; }

			Bitmap img = null;

			if(iCon.Equals(TypeIcon.WARNING))
			{ img = ConfigurationManager.GetImage("ICON_WARNING_MESSAGE"); }
			if(iCon.Equals(TypeIcon.MESSAGE))
			{ img = ConfigurationManager.GetImage("ICON_MESSAGE"); }
			if(iCon.Equals(TypeIcon.ERROR))
			{ img = ConfigurationManager.GetImage("ICON_ERROR_MESSAGE"); }
			if(iCon.Equals(TypeIcon.LOGINERROR))
			{
				message.CenterButton();
				img = ConfigurationManager.GetImage("LOGIN_DIALOG_IMAGE");
			} // EndIfStatement
			if(iCon.Equals(TypeIcon.P2PERROR))
			{
				message.CenterButton("Restart Application");
				img = ConfigurationManager.GetImage("ICON_ERROR_MESSAGE");
			} // EndIfStatement

			if(img != null) { message.pctrBox.Image = img; }

			DialogResult resultForm = DialogResult.None;

			if(hWnd != IntPtr.Zero)
			{
				message.StartPosition = FormStartPosition.CenterParent;
				resultForm = message.ShowDialog(new Win32Window(hWnd));
			}
			else
			{ resultForm = message.ShowDialog(); }

			return resultForm;
		} // EndPublicFunc()

		#endregion
	} // EndPublicClass
} // EndNamespace
