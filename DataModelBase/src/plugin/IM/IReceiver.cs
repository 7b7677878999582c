namespace DataModelBase.plugin.IM
{
    /// <summary>
    /// Summary description for Receiver.
    /// </summary>
    public interface IReceiver
    {
        /// <summary>
        /// Handles one incoming message.
        /// </summary>
        void Receive(MsgContent content);
    }
}
