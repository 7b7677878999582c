/*
 * Empty SOAP type in the peer namespace; it carries no data fields.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectionConnectStatus", "urn:com.calmetro.ds.peer")]
    public class PeerConnectionConnectStatus {
    }
}
