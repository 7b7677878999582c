/*
 * Three long user counters, numActive, numSignup and numTotal, in one SOAP record.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("UserStats", "urn:com.calmetro.ds")]
    public class UserStats {
        
        public long numActive;
        
        public long numSignup;
        
        public long numTotal;
    }
}
