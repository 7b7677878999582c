/*
 * NetworkMemberNotification subtype with no fields of its own.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapTypeAttribute("UpdateMemberContactNotification", "urn:com.calmetro.ds.notification")]
    public class UpdateMemberContactNotification : NetworkMemberNotification {
    }
}
