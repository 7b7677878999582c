/*
 * A shared item with type, alias, path, owning network, access and availability flags, and its
 * contacts; ShareCollection treats Alias plus NetId as the share's identity.
 */
using System.Collections;

namespace DataModelBase.Beans
{
    /// <summary>
    /// Summary description for IShare.
    /// </summary>
    public interface IShare
    {
        int ShareType
        {
            get;
        }
        string Alias
        {
            get; set;
        }
        string Path
        {
            get; set;
        }
        string NetId
        {
            get; set;
        }
        bool Access
        {
            get; set;
        }
        bool Available
        {
            get; set;
        }
        ICollection Contacts
        {
            get;
        }
        Hashtable ExtContacts
        {
            get;
        }

    }
}
