// Stand-in for the p2pclient VPN engine: only the members the client and the p2p plug-ins call.
// There is no tunnel. The peer's "virtual" address is its address on this machine's network
// (setting VIRTUAL_IP, else the first non-loopback IPv4 address); Start writes "user address" into
// a peer table file shared by the clients on this machine (setting PEER_TABLE), GetIp(peer) reads
// it. SendP2PPkt sends a frame as one UDP datagram (port PACKET_PORT) to a peer that has an OUT
// rule, after a line with the sender's name (clients on one machine may share an address); a
// received datagram from the address the table gives its sender goes to the IncomingPacketProc of
// an IN rule of that sender that matches the frame.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace p2pclient
{
	public delegate void IncomingPacketProc(IntPtr pbuf, int nbytes, string peername);

	/// <summary>
	/// Handed to Start; the engine reports nothing through it here.
	/// </summary>
	public class P2PListener
	{
	}

	public class P2PConnPgrsHandler
	{
		public delegate void ProgressMax(int max);
		public delegate void ProgressNext();
		public delegate void ProgressDone();
		public delegate void ProgressError(int errclass, int errcode, string description);

		public ProgressMax progress_max;
		public ProgressNext progress_next;
		public ProgressDone progress_done;
		public ProgressError progress_error;
	}

	public class P2PClientManager
	{
		public const int PARAM_DEBUG = 1;
		public const int PROTOCOL_UDP = 17;
		public const int ROUTER_INDIRECTION = 0;
		public const int ROUTER_OUTDIRECTION = 1;

		public const int ERROR_ALREADY_INITIALIZED = -2;
		public const int ERROR_NOT_INITIALIZED = -3;
		public const int ERROR_NETWORK = -4;

		private static P2PClientManager instance;
		private static Hashtable globalParams = new Hashtable();

		private Hashtable settings = new Hashtable();
		private ArrayList rules = new ArrayList();
		private bool initialized;
		private bool applyRules = true;
		private string user;
		private UdpClient socket;
		private Thread receiver;

		private class RouteRule
		{
			public string SrcIp, DstIp, Peer;
			public int SrcPort, DstPort, Proto, Dir;
			public IncomingPacketProc Proc;

			public bool Same(string srcIp, int srcPort, string dstIp, int dstPort, int proto, int dir, string peer)
			{
				return SrcIp == srcIp && SrcPort == srcPort && DstIp == dstIp && DstPort == dstPort && Proto == proto && Dir == dir && Peer == peer;
			}

			/// <summary>
			/// A frame matches when it is Ethernet/IPv4 of the rule's protocol and its addresses and ports
			/// fit the rule; 255.255.255.255 and port 0 stand for any.
			/// </summary>
			public bool Matches(byte[] frame)
			{
				if (frame.Length < 34 || frame[12] != 0x08 || frame[13] != 0x00 || frame[23] != Proto)
					return false;
				int ihl = (frame[14] & 0x0F) * 4;
				if (frame.Length < 14 + ihl + 4)
					return false;
				string src = new IPAddress(new byte[] { frame[26], frame[27], frame[28], frame[29] }).ToString();
				string dst = new IPAddress(new byte[] { frame[30], frame[31], frame[32], frame[33] }).ToString();
				int sport = (frame[14 + ihl] << 8) | frame[15 + ihl];
				int dport = (frame[16 + ihl] << 8) | frame[17 + ihl];
				return Fits(SrcIp, src) && Fits(DstIp, dst) && (SrcPort == 0 || SrcPort == sport) && (DstPort == 0 || DstPort == dport);
			}

			private static bool Fits(string ruleIp, string ip)
			{
				return ruleIp == "255.255.255.255" || ruleIp == ip;
			}
		}

		private P2PClientManager()
		{
		}

		public static P2PClientManager GetInstance()
		{
			lock (typeof(P2PClientManager))
			{
				if (instance == null)
					instance = new P2PClientManager();
				return instance;
			}
		}

		public static void SetParam(int param, int value)
		{
			globalParams[param] = value;
		}

		public static void CleanupParam()
		{
			globalParams.Clear();
		}

		public int Init()
		{
			if (initialized)
				return ERROR_ALREADY_INITIALIZED;
			initialized = true;
			return 0;
		}

		public void SetP2PParam(string name, int value)
		{
			settings[name] = value;
		}

		public void SetP2PParam(string name, string value)
		{
			settings[name] = value;
		}

		private string PeerTable
		{
			get
			{
				string path = settings["PEER_TABLE"] as string;
				return path != null && path.Length > 0 ? path : Path.Combine(Path.GetTempPath(), "leaf-p2p-peers.txt");
			}
		}

		private int PacketPort
		{
			get { return settings["PACKET_PORT"] is int ? (int)settings["PACKET_PORT"] : 6889; }
		}

		public int Start(string user, string password, P2PListener listener)
		{
			if (!initialized)
				return ERROR_NOT_INITIALIZED;
			Stop();
			try
			{
				socket = new UdpClient(new IPEndPoint(IPAddress.Any, PacketPort));
			}
			catch (SocketException)
			{
				return ERROR_NETWORK;
			}
			WriteTable(user, Address());
			this.user = user;
			receiver = new Thread(new ThreadStart(Receive));
			receiver.IsBackground = true;
			receiver.Start();
			return 0;
		}

		public void Stop()
		{
			if (user != null)
				WriteTable(user, null);
			user = null;
			if (socket != null)
				socket.Close();
			socket = null;
			receiver = null;
		}

		public void Destroy()
		{
			Stop();
			lock (rules)
				rules.Clear();
			settings.Clear();
			initialized = false;
		}

		public void ApplyRouteRules(bool apply)
		{
			applyRules = apply;
		}

		/// <summary>
		/// This client's address once Start has put it in the peer table, before that an empty
		/// string (the client waits for it before it connects anybody).
		/// </summary>
		public string GetIp()
		{
			return user == null ? string.Empty : Address();
		}

		private string Address()
		{
			string ip = settings["VIRTUAL_IP"] as string;
			if (ip != null && ip.Length > 0)
				return ip;
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					continue;
				foreach (UnicastIPAddressInformation addr in ni.GetIPProperties().UnicastAddresses)
					if (addr.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(addr.Address))
						return addr.Address.ToString();
			}
			return IPAddress.Loopback.ToString();
		}

		/// <summary>
		/// The peer's address from the peer table, or an empty string when the peer is not started.
		/// </summary>
		public string GetIp(string peer)
		{
			Hashtable table = ReadTable();
			return table.ContainsKey(peer) ? (string)table[peer] : string.Empty;
		}

		public void AddRouteRule(string srcIp, int srcPort, string dstIp, int dstPort, int proto, int dir, string peer)
		{
			AddRouteRule(srcIp, srcPort, dstIp, dstPort, proto, dir, peer, null);
		}

		public void AddRouteRule(string srcIp, int srcPort, string dstIp, int dstPort, int proto, int dir, string peer, IncomingPacketProc proc)
		{
			RouteRule rule = new RouteRule();
			rule.SrcIp = srcIp; rule.SrcPort = srcPort; rule.DstIp = dstIp; rule.DstPort = dstPort;
			rule.Proto = proto; rule.Dir = dir; rule.Peer = peer; rule.Proc = proc;
			lock (rules)
				rules.Add(rule);
		}

		public void DelRouteRule(string srcIp, int srcPort, string dstIp, int dstPort, int proto, int dir, string peer)
		{
			lock (rules)
				for (int i = rules.Count - 1; i >= 0; i--)
					if (((RouteRule)rules[i]).Same(srcIp, srcPort, dstIp, dstPort, proto, dir, peer))
					{
						rules.RemoveAt(i);
						break;
					}
		}

		public void SendP2PPkt(string peer, byte[] data, int len)
		{
			if (socket == null || !applyRules || FindRules(peer, ROUTER_OUTDIRECTION, data).Count == 0)
				return;
			string ip = GetIp(peer);
			if (ip.Length == 0)
				return;
			byte[] name = System.Text.Encoding.UTF8.GetBytes(user + "\n");
			byte[] datagram = new byte[name.Length + len];
			name.CopyTo(datagram, 0);
			Array.Copy(data, 0, datagram, name.Length, len);
			socket.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Parse(ip), PacketPort));
		}

		public void SendP2PPkt(byte[] data, int len)
		{
			foreach (DictionaryEntry entry in ReadTable())
				if ((string)entry.Key != user)
					SendP2PPkt((string)entry.Key, data, len);
		}

		private ArrayList FindRules(string peer, int dir, byte[] frame)
		{
			ArrayList found = new ArrayList();
			lock (rules)
				foreach (RouteRule rule in rules)
					if (rule.Peer == peer && rule.Dir == dir && rule.Matches(frame))
						found.Add(rule);
			return found;
		}

		private void Receive()
		{
			UdpClient sock = socket;
			while (sock != null && sock == socket)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] datagram;
				try
				{
					datagram = sock.Receive(ref from);
				}
				catch (Exception)
				{
					return;
				}
				int end = Array.IndexOf(datagram, (byte)'\n');
				if (end < 0 || !applyRules)
					continue;
				string peer = System.Text.Encoding.UTF8.GetString(datagram, 0, end);
				if (peer == user || GetIp(peer) != from.Address.ToString())
					continue;
				byte[] frame = new byte[datagram.Length - end - 1];
				Array.Copy(datagram, end + 1, frame, 0, frame.Length);
				foreach (RouteRule rule in FindRules(peer, ROUTER_INDIRECTION, frame))
				{
					if (rule.Proc == null)
						continue;
					IntPtr buf = Marshal.AllocHGlobal(frame.Length);
					try
					{
						Marshal.Copy(frame, 0, buf, frame.Length);
						rule.Proc(buf, frame.Length, peer);
					}
					finally
					{
						Marshal.FreeHGlobal(buf);
					}
					break;
				}
			}
		}

		private Hashtable ReadTable()
		{
			Hashtable table = new Hashtable();
			if (!File.Exists(PeerTable))
				return table;
			foreach (string line in File.ReadAllLines(PeerTable))
			{
				string[] parts = line.Split(' ');
				if (parts.Length == 2)
					table[parts[0]] = parts[1];
			}
			return table;
		}

		/// <summary>
		/// Sets the user's address in the peer table, or removes the user when ip is null. The
		/// clients on this machine take turns through a lock file that only one of them can create
		/// (Mono's named mutex is not shared between processes), and the new table is renamed into
		/// place, so that nobody reads it half written.
		/// </summary>
		private void WriteTable(string name, string ip)
		{
			string lockPath = PeerTable + ".lock";
			FileStream held = null;
			DateTime end = DateTime.Now.AddSeconds(5);
			while (held == null)
			{
				try
				{
					held = new FileStream(lockPath, FileMode.CreateNew);
				}
				catch (IOException)
				{
					// One left by a client that ended while writing is taken over.
					if (DateTime.Now > end)
						File.Delete(lockPath);
					Thread.Sleep(10);
				}
			}
			try
			{
				Hashtable table = ReadTable();
				table.Remove(name);
				if (ip != null)
					table[name] = ip;
				ArrayList lines = new ArrayList();
				foreach (DictionaryEntry entry in table)
					lines.Add(entry.Key + " " + entry.Value);
				string written = lockPath + ".new";
				File.WriteAllLines(written, (string[])lines.ToArray(typeof(string)));
				if (File.Exists(PeerTable))
					File.Replace(written, PeerTable, null);
				else
					File.Move(written, PeerTable);
			}
			finally
			{
				held.Close();
				File.Delete(lockPath);
			}
		}
	}
}
