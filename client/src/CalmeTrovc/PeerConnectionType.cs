/*
 * Abstract SOAP type with no members, never instantiated directly.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectionType", "urn:com.calmetro.ds.peer")]
    public abstract class PeerConnectionType {
    }
}
