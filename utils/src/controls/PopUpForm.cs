/*
 * Shows small notification popups that stack upward from the bottom-right corner of the primary
 * screen and close themselves after a delay. All instances share a static list, guarded by Monitor
 * on its SyncRoot, whose order matches each form's Number slot. Each form's timer drives a
 * three-state machine: wait until the popup below has finished sliding, slide up one pixel per
 * tick, then close. Closing renumbers and repositions the remaining popups, and window messages
 * add the form to, and remove it from, the owner's active-forms list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using utils.helpers;
using utils.controls.Helpers;

namespace utils.controls
{
	public class PopUpForm : BaseMsgForm 
	{

		/// <summary>
		/// Every open popup in creation order; a form's index here equals its Number until a close
		/// renumbers the stack.
		/// </summary>
		private static ArrayList popups = new ArrayList();

		/// <summary>
		/// Stack slot, where 0 is the bottom popup.
		/// </summary>
		private int number = 0;
		/// <summary>
		/// Pixels slid upward so far; it is reset to 0 once the slide completes.
		/// </summary>
		private int increment = 0;
		private Task Readiness = Task.CheckArray;
		/// <summary>
		/// Stays true until this popup finishes sliding; the popup directly above waits on it in
		/// VerifyState.
		/// </summary>
		private bool lockObject = true;

		private System.Windows.Forms.TextBox lblMessage;
		private System.Windows.Forms.PictureBox pctrBox;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer tmrClosingForm;

		private PopUpForm()
		{
			InitializeComponent();
			LoadResources();
		}		

		protected override void Dispose( bool disposing )
		{
			// Handlers are detached here because they were attached in InitializeComponent.
			Closing -= new CancelEventHandler(this.PopUpForm_Closing);
			tmrClosingForm.Tick -= new EventHandler(this.tmrClosingForm_tick);
			if( disposing && components != null )
				components.Dispose();			
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblMessage = new System.Windows.Forms.TextBox();
			this.pctrBox = new System.Windows.Forms.PictureBox();
			this.tmrClosingForm = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.AutoSize = false;
			this.lblMessage.BackColor = System.Drawing.SystemColors.Control;
			this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblMessage.Location = new System.Drawing.Point(46, 6);
			this.lblMessage.Multiline = true;
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.ReadOnly = true;
			this.lblMessage.Size = new System.Drawing.Size(130, 65);
			this.lblMessage.TabIndex = 7;
			this.lblMessage.TabStop = false;
			this.lblMessage.Text = "";
			// 
			// pctrBox
			// 
			this.pctrBox.Location = new System.Drawing.Point(8, 7);
			this.pctrBox.Name = "pctrBox";
			this.pctrBox.Size = new System.Drawing.Size(32, 32);
			this.pctrBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pctrBox.TabIndex = 6;
			this.pctrBox.TabStop = false;
			// 
			// tmrClosingForm
			// 
			this.tmrClosingForm.Interval = 5;
			this.tmrClosingForm.Tick += new System.EventHandler(this.tmrClosingForm_tick);
			// 
			// PopUpForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(178, 78);
			this.KeyPreview = true;
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.pctrBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopUpForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Leaf";
			this.Closing += new CancelEventHandler(this.PopUpForm_Closing);
			this.ResumeLayout(false);
		}
			
		#endregion

		protected override void WndProc( ref Message m )
		{
			if (m.Msg == Win32API.WM_SHOWWINDOW)
				LoadWindow();
			// Dropping the move system command stops the user from dragging the popup; the mask
			// clears the low four bits, which Windows uses internally in SC_ values.
			if (m.Msg == Win32API.WM_SYSCOMMAND && ((int)m.WParam & 0xFFF0) == Win32API.SC_MOVE)
				return;
			if (m.Msg == Win32API.WM_QUERYENDSESSION || m.Msg == Win32API.WM_ENDSESSION || m.Msg == Win32API.WM_CLOSE)
				PreCloseForm();
			base.WndProc( ref m );
		}

		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			// Character 27 is Escape.
			if (e.KeyChar==(char)27)
				Close();
		}

		private void LoadWindow()
		{
			// The cast requires any owner to implement IMainFormContainer.
			if (Owner != null)
				((utils.controls.Helpers.IMainFormContainer)Owner).ActiveFormsList.Add(this);
		}

		private void PreCloseForm()
		{
			// Any exception from the removal is swallowed so closing continues.
			try
			{
				if (Owner != null)				
					((utils.controls.Helpers.IMainFormContainer)Owner).ActiveFormsList.Remove(this);
			}
			catch{}
		}

		private void LoadResources()
		{		
			Icon defaulticon = ConfigurationManager.GetIconNewSize("WINDOW_ICON",16,16);
			if (defaulticon != null)
				this.Icon = defaulticon;			

			Bitmap img = ConfigurationManager.GetImage("LOGIN_DIALOG_IMAGE");
			if (img != null)
				pctrBox.Image = img;			
			
			this.Text = ConfigurationManager.AppName;
		}

		/// <summary>
		/// Estimates the wrapped line count: each piece from GetSubString that is wider than the
		/// control counts as ceil(width / control width) lines. For example, a 300-pixel piece in a
		/// 130-pixel box gives 2.31, which rounds to 2; 2.31 &gt; 2, so it counts as 3 lines.
		/// </summary>
		protected override void ResizeTextControl(string text, Control lblMsg)
		{				
			string[] arr = GetSubString(text);
			Graphics g = lblMsg.CreateGraphics();	
			Size newsize = new Size(0,0);
			int numstring = arr.Length;
			ArrayList arrtemp = new ArrayList();			
			
			foreach(string s in arr)
			{
				int width = Convert.ToInt32(g.MeasureString(s,lblMsg.Font).Width);
				if (lblMsg.Width<width) arrtemp.Add(width);				
			}

			int total = 0;
			foreach(int val in arrtemp) 
			{
				double num = Convert.ToDouble(val)/Convert.ToDouble(lblMsg.Width);
				if (num>Convert.ToDouble(Convert.ToInt32(num)))
					total += Convert.ToInt32(num) + 1;	
				else 
					total += Convert.ToInt32(num);
			} 

			// Example: 4 pieces with one needing 3 lines gives 4 - 1 + 3 = 6 lines, each as tall
			// as a measured "a".
			numstring = numstring - arrtemp.Count + total;
			newsize.Height = numstring * Convert.ToInt32(g.MeasureString("a",lblMsg.Font).Height);
			newsize.Width = lblMsg.Width;
			g.Dispose();
			ArrayClear(arr);
			NewSize(newsize);			
		}

		protected override void NewSize(Size newSize)
		{		
			SuspendLayout();
		
			// Only a vertical scrollbar is added when the estimate exceeds the box; the form keeps
			// its size.
			if (lblMessage.Height<newSize.Height)
				lblMessage.ScrollBars = ScrollBars.Vertical;

			ResumeLayout(false);
		}

		private void VerifyState()
		{
			try
			{
				Monitor.Enter(popups.SyncRoot);				
				// A popup appears only when it is first or the one below has finished sliding.
				if (Number == 0 || (Number>=1 && !((PopUpForm)popups[Number-1]).lockObject))
				{				
					// The top starts Height*Number above the work-area bottom, so slot 0 starts
					// just off-screen and slides Height pixels into view.
					Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - Width, Screen.PrimaryScreen.WorkingArea.Bottom - Height * Number);
					Win32API.ShowWindowHelper(Handle,Win32API.SW_SHOWNOACTIVATE);
					Readiness=Task.MoveWindow;					
				}
			}

			finally
			{
				Monitor.PulseAll(popups.SyncRoot);
				Monitor.Exit(popups.SyncRoot);
			}
		}

		/// <summary>
		/// One pixel per 5 ms tick; after Height ticks the popup becomes topmost, gets a 10 s close
		/// timer and releases the popup above.
		/// </summary>
		private void MoveWindow()
		{
			if (Height>increment)
			{
				Point p = Location;
				p.Y = p.Y - 1;
				Location = p;				
				this.Refresh();
				increment ++;
			} 

			if (Height<=increment)
			{
				increment = 0;
				Win32API.SetWindowPosHelper(this.Handle,(IntPtr)Win32API.SWP_HWND_TOPMOST,Location.X,Location.Y,Width,Height,Win32API.SWP_NOACTIVATE);
				tmrClosingForm.Stop();
				tmrClosingForm.Interval = 10000;
				tmrClosingForm.Start();
				Readiness=Task.ExitWindow;
				lockObject = false;
			}
		}

		private int Number
		{
			get {return number;}
			set {number = value;}
		}
	
		/// <summary>
		/// Number is taken before the Add so it matches the list index. The form is not shown here;
		/// the first timer tick runs VerifyState, which shows it.
		/// </summary>
		public static void Show(Form parent, string text, string caption)
		{
			try
			{
				Monitor.Enter(popups.SyncRoot);				
				PopUpForm msgPopUp = new PopUpForm();
				msgPopUp.Number = popups.Count;
				popups.Add(msgPopUp);				
				if (text!=null && text!=String.Empty)
				{	
					msgPopUp.ResizeTextControl(text,msgPopUp.lblMessage);
					msgPopUp.lblMessage.Text = text;
				}

				if (caption!=null && caption!=String.Empty)
					msgPopUp.Text = caption;
				msgPopUp.Owner = parent;								
				msgPopUp.tmrClosingForm.Start();
			}
			finally
			{
				Monitor.PulseAll(popups.SyncRoot);
				Monitor.Exit(popups.SyncRoot);
			}
		}

		/// <summary>
		/// Popups above the closing one drop one slot, then each is placed at bottom -
		/// Height*(Number+1) + GetDelta. For example, with Height 78, Number 0 and increment 30,
		/// the top is at bottom - 30, which keeps a partial slide where it was.
		/// </summary>
		private void PopUpForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{				
			tmrClosingForm.Enabled = false;
			try
			{
				Monitor.Enter(popups.SyncRoot);
				foreach (PopUpForm msg in popups)
				{
					if(msg!=this && Number<msg.Number) msg.Number = msg.Number - 1;				
					msg.Location = new Point(msg.Location.X, Screen.PrimaryScreen.WorkingArea.Bottom - msg.Height - msg.Number * msg.Height + GetDelta(msg.Height,msg.increment));
				}
				popups.Remove(this);				
			}
			finally
			{
				Monitor.PulseAll(popups.SyncRoot);
				Monitor.Exit(popups.SyncRoot);
			}
		}

		private int GetDelta(int height, int incr)
		{
			// A zero increment means the slide has not started or has already finished, so no
			// offset applies.
			if (incr==0) return 0;
			return height - incr;
		}

		private void tmrClosingForm_tick(object sender, System.EventArgs e)
		{
			if (Readiness==Task.CheckArray)
				VerifyState();
			else if (Readiness==Task.MoveWindow)
				MoveWindow();
			else if (Readiness==Task.ExitWindow)
				Close();
		}
	}
}
