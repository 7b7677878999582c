/*
 * Connection event that adds only a peer name to PeerConnectionEvent's fields.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectBusyEvent", "urn:com.calmetro.ds.peer")]
    public class PeerConnectBusyEvent : PeerConnectionEvent {
        
        public string peer;
    }
}
