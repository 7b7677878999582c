/*
 * Username and integer status of a network member; UserManager copies both into a MemberNode.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("Member", "urn:com.calmetro.ds")]
    public class Member {
        
        public int status;
        
        public string username;
    }
}
