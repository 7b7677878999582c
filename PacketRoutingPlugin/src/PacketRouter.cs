/*
 * Bridges frames between local network adapters and peers of a P2P client. init opens a capture on
 * each adapter except the one whose description contains p2pDeviceDescription, and attaches a
 * PacketSnifferAndInjector to each opened adapter. init must run before start, addFilter and the
 * share rule methods, because they use the maps and the delegate it creates. Frames sniffed
 * locally that pass the filters go out over P2P, and frames that arrive from peers through
 * inPktProc are injected into local adapters. deviceMacOwnerMap records which side first sent each
 * source MAC, and that record decides where a frame may go.
 */
using System;

using p2p.Plugin;
using p2p.Utilities;
using p2pclient;

using System.Collections;
using ShareManager.p2p.Share;

namespace PacketRoutingPlugin
{
	public class PacketRouter : Plugin
	{
		/// <summary>
		/// Shared lock objects: MAC_OWNER_SET_LOCK guards deviceMacOwnerMap, and
		/// ADD_FILTER_SET_LOCK guards additions to packetRoutingFilters.
		/// </summary>
		public static string MAC_OWNER_SET_LOCK = "MAC_OWNER_SET_LOCK";
		public static string ADD_FILTER_SET_LOCK = "ADD_FILTER_SET_LOCK";
		//vars
		public ArrayList deviceList = null;
		/// <summary>
		/// Substring that marks the P2P client's adapter; the same text is the owner name for MACs
		/// learned from peers.
		/// </summary>
		string p2pDeviceDescription = "Leaf";

		Hashtable deviceWinpcapMap = null;
		Hashtable deviceMacOwnerMap = null;
		/// <summary>
		/// Maps a MAC first seen from a peer to that peer's name; the first peer recorded for a MAC
		/// is kept.
		/// </summary>
		Hashtable peerMacAddressMap = null;

		bool isInitCalled = false;
		bool isStartCalled = false;

		OrderedMap deviceMap = null;
		ArrayList packetRoutingFilters = null;

		IncomingPacketProc inPktProc;
		public static bool DEBUG = true;
		long noOfPacketsProcessed=0;

		[STAThread]
		private static void Main(string[] args)
		{
			packetRouter = getInstance();
			packetRouter.init();
			packetRouter.start();
			
			PacketRoutingFilter prf1 = packetRouter.addFilter();
			prf1.setProtocol("udp");
			prf1.setSourceIPAddress("0.0.0");
			prf1.setOperand("and");
			prf1.activate();

			PacketRoutingFilter prf2 = packetRouter.addFilter();
			prf2.setProtocol("udp");
			prf2.activate();
		}
		private static PacketRouter packetRouter = null;

		public override void	Init(string basePath)
		{
		}

		/// <summary>
		/// Plugin entry point: builds the router, starts listening, and adds one UDP filter kept in
		/// packetRoutingFilter so End can deactivate it.
		/// </summary>
		public override void	Begin()
		{
			packetRouter = getInstance();
			packetRouter.init();
			packetRouter.start();

			packetRoutingFilter = packetRouter.addFilter();
			packetRoutingFilter.setProtocol("udp");
			packetRoutingFilter.setSourceIPAddress("0.0.0.1");
			packetRoutingFilter.setOperand("and");
			packetRoutingFilter.activate();
		}

		public override void	End()
		{
			packetRoutingFilter.deactivate();
			packetRouter.stop();
		}

		public override void	Destroy()
		{
			packetRouter = null;
			packetRoutingFilter = null;
		}

		PacketRoutingFilter packetRoutingFilter = null;

		public PacketRouter()
		{
			packetRouter = this;
		}

		public static PacketRouter getInstance()
		{
			if(packetRouter==null)
				packetRouter = new PacketRouter();
			return packetRouter;
		}

