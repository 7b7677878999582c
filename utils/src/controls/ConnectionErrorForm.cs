/*
 * Modal error dialog built on BaseMsgForm and shown through the static Show overloads. Each
 * overload fills in the message, icon and caption, shows the form modally over the owner,
 * reactivates the owner and disposes the form. The first overload keeps OK and Cancel but hides
 * the error-code box, support link and info label. The second hides Cancel, centres OK and puts an
 * error list into the RichTextBoxEx; its estimated height grows the form and moves the buttons
 * down. ResizeLabel estimates wrapped text height and passes the result by control name to
 * NewSize1 or NewSize2.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using utils.helpers;

namespace utils.controls
{
	public class ConnectionErrorForm : BaseMsgForm
	{
		private TextBox lblMessage;
		private PictureBox pctrBox;
		private Button btnOK;
		private Label lblMoreInfo;
		private LinkLabel linklblMoreInfo;
		private utils.controls.RichTextBoxEx lblErrorCode;
		private Button btnCancel;
		private Container components = null;

		public ConnectionErrorForm():base()
		{			
			InitializeComponent();
			LoadResources(); //Загрузка ресурсов
			// RichTextBoxEx casts its Owner to ConnectionErrorForm to move focus to OK, so this
			// must be set before it handles mouse events.
			lblErrorCode.Owner=this;
		}		
		protected override void WndProc(ref Message m)
		{	
			base.WndProc(ref m);	
		}   
		/// <summary>
		/// Действия при нажатии на кнопку ESC на клавиатуре
		/// </summary>			
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// KeyPreview, set in InitializeComponent, lets the form see ESC even when a child
			// control has focus.
			if(e.KeyChar==27) Close(); //Действие по кнопке ESC
		}
		protected override void Dispose( bool disposing )
		{
			linklblMoreInfo.LinkClicked	-= new LinkLabelLinkClickedEventHandler(linklblMoreInfo_LinkClicked);
			this.Closed				-= new EventHandler(ConnectionErrorForm_Closed);
			linklblMoreInfo.MouseMove  -= new MouseEventHandler(linklblMoreInfo_MouseMove);
			linklblMoreInfo.MouseLeave -= new EventHandler(linklblMoreInfo_MouseLeave);
			if(disposing)if(components != null) components.Dispose();
			base.Dispose(disposing);
		}		
		private void InitializeComponent()
		{
			this.lblMessage = new TextBox(); 
			this.pctrBox = new PictureBox();
			this.btnOK = new Button();
			this.lblMoreInfo = new Label();
			this.linklblMoreInfo = new LinkLabel();
			this.lblErrorCode = new utils.controls.RichTextBoxEx();
			this.btnCancel = new Button();
			this.SuspendLayout();			
			// 
			// lblMessage			
			//
			this.lblMessage.BackColor = SystemColors.Control;
			this.lblMessage.BorderStyle = BorderStyle.None;
			this.lblMessage.Location = new Point(48, 8);
			this.lblMessage.Multiline = true;
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.ReadOnly = true;
			this.lblMessage.Size = new Size(336, 60);
			this.lblMessage.TabIndex = 9;
			// 
			// pctrBox
			// 
			this.pctrBox.Location = new Point(8, 8);
			this.pctrBox.Name = "pctrBox";
			this.pctrBox.Size = new Size(32, 32);
			this.pctrBox.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pctrBox.TabIndex = 8;
			this.pctrBox.TabStop = false;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location =  new Point(244, 125);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(62, 20);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			// 
			//lblMoreInfo
			//
			this.lblMoreInfo.FlatStyle = FlatStyle.System;
			this.lblMoreInfo.Location = new Point(48,72);
			this.lblMoreInfo.Name = "lblMoreInfo";
			this.lblMoreInfo.Size = new Size(336,16);
			this.lblMoreInfo.TabIndex = 10;
			//
			//linklblMoreInfo
			//
			this.linklblMoreInfo.FlatStyle = FlatStyle.System;
			this.linklblMoreInfo.Location = new Point(46, 86);
			this.linklblMoreInfo.Name = "linklblMoreInfo";
			this.linklblMoreInfo.Size = new Size(336,16);
			this.linklblMoreInfo.TabIndex = 11;			
			this.linklblMoreInfo.VisitedLinkColor = SystemColors.HotTrack;
			this.linklblMoreInfo.MouseLeave += new EventHandler(linklblMoreInfo_MouseLeave);
			this.linklblMoreInfo.MouseMove += new MouseEventHandler(linklblMoreInfo_MouseMove);
			this.linklblMoreInfo.LinkClicked += new LinkLabelLinkClickedEventHandler(linklblMoreInfo_LinkClicked);
			//
			//lblErrorCode
			//
			this.lblErrorCode.BackColor = SystemColors.Control;
			this.lblErrorCode.BorderStyle = BorderStyle.None;
			this.lblErrorCode.Cursor = Cursors.Arrow;
			this.lblErrorCode.Location = new Point(42,112);
			this.lblErrorCode.Name = "lblErrorCode";            
			this.lblErrorCode.Owner=null;
			this.lblErrorCode.ReadOnly = true;                        
			this.lblErrorCode.ScrollBars = RichTextBoxScrollBars.None;
			this.lblErrorCode.Size = new Size(339,2);
			this.lblErrorCode.TabIndex = 12;
			this.lblErrorCode.Text = "";            
			//
			//Cancel button
			//
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new Point(308, 125);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(62, 20);
			this.btnCancel.TabIndex = 13;
			this.btnCancel.Text = "Cancel";
			//
			// ConnectionErrorForm		
			//
			this.AcceptButton = this.btnOK;
			this.KeyPreview=true;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(402, 161);
			this.Controls.AddRange(new Control[] {btnCancel, lblErrorCode,linklblMoreInfo,lblMoreInfo, lblMessage, pctrBox, btnOK});
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;			
			this.MinimizeBox = false;
			this.Name = "ConnectionErrorForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Connection Error";			
			this.Closed	+= new EventHandler(ConnectionErrorForm_Closed);
			this.TopLevel  =true;			
			this.ResumeLayout(false);					
		}
		/// <summary>
		/// Exposes the OK button so RichTextBoxEx can return focus to it after restyling the error
		/// code.
		/// </summary>
		internal Control Control { get { return btnOK;}}
		private void linklblMoreInfo_MouseLeave(object sender, EventArgs e)
		{
			LinkLabel sndr=(LinkLabel)sender;
			sndr.LinkVisited=false;			
		}
		/// <summary>
		/// Hovering marks the link as visited so it draws in VisitedLinkColor (HotTrack).
		/// MouseLeave clears it again, which gives a hover highlight.
		/// </summary>
		private void linklblMoreInfo_MouseMove(object sender, MouseEventArgs e)
		{
			LinkLabel sndr=(LinkLabel)sender;
			sndr.LinkVisited=true;
		}		
		private void ConnectionErrorForm_Closed(object sender, EventArgs e)
		{
			Dispose(true);
		}
		private void linklblMoreInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{							
				Process.Start(linklblMoreInfo.Text);								
			} 
			finally
			{
			}
		}
		private void LoadResources()
		{
			//Загрузка надписи Title
			this.Text = ConfigurationManager.GetString("CONNECTION_ERROR_CAPTION");
			lblMoreInfo.Text = ConfigurationManager.GetString("CONNECTION_ERROR_DLG_INFO");
			linklblMoreInfo.Text=ConfigurationManager.GetString("LINK_SUPPORT_ZALNORIX");
			//Загрузка иконки для заголовка
			System.Drawing.Icon icon = ConfigurationManager.GetIconNewSize("WINDOW_ICON", 16,16);
			// The default form icon stays if the 16x16 icon resource cannot be loaded.
			if(icon!=null)	this.Icon = icon;
		}
		/// <summary>
		/// Unlike ResizeTextControl, this keeps the control's width. Each line wider than the
		/// control counts as its width ratio rounded up (700 px in 336 px gives 2.08, so 3 lines).
		/// The first line's measured height and width set the size.
		/// </summary>
		private void ResizeLabel(string text, Control control)
		{
			string[] txtText=GetSubString(text);
			Graphics gf=control.CreateGraphics();
			Size txtSize=new Size(0,0);						
			int nLineCount=txtText.Length;
			ArrayList txtLengths=new ArrayList();
			foreach(string subItem in txtText)
			{
				int lenght=Convert.ToInt32(gf.MeasureString(subItem, control.Font).Width);
				if(control.Width<lenght)txtLengths.Add(lenght);						
			}			
			int nLineSlineCount=0;
			foreach(int lenght in txtLengths)
			{
				double result=Convert.ToDouble(lenght)/Convert.ToDouble(control.Width);
				if(result>Convert.ToDouble(Convert.ToInt32(result))) nLineSlineCount+=Convert.ToInt32(result)+1;
				else nLineSlineCount+=Convert.ToInt32(result);
			}
			nLineCount=nLineCount-txtLengths.Count+nLineSlineCount;	
			SizeF textSize=gf.MeasureString(txtText[0], control.Font);
			txtSize.Height=nLineCount*Convert.ToInt32(textSize.Height);
			if(textSize.Width<control.Width)txtSize.Width=Convert.ToInt32(textSize.Width);			
			else txtSize.Width=control.Width;						
			txtLengths.Clear();
			gf.Dispose();	
			ArrayClear(txtText);
			// Routing depends on the Name values set in InitializeComponent; any other control
			// gets no resize.
			if(control.Name=="lblMessage") NewSize1(txtSize);
			if(control.Name=="lblErrorCode") NewSize2(txtSize);
		}
		private void NewSize1(Size newSize)
		{
			this.SuspendLayout();
			// The message box is never resized; text taller than the box only gets a vertical
			// scroll bar.
			if(lblMessage.Height<newSize.Height)lblMessage.ScrollBars=ScrollBars.Vertical;
			this.ResumeLayout(false);
		}
		private void NewSize2(Size newSize)
		{
			// Positive when the estimated text is taller than the box, which starts 2 px high. The
			// form grows by the same amount, and both buttons move down from their base Y of 125.
			int changeSize=newSize.Height-this.lblErrorCode.Height;
			this.SuspendLayout();
			this.lblErrorCode.Height=newSize.Height;
			this.lblErrorCode.Width=newSize.Width;				
			this.Height+=changeSize;					
			this.btnOK.Location =  new Point(this.btnOK.Location.X, 125+changeSize);
			this.btnCancel.Location =  new Point(this.btnCancel.Location.X, 125+changeSize);
			this.ResumeLayout(false);
		}
		#region private void CenterButton()		
		private void CenterButton()
		{ 
			// With the 402 px client width and the 62 px button, this gives 201 - 31 = 170.
			btnOK.Location=new Point(Convert.ToInt32(this.ClientSize.Width/2)-Convert.ToInt32(btnOK.Size.Width/2), btnOK.Location.Y);
		}
		#endregion
		#region public static DialogResult Show(Form owner, string text, string caption, TypeIcon iCon)
		public static DialogResult Show(Form owner, string text, string caption, TypeIcon iCon)
		{
			ConnectionErrorForm dlg=new ConnectionErrorForm();
			dlg.CancelButton=dlg.btnCancel;
			if(text!=null && text!=string.Empty)
			{
				// A taller message box is set before measuring, so the scroll-bar check compares
				// against 80 px.
				dlg.lblMessage.Size=new Size(336,80);
				dlg.ResizeLabel(text, dlg.lblMessage);
				dlg.lblMessage.Text = text;
			}
			dlg.lblErrorCode.Visible=dlg.linklblMoreInfo.Visible=dlg.lblMoreInfo.Visible=false; 
			Bitmap _bitmap=null; 
			if(iCon.Equals(TypeIcon.WARNING))_bitmap=ConfigurationManager.GetImage("ICON_WARNING_MESSAGE");		
			if(iCon.Equals(TypeIcon.MESSAGE))_bitmap=ConfigurationManager.GetImage("ICON_MESSAGE");			
			// Other TypeIcon values leave the picture box empty.
			if(iCon.Equals(TypeIcon.ERROR))	 _bitmap=ConfigurationManager.GetImage("ICON_ERROR_MESSAGE" );			
			if(_bitmap!=null) dlg.pctrBox.Image = _bitmap;			
			if(caption!=null && caption!=string.Empty) 	dlg.Text = caption;
			DialogResult result=DialogResult.None;
			// With no owner, the dialog is never shown and None is returned.
			if(owner!=null)
			{				
				if(owner.Visible)dlg.StartPosition=FormStartPosition.CenterParent; //нужно для того, чтобы не было мельканий
				result=dlg.ShowDialog(owner);
				owner.Activate();
			}
			dlg.Dispose();
			return result;				
		}
		#endregion
		#region public static DialogResult Show(Form owner, string text,string errorlist, string caption, TypeIcon iCon)
		public static DialogResult Show(Form owner, string text, string errorlist, string caption, TypeIcon iCon)
		{
			ConnectionErrorForm dlg=new ConnectionErrorForm();			
			// Cancel is hidden and CancelButton is left unset here; ESC still closes the form
			// through OnKeyPress.
			dlg.btnCancel.Visible=false;
			dlg.CenterButton();
			if(text!=null && text!=string.Empty)
			{
				dlg.ResizeLabel(text, dlg.lblMessage);
				dlg.lblMessage.Text = text;
			}
			if(errorlist!=null && errorlist!=string.Empty)
			{
				dlg.ResizeLabel(errorlist, dlg.lblErrorCode);
				dlg.lblErrorCode.Text = errorlist;
				// Styles the error code blue and underlined once the text is in place.
				dlg.lblErrorCode.ResetLinkCollor();
			}			
			Bitmap _bitmap=null; 
			if(iCon.Equals(TypeIcon.WARNING))_bitmap=ConfigurationManager.GetImage("ICON_WARNING_MESSAGE");		
			if(iCon.Equals(TypeIcon.MESSAGE))_bitmap=ConfigurationManager.GetImage("ICON_MESSAGE");			
			if(iCon.Equals(TypeIcon.ERROR))	 _bitmap=ConfigurationManager.GetImage("ICON_ERROR_MESSAGE" );			
			if(_bitmap!=null) dlg.pctrBox.Image = _bitmap;						
			if(caption!=null && caption!=string.Empty) 	dlg.Text = caption;
			DialogResult result=DialogResult.None;
			if(owner!=null)
			{				
				if(owner.Visible)dlg.StartPosition=FormStartPosition.CenterParent; //нужно для того, чтобы не было мельканий
				result=dlg.ShowDialog(owner);
				owner.Activate();
			}
			dlg.Dispose();
			return result;						
		}
		#endregion		
	}
}
