/*
 * Named attribute that carries both a string value and a long value.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("IPAttr", "urn:com.calmetro.ds")]
    public class IPAttr {
        
        public long lvalue;
        
        public string name;
        
        public string value;
    }
}
