/*
 * Username, password and integer status; the SoapInclude lets a Usert, which adds a timestamp, be
 * sent where User is declared.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Usert))]
    [System.Xml.Serialization.SoapTypeAttribute("User", "urn:com.calmetro.ds")]
    public class User {
        
        public string password;
        
        public int status;
        
        public string username;
    }
}
