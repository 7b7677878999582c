/*
 * User plus a timestamp; made known to the serializer through SoapInclude on User.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("Usert", "urn:com.calmetro.ds")]
    public class Usert : User {
        
        public System.DateTime timestamp;
    }
}
