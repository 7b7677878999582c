/*
 * Id, description and reminder strings, an integer active value and start and end dates;
 * registered under the base namespace, not the notification one.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("SystemNotification", "urn:com.calmetro.ds")]
    public class SystemNotification {
        
        public int active;
        
        public string description;
        
        public System.DateTime enddate;
        
        public long id;
        
        public string reminder;
        
        public System.DateTime startdate;
    }
}
