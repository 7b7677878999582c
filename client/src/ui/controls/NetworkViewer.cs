namespace client.ui.controls
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml;
	using DataModelBase.Beans;
	using DataModelBase.Beans.Colections;
	using client.ui.helpers;
	using utils.helpers;

	/// <summary>
	/// The member tree of one network, held by its bar in the MainPanel: MemberNode per member with
	/// ShareNode children. Image indexes: 0 placeholder, 1 connected, 2 member, 3 file, 4 VPN,
	/// 5 game, each share +3 when enabled, 11 connected through a relay.
	/// </summary>
	public class NetworkViewer : UserControl, INetwork
	{
		private const int IMAGE_COUNT = 12;

		private TreeView treeView;
		private ImageList imglTree;
		private MainPanel owner;

		private string netId = string.Empty;
		private string networkName = string.Empty;
		private string networkOwner = string.Empty;
		private bool p2pConnected = false;
		private bool autoConnect = false;
		private bool isRanAutoConn = false;

		public NetworkViewer(MainPanel owner)
		{
			this.owner = owner;

			this.imglTree = new ImageList();
			this.imglTree.ImageSize = new Size(16, 16);
			for (int i = 0; i < IMAGE_COUNT; i++) this.imglTree.Images.Add(new Bitmap(16, 16));

			this.treeView = new TreeView();
			this.treeView.Dock = DockStyle.Fill;
			this.treeView.BorderStyle = BorderStyle.None;
			this.treeView.ImageList = this.imglTree;
			this.treeView.DoubleClick += new EventHandler(this.treeView_DoubleClick);

			this.Controls.Add(this.treeView);
			this.Size = new Size(200, 120);
		}

		#region INetwork Members

		public bool IsRanAutoConn
		{
			get { return isRanAutoConn; }
			set { isRanAutoConn = value; }
		}

		public string NetID
		{
			get { return netId; }
			set { netId = value; }
		}

		public string NetworkName
		{
			get { return networkName; }
			set { networkName = value; }
		}

		/// <summary>
		/// "My name" for the user's own network, "First's name" for another member's, as the bar
		/// title shows it.
		/// </summary>
		public string FullNetworkName
		{
			get
			{
				if (networkOwner == ConfigurationManager.UserSettings.Name)
					return String.Format("My {0}", networkName);
				IContact owner = SyncContacts.GetObjectById(networkOwner);
				return String.Format("{0}'s {1}", owner != null ? owner.FirstName : networkOwner, networkName);
			}
		}

		public string NetworkOwner
		{
			get { return networkOwner; }
			set { networkOwner = value; }
		}

		public bool P2PConnected
		{
			get { return p2pConnected; }
			set { p2pConnected = value; }
		}

		public TreeNodeCollection Contacts
		{
			get { return treeView.Nodes; }
		}

		public ReadOnlyContactCollection SyncContacts
		{
			get
			{
				ContactCollection contacts = new ContactCollection();
				foreach (TreeNode node in treeView.Nodes)
				{
					if (node is IContact) contacts.Add(node);
				}
				return contacts;
			}
		}

		/// <summary>
		/// One entry per kind of share; permitted when the user shares that kind in this network.
		/// </summary>
		public ArrayList ShareTypes
		{
			get
			{
				ArrayList types = new ArrayList();
				foreach (TypeOfShare type in new TypeOfShare[] { TypeOfShare.File, TypeOfShare.Game, TypeOfShare.Video })
				{
					ShareType shareType = new ShareType(type);
					shareType.IsPermissions = LeafShareContainer.SCManager.ShareManager != null &&
						LeafShareContainer.SCManager.GetLocalShare(netId, (int)type).Count > 0;
					types.Add(shareType);
				}
				return types;
			}
		}

		public bool AutoConnect
		{
			get { return autoConnect; }
			set { autoConnect = value; }
		}

		/// <summary>
		/// An online member gets the share nodes given (once); an offline one is shown offline.
		/// </summary>
		public void ChangeStatus(string userId, int status, TreeNode[] nodes)
		{
			MemberNode member = GetMember(userId);
			if (member == null) return;

			member.Status = status;
			if (status == Convert.ToInt32(NETSTATUS.ONLINE))
			{
				if (member.Nodes.Count == 0 && member.InviteStatus == Convert.ToInt32(CONTSTATUS.ACCEPT))
					member.Nodes.AddRange(nodes);
				// In a connected network he is connected to as soon as he is online.
				if (p2pConnected && member.InviteStatus == Convert.ToInt32(CONTSTATUS.ACCEPT))
					member.VirtualConn.ConnTask = P2PCONN_TASK.CONECT;
				// One shown connected keeps his address, which the status redrew without.
				if (member.VirtualConn.ConnStatus == P2PCONN_STATUS.CONNECTED && !StringUtils.IsEmpty(member.IP))
					member.EnableNode();
			}
			else
			{
				member.DisableNode(P2PCONN_STATUS.OFFLINE);
			}
		}

		/// <summary>
		/// Online shows the member with his virtual address; anything else greys him out.
		/// </summary>
		public void ChangeConnectionStatus(string userId, P2PCONN_STATUS connStatus, string ip)
		{
			MemberNode member = GetMember(userId);
			if (member == null) return;

			if (connStatus == P2PCONN_STATUS.CONNECTED)
			{
				member.IP = ip;
				member.VirtualConn.ConnStatus = connStatus;
				member.EnableNode();
				ChangeShareState(userId);
			}
			else
			{
				member.IP = string.Empty;
				member.DisableNode(connStatus);
			}
		}

		public string ToXml()
		{
			XmlDocument document = new XmlDocument();
			XmlElement network = document.CreateElement("Network");
			network.SetAttribute("NetId", netId);
			network.SetAttribute("AutoConnect", autoConnect.ToString());
			return network.OuterXml;
		}

		public void FromXml(string xmlText)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.LoadXml(xmlText);
			XmlAttribute autoconn = document.DocumentElement.Attributes["AutoConnect"];
			if (autoconn != null) autoConnect = Convert.ToBoolean(autoconn.Value);
		}

		#endregion

		/// <summary>
		/// Empties the tree; a network that is gone (true) also leaves the share manager.
		/// </summary>
		public void Destroy(bool isRemoved)
		{
			if (isRemoved) LeafShareContainer.SCManager.RemoveNetwork(this);
			treeView.Nodes.Clear();
			Dispose();
		}

		public void RefreshTreeView()
		{
			treeView.Refresh();
		}

		public void EnableToolBar(bool enable)
		{
			treeView.Enabled = enable;
		}

		/// <summary>
		/// Shows on a connected member's share nodes the kinds of share he allows us, and his file
		/// shares by name under the file node.
		/// </summary>
		public void ChangeShareState(string userId)
		{
			MemberNode member = GetMember(userId);
			if (member == null || LeafShareContainer.SCManager.ShareManager == null) return;

			bool file = false, xbox = false, media = false;
			if (member.FileShareNode != null) member.FileShareNode.Nodes.Clear();
			if (member.VirtualConn.IsVirtualConn || member.VirtualConn.ConnStatus == P2PCONN_STATUS.CONNECTED)
			{
				foreach (global::ShareManager.p2p.Share.Share share in LeafShareContainer.SCManager.GetRemoteShares(userId, netId))
				{
					if (share.Type == (int)TypeOfShare.File)
					{
						file = true;
						if (member.FileShareNode != null)
							member.FileShareNode.Nodes.Add(new ShareNode(share.Name, 3, 3, DEFAULTID.File));
					}
					if (share.Type == (int)TypeOfShare.Game) xbox = true;
					if (share.Type == (int)TypeOfShare.Video) media = true;
				}
			}
			member.EnableFileShare(file);
			member.EnableXbox(xbox);
			member.EnableWMedia(media);
		}

		/// <summary>
		/// The member asked to join our game server.
		/// </summary>
		public void ConnectedXbox(string userId)
		{
			SetXboxText(userId, GAMETEXTSTATE.X_off);
			new XboxManager(this).EnableXboxShareForCreater(true);
		}

		/// <summary>
		/// The member joined my game server: the other members in it are told.
		/// </summary>
		public void ClientConnectedXbox(string userId)
		{
			new XboxManager(this).OnNotifyAllXboxMembers(userId, true);
		}

		/// <summary>
		/// The member left my game server.
		/// </summary>
		public void ClientDisconnectedXbox(string userId)
		{
			new XboxManager(this).OnNotifyAllXboxMembers(userId, false);
		}

		public void ClientWasConnectedXbox(string userId)
		{
			SetXboxText(userId, GAMETEXTSTATE.X_off);
		}

		public void ClientWasDisconnectedXbox(string userId)
		{
			SetXboxText(userId, GAMETEXTSTATE.X_on);
		}

		/// <summary>
		/// The game-server node of the member who shares it: connect asks him (his answer routes
		/// the game traffic, ConnectedXbox), disconnect tells him and stops routing it.
		/// </summary>
		private void ToggleGameServer(MemberNode owner)
		{
			if (!owner.IsCheckedXBOXNode())
			{
				LeafShareContainer.SCManager.ConnectToXbox(owner.IP, netId);
				return;
			}
			LeafShareContainer.SCManager.DisconnectFromXbox(owner.IP, netId);
			new XboxManager(this).EnableXboxShareForCreater(false);
			SetXboxText(owner.UserID, GAMETEXTSTATE.X_on);
		}

		private void SetXboxText(string userId, string text)
		{
			MemberNode member = GetMember(userId);
			if (member != null && member.XBoxNode != null) member.XBoxNode.Text = text;
		}

		private MemberNode GetMember(string userId)
		{
			foreach (TreeNode node in treeView.Nodes)
			{
				if (node is MemberNode && ((MemberNode)node).UserID == userId) return (MemberNode)node;
			}
			return null;
		}

		/// <summary>
		/// A double click on a connected member opens the chat with him, as an incoming message does.
		/// </summary>
		private void treeView_DoubleClick(object sender, EventArgs e)
		{
			ShareNode game = treeView.SelectedNode as ShareNode;
			if (game != null && game.Id == DEFAULTID.XBox && game.EnabledNode)
			{
				ToggleGameServer((MemberNode)game.Parent);
				return;
			}
			MemberNode member = treeView.SelectedNode as MemberNode;
			if (member == null || !member.VirtualConn.IsVirtualConn) return;

			MainPanel.ShowChat(member, true);
		}
	}
}
