/*
 * NetworkMemberNotification subtype whose only added field, prevmember, is a string.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("SignupNetworkMemberNotification", "urn:com.calmetro.ds.notification")]
    public class SignupNetworkMemberNotification : NetworkMemberNotification {
        
        public string prevmember;
    }
}
