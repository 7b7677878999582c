/*
 * Records a username, an update counter and an access time in the peer namespace.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerAccess", "urn:com.calmetro.ds.peer")]
    public class PeerAccess {
        
        public System.DateTime access;
        
        public long updatenum;
        
        public string username;
    }
}
