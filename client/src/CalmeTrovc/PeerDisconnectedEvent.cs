/*
 * Connection event adding just the peer name to the inherited fields.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerDisconnectedEvent", "urn:com.calmetro.ds.peer")]
    public class PeerDisconnectedEvent : PeerConnectionEvent {
        
        public string peer;
    }
}
