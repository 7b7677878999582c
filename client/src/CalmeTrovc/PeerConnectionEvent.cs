/*
 * Base for eight peer connection events, adding cndir, cntry and a long connection to PeerEvent.
 * Its SoapInclude list names each subclass so the serializer can handle them where this type is
 * declared; a new subclass needs an entry here and in PeerEvent.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerSynPktEvent))]
    [System.Xml.Serialization.SoapTypeAttribute("PeerConnectionEvent", "urn:com.calmetro.ds.peer")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectBusyEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectedEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectErrorEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerDisconnectedEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectRequestEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectRejectEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectEvent))]
    public class PeerConnectionEvent : PeerEvent {
        
        public int cndir;
        
        public int cntry;
        
        public long connection;
    }
}
