/*
 * One connection record: its id, an assist id, the initiator, integer codes cndir, cntry, cntype,
 * connectStatus and state, a timestamp and an untyped info array.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnection", "urn:com.calmetro.ds.peer")]
    public class PeerConnection {
        
        public long assistId;
        
        public int cndir;
        
        public int cntry;
        
        public int cntype;
        
        public int connectStatus;
        
        public long id;
        
        public object[] info;
        
        public string initiator;
        
        public int state;
        
        public System.DateTime timestamp;
    }
}
