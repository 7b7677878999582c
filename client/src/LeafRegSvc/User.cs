namespace client.LeafRegSvc {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <summary>
    /// Same SOAP name as CalmeTrovc.User, but a separate C# type. The two are not interchangeable.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("User", "urn:com.calmetro.ds")]
    public class User {
        
        public string password;
        
        public int status;
        
        public string username;
    }
}