		/// <summary>
		/// Needs init first, since packetRoutingFilters is created there; the caller configures and
		/// activates the returned filter.
		/// </summary>
		public PacketRoutingFilter addFilter()
		{
			PacketRoutingFilter prf = new PacketRoutingFilter();
			lock(ADD_FILTER_SET_LOCK)
			{
				packetRoutingFilters.Add(prf);
			}
			return prf;
		}
		public void init()
		{
			Console.WriteLine("Getting devices");
			deviceMap = new OrderedMap() ;
			deviceList = dotnetWinpCap.FindAllDevs();
			// FindAllDevs can return null on the first call; if the retry also returns null, there
			// is no adapter to route.
			if(deviceList == null)
			{
				// one more time can fix, don't know why.
				deviceList = dotnetWinpCap.FindAllDevs();
				if(deviceList == null)
					deviceList = new ArrayList();
			}
			Console.WriteLine("Got devices");
			Console.WriteLine("deviceList count "+deviceList.Count);
			deviceWinpcapMap = new Hashtable();
			deviceMacOwnerMap  = new Hashtable();
			peerMacAddressMap = new Hashtable();
			packetRoutingFilters = new ArrayList();
			inPktProc = new IncomingPacketProc(P2PInPktProc);

			// The P2P adapter's index is removed only after the loop, because removing it inside
			// the loop would shift the indices being walked; with several matches only the last is
			// kept.
			int p2pCltDeviceIndex = -1;
			for(int i=0;i<deviceList.Count;i++)
			{
				Device device = (Device)deviceList[i];
				bool skip = false;
				if(device.Description.IndexOf(p2pDeviceDescription)!=-1)
				{
					p2pCltDeviceIndex = i;
					skip = true;
				}
				if(!skip)
				{
					dotnetWinpCap winpcap = new dotnetWinpCap();
					Console.WriteLine("Opening adapter, description = "+device.Description+" "+device.Address);

					// An adapter that fails to open is left out of both maps, so it is never
					// listened on or injected into.
					if(!winpcap.Open(device.Name, 65536, 1, 250))
					{
						Console.WriteLine("Unable to open the adapter"+device.Name);
						continue;
					}
					if(!winpcap.SetMinToCopy(60))
						Console.WriteLine("Unable to set mintocopy");
					PacketSnifferAndInjector packetSnifferAndInjector = new PacketSnifferAndInjector(this,device);
					dotnetWinpCap.ReceivePacket onReceivePacket = new dotnetWinpCap.ReceivePacket(packetSnifferAndInjector.ReceivePacket);
					winpcap.OnReceivePacket += onReceivePacket;
					deviceWinpcapMap.Add(device.Name,winpcap);
					deviceMap.Put(device.Name,new DeviceInfo(device,winpcap));
				}
			}
			if(p2pCltDeviceIndex!=-1)
				deviceList.RemoveAt(p2pCltDeviceIndex);
			isInitCalled = true;
		}
		private dotnetWinpCap getAppropriateWinPcap(string deviceName)
		{
			return (dotnetWinpCap)deviceWinpcapMap[deviceName];
		}
		/// <summary>
		/// First sender wins: an unknown MAC is claimed by deviceName and true is returned, and
		/// afterwards only that same owner gets true. E.g. a MAC first seen from a peer is owned by
		/// "Leaf", so when that frame is later sniffed on a local adapter the claim fails and it is
		/// not sent back out.
		/// </summary>
		private bool assignMacOwner(string macAddress,string deviceName)
		{
			lock(MAC_OWNER_SET_LOCK)
			{
				if(deviceMacOwnerMap.ContainsKey(macAddress))
				{
					string mappedDeviceName = (string)deviceMacOwnerMap[macAddress];
					if(mappedDeviceName.Equals(deviceName))
						return true;
					else
						return false;
				}
				else
				{
					deviceMacOwnerMap.Add(macAddress,deviceName);
					return true;
				}
			}
		}
		/// <summary>
		/// Read-only counterpart of assignMacOwner: a MAC with no owner counts as owned by every
		/// device, so frames to unknown destinations go to all adapters.
		/// </summary>
		private bool isMacOwner(string macAddress,string deviceName)
		{
			lock(MAC_OWNER_SET_LOCK)
			{
				if(deviceMacOwnerMap.ContainsKey(macAddress))
				{
					string mappedDeviceName = (string)deviceMacOwnerMap[macAddress];
					if(mappedDeviceName.Equals(deviceName))
						return true;
					else
						return false;
				}
				else
					return true;
			}
		}
		private string getMacAddressPeer(string macAddress)
		{
			return (string)peerMacAddressMap[macAddress];
		}

