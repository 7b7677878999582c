/*
 * Color picker dialog that centres itself over the owner form passed to the constructor the first
 * time its window initialises. It then pushes itself back inside the combined working area of all
 * screens. The owner's handle is read once at construction. HookProc triggers the move on
 * WM_INITDIALOG, and CentrWindow does the geometry.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using utils.helpers;

namespace utils.controls
{
	public class ColorForm: ColorDialog
	{
		/// <summary>
		/// Cleared after the first WM_INITDIALOG, so centring happens only once per instance.
		/// </summary>
		private bool isInitDlg=true;
		private IntPtr hOwner=IntPtr.Zero;

		public ColorForm(Form owner)
			:base()
		{
			hOwner=owner.Handle;
		}	
		protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{	
			if(msg==Win32API.WM_INITDIALOG && isInitDlg)
			{//Вызов функции центровки
				CentrWindow(hWnd); 
				isInitDlg=false;
			}
			return base.HookProc (hWnd, msg, wParam, lParam);
		}
		private void CentrWindow(IntPtr hWndChilde)
		{ //определение фактических границ экрана	
			Rectangle rcWorking = TrueScreenRect();
			RECT rcDialog =new RECT();
			Win32API.GetWindowRect(hWndChilde, ref rcDialog);
			RECT rcOwner = new RECT();
			Win32API.GetWindowRect(hOwner, ref rcOwner);
			// An owner with zero width or height is treated as a point at the middle of the
			// primary screen's working area.
			if(rcOwner.right == rcOwner.left) rcOwner.right = rcOwner.left = Screen.PrimaryScreen.WorkingArea.Width/2;            
			if(rcOwner.bottom == rcOwner.top) rcOwner.bottom = rcOwner.top = Screen.PrimaryScreen.WorkingArea.Height/2;                        
			// Offset between the dialog and owner centres. For example, dialog 0..200 and owner
			// 100..700 give (0+200-100-700)/2 = -300, so the new left is 300 and both centres sit
			// at 400.
			int xLeft = (rcDialog.left + rcDialog.right - rcOwner.left - rcOwner.right) / 2;
			int yTop  = (rcDialog.top + rcDialog.bottom - rcOwner.top - rcOwner.bottom) / 2;
			Rectangle rcRect= new Rectangle(rcDialog.left - xLeft, rcDialog.top - yTop, 
				rcDialog.right - rcDialog.left, rcDialog.bottom - rcDialog.top);			
			if(rcRect.Right>rcWorking.Right) rcRect.Offset(rcWorking.Right-rcRect.Right,0);
			if(rcRect.Bottom>rcWorking.Bottom) rcRect.Offset(0,rcWorking.Bottom-rcRect.Bottom);
			// Left and top are checked after right and bottom, so a dialog larger than the area
			// ends up aligned to its left or top edge.
			if(rcRect.Left<rcWorking.Left) rcRect.Offset(rcWorking.Left-rcRect.Left,0);
			if(rcRect.Top<rcWorking.Top) rcRect.Offset(0,rcWorking.Top-rcRect.Top);			
			Win32API.MoveWindow(hWndChilde, rcRect.Left, rcRect.Top,rcRect.Width, rcRect.Height, 1);	
		}
		private Rectangle TrueScreenRect(){
			Rectangle rcWorking = Screen.PrimaryScreen.WorkingArea; 
			int _intScreenLeft   = rcWorking.Left;
			int _intScreenRight  = rcWorking.Right;
			int _intScreenTop    = rcWorking.Top;
			int _intScreenBottom = rcWorking.Bottom;           
			foreach (Screen wcTmp in System.Windows.Forms.Screen.AllScreens)
			{
				if (_intScreenLeft   > wcTmp.WorkingArea.Left)	   _intScreenLeft   = wcTmp.WorkingArea.Left;
				if (_intScreenRight  < wcTmp.WorkingArea.Right)	   _intScreenRight  = wcTmp.WorkingArea.Right;
				if (_intScreenTop    > wcTmp.WorkingArea.Top)	   _intScreenTop    = wcTmp.WorkingArea.Top; 
				if (_intScreenBottom < wcTmp.WorkingArea.Bottom)   _intScreenBottom = wcTmp.WorkingArea.Bottom; 
			}			
			return new Rectangle(_intScreenLeft, _intScreenTop, _intScreenRight-_intScreenLeft, _intScreenBottom-_intScreenTop);
		}
	}
}
