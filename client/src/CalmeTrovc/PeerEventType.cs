/*
 * Abstract, memberless SOAP type in the peer namespace.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerEventType", "urn:com.calmetro.ds.peer")]
    public abstract class PeerEventType {
    }
}
