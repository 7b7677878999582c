using System;
using System.Windows.Forms;
using DataModelBase.Beans;
using client.ui.helpers;
using client.ui.controls;
using client.CalmeTrovc;
using Leaf.ThreadPool;
using utils.helpers;

namespace client.ui
{
	/// <summary>
	/// Creates networks and adds or removes their members on worker threads.
	/// </summary>
	public class UserManager
	{
        /// <summary>
        /// Each *Thread method queues its worker on LeafThreadPool and returns at once. The
        /// worker's return value goes back to the pool, not to this caller.
        /// </summary>
        public UserManager()
		{
		}

        /// <summary>
        /// Queues the creation of a network.
        /// </summary>
        /// <param name="netName">Name of the new network.</param>
        public void CreateNetworkThread(string netName)
		{
			try
			{
                // Only a failure to queue is caught here. Exceptions inside CreateNetwork are
                // logged by CreateNetwork itself.
                LeafThreadPool.QueueUserWorkItem( new WorkItemCallback(this.CreateNetwork), netName);
			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole( "CreateNetwork method  exception {0}.", ex.Message);
			}
		}

        /// <summary>
        /// Queues adding a member to the network.
        /// </summary>
        /// <param name="uInfo">The user to add.</param>
        public void AddMemberThread(UserInfo uInfo)
		{
			try
			{
                LeafThreadPool.QueueUserWorkItem( new WorkItemCallback(this.AddMember), uInfo);
			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole( "AddMember method  exception {0}.", ex.Message);
			}
		}

        /// <summary>
        /// Queues removing a member from the network.
        /// </summary>
        /// <param name="uInfo">The user to remove.</param>
        public void RemoveMemberThread(UserInfo uInfo)
		{
			try
			{
                LeafThreadPool.QueueUserWorkItem( new WorkItemCallback(this.RemoveMember), uInfo);
			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole( "RemoveMember method  exception {0}.", ex.Message);
			}
		}

        /// <summary>
        /// Creates a network and notifies the main window.
        /// </summary>
        /// <param name="state">Name of the new network.</param>
        /// <returns>Id of the created network, or an empty string on failure.</returns>
        public object CreateNetwork(object state)
		{
			try
			{
				ConfigurationManager.ToConsole("CreateNetworkThread method.");

				string netName = (string) state;
				// The current user's name is passed twice: as the owner argument and as the only
				// item of the extra parameter array.
				object[] param = new object[1]{ConfigurationManager.UserSettings.Name};

                // Every directory service call in this class is preceded by P2PLocker.Check.
                LeafClientApp.Locker.P2PLocker.Check();
                Network network = LeafClientApp.CalmeTroService.addNetwork(netName, (string) param[0], param);
				
				// network
				NetworkEventArgs networkEvent = new NetworkEventArgs( (int) EventState.TURN_ON);
				// The id is stored as text, so a network id of 42 becomes "42".
				networkEvent.hash["NetID"] = network.id.ToString();
				networkEvent.hash["NetName"] = network.name;
				networkEvent.hash["NetOwner"] = network.owner;
				// A newly created network is announced with AutoConnect off.
				networkEvent.hash["AutoConnect"] = false;
                ((MainForm)LeafClientApp.MainWindow).UpdateInvoke(networkEvent);

				// member
				ContactEventArgs contactEvent = new ContactEventArgs( (int) EventState.TURN_ON);
				contactEvent.hash["NetID"] = network.id.ToString();
				// The creator is announced as the first member of the new network, with status 1.
				contactEvent.hash["User"] =	new MemberNode(
					ConfigurationManager.UserSettings.Name, 
					ConfigurationManager.UserSettings.FirstName, 
					ConfigurationManager.UserSettings.LastName, 
					ConfigurationManager.UserSettings.Email,  
					1);
                ((MainForm)LeafClientApp.MainWindow).UpdateInvoke(contactEvent);

				// The network id goes back as a string. The empty string returned below marks
				// failure.
				return network.id.ToString();
			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole( "Creating network exception {0}.", ex.Message);
			}
			return string.Empty;
		}

        /// <summary>
        /// Invites a user into the first network and notifies the main window.
        /// </summary>
        /// <param name="state">The user to add.</param>
        /// <returns>true on success.</returns>
        public object AddMember(object state)
		{
			try
			{
				ConfigurationManager.ToConsole("AddMemberThread method.");

				UserInfo uInfo = (UserInfo) state;
				// Members are always added to the network stored under key 0 in FBNetworks.
				long netId = Convert.ToInt32(((MainForm)LeafClientApp.MainWindow).Data.FBNetworks[0].NetID);
				string owner = uInfo.UserId;

				CalmeTrovc.User user = new CalmeTrovc.User();
				user.username = owner;
				// The service receives the Crypt.GetHash_SHA1 result of the stored remote
				// password, not the password itself.
				user.password = Crypt.GetHash_SHA1( ConfigurationManager.Constraint.GetRemotePassword( owner));
				
				Contact contact = new Contact();
				contact.username = owner;
				contact.fname = uInfo.FName;
				contact.lname = uInfo.LName;
				// No email is sent, and the member node below also gets an empty email.
				contact.email = string.Empty;
				
                LeafClientApp.Locker.P2PLocker.Check();
                CalmeTrovc.Member member = LeafClientApp.CalmeTroService.inviteNetworkMemberByUser( netId, user, contact);

				ContactEventArgs contactEvent = new ContactEventArgs( (int) EventState.TURN_ON);
				contactEvent.hash["NetID"] = netId.ToString();
				// The node takes its username and status from the server's reply, but the names
				// come from the local UserInfo.
				contactEvent.hash["User"] = new MemberNode( member.username, 
						uInfo.FName, 
						uInfo.LName, 
						string.Empty,  
						member.status);
                ((MainForm)LeafClientApp.MainWindow).UpdateInvoke(contactEvent);

				// Callers receive a boxed bool, true here and false after any exception.
				return true;
			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole( "When ading user was throw exception - {0}", ex.Message);
			}
			return false;
		}

        /// <summary>
        /// Removes a user from the first network and notifies the main window.
        /// </summary>
        /// <param name="state">The user to remove.</param>
        /// <returns>true on success.</returns>
        public object RemoveMember(object state)
		{
			try
			{
				ConfigurationManager.ToConsole("RemoveMemberThread method.");

				UserInfo uInfo = (UserInfo) state;
				// Removal targets the same key-0 network that AddMember uses.
				long netId = Convert.ToInt32(((MainForm)LeafClientApp.MainWindow).Data.FBNetworks[0].NetID);
				string owner = uInfo.UserId;
				
                LeafClientApp.Locker.P2PLocker.Check();
                LeafClientApp.CalmeTroService.deleteNetworkMember( netId, owner); 

				// Removal is signalled with TURN_OFF and identifies the member by UserID instead
				// of a MemberNode.
				ContactEventArgs contactEvent = new ContactEventArgs( (int) EventState.TURN_OFF);
				contactEvent.hash["NetID"] = netId.ToString();
				contactEvent.hash["UserID"] = owner;
                ((MainForm)LeafClientApp.MainWindow).UpdateInvoke(contactEvent);

				return true;
			}
			catch(Exception ex)
			{
				ConfigurationManager.ToConsole( "When removing user was throw exception - {0}", ex.Message);
			}
			return false;
		}
	}
}
