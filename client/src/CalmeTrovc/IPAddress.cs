/*
 * Pairs a username with an IP string for SOAP encoding.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("IPAddress", "urn:com.calmetro.ds")]
    public class IPAddress {
        
        public string ip;
        
        public string username;
    }
}
