/*
 * Name with string and long values, shaped exactly like IPAttr but a separate type.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("UserAttr", "urn:com.calmetro.ds")]
    public class UserAttr {
        
        public long lvalue;
        
        public string name;
        
        public string value;
    }
}
