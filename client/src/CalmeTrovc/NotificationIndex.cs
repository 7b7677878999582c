/*
 * SOAP type deriving from Notification and adding no fields.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("NotificationIndex", "urn:com.calmetro.ds.notification")]
    public class NotificationIndex : Notification {
    }
}
