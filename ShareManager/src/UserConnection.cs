/*
 * Keeps one peer link per key in a static table, opened either from an accepted socket (keyed by
 * its IP text) or by dialing a host name on port 6887 (keyed by that name). Each link starts a
 * pool work item that reads a request up to CRLF, passes it to the shared ShareManager and writes
 * the reply back on the same stream. Outgoing data from the static SendData runs on another pool
 * item and goes through a per-link queue that is drained under its lock. Initilize must set the
 * manager before any link reads data or reports an error. Close and CloseAll mark a link so that
 * its later disconnect raises no error.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Threading;
using System.Net.Sockets;
using System.Windows.Forms;
using Leaf.ThreadPool;


namespace ShareManager.p2p.Share
{
	/// <summary>
	/// UserConnection 是用来和其它机器通信用的。
	/// 因为需有机器主动请求，也有自身主动连接。
	/// 
	/// </summary>
	public class UserConnection
	{
		private static ShareManager manager = null;
		/// <summary>
		/// Holds UserConnection values; a new link for an existing key replaces the old entry.
		/// </summary>
		private static Hashtable connectMap = new Hashtable();
		
		public const int PORT_NUMBER = 6887;
		private const int COUNT_BYTE_READ = 256;
		
		#region Constructor
		private UserConnection() {}

		private UserConnection(TcpClientExt client) 
		{
			this.client = client;
			LeafThreadPool.QueueUserWorkItem( new WorkItemCallback (StreamReceiver),null);
		}
		
        private UserConnection(string hostName)
        {
			
			bool isConnect = false;
			// If the first dial throws, this waits one second and dials once more; a second
			// failure propagates out of the constructor, so nothing is stored in the table.
			try 
			{
				client = new TcpClientExt(hostName, PORT_NUMBER);
				isConnect = true;
			} 
			catch 
			{
				System.Threading.Thread.Sleep(1000);
			}
			if (!isConnect)
				client = new TcpClientExt(hostName, PORT_NUMBER);

			LeafThreadPool.QueueUserWorkItem( new WorkItemCallback (StreamReceiver),null);
        }
		#endregion

		#region Initilize
		public static void Initilize(ShareManager Manager)
		{
			manager = Manager;
		}

		public static void InitilizeConnection(Socket client) 
		{
			TcpClientExt tcpClient = new TcpClientExt(client);
			// A peer already in the table is reported with code 2 and its old link is closed
			// before the new link takes its key.
			if(connectMap.ContainsKey (tcpClient.RemoteAddress)) 
			{ 
				manager.OnError(tcpClient.RemoteAddress, 2);
				Close(tcpClient.RemoteAddress);
			}

			connectMap [tcpClient.RemoteAddress] = new UserConnection(tcpClient);
		}
	

        public static void InitilizeConnection(String hostName)
        {
            if (hostName == null || hostName == String.Empty)
                throw new ArgumentNullException("IpAddress");
            
            connectMap [hostName] = new UserConnection(hostName);
        }
		#endregion

		#region socket thread
		private object StreamReceiver(object state) 
		{
			ReadData();
			return null;
		}
		private object StreamSender(object state)
		{
			this.SendData((string)state);
			return null;
		}
		/// <summary>
		/// Queues the write on the pool so the caller does not block on the network.
		/// </summary>
		private void SendDataInThread(string Data) 
		{
			LeafThreadPool.QueueUserWorkItem( new WorkItemCallback (StreamSender),Data);
		}
		/// <summary>
		/// 发送向外发送数据，这是个脱离 p2p core 线程的东东
		/// </summary>
		/// <param name="Data"></param>
		private void SendData(string Data) 
		{
			// The queue lock is held for the whole drain, so concurrent senders write whole
			// messages one after another. A null or empty Data only flushes what is already
			// queued. When the link is down, data stays queued and is written by a later call that
			// finds the link connected.
			Monitor.Enter(this.notifyList.SyncRoot);

			if(Data != null && Data != "")
				notifyList.Enqueue(Data);

			try 
			{
				if(client == null || !client.IsConnected) return;

				while(notifyList.Count > 0) 
				{
					// StreamWriter defaults to UTF-8 without a byte order mark, which matches the
					// decoder in ReadData.
					StreamWriter sw = new StreamWriter(client.GetStream());
					sw.Write((string)notifyList.Dequeue());
					sw.Flush();
				}
			}
			catch (Exception e) 
			{ 
				utils.helpers.ConfigurationManager.ToConsole("Exception: {0}", e.StackTrace);
			} 
			finally 
			{
				Monitor.PulseAll(this.notifyList.SyncRoot);
				Monitor.Exit(this.notifyList.SyncRoot);
			}
		}

		/// <summary>
		/// 开始接收数据，这是个脱离 p2p core 线程的东东
		/// </summary>
		private void ReadData() 
		{
			try
			{
				// Each pass reads one request and writes its reply synchronously on this reader
				// thread.
				while (true) 
				{
					if(client == null || !client.IsConnected) 
						return;
					
					String request = String.Empty;
					int readCount = 0;
					// The peer writes UTF-8; a character split between two reads is kept whole.
					Decoder utf8 = Encoding.UTF8.GetDecoder();
					char[] chars = new char[readBuffer.Length];
					do 
					{
						if(client == null || !client.IsConnected) 
							return;
						
						// Reads at most 256 bytes at a time; a read of 0 bytes means the peer
						// closed, which leaves the request empty. A request is read up to its
						// closing CRLF, also when its rest arrives later.
						readCount = client.GetStream().Read(readBuffer, 0, readBuffer.Length);
						request += new String(chars, 0, utf8.GetChars(readBuffer, 0, readCount, chars, 0));
					}
					while(readCount > 0 && (client.GetStream().DataAvailable || !request.EndsWith("\r\n")));
					
					if(!VerifyConnection(request)) 
						return;
					
					// The reply goes through the same queue as outgoing sends; an empty reply adds
					// nothing and only flushes.
					this.SendData(GetResponseString(request));
				}
			} 
			catch 
			{
				// A failed read is reported as the peer closing the link.
				VerifyConnection(String.Empty);
			}
		}

		/// <summary>
		/// Returns true for any non-empty data. Empty data means the peer closed or the read
		/// failed, and it reports code 1 unless Dispose marked the link as closed on purpose.
		/// </summary>
		private bool VerifyConnection(string data) 
		{
			if(data != String.Empty) 
				return true;

			if(!IsOffError) 
				manager.OnError(client.RemoteAddress, 1);
			return false;
		}

		private string GetResponseString(string request)
		{
			try 
			{
				// Any exception from Response is logged and becomes an empty reply.
				return manager.Response(request);
			} 
			catch (Exception e)
			{
				utils.helpers.ConfigurationManager.ToConsole(String.Format("Exception: {0}", e.StackTrace));
				return String.Empty;
			}
		}
		#endregion

		#region Static Close
		/// <summary>
		/// Dispose runs before the socket closes so the failing read in ReadData does not report
		/// code 1; exceptions here are ignored.
		/// </summary>
		private void Close()
		{
			try 
			{
				Dispose();
				client.Close();
			}
			catch 
			{
			}
		}
		public static void Close(string hostname) 
		{
			try 
			{
				// An absent key makes Remove do nothing; a null key throws, and that exception is
				// ignored.
				if(connectMap.ContainsKey(hostname))
					((UserConnection)connectMap[hostname]).Close();
				connectMap.Remove(hostname);
			}
			catch 
			{
			}
		}
		public static void CloseAll() 
		{
			// Close on an entry does not touch the table, so the enumeration is not disturbed
			// before Clear.
			foreach(DictionaryEntry dict in connectMap) 
				((UserConnection)dict.Value).Close();
			connectMap.Clear();
		}
		#endregion

		#region SendData
		/// <summary>
		/// Returns false only when no link exists for the key; true means the data was queued, not
		/// that it was delivered.
		/// </summary>
		public static bool SendData(string hostname, string Data)
		{ 
			if(connectMap.ContainsKey(hostname)) 
				((UserConnection)connectMap[hostname]).SendDataInThread(Data);
			else
				return false;
			return true;
		}
		#endregion

		#region private field
		private TcpClientExt client = null;
		/// <summary>
		/// 256-byte buffer used only by this link's reader.
		/// </summary>
		private byte[] readBuffer = new byte[COUNT_BYTE_READ];
		private Queue notifyList = new Queue(); // 发送数据队列
		#endregion

		#region Dispose
		/// <summary>
		/// Set by Dispose so that a disconnect after a local close is not reported.
		/// </summary>
		private bool IsOffError = false;
		private void Dispose() 
		{
			IsOffError = true;
			notifyList.Clear();
		}
		#endregion

	}
}
