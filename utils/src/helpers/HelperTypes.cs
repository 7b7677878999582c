using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO.Ports;

namespace utils.helpers
{
    /// <summary>
    /// Receives start and stop notices from ThreadHelper, with the helper instance passed as args.
    /// </summary>
    public interface IThreadContainer
    {
        void StartThread(string propertyName, object args);
        /// <summary>
        /// This is called from the worker thread, not from the UI thread.
        /// </summary>
        void StopedThread(string propertyName, object args);
    }
    #region Windows Defines
    public enum ListViewMessages
    {
        LVM_FIRST = 0x1000,                           // ListView messages
        LVM_GETSUBITEMRECT = (LVM_FIRST + 56),
        LVM_GETITEMSTATE = (LVM_FIRST + 44),
	}

    #region COMMONCONTROLS
    public enum HeaderControlHitTestFlags : uint
    {
        HHT_NOWHERE = 0x0001,
        HHT_ONHEADER = 0x0002,
        HHT_ONDIVIDER = 0x0004,
        HHT_ONDIVOPEN = 0x0008,
        HHT_ABOVE = 0x0100,
        HHT_BELOW = 0x0200,
        HHT_TORIGHT = 0x0400,
        HHT_TOLEFT = 0x0800,
    }
    public enum MouseHookFilters
    {
        MSGF_DIALOGBOX = 0,
        MSGF_MESSAGEBOX = 1,
        MSGF_MENU = 2,
        MSGF_SCROLLBAR = 5,
        MSGF_NEXTWINDOW = 6
    }

    public enum HeaderControlMessages : int
    {
        HDM_FIRST = 0x1200,
        HDM_GETITEMRECT = (HDM_FIRST + 7),
        HDM_HITTEST = (HDM_FIRST + 6),
        HDM_SETIMAGELIST = (HDM_FIRST + 8)
    }

    public enum HeaderControlNotifications : int
    {
        /// <summary>
        /// This wraps to a negative int, so the header notification codes below it are negative as
        /// well.
        /// </summary>
        HDN_FIRST = unchecked((int)(0x00000000U - 300U)),       // header

        HDN_BEGINTRACKW = (HDN_FIRST - 26),
        HDN_ENDTRACKW = (HDN_FIRST - 27),
        HDN_ITEMCLICKW = (HDN_FIRST - 22)
    }

    public enum CommonControlInitFlags : int
    {
        ICC_LISTVIEW_CLASSES = 0x00000001, // listview, header
        ICC_TREEVIEW_CLASSES = 0x00000002, // treeview, tooltips
        ICC_BAR_CLASSES = 0x00000004, // toolbar, statusbar, trackbar, tooltips
        ICC_TAB_CLASSES = 0x00000008, // tab, tooltips
        ICC_UPDOWN_CLASS = 0x00000010, // updown
        ICC_PROGRESS_CLASS = 0x00000020, // progress
        ICC_HOTKEY_CLASS = 0x00000040, // hotkey
        ICC_ANIMATE_CLASS = 0x00000080, // animate
        /// <summary>
        /// This value is the union of all the flags above it (0x01 through 0x80).
        /// </summary>
        ICC_WIN95_CLASSES = 0x000000FF,
        ICC_DATE_CLASSES = 0x00000100, // month picker, date picker, time picker, updown
        ICC_USEREX_CLASSES = 0x00000200, // comboex
        ICC_COOL_CLASSES = 0x00000400, // rebar (coolbar) control
        ICC_INTERNET_CLASSES = 0x00000800,
        ICC_PAGESCROLLER_CLASS = 0x00001000,   // page scroller
        ICC_NATIVEFNTCTL_CLASS = 0x00002000   // native font control
    }

    public enum CommonControlStyles : int
    {
        CCS_TOP = 0x0001,
        CCS_NOMOVEY = 0x0002,
        CCS_BOTTOM = 0x0003,
        CCS_NORESIZE = 0x0004,
        CCS_NOPARENTALIGN = 0x0008,
        CCS_ADJUSTABLE = 0x0020,
        CCS_NODIVIDER = 0x0040,
        CCS_VERT = 0x0080,
        /// <summary>
        /// These combine CCS_VERT (0x80) with the base alignment bits, so for example LEFT = 0x81.
        /// </summary>
        CCS_LEFT = (0x0080 | 0x0001),
        CCS_RIGHT = (0x0080 | 0x0003),
        CCS_NOMOVEX = (0x0080 | 0x0002)
    }
    public enum BackgroundMode : int
    {
        TRANSPARENT = 1,
        OPAQUE = 2
    }
    public enum MenuCharReturnValues : int
    {
        MNC_IGNORE = 0,
        MNC_CLOSE = 1,
        MNC_EXECUTE = 2,
        MNC_SELECT = 3
    }
    #endregion
    #endregion // Windows Defines

