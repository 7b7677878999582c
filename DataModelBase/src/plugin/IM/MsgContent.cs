/*
 * Pairs one message text with a contact; the constructor sets both and only read-only properties
 * expose them.
 */
namespace DataModelBase.plugin.IM
{
    public class MsgContent
    {
        #region private members
        private string message = string.Empty;
        private DataModelBase.Beans.IContact contact = null;
        #endregion private members

        /// <summary>
        /// Arguments are not checked, so a null message replaces the empty-string default and stays
        /// null.
        /// </summary>
        public MsgContent(DataModelBase.Beans.IContact contact, string message)
        {
            this.contact = contact;

            this.message = message;
        }

        #region Properties
        public string Message
        {
            get
            {
                return message;
            }
        }

        public DataModelBase.Beans.IContact Contact
        {
            get
            {
                return contact;
            }
        }
        #endregion
    }
}
