/*
 * Another memberless SOAP type; only its registered name distinguishes it.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectionConnectedStatus", "urn:com.calmetro.ds.peer")]
    public class PeerConnectionConnectedStatus {
    }
}