		public OrderedMap GetDeviceMap()
		{
			return deviceMap;
		}
		/// <summary>
		/// Logs and returns without effect if init has not run.
		/// </summary>
		public void start()
		{
			if(!isInitCalled)
			{
				Console.WriteLine("Please call init() before calling start()");
				return;
			}
			foreach(dotnetWinpCap winpcap in deviceWinpcapMap.Values)
			{
				winpcap.StartListen();
			}
			isStartCalled = true;
		}
		public void stop()
		{
			if(!isStartCalled)
			{
				Console.WriteLine("Please call start() before calling stop()");
				return;
			}
			foreach(dotnetWinpCap winpcap in deviceWinpcapMap.Values)
			{
				winpcap.StopListen();
			}
		}
		/// <summary>
		/// Accepts the frame if any filter accepts it; with no filters every sniffed frame is
		/// dropped.
		/// </summary>
		private bool canIProcessPacket(byte[] packet_data)
		{
			int c = packetRoutingFilters.Count;
			for(int i=0;i<c;i++)
			{
				PacketRoutingFilter prf = (PacketRoutingFilter)packetRoutingFilters[i];
				if(prf.isPacketValid(packet_data))
					return true;
			}
			return false;
		}
	    public override void OpenShare (Share share ,string peername)
		{
			AddRulesShare(share, peername);
		}
		public override void CloseShare (Share share, string peername)
		{
			DeleteRulesShare(share, peername);
		}

		public override void OpenToShare (Share share,string peername)
		{
			AddRulesShare(share, peername);
		}
		public override void CloseToShare (Share share,string peername)
		{
			DeleteRulesShare(share, peername);
		}
		/// <summary>
		/// Registers three UDP route rules for the peer: one outbound, and two inbound ones that
		/// hand packets to inPktProc.
		/// </summary>
		private void 
		AddRulesShare (Share share ,string peername)
		{
			P2PClientManager up = P2PCliMgr;
			up.AddRouteRule("0.0.0.1",3074, 
				"255.255.255.255",0, P2PClientManager.PROTOCOL_UDP,
				P2PClientManager.ROUTER_OUTDIRECTION, peername);
			up.AddRouteRule("0.0.0.1",3074, 
				"255.255.255.255",0, P2PClientManager.PROTOCOL_UDP,
				P2PClientManager.ROUTER_INDIRECTION, peername, inPktProc);
			up.AddRouteRule ("0.0.0.1", 3074,
				"0.0.0.1", 3074, P2PClientManager.PROTOCOL_UDP,
				P2PClientManager.ROUTER_INDIRECTION, peername, inPktProc);
    	}
		
