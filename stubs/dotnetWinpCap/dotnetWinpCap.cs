// Stand-in for the dotnetWinpCap wrapper of WinPcap: only the members PacketRoutingPlugin calls,
// handed on to SharpPcap over libpcap.
using System;
using System.Collections;
using System.Threading;
using SharpPcap;
using SharpPcap.LibPcap;

namespace p2p.Utilities
{
	/// <summary>
	/// One capture adapter as FindAllDevs lists it.
	/// </summary>
	public class Device
	{
		private string name;
		private string description;
		private string address;

		public Device(string name, string description, string address)
		{
			this.name = name;
			this.description = description;
			this.address = address;
		}

		public string Name
		{
			get { return name; }
		}

		public string Description
		{
			get { return description; }
		}

		public string Address
		{
			get { return address; }
		}
	}

	/// <summary>
	/// The capture time and length of one received frame.
	/// </summary>
	public class PacketHeader
	{
		public DateTime Timestamp;
		public int Caplength;
		public int Length;
	}

	public class dotnetWinpCap
	{
		public delegate void ReceivePacket(object sender, PacketHeader p, byte[] s);

		public event ReceivePacket OnReceivePacket;

		private LibPcapLiveDevice device;
		// The thread reading the adapter while it listens; StopListen clears it and that thread ends
		// after its current read (at most half a second).
		private volatile Thread listener;

		/// <summary>
		/// Every adapter libpcap can open, or null when libpcap is missing.
		/// </summary>
		public static ArrayList FindAllDevs()
		{
			try
			{
				ArrayList list = new ArrayList();
				foreach (ILiveDevice dev in CaptureDeviceList.New())
				{
					string address = string.Empty;
					LibPcapLiveDevice pcap = dev as LibPcapLiveDevice;
					if (pcap != null)
						foreach (PcapAddress addr in pcap.Addresses)
							if (addr.Addr != null && addr.Addr.ipAddress != null)
							{
								address = addr.Addr.ipAddress.ToString();
								break;
							}
					list.Add(new Device(dev.Name, dev.Description == null ? dev.Name : dev.Description, address));
				}
				return list;
			}
			catch (Exception ex)
			{
				Console.WriteLine("libpcap: " + ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Opens the adapter in promiscuous mode when flags is 1; snaplen is the whole frame here.
		/// </summary>
		public bool Open(string source, int snaplen, int flags, int read_timeout)
		{
			try
			{
				device = CaptureDeviceList.New()[source] as LibPcapLiveDevice;
				if (device == null)
					return false;
				device.Open(flags == 1 ? DeviceModes.Promiscuous : DeviceModes.None, read_timeout);
				// A blocking read waits for a full buffer on an idle adapter, past StopListen.
				device.NonBlockingMode = true;
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine("libpcap: " + ex.Message);
				device = null;
				return false;
			}
		}

		/// <summary>
		/// WinPcap's kernel buffer setting; libpcap has none.
		/// </summary>
		public bool SetMinToCopy(int size)
		{
			return false;
		}

		/// <summary>
		/// Reads the adapter on a thread of its own, as WinPcap's listening does. SharpPcap's
		/// StartCapture reads on a thread-pool thread for as long as it listens, one per adapter,
		/// taken from the pool that Mono completes the web-service calls on.
		/// </summary>
		public void StartListen()
		{
			if (device != null && listener == null)
			{
				listener = new Thread(Listen);
				listener.IsBackground = true;
				listener.Start();
			}
		}

		public void StopListen()
		{
			listener = null;
		}

		private void Listen()
		{
			PacketCapture capture;
			while (listener == Thread.CurrentThread)
			{
				GetPacketStatus status = device.GetNextPacket(out capture);
				if (status == GetPacketStatus.PacketRead)
					Arrived(device, capture);
				else if (status == GetPacketStatus.Error)
					break;
			}
		}

		public bool SendPacket(byte[] data)
		{
			try
			{
				device.SendPacket(data);
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine("libpcap: " + ex.Message);
				return false;
			}
		}

		private void Arrived(object sender, PacketCapture e)
		{
			RawCapture raw = e.GetPacket();
			PacketHeader header = new PacketHeader();
			header.Timestamp = raw.Timeval.Date;
			header.Caplength = raw.Data.Length;
			header.Length = raw.PacketLength;
			ReceivePacket handler = OnReceivePacket;
			if (handler != null)
				handler(this, header, raw.Data);
		}
	}
}
