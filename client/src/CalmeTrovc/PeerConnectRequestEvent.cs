/*
 * Connection event adding a peer name, an integer cntype and an application data string to its
 * base.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectRequestEvent", "urn:com.calmetro.ds.peer")]
    public class PeerConnectRequestEvent : PeerConnectionEvent {
        
        public string appData;
        
        public int cntype;
        
        public string peer;
    }
}
