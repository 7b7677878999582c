/*
 * Declares the concrete member-deletion notification, mapped to its SOAP type name, and five
 * UI-side types that all derive from it without adding members.
 */
namespace client.CalmeTrovc {
    using System.Xml.Serialization;

    [SoapTypeAttribute("DeleteNetworkMemberNotification", "urn:com.calmetro.ds.notification")]
    public class DeleteNetworkMemberNotification: NetworkMemberNotification {}
}

namespace client.ui.helpers {
    /// <summary>
    /// None of these UI types repeats the SOAP attribute, and none appears in the SoapInclude lists
    /// of the base types.
    /// </summary>
    public class LocalDeleteMemberNotification: client.CalmeTrovc.DeleteNetworkMemberNotification {}
    public class LocalAcceptNetworkNotification: client.CalmeTrovc.DeleteNetworkMemberNotification {}
    public class LocalDeclineNetworkNotification: client.CalmeTrovc.DeleteNetworkMemberNotification {}
    public class LocalInviteMemberNotification: client.CalmeTrovc.DeleteNetworkMemberNotification {}
    public class LocalInviteMemberByEmailNotification: client.CalmeTrovc.DeleteNetworkMemberNotification {}
}
