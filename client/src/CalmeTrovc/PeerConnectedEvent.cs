/*
 * Connection event whose only own field is the peer name string.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectedEvent", "urn:com.calmetro.ds.peer")]
    public class PeerConnectedEvent : PeerConnectionEvent {
        
        public string peer;
    }
}
