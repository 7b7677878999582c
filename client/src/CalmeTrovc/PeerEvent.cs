/*
 * Abstract root of the peer events, holding the id, timestamp, integer type and username every
 * subclass inherits. Its SoapInclude list registers PeerEventIndex, PeerConnectionEvent and all
 * eight connection subclasses, so a value declared as PeerEvent can be serialized as any of them;
 * an unlisted subtype cannot be.
 */
namespace client.CalmeTrovc {
    
    
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectBusyEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerEventIndex))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerSynPktEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerDisconnectedEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectedEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectRequestEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectRejectEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectErrorEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PeerConnectionEvent))]
    [System.Xml.Serialization.SoapTypeAttribute("PeerEvent", "urn:com.calmetro.ds.peer")]
    public abstract class PeerEvent {
        
        public long id;
        
        public System.DateTime timestamp;
        
        public int type;
        
        public string username;
    }
}
