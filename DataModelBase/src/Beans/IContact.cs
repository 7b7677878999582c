/*
 * Serializable contact record: identity and name fields, e-mail, integer status codes, a read-only
 * virtual P2P connection, and the contact's IP address and connection flag.
 */
using DataModelBase.Beans;
using System.Runtime.Serialization;

namespace DataModelBase.Beans
{
	/// <summary>
	/// Summary description for IContact.
	/// </summary>
    public interface IContact : ISerializable
	{
		/// <summary>
		/// ReadOnlyContactCollection looks contacts up by this value with ordinal string equality.
		/// </summary>
		string UserID
		{
			get;set;
		}
		string FirstName
		{
			get; set;
		}
		string LastName
		{
			get; set;
		}
		string Email
		{
			get; set;
		}
        int Status
		{ 
			get; set;
		}
        int InviteStatus
        {
            get; set;
        }
        IVirtualP2PConn VirtualConn
        {
            get;
        }
        string IP
        {
            get;set;
        }
        bool IsConnected
        {
            get;set;
        }
	}
}
