/*
 * One dialog class with three layouts, picked by TypeWindow: create a network by name, add or
 * remove members of networks the user owns, or show a read-only list of a network's members.
 * Adding opens LookupForm with this form as its container; the chosen contact comes back through
 * OnLookup, which invites it through the directory service and tells the main window. Removing
 * queues a delete notification on the main window's MessagesMap instead of calling the service.
 * The member list is rebuilt from the network's SyncContacts after each network change or look-up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DataModelBase.Beans;
using DataModelBase.Beans.Colections;
using client.CalmeTrovc;
using client.ui.controls;
using client.ui.helpers;
using utils.controls;
using utils.helpers;

namespace client.ui
{
	/// <summary>
	/// The network dialog of the Actions menu and the main panel's toolbar: create a network, add
	/// (looked up by id, name or e-mail) or remove a member of one of the user's networks, or show
	/// a network's properties.
	/// </summary>
	public class UserForm : Form, ILookupContainer
	{
		/// <summary>
		/// Fixed for the form's life; btnOK_Click branches on it.
		/// </summary>
		private TypeWindow type;
		private ReadOnlyNetworkCollection networks;

		private ComboBox cmbNetwork = new ComboBox();
		private ComboBox cmbLookUp = new ComboBox();
		private TextBox tbFirst = new TextBox();
		private TextBox tbSecond = new TextBox();
		private ListBox lbMembers = new ListBox();
		private Button btnOK = new Button();
		private Button btnRemove = new Button();
		private Button btnClose = new Button();

		public UserForm(TypeWindow type, string netId, ReadOnlyNetworkCollection networks)
		{
			this.type = type;
			this.networks = networks;

			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(330, 250);

			btnClose.Text = "Close";
			btnClose.DialogResult = DialogResult.Cancel;
			btnClose.SetBounds(245, 215, 75, 25);
			this.CancelButton = btnClose;
			// btnOK is placed in every layout and hidden in Property, which has nothing to
			// confirm.
			btnOK.SetBounds(160, 215, 75, 25);
			btnOK.Click += new EventHandler(btnOK_Click);
			this.Controls.AddRange(new Control[] { btnOK, btnClose });

			switch (type)
			{
				case TypeWindow.CreateNet:
					this.Text = "Create network";
					AddLabel("Network name:", 10);
					tbFirst.SetBounds(10, 30, 310, 20);
					btnOK.Text = "Create";
					this.Controls.Add(tbFirst);
					this.AcceptButton = btnOK;
					break;
				case TypeWindow.AddRemUser:
					this.Text = "Add or remove members";
					AddLabel("Network:", 10);
					cmbNetwork.SetBounds(10, 28, 310, 21);
					AddLabel("Look up by:", 55);
					cmbLookUp.SetBounds(10, 73, 110, 21);
					cmbLookUp.Items.AddRange(new object[] { "User ID", "First and last name", "E-mail" });
					cmbLookUp.SelectedIndex = 0;
					tbFirst.SetBounds(125, 73, 95, 20);
					tbSecond.SetBounds(225, 73, 95, 20);
					AddLabel("Members:", 100);
					lbMembers.SetBounds(10, 118, 310, 90);
					btnRemove.Text = "Remove";
					btnRemove.SetBounds(10, 215, 75, 25);
					btnRemove.Click += new EventHandler(btnRemove_Click);
					btnOK.Text = "Add";
					foreach (INetwork net in networks)
					{
						// Only networks owned by the logged-in user are offered, so members can be
						// managed only where the user is the owner.
						if (net.NetworkOwner == ConfigurationManager.UserSettings.Name)
							cmbNetwork.Items.Add(new utils.controls.Helpers.ComboBoxMember(net.FullNetworkName, net.NetID));
					}
					cmbNetwork.DisplayMember = "Name";
					cmbNetwork.DropDownStyle = cmbLookUp.DropDownStyle = ComboBoxStyle.DropDownList;
					// The handler is attached before SelectedIndex is set, so selecting the first
					// network fills the member list at once; with no owned network the list stays
					// empty.
					cmbNetwork.SelectedIndexChanged += new EventHandler(cmbNetwork_SelectedIndexChanged);
					if (cmbNetwork.Items.Count > 0) cmbNetwork.SelectedIndex = 0;
					this.Controls.AddRange(new Control[] { cmbNetwork, cmbLookUp, tbFirst, tbSecond, lbMembers, btnRemove });
					break;
				case TypeWindow.Property:
					// netId is read only in this layout; the other two ignore it.
					INetwork network = networks.GetObjectById(netId);
					this.Text = String.Format("{0} properties", network.FullNetworkName);
					AddLabel(String.Format("Name: {0}", network.NetworkName), 10);
					AddLabel(String.Format("Owner: {0}", network.NetworkOwner), 30);
					AddLabel("Members:", 55);
					lbMembers.SetBounds(10, 73, 310, 135);
					FillMembers(network);
					btnOK.Visible = false;
					this.Controls.Add(lbMembers);
					break;
			}
		}

		private void AddLabel(string text, int y)
		{
			Label label = new Label();
			label.Text = text;
			label.SetBounds(10, y, 310, 18);
			this.Controls.Add(label);
		}

		private INetwork SelectedNetwork
		{
			get
			{
				if (cmbNetwork.SelectedItem == null) return null;
				// Each item carries the network id as its Value, so the network is looked up again
				// in the collection on every read.
				return networks.GetObjectById((string)((utils.controls.Helpers.ComboBoxMember)cmbNetwork.SelectedItem).Value);
			}
		}

		private void FillMembers(INetwork network)
		{
			lbMembers.Items.Clear();
			foreach (IContact contact in network.SyncContacts)
			{
				// The DefMember entry is left out of the list.
				if (contact.UserID != DEFAULTID.DefMember)
					lbMembers.Items.Add(new utils.controls.Helpers.ComboBoxMember(
						String.Format("{0} {1} [{2}]", contact.FirstName, contact.LastName,
						contact.UserID != string.Empty ? contact.UserID : contact.Email), contact.UserID));
			}
			lbMembers.DisplayMember = "Name";
		}

		private void cmbNetwork_SelectedIndexChanged(object sender, EventArgs e)
		{
			FillMembers(SelectedNetwork);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (type == TypeWindow.CreateNet)
			{
				if (StringUtils.IsEmpty(tbFirst.Text.Trim()))
				{
					MessageForm.Show(this, ConfigurationManager.GetString("ERROR_VALUE", "Network name"), ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.ERROR);
					return;
				}
				new UserManager().CreateNetworkThread(tbFirst.Text.Trim());
				this.DialogResult = DialogResult.OK;
				return;
			}

			// With no owned network or an empty first box, Add does nothing and shows no message.
			if (SelectedNetwork == null || StringUtils.IsEmpty(tbFirst.Text.Trim())) return;

			// The array follows the order of cmbLookUp's items: index 1, First and last name,
			// gives FLName, and both boxes are always passed.
			LookUpType lookUpType = new LookUpType[] { LookUpType.UserId, LookUpType.FLName, LookUpType.Email }[cmbLookUp.SelectedIndex];
			LookupForm.Show(this, new string[] { tbFirst.Text.Trim(), tbSecond.Text.Trim() }, lookUpType);
			// The list is refilled from SyncContacts once the look-up dialog returns.
			FillMembers(SelectedNetwork);
		}

		/// <summary>
		/// Removal goes to the server the way leaving a network does, through the messages map.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (SelectedNetwork == null || lbMembers.SelectedItem == null) return;
			string userId = (string)((utils.controls.Helpers.ComboBoxMember)lbMembers.SelectedItem).Value;
			// The user cannot remove himself here; a delete with his own id is what MessagesMap
			// turns into leaveNetwork.
			if (userId == ConfigurationManager.UserSettings.Name) return;

			LocalDeleteMemberNotification msg = new LocalDeleteMemberNotification();
			msg.network = Convert.ToInt32(SelectedNetwork.NetID);
			msg.username = userId;
			((MainForm)LeafClientApp.MainWindow).MsgMap.AddMessage(msg);
			// The entry leaves the list at once, before the worker sends the deletion on its next
			// round.
			lbMembers.Items.Remove(lbMembers.SelectedItem);
		}

		#region ILookupContainer Members

		/// <summary>
		/// Invites the contact chosen in the look-up to the selected network, by user id or, for a
		/// contact known only by e-mail, by that address; the new member shows in the main panel.
		/// </summary>
		public bool OnLookup(Contact contact)
		{
			INetwork network = SelectedNetwork;
			// The user himself is never invited, and a contact with an id who is already a member
			// is refused; a contact known only by e-mail is not checked against the members.
			if (network == null || contact.username == ConfigurationManager.UserSettings.Name) return false;
			if (!StringUtils.IsEmpty(contact.username) && network.SyncContacts.GetObjectById(contact.username) != null) return false;

			try
			{
				long netId = Convert.ToInt64(network.NetID);
				// Checked before the web calls, as SendLocalMessages also does.
				LeafClientApp.Locker.P2PLocker.Check();
				Member member = StringUtils.IsEmpty(contact.username)
					? LeafClientApp.CalmeTroService.inviteNetworkMemberByEmail(netId, contact.email)
					: LeafClientApp.CalmeTroService.inviteNetworkMember(netId, contact.username);

				ContactEventArgs contactEvent = new ContactEventArgs((int)EventState.TURN_ON);
				contactEvent.hash["NetID"] = network.NetID;
				// The new member shows as invited, with the status the service returned for him.
				contactEvent.hash["User"] = new MemberNode(member.username, contact.fname, contact.lname,
					contact.email, member.status, Convert.ToInt32(CONTSTATUS.INVITE));
				((MainForm)LeafClientApp.MainWindow).UpdateInvoke(contactEvent);
				return true;
			}
			catch (Exception ex)
			{
				ConfigurationManager.ToConsole("Inviting a member threw exception - {0}", ex.Message);
				// The fault is logged and shown, and false is returned, as for a refused contact.
				MessageForm.Show(this, ex.Message, ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.ERROR);
			}
			return false;
		}

		#endregion
	}
}
