/*
 * A contact-list tree node represents one member and keeps that member's identity fields, status
 * codes and a VirtualP2PConn for the same user id. Child ShareNodes, each picked out by a
 * DEFAULTID id for File, WMedia or XBox, hold the per-service toggles, and every helper finds its
 * child by scanning Nodes for the first ShareNode with the right id. Setting Status redraws the
 * label and colour through OnChangeStatus. EnableNode and DisableNode switch the whole node's look
 * and cascade to the children, and EnableNode reads ReallyP2PConnMap, so the member must already
 * be registered there.
 */
namespace client.ui.controls
{
	using client.CalmeTrovc;
	using System;
	using System.Drawing;
	using System.Runtime.Serialization;
	using System.Windows.Forms;
	using DataModelBase.Beans;
	using utils.helpers;

	[Serializable]
	public class MemberNode : TreeNode, IContact, ISerializable, IDisposable, IBaseNode
	{
		string userID = string.Empty;
		string firstName = string.Empty;
		string lastName = string.Empty;
		string eml = string.Empty;
		/// <summary>
		/// Default status 1 and invite status 0 mean a joined, non-invited member.
		/// </summary>
		int sts = 1;
		int invsts = 0;
		string ip = string.Empty;

		IVirtualP2PConn virtualConn = null;

		bool enableNode = false;
		bool isConnected = false;

		public MemberNode(string nodeId, string text, int unselected, int selected)
			: base(text, unselected, selected)
		{
			userID = nodeId;
			virtualConn = new VirtualP2PConn(userID);
		}

		public MemberNode(IContact contact, string text, int unselected, int selected) : base(text, unselected, selected)
		{
			userID = contact.UserID;
			firstName = contact.FirstName;
			lastName = contact.LastName;
			eml = contact.Email;
			sts = contact.Status;
			invsts = contact.InviteStatus;
			virtualConn = new VirtualP2PConn(userID);
		}

		/// <summary>
		/// This constructor and the next two use TreeNode's parameterless base, so text and images
		/// stay unset until EnableNode, DisableNode or a Status assignment fills them.
		/// </summary>
		public MemberNode(string userid, string fname, string lname, string email, int status)
		{
			userID = userid;
			firstName = fname;
			lastName = lname;
			eml = email;
			// Fields are written directly, so OnChangeStatus does not run during construction.
			sts = status;

			virtualConn = new VirtualP2PConn(userID);
		}

		public MemberNode(string userid, string fname, string lname, string email, int status, int inviteStatus)
		{
			userID = userid;
			firstName = fname;
			lastName = lname;
			eml = email;
			sts = status;
			invsts = inviteStatus;

			virtualConn = new VirtualP2PConn(userID);
		}

		public MemberNode(Contact contact, int status)
		{
			userID = contact.username;
			firstName = contact.fname;
			lastName = contact.lname;
			eml = contact.email;
			sts = status;
			// The status comes from the separate argument, while contact.userStatus is converted
			// with Convert.ToInt32 and stored as the invite status.
			invsts = Convert.ToInt32(contact.userStatus);
			virtualConn = new VirtualP2PConn(userID);
		}

		/// <summary>
		/// Restores the fields that GetObjectData writes, after TreeNode restores its own text and
		/// images.
		/// </summary>
		protected MemberNode(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			userID = info.GetString("UserID");
			firstName = info.GetString("FirstName");
			lastName = info.GetString("LastName");
			eml = info.GetString("Email");
			sts = info.GetInt32("Status");
			invsts = info.GetInt32("InviteStatus");
			virtualConn = (VirtualP2PConn)info.GetValue("VirtualConn", typeof(VirtualP2PConn));
		}

		public string UserID
		{
			get { return userID; }
			set { userID = value; }
		}

		public string FirstName
		{
			get { return firstName; }
			set { firstName = value; }
		}

		public string LastName
		{
			get { return lastName; }
			set { lastName = value; }
		}

		public string Email
		{
			get { return eml; }
			set { eml = value; }
		}

		public int Status
		{
			get { return sts; }
			set
			{ 
				sts = value;
				OnChangeStatus();
			}
		}

		public int InviteStatus
		{
			get { return invsts; }
			set
			{
				invsts = value;
			}
		}

