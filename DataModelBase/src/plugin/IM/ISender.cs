namespace DataModelBase.plugin.IM
{
    /// <summary>
    /// Summary description for Sender.
    /// </summary>
    public interface ISender
    {
        /// <summary>
        /// Delivers one message outward.
        /// </summary>
        void Send(MsgContent content);
    }
}
