/*
 * Acts as the IM plugin: it builds one IMWindow and one Chat at construction, each handed this
 * manager, and exposes them through interface-typed properties alongside a settable owner contact.
 */
using System.Windows.Forms;

using DataModelBase;
using DataModelBase.Beans;
using DataModelBase.plugin;
using DataModelBase.plugin.IM;

using LeafMessenger.tools;


namespace LeafMessenger
{
    public class IMManager : IIMManager, IPlugin
    {
        private IContact owner;
        private IMWindow windows = null;
        private Chat chat = null;

        public IMManager()
        {
            // Both parts receive this manager while Owner is still unset, so they must not rely on
            // it during construction.
            windows = new IMWindow(this);
            chat = new Chat(this);
        }

        public void Destroy()
        {
        }

        public IContact Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public IIMWindow IMWindow
        {
            get { return windows; }
        }

        public IIMChat Chat
        {
            get { return chat; }
        }

        public string Name
        {
            get { return "IM"; }
        }
    }
}
