/*
 * Username with an update counter and timestamp, shaped like PeerAccess except for the time
 * field's name.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerRegister", "urn:com.calmetro.ds.peer")]
    public class PeerRegister {
        
        public System.DateTime timestamp;
        
        public long updatenum;
        
        public string username;
    }
}
