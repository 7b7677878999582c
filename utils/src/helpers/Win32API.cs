/*
 * Wraps Win32 functions from user32, kernel32, shell32, wtsapi32, iphlpapi and mprapi behind
 * public static helpers, and most of these helpers pass their arguments straight to a private
 * DllImport. Window message, command and flag constants sit alongside for forms that handle or
 * send those messages. FlashWindowHelper, ShowWindowHelper and SetWindowPosHelper catch
 * EntryPointNotFoundException and fall back to Windows Forms calls on the managed control behind
 * the handle. The adapter and MPR helpers keep the native buffer-size and handle conventions
 * unchanged, so callers manage the unmanaged buffers and handles themselves.
 */
using System;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace utils.helpers
{
    ////////////////////////////////////////////////////////////////
    /// <summary>
    /// Класс обертки для Win32API
    /// </summary>
    ////////////////////////////////////////////////////////////////
    public class Win32API
    {
        #region Contanst

        /// <summary>
        /// Besides naming the library for DllImport, SHELL32 is passed as an icon file name by the
        /// shorter ExtractIconExHelper overload.
        /// </summary>
        private const string SHELL32 = "Shell32.dll";
        private const string USER32 = "User32.dll";
        private const string KERNEL32 = "kernel32.dll";

        private const string MPRAPI32 = "Mprapi.dll";
        private const string WINHTTP = "Winhttp.dll";
        private const string IPHLPAPI = "Iphlpapi.dll";

        private const string WTSAPI32 = "wtsapi32.dll";

        /// <summary>
        /// Window messages, commands and flags the forms test for or send.
        /// </summary>
        public const int WM_CLOSE = 0x0010;
        public const int WM_QUERYENDSESSION = 0x0011;
        public const int WM_ENDSESSION = 0x0016;
        public const int WM_SHOWWINDOW = 0x0018;
        public const int WM_INITDIALOG = 0x0110;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_VSCROLL = 0x0115;
        public const int WM_POWERBROADCAST = 0x0218;
        /// <summary>
        /// WM_SYSCOMMAND uses the low four bits of wParam internally, so a handler compares (wParam
        /// &amp; 0xFFF0) with SC_MOVE, SC_CLOSE or SC_RESTORE.
        /// </summary>
        public const int SC_MOVE = 0xF010;
        public const int SC_CLOSE = 0xF060;
        public const int SC_RESTORE = 0xF120;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SB_BOTTOM = 7;
        /// <summary>
        /// Passed as hWndInsertAfter to SetWindowPosHelper to make a window topmost, and the
        /// fallback path checks for exactly this value.
        /// </summary>
        public const int SWP_HWND_TOPMOST = -1;
        public const uint SWP_NOACTIVATE = 0x0010;

        public enum WindowShowStyle
        {
            SW_NORMAL = 1,
            SW_SHOWNOACTIVATE = 4
        }

        #endregion

        #region Imports


        /// <summary>
        /// Between registering and unregistering, hWnd receives WM_WTSSESSION_CHANGE messages.
        /// Unregistering takes the same handle that was registered.
        /// </summary>
        [DllImport(WTSAPI32, CharSet = CharSet.Unicode)]
        private static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

        [DllImport(WTSAPI32, CharSet = CharSet.Unicode)]
        private static extern bool WTSRegisterSessionNotification(IntPtr hWnd, uint dwFlags);
        
        
        /// <summary>
        /// AllocConsole fails when the process already has a console, and FreeConsole detaches the
        /// process from its console.
        /// </summary>
        [DllImport(KERNEL32)]
        private static extern bool AllocConsole();

        [DllImport(KERNEL32)]
        private static extern bool FreeConsole();


        /// <summary>
        /// A nonzero repaint redraws the window after the move. GetWindowRect fills rect with
        /// screen coordinates and returns zero on failure.
        /// </summary>
        [DllImport(USER32, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int MoveWindow(IntPtr hWnd, int x, int y, int w, int h, int repaint);

        [DllImport(USER32, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetWindowRect(IntPtr hWnd, ref RECT rect);	// Gets the coords of the passed in window

        /// <summary>
        /// Fills phiconLarge and phiconSmall with up to nIcons handles, starting at nIconIndex.
        /// With nIconIndex -1 and both arrays null, it returns the icon count instead. The caller
        /// owns any returned handles and frees them with DestroyIcon.
        /// </summary>
        [DllImport( SHELL32, CharSet = CharSet.Unicode )]
        private static extern int ExtractIconEx( string lpszFile, int nIconIndex,
            IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons );

        [DllImport( USER32 )]
        private static extern int SendMessage(IntPtr hWnd,int msg,int wParam,int lParam);

        [DllImport( USER32 )]
        private static extern bool FlashWindow( IntPtr hwnd,bool bInvert);

        [DllImport(USER32)]
        		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport(USER32)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        
  
       
        #region IPHLPAPI
        
        /// <summary>
        /// pBufOutLen carries the buffer length in and, when the buffer is too small, the length
        /// needed back out. Callers therefore call once to learn the size, allocate that many bytes
        /// and call again. The filled buffer is a chain of IP_ADAPTER_INFO records linked through
        /// Next.
        /// </summary>
        [DllImport(IPHLPAPI, CharSet = CharSet.Ansi)]
        private static extern int GetAdaptersInfo( IntPtr pAdapterInfo, ref long pBufOutLen);

        /// <summary>
        /// These two MPR imports take wide strings: the char arrays as Unicode, the server name as
        /// LPWStr.
        /// </summary>
        [DllImport(MPRAPI32, CharSet = CharSet.Unicode)]
        private static extern int MprConfigGetFriendlyName(IntPtr phMprConfig, char[] pszGuidName,
            char[] pszBuffer,  int dwBufferSize);
        /// <summary>
        /// Connects to the router configuration of the named server, and a null name means the
        /// local machine. The handle returned in phMprConfig is the one
        /// MprConfigGetFriendlyNameHelper takes.
        /// </summary>
        [DllImport(MPRAPI32, CharSet = CharSet.Ansi)]
        private static extern int MprConfigServerConnect([MarshalAs(UnmanagedType.LPWStr)]string lpwsServerName, out IntPtr phMprConfig );

        [DllImport(USER32)]
        private static extern bool HideCaret(IntPtr hWnd);
        #endregion

        #endregion

        #region SHELL32
        public static bool AllocConsoleHelper()
        {
            return AllocConsole();
        }

        public static bool FreeConsoleHelper()
        {
            return FreeConsole();
        }

        public static bool WTSUnRegisterSessionNotificationHelper(IntPtr hWnd)
        {
            return WTSUnRegisterSessionNotification(hWnd);
        }

        public static bool WTSRegisterSessionNotificationHelper(IntPtr hWnd, uint dwFlags)
        {
            return WTSRegisterSessionNotification(hWnd, dwFlags);
           
        }

        public static int ExtractIconExHelper( string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons )
        {
            return ExtractIconEx( lpszFile,nIconIndex, phiconLarge, phiconSmall, nIcons );
        }

        /// <summary>
        /// Reads icons from Shell32.dll itself by passing the SHELL32 name as the file.
        /// </summary>
        public static int ExtractIconExHelper( int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons )
        {
            return ExtractIconEx( SHELL32, nIconIndex, phiconLarge, phiconSmall, nIcons );
        }
        #endregion

        #region USER32
        /// <summary>
        /// Casting msg from uint to int keeps the same bits, so every message number reaches
        /// SendMessage unchanged.
        /// </summary>
        public static int SendMessageHelper(IntPtr hWnd, uint msg, int wParam, int lParam)
        {
            return SendMessage( hWnd, (int)msg, wParam, lParam );
        }

        /// <summary>
        /// On Windows the result says whether the window was active before the call, not whether
        /// flashing worked; the fallback reports false.
        /// </summary>
        public static bool FlashWindowHelper( IntPtr hwnd, bool bInvert)
        {
            try
            {
                return FlashWindow( hwnd, bInvert);
            }
            // Mono's user32 has no FlashWindow, and there is no taskbar button to flash.
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// The fallback works only when hwnd belongs to a managed control, since Control.FromHandle
        /// looks up controls by handle. There, any nonzero nCmdShow, including a minimize command,
        /// simply makes the control visible.
        /// </summary>
        public static bool ShowWindowHelper( IntPtr hwnd, int nCmdShow)
        {
            try
            {
                return ShowWindow( hwnd, nCmdShow);
            }
            // Mono's user32 has no ShowWindow: the form is shown, or hidden for SW_HIDE (0).
            catch (EntryPointNotFoundException)
            {
                Control.FromHandle(hwnd).Visible = nCmdShow != 0;
                return true;
            }
        }

        /// <summary>
        /// The fallback casts the control to Form, so hwnd must be a form's handle. It always
        /// applies X, Y, cx and cy, ignores uFlags such as SWP_NOACTIVATE, and only ever sets
        /// TopMost to true.
        /// </summary>
        public static bool SetWindowPosHelper( IntPtr hwnd,IntPtr hWndInsertAfter,int X, int Y,int cx, int cy,uint uFlags)
        {
            try
            {
                return SetWindowPos( hwnd, hWndInsertAfter,X,Y,cx,cy,uFlags);
            }
            // Mono's user32 has no SetWindowPos: the form is placed, and topmost (-1) or sent to
            // the bottom (1).
            catch (EntryPointNotFoundException)
            {
                Form form = (Form)Control.FromHandle(hwnd);
                form.SetBounds(X, Y, cx, cy);
                if (hWndInsertAfter == (IntPtr)SWP_HWND_TOPMOST) form.TopMost = true;
                else if (hWndInsertAfter == (IntPtr)1) form.SendToBack();
                return true;
            }
        }
        #endregion

        #region IPHLPAPI
        public static int GetAdaptersInfoHelper( IntPtr pAdapterInfo, ref long pBufOutLen)
        {
            return GetAdaptersInfo( pAdapterInfo, ref pBufOutLen);
        }

        #endregion

        #region MPRAPI32
        public static int MprConfigServerConnectHelper( string lpwsServerName, out IntPtr phMprConfig )
        {
            return MprConfigServerConnect( lpwsServerName,out phMprConfig );
        }

        /// <summary>
        /// dwBufferSize is the size of pszBuffer in bytes, so a buffer of n chars is passed as 2n.
        /// The friendly name is written into pszBuffer.
        /// </summary>
        public static int MprConfigGetFriendlyNameHelper( IntPtr phMprConfig, char[] pszGuidName, char[] pszBuffer, int dwBufferSize)
        {
            return MprConfigGetFriendlyName( phMprConfig, pszGuidName,pszBuffer, dwBufferSize );
        }

        /// <summary>
        /// Uses the same size-query pattern as GetAdaptersInfo: pOutBufLen carries the size in and
        /// the required size out, and the result is a linked list of adapter records. It is public,
        /// so callers may bypass the helper.
        /// </summary>
        [DllImport(IPHLPAPI)]
        public static extern uint GetAdaptersAddresses(
            uint Family,
            uint flags,
            IntPtr Reserved,
            IntPtr PAdaptersAddresses,
            ref uint pOutBufLen);

        public static uint GetAdaptersAddressesHelper( uint Family, uint flags, IntPtr Reserved, IntPtr PAdaptersAddresses, ref uint pOutBufLen)
        {
            return GetAdaptersAddresses( Family, flags, Reserved, PAdaptersAddresses, ref pOutBufLen );
        }

        #endregion

        #region RichEditBox
        /// <summary>
        /// Hiding is cumulative and works only on a caret owned by hwnd, so each HideCaret needs a
        /// matching ShowCaret before the caret shows again.
        /// </summary>
        public static bool HideCaretHelper(IntPtr hwnd)
        {
            return HideCaret( hwnd );
        }
        #endregion
    }
}
