/*
 * Event argument types for UI messages carry a numeric message id plus a Hashtable for extra
 * values. The subclasses add only a distinct type.
 */
namespace client.ui.helpers {
    using System.Collections;

    public class UIEventArgs {
        public int MsgId;
        /// <summary>
        /// Filled in at construction, so each new instance starts with an empty table.
        /// </summary>
        public Hashtable hash = new Hashtable();

        public UIEventArgs() { }
        public UIEventArgs(int msgID) {
	        MsgId = msgID;
        }
    }

    public class NetworkEventArgs: UIEventArgs {
        public NetworkEventArgs(int msgID): base(msgID) {}
    }

    public class ContactEventArgs: UIEventArgs {
        public ContactEventArgs(int msgID): base(msgID) {}
    }

    public class ChangeConnectionEventArgs: NetworkEventArgs {
        public ChangeConnectionEventArgs(int msgID): base(msgID) {}
    }

    
}
