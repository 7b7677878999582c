/*
 * Memberless SOAP type in the peer namespace, holding no data.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectionState", "urn:com.calmetro.ds.peer")]
    public class PeerConnectionState {
    }
}
