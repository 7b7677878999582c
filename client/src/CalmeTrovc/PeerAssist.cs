/*
 * Describes an assist endpoint by id, name, address and port, with an integer state; all fields
 * are plain public SOAP values.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerAssist", "urn:com.calmetro.ds.peer")]
    public class PeerAssist {
        
        public string addr;
        
        public long id;
        
        public string name;
        
        public int port;
        
        public int state;
    }
}
