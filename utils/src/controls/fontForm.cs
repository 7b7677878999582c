/*
 * Extends the standard font dialog so that the first time it opens it is centred over the owner
 * window and kept within the combined working area of all monitors. The owner's handle is read in
 * the constructor, and HookProc triggers the centring once, on the dialog's init message.
 * CentrWindow measures both windows with Win32 calls and computes the shift. It then clamps the
 * result to the rectangle from TrueScreenRect before moving the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using utils.helpers;

namespace utils.controls
{
	/// <summary>
	/// Приклад коду:
	/// FontForm ff = new FontForm(this);
	/// ff.Font = lblControlName.Font;
	/// if (ff.ShowDialog() == DialogResult.OK)
	/// { lblControlName.Font = ff.Font; }
	/// </summary>
	public class FontForm : System.Windows.Forms.FontDialog
	{
		/// <summary>
		/// Cleared after the first centring and never set again, so the same instance is centred
		/// only on its first display.
		/// </summary>
		private bool isInitDlg		= true;							// true if initializing dialog
		private IntPtr hOwner		= IntPtr.Zero;			// owner window
		public FontForm(Form owner)
		{
			// The owner handle is captured here, so a null owner throws at construction.
			hOwner = owner.Handle;
		} // EndConstructor()

		protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			if (msg == Win32API.WM_INITDIALOG && isInitDlg)
			{ CentrWindow(hWnd); isInitDlg = false; }

			return base.HookProc(hWnd, msg, wParam, lParam);
		} // EndOverrideFunc()

		private void CentrWindow(IntPtr hWndChilde)
		{
			Rectangle rc;
			RECT rChildeCentre		= new RECT();
			Win32API.GetWindowRect(hWndChilde, ref rChildeCentre);
			RECT rOwner				= new RECT();
			Win32API.GetWindowRect(hOwner, ref rOwner);
            
			Rectangle rectScreen = TrueScreenRect();

            // A zero-width or zero-height owner rectangle is collapsed to the middle of the
            // primary working area, so the dialog centres on the screen instead.
            if (rOwner.right == rOwner.left)
            { rOwner.right = rOwner.left = Screen.PrimaryScreen.WorkingArea.Width / 2; }

            if (rOwner.bottom == rOwner.top)
            { rOwner.bottom = rOwner.top = Screen.PrimaryScreen.WorkingArea.Height / 2; }

			// Difference between the two centres, from doubled sums halved: a child spanning
			// 0..400 and an owner spanning 100..700 give (400-800)/2 = -200. Subtracting that
			// moves the child to 200..600, centred at 400 like the owner.
			int x = ((rChildeCentre.left + rChildeCentre.right) - (rOwner.left + rOwner.right)) / 2;
			int y = ((rChildeCentre.top + rChildeCentre.bottom) - (rOwner.top + rOwner.bottom)) / 2;

			rc = new Rectangle(rChildeCentre.left - x, rChildeCentre.top - y, rChildeCentre.right - rChildeCentre.left,
							rChildeCentre.bottom - rChildeCentre.top);

			// Right and bottom are clamped before left and top. If the dialog is larger than the
			// screen area, its left and top edges stay visible.
			if (rc.Right > rectScreen.Right)
			{ rc.Offset(rectScreen.Right - rc.Right, 0); }
			if (rc.Bottom > rectScreen.Bottom)
			{ rc.Offset(0,  rectScreen.Bottom - rc.Bottom); }
			if (rc.Left < rectScreen.Left)
			{ rc.Offset(rectScreen.Left - rc.Left, 0); }
			if (rc.Top < rectScreen.Top)
			{ rc.Offset(0, rectScreen.Top - rc.Top); }

			Win32API.MoveWindow(hWndChilde, rc.X, rc.Y, rc.Width, rc.Height, 1);
		} // EndPrivateFunc()

		private Rectangle TrueScreenRect()
		{
			Rectangle rectWork = Screen.PrimaryScreen.WorkingArea;

			int left		= rectWork.Left;
			int top			= rectWork.Top;

			int right		= rectWork.Right;
			int bottom		= rectWork.Bottom;

			// Bounding box of every monitor's working area, which can include gaps that lie on no
			// screen.
			foreach (Screen item in Screen.AllScreens)
			{
				left	= Math.Min(left, item.WorkingArea.Left);
				right	= Math.Max(right, item.WorkingArea.Right);

				top		= Math.Min(top, item.WorkingArea.Top);
				bottom	= Math.Max(bottom, item.WorkingArea.Bottom);
			}
			return new Rectangle(left, top, right - left, bottom - top);
		} // EndPrivateFunc()

	} // EndPublicClass
} // EndChildeNamespace
