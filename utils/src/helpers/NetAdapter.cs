using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using utils.controls;

namespace utils.helpers
{
	/// <summary>
	/// Finds the network adapters the client can bind to: up, not loopback, with an IPv4 address.
	/// </summary>
	public class NetAdapter
	{
		private Form owner;

		public NetAdapter(Form owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Returns false, after telling the user, when there is no adapter to bind to.
		/// </summary>
		public bool GetAdapters()
		{
			int count = 0;
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					continue;
				foreach (UnicastIPAddressInformation addr in ni.GetIPProperties().UnicastAddresses)
					if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						count++;
						break;
					}
			}
			if (count > 0)
				return true;
			MessageForm.Show(owner, ConfigurationManager.GetString("NET_CONNECTION_ERROR"), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.ERROR);
			return false;
		}
	}
}
