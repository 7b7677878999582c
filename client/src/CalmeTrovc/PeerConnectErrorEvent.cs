/*
 * Connection event carrying a peer name and an error string on top of PeerConnectionEvent's
 * fields.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectErrorEvent", "urn:com.calmetro.ds.peer")]
    public class PeerConnectErrorEvent : PeerConnectionEvent {
        
        public string errorstr;
        
        public string peer;
    }
}
