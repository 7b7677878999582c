/*
 * A name and string value pair in the peer SOAP namespace.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerAssistAttr", "urn:com.calmetro.ds.peer")]
    public class PeerAssistAttr {
        
        public string name;
        
        public string value;
    }
}
