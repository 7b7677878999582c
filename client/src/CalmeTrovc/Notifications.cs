/*
 * Declares SOAP-encoded notification types for XmlSerializer. An abstract Notification holds an
 * id, type and username, NetworkNotification adds a network id, and NetworkMemberNotification adds
 * a member. The SoapInclude lists tell the serializer which derived types may stand behind each
 * base type. That lets a message declared as the base be read or written as a subclass.
 */
namespace client.CalmeTrovc {
    using System.Xml.Serialization;

    /// <summary>
    /// A derived type missing from these lists cannot be serialized through a reference typed as
    /// this base.
    /// </summary>
    [SoapInclude(typeof(NetworkNotification))]
    [SoapInclude(typeof(NetworkMemberNotification))]
    [SoapInclude(typeof(NotificationIndex))]
    [SoapInclude(typeof(UpdateMemberContactNotification))]    
    [SoapInclude(typeof(InviteNetworkNotification))]    
    [SoapInclude(typeof(DeleteNetworkNotification))]    
    [SoapInclude(typeof(DeclineNetworkInviteNotification))]    
    [SoapInclude(typeof(DeleteNetworkMemberNotification))]    
    [SoapInclude(typeof(AddNetworkMemberNotification))]    
    [SoapInclude(typeof(SignupNetworkMemberNotification))]    
    [SoapTypeAttribute("Notification", "urn:com.calmetro.ds.notification")]
    public abstract class Notification {
        public long id;
        public int type;
        public string username;
        /// <summary>
        /// Protected, so only subclasses can construct it.
        /// </summary>
        protected Notification() {}
    }

    [SoapInclude(typeof(NetworkMemberNotification))]
    [SoapInclude(typeof(UpdateMemberContactNotification))]    
    [SoapInclude(typeof(InviteNetworkNotification))]    
    [SoapInclude(typeof(DeleteNetworkNotification))]    
    [SoapInclude(typeof(DeclineNetworkInviteNotification))]    
    [SoapInclude(typeof(DeleteNetworkMemberNotification))]    
    [SoapInclude(typeof(AddNetworkMemberNotification))]    
    [SoapInclude(typeof(SignupNetworkMemberNotification))]    
    [SoapTypeAttribute("NetworkNotification", "urn:com.calmetro.ds.notification")]    
    public abstract class NetworkNotification : Notification {
        /// <summary>
        /// The network is a numeric id here, while NetworkHelper keeps network ids as strings.
        /// </summary>
        public long network;
        protected NetworkNotification() {}
    }

    [SoapInclude(typeof(UpdateMemberContactNotification))]    
    [SoapInclude(typeof(DeleteNetworkMemberNotification))]    
    [SoapInclude(typeof(DeclineNetworkInviteNotification))]    
    [SoapInclude(typeof(AddNetworkMemberNotification))]
    [SoapInclude(typeof(SignupNetworkMemberNotification))]
    [SoapTypeAttribute("NetworkMemberNotification", "urn:com.calmetro.ds.notification")]
    public abstract class NetworkMemberNotification : NetworkNotification {
        public string member;
        protected NetworkMemberNotification() {}
    }

    [SoapTypeAttribute("DeleteNetworkNotification", "urn:com.calmetro.ds.notification")]
    public class DeleteNetworkNotification: NetworkNotification {}
}

namespace client.ui.helpers {
    /// <summary>
    /// Adds nothing to DeleteNetworkNotification and has no SOAP attribute of its own.
    /// </summary>
    public class LocalDeleteNetworkNotification: client.CalmeTrovc.DeleteNetworkNotification {}
}
