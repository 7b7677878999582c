/*
 * Shared enums and one callback interface for the client UI: kinds of member and network change
 * messages, how a peer was reached, member list state and the numeric message codes. MSG_ID takes
 * implicit sequential values, and MP_MESSAGE_ID reuses a subset of those values by name, so a code
 * cast from one enum to the other keeps its meaning.
 */
using System;

namespace client.ui.helpers
{
    /// <summary>
    /// MESSAGE_TYPE of a member added or removed: for the member himself, or for the others of the
    /// network.
    /// </summary>
    public enum CONTACT_MESSAGE_TYPE
    {
        /// <summary>
        /// Values run 0 to 3 in declaration order; each broadcast variant directly follows its
        /// non-broadcast counterpart.
        /// </summary>
        ADD_MEMBER_MESSAGE,
        ADD_MEMBER_MESSAGE_FOR_BROADCAST,
        DEL_MEMBER_MESSAGE,
        DEL_MEMBER_MESSAGE_FOR_BROADCAST
    }

    /// <summary>
    /// MESSAGE_TYPE of a deleted network: for its members, or for the owner when another client
    /// deleted it.
    /// </summary>
    public enum NETWORK_MESSAGE_TYPE
    {
        DEL_NETWORK_MESSAGE,
        DEL_NETWORK_MESSAGE_FOR_HIMSELF_BY_ANOTHER
    }

    /// <summary>
    /// How the engine reached a peer: directly (routed) or through a relay.
    /// </summary>
    public enum NAT_TRAVERSAL_TYPE
    {
        /// <summary>
        /// RouteConnection is 0, so it is the default value of the enum.
        /// </summary>
        RouteConnection,
        ProxyConnection
    }

    /// <summary>
    /// Two argument-less notifications: one for a P2P error and one for a stop that occurred.
    /// </summary>
    public interface IEventP2PStarter
    {
        void ErrorP2P();
        void OccuredStop();	
    }

    /// <summary>
    /// Values are implicit positions starting at 0, so LM_ADD is 0 and LM_XBOXSHARE is 52;
    /// inserting or reordering a member shifts every later value and every MP_MESSAGE_ID defined
    /// from it.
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
        /// Explicit values make Existent, 0, the default for an unassigned field of this type.
        /// </summary>
        Existent = 0, Removed = 1, New = 2
    }

    /// <summary>
    /// The messages MainPanel.MPUpdate handles, numbered as their MSG_ID; MainForm's Messages
    /// start above every MSG_ID, since MainForm hands each message to both.
    /// </summary>
    public enum MP_MESSAGE_ID
    {
        /// <summary>
        /// Each member takes the numeric value of its MSG_ID, so an int from either enum casts to
        /// the other unchanged where a counterpart exists; an MSG_ID without one, such as
        /// LM_LOGIN_SUCC, casts to an unnamed MP_MESSAGE_ID value.
        /// </summary>
        ADD_NEW_NETWORK = MSG_ID.LM_ADD,
        DELETE_NETWORK = MSG_ID.LM_REMOVE,
        CLEAR_ALL_NETWORKS = MSG_ID.LM_CLEAR,
        MEMBER_STATUS = MSG_ID.LM_CHANGE_MEMBER_STATE,
        ENABLE_PROGRESS = MSG_ID.LM_PRGBARENABLE,
        DISABLE_PROGRESS = MSG_ID.LM_PRGBARDISABLE,
        RETRY_CONN = MSG_ID.LM_P2P_AUTO_CONN,
        CONN_OPEN = MSG_ID.LM_P2P_OPEN_CONN,
        CONN_REJECT = MSG_ID.LM_P2P_REJECT_CONN,
        CONN_CLOSE = MSG_ID.LM_P2P_CLOSE_CONN,
        CONN_OFFLINE = MSG_ID.LM_P2P_OFFLINE_CONN,
        CONN_ERROR = MSG_ID.LM_P2P_ERROR_CONN,
        P2P_CONN_MEMBER = MSG_ID.LM_P2P_OPEN_REMOTE_CONN,
        P2P_DISCONN_MEMBER = MSG_ID.LM_P2P_CLOSE_REMOTE_CONN,
        AUTO_BECON = MSG_ID.LM_P2P_SET_AUTO_CONN,
        /// <summary>
        /// The numbering jumps here from AUTO_BECON, 14, to TCP_CONN_LOST, 22, because
        /// LM_WEB_CONN_ERROR is the 23rd MSG_ID.
        /// </summary>
        TCP_CONN_LOST = MSG_ID.LM_WEB_CONN_ERROR,
        TCP_CONN_RESTORE = MSG_ID.LM_WEB_CONN_RESTORE,
        CHANGESHARE = MSG_ID.LM_REMSHR_NOTIFY,
        CONN_CLOSE_REALLY = MSG_ID.LM_P2P_CLOSE_REALLY_CONN,
        CONN_OFFLINE_REALLY = MSG_ID.LM_P2P_OFFLINE_REALLY_CONN,
        CONN_OPEN_REALLY = MSG_ID.LM_P2P_OPEN_REALLY_CONN,
        XBOX_CONNECT = MSG_ID.LM_CONNECTED_XBOX,
        INVITE_TO_DEFAULT_NET = MSG_ID.LM_INVITE_NOTIFY,
        ERROR_P2PCONN = MSG_ID.LM_SHOW_CONN_ERROR,
        XBOX_REMOTE_CLIENT_CONNECT = MSG_ID.LM_CLIENT_CONNECTED_XBOX,
        XBOX_REMOTE_CLIENT_DISCONNECT = MSG_ID.LM_CLIENT_DISCONNECTED_XBOX,
        XBOX_REMOTE_CLIENT_WAS_DISCONNECTED = MSG_ID.LM_CLIENT_WAS_DISCONNECTED_XBOX,
        XBOX_REMOTE_CLIENT_WAS_CONNECTED = MSG_ID.LM_CLIENT_WAS_CONNECTED_XBOX,
        ENABLE_BUTTON = MSG_ID.LM_ENABLE_ACTIONS_MENU,
        CHANGE_MEMBER_ID = MSG_ID.LM_SIGNUP_MEMBER,
        USR_MSG = MSG_ID.LM_CHAT_MESSAGE
    }
}
