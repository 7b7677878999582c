/*
 * Wraps a remote SOAP service as a client proxy: each remote operation has a blocking method and a
 * Begin/End pair, all passing the operation name and an argument array to the base class's Invoke,
 * BeginInvoke or EndInvoke. Arguments go out in array order as the RPC parameters in0, in1 and
 * in2. The reply comes back as an object array whose first element is the return value, cast to
 * the declared type. Every call uses the endpoint set in the constructor. An asynchronous call
 * needs its End method called with the same IAsyncResult to get the result or see a failure.
 */
namespace client.CalmeTrovc {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    // The SoapInclude list tells the serializer which types may appear where a signature only says
    // object, such as the elements of the object[] results. A type the service returns that is
    // missing from this list cannot be deserialized. DebuggerStepThrough makes the debugger step
    // over these thin wrappers.
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CalmeTroWebServiceSoapBinding", Namespace="http://peerserver.example/axis/services/NetsWebService")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(UserStats))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectionConnectStatus))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerAssistAttr))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerAssist))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerAccess))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(NotificationType))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Notification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Vector))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(UserAttr))]

    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SystemNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(IPAttr))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(IPAddress))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnection))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerRegister))] 
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerEventType))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectionType))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectionStats))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectionState))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectionInfo))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectionConnectedStatus))]
    public class CalmeTroWebServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        // Every operation goes to this address unless Url is reassigned; a new value affects only
        // calls made after the change.
        public CalmeTroWebServiceService() {
            this.Url = "http://peerserver.example/axis/services/NetsWebService";
        }

        // The empty action string leaves the SOAPAction header empty, so the server picks the
        // operation from the RPC element name and its namespace. Both namespaces must match the
        // service's own, or the server will not recognize the call.
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void vrfyLogin() {
            // Invoke finds this method's metadata through the name string, so the string must stay
            // equal to the method name. With no parameters the argument array is empty, and a
            // server fault is thrown to the caller as a SoapException.
            this.Invoke("vrfyLogin", new object[0]);
        }

        // Returns at once; the callback runs when the reply arrives, and asyncState comes back
        // unchanged through the IAsyncResult.
        public System.IAsyncResult BeginvrfyLogin(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("vrfyLogin", new object[0], callback, asyncState);
        }

        // Blocks until the call completes and rethrows any fault raised by the server or the
        // transport; the operation returns nothing.
        public void EndvrfyLogin(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void deleteUser(string in0) {
            // A one-element array sends in0 as the only RPC parameter.
            this.Invoke("deleteUser", new object[] {
                        in0});
        }

        public System.IAsyncResult BegindeleteUser(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteUser", new object[] {
                        in0}, callback, asyncState);
        }

        public void EnddeleteUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void changePassword(string in0, string in1) {
            // Order matters: in0 is sent as the first parameter and in1 as the second, so swapping
            // the array entries swaps them on the server.
            this.Invoke("changePassword", new object[] {
                        in0,
                        in1});
        }

        public System.IAsyncResult BeginchangePassword(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("changePassword", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        public void EndchangePassword(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void updateContact(Contact in0) {
            // The whole Contact object is serialized with SOAP encoding as the single argument, so
            // its type must be one the serializer can map.
            this.Invoke("updateContact", new object[] {
                        in0});
        }

        public System.IAsyncResult BeginupdateContact(Contact in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateContact", new object[] {
                        in0}, callback, asyncState);
        }

        public void EndupdateContact(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getContactReturn")]
        public Contact getContact(string in0) {
            // The results array holds the return values in order; with one return value, element 0
            // is the one the caller gets.
            object[] results = this.Invoke("getContact", new object[] {
                        in0});
            // The cast throws InvalidCastException if the reply was mapped to another type; a null
            // result stays null.
            return ((Contact)(results[0]));
        }

        public System.IAsyncResult BegingetContact(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getContact", new object[] {
                        in0}, callback, asyncState);
        }

        public Contact EndgetContact(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Contact)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("lookupContactsReturn")]
        public object[] lookupContacts(Contact in0) {
            object[] results = this.Invoke("lookupContacts", new object[] {
                        in0});
            return ((object[])(results[0]));
        }

        public System.IAsyncResult BeginlookupContacts(Contact in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("lookupContacts", new object[] {
                        in0}, callback, asyncState);
        }

        public object[] EndlookupContacts(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("addNetworkReturn")]
        public Network addNetwork(string in0, string in1, object[] in2) {
            object[] results = this.Invoke("addNetwork", new object[] {
                        in0,
                        in1,
                        in2});
            // The first element of the reply is cast to Network; any other type throws
            // InvalidCastException.
            return ((Network)(results[0]));
        }

        public System.IAsyncResult BeginaddNetwork(string in0, string in1, object[] in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addNetwork", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        public Network EndaddNetwork(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Network)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void deleteNetwork(long in0) {
            this.Invoke("deleteNetwork", new object[] {
                        in0});
        }

        public System.IAsyncResult BegindeleteNetwork(long in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteNetwork", new object[] {
                        in0}, callback, asyncState);
        }

        public void EnddeleteNetwork(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("inviteNetworkMemberReturn")]
        public Member inviteNetworkMember(long in0, string in1) {
            // in0 as a long and in1 as a string go out in that order, and the first element of the
            // reply is cast to Member.
            object[] results = this.Invoke("inviteNetworkMember", new object[] {
                        in0,
                        in1});
            return ((Member)(results[0]));
        }

        public System.IAsyncResult BegininviteNetworkMember(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("inviteNetworkMember", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        // EndInvoke yields the same results array as the blocking path, so this cast matches the
        // one in inviteNetworkMember.
        public Member EndinviteNetworkMember(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Member)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("inviteNetworkMemberByEmailReturn")]
        public Member inviteNetworkMemberByEmail(long in0, string in1) {
            // Same argument shape as inviteNetworkMember; only the operation name string decides
            // which server method runs.
            object[] results = this.Invoke("inviteNetworkMemberByEmail", new object[] {
                        in0,
                        in1});
            return ((Member)(results[0]));
        }

        public System.IAsyncResult BegininviteNetworkMemberByEmail(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("inviteNetworkMemberByEmail", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        public Member EndinviteNetworkMemberByEmail(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Member)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("inviteNetworkMemberByUserReturn")]
        public Member inviteNetworkMemberByUser(long in0, User in1, Contact in2) {
            // Three parameters in order: a boxed long, then a User and a Contact serialized as
            // encoded objects.
            object[] results = this.Invoke("inviteNetworkMemberByUser", new object[] {
                        in0,
                        in1,
                        in2});
            return ((Member)(results[0]));
        }

        public System.IAsyncResult BegininviteNetworkMemberByUser(long in0, User in1, Contact in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("inviteNetworkMemberByUser", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        public Member EndinviteNetworkMemberByUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Member)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void acceptNetworkInvite(long in0, string in1) {
            // A void operation: success means no fault was thrown, and no reply value is read.
            this.Invoke("acceptNetworkInvite", new object[] {
                        in0,
                        in1});
        }

        public System.IAsyncResult BeginacceptNetworkInvite(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("acceptNetworkInvite", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        public void EndacceptNetworkInvite(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void declineNetworkInvite(long in0, string in1) {
            // Same argument shape as acceptNetworkInvite, so the operation name alone separates
            // the two calls.
            this.Invoke("declineNetworkInvite", new object[] {
                        in0,
                        in1});
        }

        public System.IAsyncResult BegindeclineNetworkInvite(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("declineNetworkInvite", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        public void EnddeclineNetworkInvite(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void deleteNetworkMember(long in0, string in1) {
            this.Invoke("deleteNetworkMember", new object[] {
                        in0,
                        in1});
        }

        public System.IAsyncResult BegindeleteNetworkMember(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteNetworkMember", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        public void EnddeleteNetworkMember(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        public void leaveNetwork(long in0, string in1) {
            // in0 and in1 go out in that order, and a server fault is thrown from this call.
            this.Invoke("leaveNetwork", new object[] {
                        in0,
                        in1});
        }

        public System.IAsyncResult BeginleaveNetwork(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("leaveNetwork", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        public void EndleaveNetwork(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getNetworksReturn")]
        public object[] getNetworks(string in0) {
            // The reply is an untyped array whose elements the caller must cast one by one.
            object[] results = this.Invoke("getNetworks", new object[] {
                        in0});
            return ((object[])(results[0]));
        }

        public System.IAsyncResult BegingetNetworks(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getNetworks", new object[] {
                        in0}, callback, asyncState);
        }

        public object[] EndgetNetworks(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getNetworkReturn")]
        public Network getNetwork(long in0) {
            // The long value is the only parameter, and the reply's first element is cast to
            // Network.
            object[] results = this.Invoke("getNetwork", new object[] {
                        in0});
            return ((Network)(results[0]));
        }

        public System.IAsyncResult BegingetNetwork(long in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getNetwork", new object[] {
                        in0}, callback, asyncState);
        }

        public Network EndgetNetwork(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Network)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getNotificationsReturn")]
        public object[] getNotifications(string in0) {
            // Returns an untyped array; its elements are whatever types the serializer mapped, and
            // callers must cast each one.
            object[] results = this.Invoke("getNotifications", new object[] {
                        in0});
            return ((object[])(results[0]));
        }

        public System.IAsyncResult BegingetNotifications(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getNotifications", new object[] {
                        in0}, callback, asyncState);
        }

        public object[] EndgetNotifications(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/NetsWebService", ResponseNamespace="http://peerserver.example/axis/services/NetsWebService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getSystemNotificationsReturn")]
        public object[] getSystemNotifications() {
            // No parameters, so an empty argument array is sent, and the reply's first element is
            // the array returned.
            object[] results = this.Invoke("getSystemNotifications", new object[0]);
            return ((object[])(results[0]));
        }

        public System.IAsyncResult BegingetSystemNotifications(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSystemNotifications", new object[0], callback, asyncState);
        }

        public object[] EndgetSystemNotifications(System.IAsyncResult asyncResult) {
            // Same result handling as the blocking getSystemNotifications: element 0 is cast to an
            // object array.
            object[] results = this.EndInvoke(asyncResult);
            return ((object[])(results[0]));
        }

    }
}
