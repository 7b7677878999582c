/*
 * Concrete PeerEvent subtype adding no fields to the inherited four.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerEventIndex", "urn:com.calmetro.ds.peer")]
    public class PeerEventIndex : PeerEvent {
    }
}