    #region WIN32 Struct and Enum
    /// <summary>
    /// The layout must match the native adapter record for GetAdaptersInfo; field order and fixed
    /// sizes are what make the marshalling work.
    /// </summary>
    public struct IP_ADAPTER_INFO // Information for a particular adapter
    {
        // Maximum length constants for character strings
        private const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;
        private const int MAX_ADAPTER_NAME_LENGTH = 256;
        private const int MAX_ADAPTER_ADDRESS_LENGTH = 8;	// arb.

        /// <summary>
        /// Adapters form a linked list; Next is zero at the last one.
        /// </summary>
        public IntPtr Next;         // Pointer to next adapter in list.
        public int ComboIndex; // name of the variable to store combo index
        /// <summary>
        /// Each fixed string has 4 more slots than its maximum length, for example 256 + 4 = 260
        /// for the name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ADAPTER_NAME_LENGTH + 4)]
        public string AdapterName;// Adapter name as used with GetAdapter
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ADAPTER_DESCRIPTION_LENGTH + 4)]
        public string AdapterDescription;   // Textual description
        public UInt32 AddressLength;        // Length of address
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_ADDRESS_LENGTH)]
        public byte[] Address; // mac address as a chararray
        public IntPtr Index;                    // Index (as used by GetAdapter)
        public UInt32 Type;             // Type of adapter (ANY, LAN or WAN - Dial Up etc)
        public UInt32 DhcpEnabled;              // Is DHCP Enabled
        public IntPtr CurrentIpAddress;        // Pointer to current IP address (as an IP_ADDR_STRING list)
        public IP_ADDR_STRING IpAddressList;      // List of IP address assigned to this adapter
        public IP_ADDR_STRING GatewayList;        // List of gateways assigned
        public IP_ADDR_STRING DhcpServer;		// DHCP Server
        public bool HaveWins;        // Have Wins
        public IP_ADDR_STRING PrimaryWinsServer;  // Primary Wins Server
        public IP_ADDR_STRING SecondaryWinsServer;// & Secondary Wins Server
        public int LeaseObtained;         // Lease obtained
        public int LeaseExpires;          // & Lease expires
    } // IP_ADAPTER_INFO structure

    /// <summary>
    /// Also a linked list through Next, so one adapter can carry several addresses.
    /// </summary>
    public struct IP_ADDR_STRING// Contents of an address string
    {
        public IntPtr Next;							// Points to next (NULL for last node)
        public IP_ADDRESS_STRING IpAddress;             // Actual string
        public IP_ADDRESS_STRING IpMask;                // & mask
        public Int32 Context;						// Context identifier for NTE
	} // IP_ADDR_STRING structure

    public struct IP_ADDRESS_STRING // Placeholder to the Actual Strings
    {
        // Maximum string length constant for character strings
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Address;                            // Actual string IP
    }; // IP_ADDRESS_STRING structure


    #endregion

    #region EnumFwProfileType2
    public enum NET_FW_PROFILE_TYPE2_ : uint
    {
        NET_FW_PROFILE2_DOMAIN = 0x0001,
        NET_FW_PROFILE2_PRIVATE = 0x0002,
        NET_FW_PROFILE2_PUBLIC = 0x0004,
        /// <summary>
        /// ALL sets every bit below the sign bit, so it includes the three profile flags above it.
        /// </summary>
        NET_FW_PROFILE2_ALL = 0x7fffffff
    }
    #endregion

    /// <summary>
    /// Delegate with no arguments and no result that ThreadHelper runs on its worker thread.
    /// </summary>
    public delegate void MethodThread();
    #region NETFRW
    public enum NET_FW_PROFILE_TYPE
    {
        Domain = 0,
        Standard = 1,
        Current = 2,
        Max = 3
    };
    #endregion

}
