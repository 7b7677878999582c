/*
 * One peer's endpoint details: username, two address and port pairs (ip with port, inip with
 * inport), and an integer connected status.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectionInfo", "urn:com.calmetro.ds.peer")]
    public class PeerConnectionInfo {
        
        public int connectedStatus;
        
        public string inip;
        
        public int inport;
        
        public string ip;
        
        public int port;
        
        public string username;
    }
}
