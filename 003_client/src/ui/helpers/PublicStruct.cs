using System;

namespace client.ui.helpers
{
    /// <summary>
    /// Stages of the connection workflow; the member order follows the startup sequence, so take
    /// care when inserting.
    /// </summary>
    public enum CURRENT_TASK
    {
        NONE,
        INIT_WEB,
        INIT_CONN,
        LOGIN,
        INIT_P2P,
        INIT_NET_LIST,
        VRF_P2P_CONN,
        VRF_NET_CONN,
        VRF_WEB_CONN,
        VRF_DBSIZE,
        VRF_VERSION,
        LOST_NET_CONN,
        ERROR_NET_CONN,
        ERROR_WEB_CONN,
        MSG_RECEIVING,
        MSG_LOOP,
        STOPING,
        STOPED
    }

    /// <summary>
    /// Each value is a distinct power of two so several errors can be combined and tested with
    /// bitwise AND; a new member needs the next unused bit, 8192.
    /// </summary>
    [Flags()]
    public enum TYPE_ERROR
    {
        /// <summary>
        /// NONE must stay zero so an empty set of flags compares equal to it.
        /// </summary>
        NONE            = 0,
        LOGIN           = 1,
        CONNECTION      = 2,
        INIT_P2P        = 4,
        REM_P2P         = 8,
        WAIT_INIT_P2P   = 16,
        ENVIRONMENT     = 32,
        INIT_SERV_6887 = 64,
        VRF_NET_CONN    = 128,
        VERSION         = 256,
        WEB_CONN        = 512,
        NET_CONN        = 1024,
        WEB_METHOD = 2048,
        WEB_CONN_RESTORE = 4096
    }

    public enum USER_TASK
    {
        NONE,EXIT,STOP
    }

    public interface IEventP2PStarter
    {
        void ErrorP2P();
        void OccuredStop();	
    }

    /// <summary>
    /// Message identifiers take implicit values by position, so new members belong at the end to
    /// keep existing numbers.
    /// </summary>
    public enum MSG_ID
    {
        LM_ADD,
        LM_REMOVE,
        LM_CLEAR,  
        LM_CHANGE_MEMBER_STATE,
        LM_PRGBARENABLE,
        LM_PRGBARDISABLE,  
        LM_P2P_AUTO_CONN,
        LM_P2P_OPEN_CONN,
        LM_P2P_REJECT_CONN,
        LM_P2P_CLOSE_CONN,
        LM_P2P_OFFLINE_CONN,
        LM_P2P_ERROR_CONN,
        LM_P2P_OPEN_REMOTE_CONN,
        LM_P2P_CLOSE_REMOTE_CONN,
        LM_P2P_SET_AUTO_CONN,
        LM_LOGIN_SUCC,
        LM_LOGIN_ERROR,
        LM_EXIT_APP,
        LM_EXIT_APP_REMOTE,
        LM_P2P_INIT_ERROR,
        LM_RESERV,
        LM_NET_CONN_ERROR,
        LM_WEB_CONN_ERROR,
        LM_WEB_CONN_RESTORE,
        LM_RESTART_APP,
        LM_NET_CONN_STATUS,
        LM_REMSHR_NOTIFY,
        LM_P2P_CLOSE_REALLY_CONN,
        LM_P2P_OFFLINE_REALLY_CONN,
        LM_P2P_OPEN_REALLY_CONN,
        LM_LOGOUT_SUCC,
        LM_SHOW_POPUPWINDOW,
        LM_SOCKET_CONN_DUPLICATE,
        LM_CONNECTED_XBOX,
        LM_INVITE_NOTIFY,
        LM_SHOW_CONN_ERROR,
        LM_CLIENT_CONNECTED_XBOX,
        LM_CLIENT_DISCONNECTED_XBOX,
        LM_CLIENT_WAS_DISCONNECTED_XBOX,
        LM_CLIENT_WAS_CONNECTED_XBOX,
        LM_SHOW_ERROR,
        LM_ENABLE_ACTIONS_MENU,
        LM_NET_AUTOCONN_STATE,
        LM_NET_INIT_CONN,
        LM_NET_AUTOCONN_THROW_STATE,
        LM_SIGNUP_MEMBER,
        LM_CHAT_MESSAGE,
        LM_VISIBLE,
        LM_LOGIN,
        LM_LOGINEXT,
        LM_LOGOUT,
        LM_VPNSHARE,
        LM_XBOXSHARE
    }

    public enum StateMember 
    {
        /// <summary>
        /// Explicit values keep stored or compared numbers stable if members are reordered.
        /// </summary>
        Existent = 0, Removed = 1, New = 2
    }
}
