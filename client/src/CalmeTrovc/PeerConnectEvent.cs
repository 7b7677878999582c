/*
 * Connection event adding a peer name, an IP string and port, and an integer role to
 * PeerConnectionEvent.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectEvent", "urn:com.calmetro.ds.peer")]
    public class PeerConnectEvent : PeerConnectionEvent {
        
        public string ip;
        
        public string peer;
        
        public int port;
        
        public int role;
    }
}
