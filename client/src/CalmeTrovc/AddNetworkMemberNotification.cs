/*
 * Maps a notification SOAP type onto NetworkMemberNotification, adding no fields of its own.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("AddNetworkMemberNotification", "urn:com.calmetro.ds.notification")]
    public class AddNetworkMemberNotification : NetworkMemberNotification {
    }
}
