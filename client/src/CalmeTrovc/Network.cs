/*
 * A network's id, name, owner and untyped members array; UserManager reads id, name and owner
 * after creating one.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("Network", "urn:com.calmetro.ds")]
    public class Network {
        
        public long id;
        
        public object[] members;
        
        public string name;
        
        public string owner;
    }
}
