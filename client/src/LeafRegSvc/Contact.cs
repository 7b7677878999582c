namespace client.LeafRegSvc {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <summary>
    /// Same SOAP name as CalmeTrovc.Contact, but a separate C# type. Values must be copied field by
    /// field between them.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("Contact", "urn:com.calmetro.ds")]
    public class Contact {
        
        public string email;
        
        public string fname;
        
        public string lname;
        
        public int userStatus;
        
        public string username;
    }
}
