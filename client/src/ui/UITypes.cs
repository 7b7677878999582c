using System;
using System.Windows.Forms;

namespace client.ui
{
    /// <summary>
    /// The display modes.
    /// Login - show login Panel, 
    /// Main - show main panels (left - modula, right- login)
    /// None - don't show any panels.
    /// </summary>
    public enum DISPLAY_MODE
    {
        Login,     
        Main,
        None
    }

    /// <summary>
    /// The messages MainForm.UIUpdate handles; they start at 100, above the MainPanel ids.
    /// </summary>
    public enum Messages
    {
        ChangeAccount = 100,
        Logout,
        Loggin,
        InstanceAlreadyRunning,
        LoginError,
        LoginSucceeded,
        SetProgState,
        FormClosed,
        CloseWindow,
        NetConnError,
        P2PConnectError,
        AppRestart,
        LogoutSucceeded,
        PopUpWindow,
        ConnErrorWindow,
        ErrorWindow,
        EnableMenu_NetworkActions,
        SetWaitingConnectionState,
        AutoConnectionToNetwork,
        ThrowWaitingConnectionState
    }

    /// <summary>
    /// Type of window (AddRemUser, CreateNet, Property).
    /// </summary>
    public enum TypeWindow
    {
        AddRemUser,
        CreateNet,
        Property,
        None
    }

    /// <summary>
    /// Default state when create new panel.
    /// </summary>
    public enum EventState
    {
        /// <summary>
        /// UserManager casts these to int for event args: TURN_ON is 0 and TURN_OFF is 1.
        /// Reordering changes both values.
        /// </summary>
        TURN_ON,
        TURN_OFF
    }

    /// <summary>
    /// Regist page.
    /// </summary>
    enum RegistrationPage : uint
    {
        /// <summary>
        /// Backed by uint, so Entry is 0 and Register is 1.
        /// </summary>
        Entry,
        Register
    }

    /// <summary>
    /// Display one of these panels in LookUp.
    /// </summary>
    enum LookUpPage
    {
        Progress,
        Select,
        Email,
        None
    }

    /// <summary>
    /// Registr state.
    /// </summary>
    enum RegState
    {
        /// <summary>
        /// None is 0, the default value of an unset RegState.
        /// </summary>
        None,
        Complete,
        ServerError,
        ConnectError
    }

    /// <summary>
    /// Display one of these panels in MainWindow.
    /// </summary>
    enum FormPage : uint
    {
        /// <summary>
        /// Backed by uint, with values 0 to 3 in declaration order.
        /// </summary>
        Main,
        LookUp,
        Property,
        Addition      
    }

    /// <summary>
    /// Contanct colums or tabs
    /// </summary>	
    public enum TabFocus
    {
        /// <summary>
        /// Values follow declaration order: Page_1 is 0.
        /// </summary>
        Page_1,
        Page_2,
        Page_3
    }
}
