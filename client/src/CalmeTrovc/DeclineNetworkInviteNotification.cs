/*
 * SOAP notification type with no fields beyond NetworkMemberNotification; the serializer tells it
 * apart by name.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("DeclineNetworkInviteNotification", "urn:com.calmetro.ds.notification")]
    public class DeclineNetworkInviteNotification : NetworkMemberNotification {
    }
}
