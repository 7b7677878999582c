/*
 * Enumerations for a peer-to-peer connection's status, state and current task, and the
 * serializable interface that exposes them with a virtual-connection flag.
 */
using System.Runtime.Serialization;
using DataModelBase.Beans;
using System.Net.Sockets;
using System.Windows.Forms;

namespace DataModelBase.Beans
{
	/// <summary>
	/// Summary description for VirtualConn.
	/// </summary>
    public enum P2PCONN_STATUS { CONNECTED = 0, DISCONNECTED = 1, OFFLINE = 2, ERROR = 3 };
    /// <summary>
    /// Numbering differs between these enums: CONNECTED is 1 here but 0 in P2PCONN_STATUS, so
    /// casting one to the other does not keep meaning.
    /// </summary>
    public enum P2PCONN_STATE { DISCONECTED = 0, CONNECTED = 1, PROCESSING = 2, NONE = 3, P2P = 4 };
    public enum P2PCONN_TASK { CONECT = 0, DISCONNECT = 1, NONE = 2, Error = 3, START_SOCKS = 4, START_TURN = 5 };

    public interface IVirtualP2PConn : ISerializable
	{
        bool IsVirtualConn
        {
            get; set;
        }
        P2PCONN_STATE ConnState
        {
            get; set;
        }
        P2PCONN_TASK ConnTask
        {
            get; set;
        }
        P2PCONN_STATUS ConnStatus
        {
            get; set;
        }
        void SetConnState(P2PCONN_STATE connstate);
    }
}
