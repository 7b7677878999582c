/*
 * Pairs a network adapter with the capture handle opened for it, so the router can reach both by
 * adapter name.
 */
using p2p.Plugin;
using p2p.Utilities;
using p2pclient;

namespace PacketRoutingPlugin
{
	public class DeviceInfo
	{
		Device device = null;
		dotnetWinpCap winpcap = null;
		public DeviceInfo(Device device, dotnetWinpCap winpcap)
		{
			this.device = device;
			this.winpcap = winpcap;
		}
		public Device Device
		{
			get { return device; }
			set { device = value; }
		}
		public dotnetWinpCap Winpcap
		{
			get { return winpcap; }
			set { winpcap = value; }
		}
	}
}
