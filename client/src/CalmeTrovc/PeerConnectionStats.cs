/*
 * Three long counters, numFormed, numOpened and numTotal, sent as one SOAP connection statistics
 * record.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectionStats", "urn:com.calmetro.ds.peer")]
    public class PeerConnectionStats {
        
        public long numFormed;
        
        public long numOpened;
        
        public long numTotal;
    }
}
