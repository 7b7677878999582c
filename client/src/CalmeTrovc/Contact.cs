/*
 * A directory contact's names, email, integer status and username as SOAP fields; LeafRegSvc
 * declares a separate twin type.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("Contact", "urn:com.calmetro.ds")]
    public class Contact {
        
        public string email;
        
        public string fname;
        
        public string lname;
        
        public int userStatus;
        
        public string username;
    }
}
