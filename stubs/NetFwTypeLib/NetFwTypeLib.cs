// Stand-in for the Windows Firewall COM interop library (NetFwTypeLib): only the members utils.helpers.FwMgr
// names. There is no Windows Firewall here; the objects just hold what is set on them.
using System.Collections;

namespace NetFwTypeLib
{
	public enum NET_FW_SCOPE_ { NET_FW_SCOPE_ALL = 0, NET_FW_SCOPE_LOCAL_SUBNET = 1, NET_FW_SCOPE_CUSTOM = 2 }

	public enum NET_FW_IP_VERSION_ { NET_FW_IP_VERSION_V4 = 0, NET_FW_IP_VERSION_V6 = 1, NET_FW_IP_VERSION_ANY = 2 }

	public enum NET_FW_PROFILE_TYPE_ { NET_FW_PROFILE_DOMAIN = 0, NET_FW_PROFILE_STANDARD = 1, NET_FW_PROFILE_CURRENT = 2 }

	public interface INetFwAuthorizedApplication
	{
		string Name { get; set; }
		string ProcessImageFileName { get; set; }
		NET_FW_SCOPE_ Scope { get; set; }
		NET_FW_IP_VERSION_ IpVersion { get; set; }
		bool Enabled { get; set; }
	}

	public interface INetFwAuthorizedApplications : IEnumerable
	{
		void Add(INetFwAuthorizedApplication app);
	}

	public interface INetFwProfile
	{
		NET_FW_PROFILE_TYPE_ Type { get; }
		INetFwAuthorizedApplications AuthorizedApplications { get; }
	}

	public class NetFwAuthorizedApplication : INetFwAuthorizedApplication
	{
		public string Name { get; set; }
		public string ProcessImageFileName { get; set; }
		public NET_FW_SCOPE_ Scope { get; set; }
		public NET_FW_IP_VERSION_ IpVersion { get; set; }
		public bool Enabled { get; set; }
	}
}
