/*
 * Instant-message plugin giving access to its owning contact, message window and chat, plus
 * IPlugin's name and teardown.
 */
using DataModelBase.Beans;

namespace DataModelBase.plugin.IM
{
    public interface IIMManager:IPlugin
    {
        IContact Owner
        {
            get;
            set;
        }

        IIMWindow IMWindow
        {
            get;
        }

        IIMChat Chat
        {
            get;
        }
    }
}
