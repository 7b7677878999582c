/*
 * Abstract SOAP type with no members, so it cannot be instantiated directly.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("NotificationType", "urn:com.calmetro.ds.notification")]
    public abstract class NotificationType {
    }
}
