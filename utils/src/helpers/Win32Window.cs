using System;
using System.Windows.Forms;

namespace utils.helpers
{
	/// <summary>
	/// Wraps a native window handle for use as a dialog owner.
	/// </summary>
	public class Win32Window : System.Windows.Forms.IWin32Window
	{
		#region Private Members

		private IntPtr handle = IntPtr.Zero;

		#endregion
		#region IWin32Window Members

		/// <summary>
		/// The handle is stored as given; this class neither checks it nor releases it.
		/// </summary>
		public Win32Window(IntPtr hWnd)
		{
			handle = hWnd;
		}

		public IntPtr Handle
		{
			get { return handle; }
		}
		#endregion
	}

}
