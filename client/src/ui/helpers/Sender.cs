/*
 * Sends instant-message text to a contact by looking up the contact's IP from its user ID and
 * passing the Base64-encoded UTF-8 text to the chat transport, using one lazily created instance.
 */
namespace client.ui.helpers
{
    using System;
    using System.Text;

    public class Sender : DataModelBase.plugin.IM.ISender
    {
        private static Sender instance = null;

        private Sender()
        {
        }
        
        public void Send(DataModelBase.plugin.IM.MsgContent content)
        {
            LeafShareContainer.SCManager.SendMessageToChat(
                client.ui.controls.ReallyP2PConnMap.GetIpByUserId(content.Contact.UserID),
                SerializeObject(content.Message));
        }

        public static Sender GetInstance()
        {
            if (instance == null)
            {
                instance = new Sender();
            }
            return instance;
        }

        /// <summary>
        /// Null gives an empty string; otherwise, for example, "hi" becomes bytes 68 69, which
        /// encode to "aGk=".
        /// </summary>
        private String SerializeObject(string data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            return Convert.ToBase64String(ASCIIEncoding.UTF8.GetBytes(data));
        }

    }
}
