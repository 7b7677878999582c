using System;
using System.Collections;
using System.Windows.Forms;
using DataModelBase.Beans;
using DataModelBase.Beans.Colections;
using LeafShareContainer.ui;
using ShareManager.p2p.Share;
using utils.helpers;

namespace LeafShareContainer
{
	/// <summary>
	/// Holds the one share manager of the program, opens the share dialogs and hands share rules
	/// to the p2p plug-ins: enable opens, disable closes, indirection takes the "To" variant.
	/// </summary>
	public abstract class SCManager
	{
		/// <summary>
		/// The p2p plug-in that carries each kind of share, by its name in plugins/list.
		/// </summary>
		private static readonly Hashtable PLUGINS = new Hashtable();

		private static global::ShareManager.p2p.Share.ShareManager shareManager = null;
		private static p2p.Plugin.PluginManager pluginManager = null;
		private static NetworkCollection networks = new NetworkCollection(false);

		static SCManager()
		{
			PLUGINS[TypeOfShare.Game] = "PacketRoutingPlugin";
		}

		public static global::ShareManager.p2p.Share.ShareManager ShareManager
		{
			get { return shareManager; }
			set { shareManager = value; }
		}

		/// <summary>
		/// Creates the share manager of the logged-in user (data: LocalSettings, ApplicationData,
		/// Username), serves the networks already listed and starts its server for the peers.
		/// </summary>
		public static void StartShareManager(Hashtable data, Delegate callback)
		{
			shareManager = new global::ShareManager.p2p.Share.ShareManager(data, callback);
			foreach (INetwork network in networks)
				shareManager.AddNetwork(network);
			shareManager.StartServer(null);
		}

		/// <summary>
		/// At log-out: the server and every peer link close, the network list is emptied.
		/// </summary>
		public static void StopShareManager()
		{
			if (shareManager != null)
				shareManager.StopServer();
			shareManager = null;
			networks.Clear();
		}

		public static void InitilizeConnection(string hostName)
		{
			shareManager.InitilizeConnection(hostName);
		}

		public static void CloseConnection(string hostName)
		{
			shareManager.CloseConnection(hostName);
		}

		public static void ConnectToNetwork(string hostName, string netId)
		{
			shareManager.ConnectToNetwork(hostName, netId);
		}

		/// <summary>
		/// Asks the peer for the shares he allows this user in the network (GET).
		/// </summary>
		public static void BeginInitilizeData(string hostName, string netId)
		{
			shareManager.BeginInitilizeData(hostName, netId);
		}

		public static void DisconnectFromNetwork(string hostName, string netId)
		{
			shareManager.DisconnectFromNetwork(hostName, netId);
		}

		public static void InitializePluginManager(p2p.Plugin.PluginManager manager)
		{
			pluginManager = manager;
		}

		public static void DestroyPluginManager()
		{
			pluginManager = null;
		}

		/// <summary>
		/// The networks on the main panel; the share manager serves them while it runs.
		/// </summary>
		public static void AddNetwork(INetwork network)
		{
			networks.Add(network);
			if (shareManager != null) shareManager.AddNetwork(network);
		}

		public static void RemoveNetwork(INetwork network)
		{
			networks.Remove(network);
			if (shareManager != null) shareManager.RemoveNetwork(network);
		}

		/// <summary>
		/// The user ids of a network's members.
		/// </summary>
		public static ArrayList GetUserList(string netId)
		{
			ArrayList users = new ArrayList();
			INetwork network = networks.GetObjectById(netId);
			if (network != null)
				foreach (IContact contact in network.SyncContacts)
					users.Add(contact.UserID);
			return users;
		}

		public static void EnableGuest()
		{
			NetApi32Helper.EnableGuest();
		}

		public static void SetFileRule(string userId, string netId, bool enable, bool indirection)
		{
			foreach (Share share in shareManager.GetShares(netId, (int)TypeOfShare.File))
				SetRule(TypeOfShare.File, userId, enable, indirection, share);
		}

		public static void SetVpnRule(string userId, string netId, bool enable, bool indirection)
		{
			foreach (Share share in shareManager.GetShares(netId, (int)TypeOfShare.Video))
				SetRule(TypeOfShare.Video, userId, enable, indirection, share);
		}

		public static void SetXBoxRule(string userId, bool enable, bool indirection, IShare share)
		{
			SetRule(TypeOfShare.Game, userId, enable, indirection, (Share)share);
		}

		public static void SetXBoxRule(string userId, string netId, bool enable, bool indirection, IShare share)
		{
			SetRule(TypeOfShare.Game, userId, enable, indirection, (Share)share);
		}

		private static void SetRule(TypeOfShare type, string userId, bool enable, bool indirection, Share share)
		{
			if (pluginManager == null || !PLUGINS.ContainsKey(type))
				return;
			p2p.Plugin.Plugin plugin = pluginManager.getPluginByName((string)PLUGINS[type]);
			if (plugin == null || !plugin.Initialized)
				return;
			if (enable && indirection)
				plugin.OpenToShare(share, userId);
			else if (enable)
				plugin.OpenShare(share, userId);
			else if (indirection)
				plugin.CloseToShare(share, userId);
			else
				plugin.CloseShare(share, userId);
		}

		public static bool VerifyShareType(int type)
		{
			return shareManager != null && shareManager.HashShareTypes.ContainsKey(type.ToString());
		}

		public static ShareCollection GetLocalShare(string netId, int type)
		{
			return shareManager.GetShares(netId, type);
		}

		public static ShareCollection GetRemoteShares(string userId, string netId)
		{
			return shareManager.GetRemoteShares(userId, netId);
		}

		public static string[] GetGameInfo(string userId)
		{
			return shareManager.GetGameInfo(userId);
		}

		public static void InitilizeFBNetwork(string netId)
		{
			shareManager.SetFBnetwork(netId);
		}

		/// <summary>
		/// Asks the owner to let this user into his game server (XBOXCONNECT); his answer comes
		/// back as XboxConnectedForMe.
		/// </summary>
		public static void ConnectToXbox(string hostName, string netId)
		{
			shareManager.ConnectToXbox(hostName, netId);
		}

		public static void DisconnectFromXbox(string hostName, string netId)
		{
			shareManager.DisconnectFromXbox(hostName, netId);
		}

		public static void NotifyFromXbox(string hostName, string netId, string userId, bool isConnect)
		{
			shareManager.NotifyFromXbox(hostName, netId, userId, isConnect);
		}

		public static void SendMessageToChat(string hostName, string message)
		{
			shareManager.SendMessageToChat(hostName, message);
		}

		public static void FShareListDlg(Form owner, ref INetwork network, ReadOnlyNetworkCollection networks)
		{
			FShareList.Show(owner, ref network, networks);
		}

		public static void XBoxDlg(Form owner, INetwork network)
		{
			XBoxWMediaEditor.Show(owner, network);
		}

		public static void VPNDlg(Form owner, INetwork network)
		{
			VPNEditor.Show(owner, network);
		}

		/// <summary>
		/// Grants the VPN to every member of the network without a dialog.
		/// </summary>
		public static void VPNDlg(INetwork network)
		{
			VPNEditor.Run(network);
		}

		/// <summary>
		/// The share-from-Explorer dialog for a folder, over the window hWnd.
		/// </summary>
		public static void FShareEditorDlg(IntPtr hWnd, string path, ReadOnlyNetworkCollection networks)
		{
			RemoteSharing.Show(hWnd, path, networks);
		}
	}
}