		public IVirtualP2PConn VirtualConn
		{
			get { return virtualConn; }
		}

		public string IP
		{
			get { return ip; }
			set { ip = value; }
		}
		
		public bool IsConnected
		{
			
			get {
				
				// Each read copies virtualConn.IsVirtualConn into isConnected, so a value given to
				// the setter lasts only until the next read.
				return isConnected = virtualConn.IsVirtualConn;}
			
			set { isConnected = value; }
		}

		/// <summary>
		/// Returns EnabledNode of the first ShareNode child whose Id equals id, or false when there
		/// is no such child.
		/// </summary>
		public bool IsEnabledChildeNode(string id)
		{
			foreach (TreeNode node in Nodes)
			{
				if (node is ShareNode && ((ShareNode)node).Id == id)
				{
					return ((ShareNode)node).EnabledNode;
				}
			}
			return false;
		}

		/// <summary>
		/// True only when a WMedia child exists and its text is not VPNTEXTSTATE.X_on, for example
		/// when it shows "Disconnect from computer"; otherwise false.
		/// </summary>
		public bool IsCheckedVPNNode()
		{
			foreach (TreeNode node in Nodes)
			{
				if (node is ShareNode && ((ShareNode)node).Id == DEFAULTID.WMedia)
				{
					if (node.Text == VPNTEXTSTATE.X_on)
					{
						return false;
					}
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Same test as IsCheckedVPNNode, applied to the XBox child and the GAMETEXTSTATE labels.
        /// </summary>
        public bool IsCheckedXBOXNode()
        {
            foreach (TreeNode node in Nodes)
            {
                if (node is ShareNode && ((ShareNode)node).Id == DEFAULTID.XBox)
                {
                    if (node.Text == GAMETEXTSTATE.X_on)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }


		public void EnableFileShare(bool enable)
		{
			foreach (TreeNode node in Nodes)
			{
				if (node is ShareNode && ((ShareNode)node).Id == DEFAULTID.File)
				{
					((ShareNode)node).EnabledNode = enable;
				}
			}
		}

		public void EnableWMedia(bool enable)
		{
			foreach (TreeNode node in Nodes)
			{
				if (node is ShareNode && ((ShareNode)node).Id == DEFAULTID.WMedia)
				{
					((ShareNode)node).EnabledNode = enable;
					// Disabling resets the label to the connect text, so IsCheckedVPNNode then
					// reports false; enabling leaves the text as it is.
					if (enable == false)
					{
						node.Text = VPNTEXTSTATE.X_on;
					}
				}
			}
		}

        public void EnableXbox(bool enable)
        {
            foreach (TreeNode node in Nodes)
            {
                if (node is ShareNode && ((ShareNode)node).Id == DEFAULTID.XBox)
                {
                    ((ShareNode)node).EnabledNode = enable;
                    // As with WMedia, a disabled game node falls back to the connect label.
                    if (enable == false)
                    {
                        node.Text = GAMETEXTSTATE.X_on;
                    }
                }
            }
        }


		/// <summary>
		/// Shows the member as reachable: image 1, or image 11 when the map entry is marked as a
		/// proxy, and text such as "First Last [address]" built from the IP property.
		/// </summary>
		public void EnableNode()
		{
			EnabledNode = true;
			ImageIndex = SelectedImageIndex = 1;
			if (ReallyP2PConnMap.GetConn(this.UserID).IsProxy == true)
			{
				ImageIndex = SelectedImageIndex = 11;
			}			
			ForeColor = System.Drawing.SystemColors.ControlText;
			Text = String.Format("{0} {1} [{2}]", FirstName, LastName, IP);
		}

		public void DisableNode(P2PCONN_STATUS status)
		{
			// Members with status 0 are skipped, so their red "(not joined)" label is kept.
			if (this.sts == 0)
			{
				return;
			}
			Collapse();
			EnabledNode = false;
			ImageIndex = SelectedImageIndex = 2;
			ForeColor = Color.LightGray;
			// The status is stored on the virtual connection in both branches; only the label
			// differs, with "[offline]" appended for OFFLINE.
			if (status == P2PCONN_STATUS.OFFLINE)
			{
				Text = String.Format("{0} {1} [{2}]", FirstName, LastName, "offline");
				virtualConn.ConnStatus = status;
			}
			else
			{
				Text = String.Format("{0} {1}", FirstName, LastName);
				virtualConn.ConnStatus = status;
			}
			// Turning off all three child services also resets the WMedia and XBox labels to their
			// connect texts.
			EnableFileShare(false);
			EnableWMedia(false);
			EnableXbox(false);
		}

		/// <summary>
		/// Rebinds the node to another contact and gives it a fresh VirtualP2PConn for the new id.
		/// </summary>
		public void ChangeUserId(IContact contact)
		{
			Collapse();
			UserID = contact.UserID;
			FirstName = contact.FirstName;
			LastName = contact.LastName;
			Email = contact.Email;
			// This assignment runs OnChangeStatus, but the lines that follow overwrite its text
			// and colour with the red "(not joined)" look.
			Status = contact.Status;
			InviteStatus = contact.InviteStatus;
			virtualConn = new VirtualP2PConn(contact.UserID);
			EnabledNode = false;
			ImageIndex = SelectedImageIndex = 2;
			ForeColor = Color.Red;
			Text = String.Format("{0} {1} (not joined)", FirstName, LastName);
		}

		/// <summary>
		/// Status 0 with invite 0 gives a red "(not joined)" label. Status 1 with invite 0 gives
		/// the plain name, dark when a virtual connection exists and grey otherwise. Invite status
		/// 1 overrides both and shows the email in purple. Other combinations leave the label
		/// unchanged.
		/// </summary>
		void OnChangeStatus()
		{
			if (Status == 0 && invsts == 0)
			{
				Text = String.Format("{0} {1} (not joined)", FirstName, LastName);
				ForeColor = Color.Red;
			}
			else if (Status == 1 && invsts == 0)
			{
				Text = String.Format("{0} {1}", FirstName, LastName);
				if (virtualConn.IsVirtualConn)
				{
					ForeColor = SystemColors.ControlText;
				}
				else
				{
					
					ForeColor = Color.LightGray;
				}
			}

			if (invsts == 1)
			{
				Text = Email;
				ForeColor = Color.Purple;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		#region IBaseNode Members

		public Color FontColor
		{
			set { ForeColor = value; }
			get { return ForeColor; }
		}

		/// <summary>
		/// The flag is only stored here; unlike ShareNode, changing it does not change the node's
		/// look.
		/// </summary>
		public bool EnabledNode
		{
			set 
			{
				if (enableNode != value)
				{
					enableNode = value;
				} 
			}
			get { return enableNode; }
		}

		#endregion

		public ShareNode FileShareNode
		{
			get
			{
				foreach (TreeNode node in Nodes)
				{
					if (node is ShareNode && ((ShareNode)node).Id == DEFAULTID.File)
					{
						return ((ShareNode)node);
					}
				}
				return null;
			}
		}

        public ShareNode XBoxNode
        {
            get
            {
                foreach (TreeNode node in Nodes)
                {
                    if (node is ShareNode && ((ShareNode)node).Id == DEFAULTID.XBox)
                    {
                        return ((ShareNode)node);
                    }
                }
                return null;
            }
        }

		/// <summary>
		/// The VPN child is the one with the WMedia id.
		/// </summary>
		public ShareNode VPNNode
		{
			get
			{
				foreach (TreeNode node in Nodes)
				{
					if (node is ShareNode && ((ShareNode)node).Id == DEFAULTID.WMedia)
					{
						return ((ShareNode)node);
					}
				}
				return null;
			}
		}

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The node's own text and images first, as TreeNode writes them.
			Serialize(info, context);
			info.AddValue("UserID", UserID);
			info.AddValue("FirstName", FirstName);
			info.AddValue("LastName", LastName);
			info.AddValue("Email", Email);
			// Status and InviteStatus are written as strings, while the deserializing constructor
			// reads them with GetInt32.
			info.AddValue("Status", Status.ToString());
			info.AddValue("InviteStatus", InviteStatus.ToString());
			info.AddValue("VirtualConn", VirtualConn, typeof(VirtualP2PConn));
			// IsConnected goes through the getter, so the saved value mirrors
			// VirtualConn.IsVirtualConn.
			info.AddValue("IsConnected", IsConnected);
		}

		#endregion
	}
}