		/// <summary>
		/// Removes the same three rules; the arguments must match those in AddRulesShare.
		/// </summary>
		private void 
		DeleteRulesShare (Share share, string peername)
		{
			P2PClientManager up = P2PCliMgr;
			up.DelRouteRule("0.0.0.1",3074, 
				"255.255.255.255",0, P2PClientManager.PROTOCOL_UDP,
				P2PClientManager.ROUTER_OUTDIRECTION, peername);
			up.DelRouteRule("0.0.0.1",3074, 
				"255.255.255.255",0, P2PClientManager.PROTOCOL_UDP,
				P2PClientManager.ROUTER_INDIRECTION, peername);
			up.DelRouteRule ("0.0.0.1", 3074,
				"0.0.0.1", 3074, 
				P2PClientManager.PROTOCOL_UDP,
				P2PClientManager.ROUTER_INDIRECTION,
				peername);
		}
		private void P2PInPktProc(IntPtr pbuf,int nbytes,string peername)
		{
			// Fewer than 12 bytes cannot hold both the destination MAC (bytes 0-5) and the source
			// MAC (bytes 6-11).
			if(nbytes < 12)
				return;
			byte[]packet_data = new byte[nbytes];
			System.Runtime.InteropServices.Marshal.Copy ( pbuf, packet_data, 0, nbytes );

			// Bytes are formatted without padding, e.g. 0x0A becomes A; every MAC key in this
			// class uses this same format, so lookups match.
			string sourceMac = packet_data[6].ToString("X")+"-"+packet_data[7].ToString("X")+"-"+packet_data[8].ToString("X")+"-"+packet_data[9].ToString("X")+"-"+packet_data[10].ToString("X")+"-"+packet_data[11].ToString("X");
			if(!peerMacAddressMap.ContainsKey(sourceMac))
				peerMacAddressMap.Add(sourceMac,peername);
			// Claims the source MAC for the P2P side; if a local adapter already owns it, the
			// frame is dropped.
			if(packetRouter.assignMacOwner(sourceMac,p2pDeviceDescription))
			{
				OrderedMap dmap = packetRouter.GetDeviceMap();
				int c = dmap.Count();
				for(int i=0;i<c;i++)
				{
					DeviceInfo di = (DeviceInfo) dmap.Get(i);
					dotnetWinpCap winpcap = di.Winpcap;

					string destMac = packet_data[0].ToString("X")+"-"+packet_data[1].ToString("X")+"-"+packet_data[2].ToString("X")+"-"+packet_data[3].ToString("X")+"-"+packet_data[4].ToString("X")+"-"+packet_data[5].ToString("X");
					string mydeviceName = di.Device.Name;
					if(packetRouter.isMacOwner(destMac,mydeviceName))
					{
						packetRouter.noOfPacketsProcessed++;
						winpcap.SendPacket(packet_data);
					}
				}
			}
		}

		class PacketSnifferAndInjector
		{
			PacketRouter packetRouter = null;
			Device device = null;
			
			public PacketSnifferAndInjector(PacketRouter packetRouter,Device device)
			{
				this.packetRouter = packetRouter;
				this.device = device;
			}
			public void ReceivePacket(object sender,PacketHeader p,byte[] packet_Data)
			{
				if(packet_Data == null || packet_Data.Length < 12)
					return;
				if(!packetRouter.canIProcessPacket(packet_Data))
					return;
				string sourceMac = packet_Data[6].ToString("X")+"-"+packet_Data[7].ToString("X")+"-"+packet_Data[8].ToString("X")+"-"+packet_Data[9].ToString("X")+"-"+packet_Data[10].ToString("X")+"-"+packet_Data[11].ToString("X");
				// Frames injected from peers carry a source MAC owned by the P2P side, so this
				// check keeps them from being sent back.
				if(packetRouter.assignMacOwner(sourceMac,device.Name))
				{
					string destMac = packet_Data[0].ToString("X")+"-"+packet_Data[1].ToString("X")+"-"+packet_Data[2].ToString("X")+"-"+packet_Data[3].ToString("X")+"-"+packet_Data[4].ToString("X")+"-"+packet_Data[5].ToString("X");
					// A destination learned from a peer goes to that peer alone; otherwise the
					// overload without a peer name is used.
					string peername = packetRouter.getMacAddressPeer(destMac);
					packetRouter.noOfPacketsProcessed++;
					P2PClientManager up = packetRouter.P2PCliMgr;
					if(peername!=null)
						up.SendP2PPkt(peername, packet_Data, packet_Data.Length);
					else
						up.SendP2PPkt(packet_Data, packet_Data.Length);
				}
			}
		}
	}
}
