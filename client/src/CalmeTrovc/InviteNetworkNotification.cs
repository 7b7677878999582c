/*
 * SOAP notification type deriving from NetworkNotification and adding no fields.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("InviteNetworkNotification", "urn:com.calmetro.ds.notification")]
    public class InviteNetworkNotification : NetworkNotification {
    }
}
