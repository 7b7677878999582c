/*
 * Wraps an untyped item array, registered under the xml-soap namespace rather than the data ones.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("Vector", "http://xml.apache.org/xml-soap")]
    public class Vector {
        
        public object[] item;
    }
}
