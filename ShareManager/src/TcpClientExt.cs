/*
 * Wraps a TcpClient so callers can read the remote address, local address, local port and
 * connected flag as plain values, and can adopt a socket accepted elsewhere, either through a
 * constructor or through SetClient.
 */
using System.Net;
using System.Net.Sockets;


namespace ShareManager.p2p.Share
{
	/// <summary>
    /// TcpClient with access to the remote and local endpoints.
    /// </summary>
    public class TcpClientExt : TcpClient
    {
        #region constructor
        
		public TcpClientExt() : base() {}
		/// <summary>
		/// Takes a socket that is already connected, so the address properties report that socket's
		/// endpoints.
		/// </summary>
		public TcpClientExt(Socket client) 
		{
			this.Client = client;
		}
        public TcpClientExt(AddressFamily family) : base(family) {}
        public TcpClientExt(IPEndPoint localEP) : base(localEP) {}
        public TcpClientExt(string hostname, int port) : base (hostname, port) {}
        #endregion

        #region properties
        public string RemoteAddress
        {
            get 
            {
                // The cast to IPEndPoint needs an IP socket with a remote endpoint; UserConnection
                // uses this text as its table key.
                return ((IPEndPoint)Client.RemoteEndPoint).Address.ToString();
            }
        }
        public string LocalAddress
        {
            get 
            {
                return ((IPEndPoint)Client.LocalEndPoint).Address.ToString();
            }
        }		
        public int Port
        {
            get 
            {
                // This is the local port, not the peer's.
                return ((IPEndPoint)Client.LocalEndPoint).Port;
            }
        }
		public bool IsConnected 
		{
			get { return this.Client.Connected; }
		}
		#endregion

		public void SetClient(Socket client) { this.Client = client; }
    }
}
