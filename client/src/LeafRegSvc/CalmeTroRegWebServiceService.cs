/*
 * SOAP client proxy for a registration web service, built on SoapHttpClientProtocol. Each of its
 * two operations comes in three forms: a blocking call through Invoke, and a Begin/End pair
 * through BeginInvoke and EndInvoke for asynchronous use. Arguments go out RPC style as an object
 * array whose order must match the method's parameters. The User and Contact parameters are the
 * LeafRegSvc types, not the CalmeTrovc ones with the same SOAP names.
 */
namespace client.LeafRegSvc {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CalmeTroRegWebServiceSoapBinding", Namespace="http://peerserver.example/axis/services/CalmeTroRegWebService")]
    public class CalmeTroRegWebServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Only sets the endpoint Url; a caller may overwrite Url before calling, since each Invoke
        /// reads it at call time.
        /// </summary>
        public CalmeTroRegWebServiceService() {
            this.Url = "http://peerserver.example/axis/services/CalmeTroRegWebService";
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/CalmeTroRegWebService", ResponseNamespace="http://peerserver.example/axis/services/CalmeTroRegWebService")]
        public void registerUser(User in0, Contact in1) {
            // Invoke sends the request synchronously and throws a SoapException if the server
            // returns a fault; nothing is returned.
            this.Invoke("registerUser", new object[] {
                        in0,
                        in1});
        }
        
        public System.IAsyncResult BeginregisterUser(User in0, Contact in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("registerUser", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult from BeginregisterUser; EndInvoke blocks until completion
        /// and rethrows any fault.
        /// </summary>
        public void EndregisterUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://peerserver.example/axis/services/CalmeTroRegWebService", ResponseNamespace="http://peerserver.example/axis/services/CalmeTroRegWebService")]
        public void registerUserByUsername(string in0, string in1, User in2, Contact in3) {
            // The array order, in0 to in3, is the wire order of the RPC parameters.
            this.Invoke("registerUserByUsername", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
        }
        
        public System.IAsyncResult BeginregisterUserByUsername(string in0, string in1, User in2, Contact in3, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("registerUserByUsername", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }
        
        public void EndregisterUserByUsername(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
}
