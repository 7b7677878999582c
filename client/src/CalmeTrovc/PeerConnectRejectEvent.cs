/*
 * Connection event that adds a peer name and a reject string to the inherited connection fields.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectRejectEvent", "urn:com.calmetro.ds.peer")]
    public class PeerConnectRejectEvent : PeerConnectionEvent {
        
        public string peer;
        
        public string rejectstr;
    }
}
