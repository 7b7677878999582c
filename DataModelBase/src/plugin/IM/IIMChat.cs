/*
 * Pairs the sender and receiver that carry MsgContent for one instant-message chat.
 */
using DataModelBase.plugin.IM;

namespace DataModelBase.plugin.IM
{
    public interface IIMChat
    {
        ISender Sender
        {
            get;
            set;
        }

        IReceiver Receiver
        {
            get;
            set;
        }
    }
}
