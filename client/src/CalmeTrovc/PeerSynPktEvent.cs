/*
 * Connection event carrying a peer name and raw packet bytes, which the SOAP serializer writes as
 * base64Binary text.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerSynPktEvent", "urn:com.calmetro.ds.peer")]
    public class PeerSynPktEvent : PeerConnectionEvent {
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")]
        public byte[] packet;
        
        public string peer;
    }
}
