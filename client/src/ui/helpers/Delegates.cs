using System.Collections;
using p2pclient;

namespace client.ui.helpers
{
    /// <summary>
    /// Represents the method that handles the event when the P2P connection process change state.
    /// </summary>
    /// <param name="parametrs">Parameters in HashTable</param>
    /// <param name="antFunction">Function that is for check the progress of the connecrion process</param>
    /// <param name="error">Message automatically formatted</param>
    public delegate void P2PConnectDelegate(Hashtable parametrs, p2pclient.P2PConnPgrsHandler antFunction, ref ChangeConnectionEventArgs error);
    /// <summary>
    /// Type of proxy
    /// </summary>
    public enum ProxyType
    {
        /// <summary>
        /// Http
        /// </summary>
        Http,
        /// <summary>
        /// Https
        /// </summary>
        Https,
        /// <summary>
        /// Socks4
        /// </summary>
        Socks4,
        /// <summary>
        /// Socks5
        /// </summary>
        Socks5,
        /// <summary>
        /// Socks
        /// </summary>
        Socks
    }
}
