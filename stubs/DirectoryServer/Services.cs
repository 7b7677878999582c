// Stand-in for the directory server's two web services, with the types and namespaces of the
// client's proxy classes. Users (SHA1 password hashes), contacts, networks, members and one
// notification queue per user are kept in memory while the server runs.
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace DirectoryServer
{
	[SoapType("Contact", "urn:com.calmetro.ds")]
	public class Contact { public string email; public string fname; public string lname; public int userStatus; public string username; }

	[SoapType("User", "urn:com.calmetro.ds")]
	public class User { public string password; public int status; public string username; }

	[SoapType("Member", "urn:com.calmetro.ds")]
	public class Member { public int status; public string username; }

	[SoapType("Network", "urn:com.calmetro.ds")]
	public class Network { public long id; public object[] members; public string name; public string owner; }

	[SoapInclude(typeof(NetworkNotification))]
	[SoapInclude(typeof(NetworkMemberNotification))]
	[SoapType("Notification", "urn:com.calmetro.ds.notification")]
	public abstract class Notification { public long id; public int type; public string username; }

	[SoapInclude(typeof(NetworkMemberNotification))]
	[SoapInclude(typeof(InviteNetworkNotification))]
	[SoapInclude(typeof(DeleteNetworkNotification))]
	[SoapType("NetworkNotification", "urn:com.calmetro.ds.notification")]
	public abstract class NetworkNotification : Notification { public long network; }

	[SoapInclude(typeof(UpdateMemberContactNotification))]
	[SoapInclude(typeof(DeclineNetworkInviteNotification))]
	[SoapInclude(typeof(DeleteNetworkMemberNotification))]
	[SoapInclude(typeof(AddNetworkMemberNotification))]
	[SoapInclude(typeof(SignupNetworkMemberNotification))]
	[SoapType("NetworkMemberNotification", "urn:com.calmetro.ds.notification")]
	public abstract class NetworkMemberNotification : NetworkNotification { public string member; }

	[SoapType("InviteNetworkNotification", "urn:com.calmetro.ds.notification")]
	public class InviteNetworkNotification : NetworkNotification {}
	[SoapType("DeleteNetworkNotification", "urn:com.calmetro.ds.notification")]
	public class DeleteNetworkNotification : NetworkNotification {}
	[SoapType("UpdateMemberContactNotification", "urn:com.calmetro.ds.notification")]
	public class UpdateMemberContactNotification : NetworkMemberNotification {}
	[SoapType("DeclineNetworkInviteNotification", "urn:com.calmetro.ds.notification")]
	public class DeclineNetworkInviteNotification : NetworkMemberNotification {}
	[SoapType("DeleteNetworkMemberNotification", "urn:com.calmetro.ds.notification")]
	public class DeleteNetworkMemberNotification : NetworkMemberNotification {}
	[SoapType("AddNetworkMemberNotification", "urn:com.calmetro.ds.notification")]
	public class AddNetworkMemberNotification : NetworkMemberNotification {}
	[SoapType("SignupNetworkMemberNotification", "urn:com.calmetro.ds.notification")]
	public class SignupNetworkMemberNotification : NetworkMemberNotification { public string prevmember; }

	/// <summary>
	/// The directory's data. Member status in a network: 0 accepted, 1 invited; a member invited
	/// by an address nobody has registered is kept under that address.
	/// </summary>
	public static class Store
	{
		/// <summary>
		/// A user who has not polled for this long is shown offline to the others.
		/// </summary>
		public const int ONLINE_SECONDS = 10;

		public class Account { public User User; public Contact Contact; public DateTime LastSeen = DateTime.MinValue; public bool Online; public Queue Notifications = new Queue(); }
		public class Net { public long Id; public string Name; public string Owner; public Hashtable Members = new Hashtable(); }

		public static readonly object Lock = new object();
		public static Hashtable Accounts = new Hashtable();
		public static Hashtable Networks = new Hashtable();
		private static long lastId = 0;

		public static long NextId() { return ++lastId; }

		public static Account FindByEmail(string email)
		{
			foreach (Account account in Accounts.Values)
				if (string.Equals(account.Contact.email, email, StringComparison.OrdinalIgnoreCase)) return account;
			return null;
		}

		public static void Notify(string username, NetworkNotification notification, long network, string from)
		{
			Account account = (Account)Accounts[username];
			if (account == null) return;
			notification.id = NextId();
			notification.network = network;
			notification.username = from;
			account.Notifications.Enqueue(notification);
		}

		/// <summary>
		/// Tells the accepted members of every network the user is in, but the user himself,
		/// what the factory makes.
		/// </summary>
		public static void NotifyMembers(Net net, string except, Func<NetworkNotification> make, string from)
		{
			foreach (DictionaryEntry member in net.Members)
				if ((string)member.Key != except && (int)member.Value == 0)
					Notify((string)member.Key, make(), net.Id, from);
		}

		/// <summary>
		/// Marks a user on- or offline and tells his fellow members.
		/// </summary>
		public static void SetOnline(Account account, bool online)
		{
			if (account.Online == online) return;
			account.Online = online;
			string username = account.User.username;
			foreach (Net net in Networks.Values)
				if (net.Members.ContainsKey(username) && (int)net.Members[username] == 0)
					NotifyMembers(net, username, () => new UpdateMemberContactNotification { member = username }, username);
		}

		public static void Sweep()
		{
			foreach (Account account in Accounts.Values)
				if (account.Online && (DateTime.Now - account.LastSeen).TotalSeconds > ONLINE_SECONDS)
					SetOnline(account, false);
		}

		public static Contact ContactOf(Account account)
		{
			Contact contact = account.Contact;
			return new Contact { username = contact.username, fname = contact.fname, lname = contact.lname, email = contact.email, userStatus = account.Online ? 1 : 0 };
		}

		public static Network NetworkOf(Net net)
		{
			ArrayList members = new ArrayList();
			foreach (DictionaryEntry member in net.Members)
				members.Add(new Member { username = (string)member.Key, status = (int)member.Value });
			return new Network { id = net.Id, name = net.Name, owner = net.Owner, members = members.ToArray() };
		}

		/// <summary>
		/// Adds an account; invitations waiting for its address become invitations of the user.
		/// </summary>
		public static void Register(User user, Contact contact)
		{
			if (string.IsNullOrEmpty(user.username) || Accounts.ContainsKey(user.username))
				throw new SoapException(string.Format("The user {0} already exists.", user.username), SoapException.ClientFaultCode);
			contact.username = user.username;
			Accounts[user.username] = new Account { User = user, Contact = contact };

			foreach (Net net in Networks.Values)
			{
				if (string.IsNullOrEmpty(contact.email) || !net.Members.ContainsKey(contact.email)) continue;
				net.Members.Remove(contact.email);
				net.Members[user.username] = 1;
				Notify(net.Owner, new SignupNetworkMemberNotification { member = user.username, prevmember = contact.email }, net.Id, user.username);
				Notify(user.username, new InviteNetworkNotification(), net.Id, net.Owner);
			}
		}
	}

	[SoapInclude(typeof(InviteNetworkNotification))]
	[SoapInclude(typeof(DeleteNetworkNotification))]
	[SoapInclude(typeof(UpdateMemberContactNotification))]
	[SoapInclude(typeof(DeclineNetworkInviteNotification))]
	[SoapInclude(typeof(DeleteNetworkMemberNotification))]
	[SoapInclude(typeof(AddNetworkMemberNotification))]
	[SoapInclude(typeof(SignupNetworkMemberNotification))]
	[WebService(Namespace = NetsWebService.NS)]
	[SoapRpcService(RoutingStyle = SoapServiceRoutingStyle.RequestElement)]
	public class NetsWebService : WebService
	{
		public const string NS = "http://peerserver.example/axis/services/NetsWebService";

		/// <summary>
		/// The account of the Basic credentials (user:SHA1 of the password); a wrong one is refused.
		/// </summary>
		private Store.Account Caller()
		{
			string header = HttpContext.Current.Request.Headers["Authorization"];
			if (header != null && header.StartsWith("Basic "))
			{
				string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new char[] { ':' }, 2);
				Store.Account account = (Store.Account)Store.Accounts[pair[0]];
				if (account != null && pair.Length == 2 && account.User.password == pair[1])
				{
					account.LastSeen = DateTime.Now;
					Store.Sweep();
					return account;
				}
			}
			throw new SoapException("Incorrect ID or password.", SoapException.ClientFaultCode);
		}

		private Store.Net Owned(long network, Store.Account caller)
		{
			Store.Net net = (Store.Net)Store.Networks[network];
			if (net == null || net.Owner != caller.User.username)
				throw new SoapException("Only the owner of the network may do this.", SoapException.ClientFaultCode);
			return net;
		}

		private Store.Net Existing(long network)
		{
			Store.Net net = (Store.Net)Store.Networks[network];
			if (net == null) throw new SoapException("No such network.", SoapException.ClientFaultCode);
			return net;
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		public void vrfyLogin()
		{
			lock (Store.Lock) Store.SetOnline(Caller(), true);
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("getContactReturn")]
		public Contact getContact(string in0)
		{
			lock (Store.Lock)
			{
				Caller();
				Store.Account account = (Store.Account)Store.Accounts[in0];
				return account == null ? null : Store.ContactOf(account);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("lookupContactsReturn")]
		public object[] lookupContacts(Contact in0)
		{
			lock (Store.Lock)
			{
				Caller();
				ArrayList found = new ArrayList();
				foreach (Store.Account account in Store.Accounts.Values)
				{
					Contact c = account.Contact;
					if ((in0.username != null && in0.username == c.username) ||
					    (in0.fname != null && in0.lname != null && string.Equals(in0.fname, c.fname, StringComparison.OrdinalIgnoreCase) && string.Equals(in0.lname, c.lname, StringComparison.OrdinalIgnoreCase)) ||
					    (in0.email != null && string.Equals(in0.email, c.email, StringComparison.OrdinalIgnoreCase)))
						found.Add(Store.ContactOf(account));
				}
				return found.ToArray();
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("addNetworkReturn")]
		public Network addNetwork(string in0, string in1, object[] in2)
		{
			lock (Store.Lock)
			{
				Store.Account caller = Caller();
				Store.Net net = new Store.Net { Id = Store.NextId(), Name = in0, Owner = caller.User.username };
				net.Members[net.Owner] = 0;
				Store.Networks[net.Id] = net;
				return Store.NetworkOf(net);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		public void deleteNetwork(long in0)
		{
			lock (Store.Lock)
			{
				Store.Account caller = Caller();
				Store.Net net = Owned(in0, caller);
				Store.NotifyMembers(net, net.Owner, () => new DeleteNetworkNotification(), net.Owner);
				Store.Networks.Remove(in0);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("inviteNetworkMemberReturn")]
		public Member inviteNetworkMember(long in0, string in1)
		{
			lock (Store.Lock)
			{
				Store.Account caller = Caller();
				if (!Store.Accounts.ContainsKey(in1))
					throw new SoapException(string.Format("No user {0}.", in1), SoapException.ClientFaultCode);
				return Invite(Owned(in0, caller), in1);
			}
		}

		private Member Invite(Store.Net net, string username)
		{
			if (!net.Members.ContainsKey(username))
			{
				net.Members[username] = 1;
				Store.Notify(username, new InviteNetworkNotification(), net.Id, net.Owner);
			}
			return new Member { username = username, status = (int)net.Members[username] };
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("inviteNetworkMemberByEmailReturn")]
		public Member inviteNetworkMemberByEmail(long in0, string in1)
		{
			lock (Store.Lock)
			{
				Store.Net net = Owned(in0, Caller());
				Store.Account account = Store.FindByEmail(in1);
				return Invite(net, account != null ? account.User.username : in1);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("inviteNetworkMemberByUserReturn")]
		public Member inviteNetworkMemberByUser(long in0, User in1, Contact in2)
		{
			lock (Store.Lock)
			{
				Store.Net net = Owned(in0, Caller());
				if (!Store.Accounts.ContainsKey(in1.username)) Store.Register(in1, in2);
				return Invite(net, in1.username);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		public void acceptNetworkInvite(long in0, string in1)
		{
			lock (Store.Lock)
			{
				Caller();
				Store.Net net = Existing(in0);
				if (!net.Members.ContainsKey(in1)) throw new SoapException("No invitation.", SoapException.ClientFaultCode);
				net.Members[in1] = 0;
				Store.NotifyMembers(net, in1, () => new AddNetworkMemberNotification { member = in1 }, in1);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		public void declineNetworkInvite(long in0, string in1)
		{
			lock (Store.Lock)
			{
				Caller();
				Store.Net net = Existing(in0);
				net.Members.Remove(in1);
				Store.Notify(net.Owner, new DeclineNetworkInviteNotification { member = in1 }, net.Id, in1);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		public void deleteNetworkMember(long in0, string in1)
		{
			lock (Store.Lock)
			{
				Store.Net net = Owned(in0, Caller());
				Store.NotifyMembers(net, net.Owner, () => new DeleteNetworkMemberNotification { member = in1 }, net.Owner);
				if (net.Members.ContainsKey(in1) && (int)net.Members[in1] != 0)
					Store.Notify(in1, new DeleteNetworkMemberNotification { member = in1 }, net.Id, net.Owner);
				net.Members.Remove(in1);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		public void leaveNetwork(long in0, string in1)
		{
			lock (Store.Lock)
			{
				Store.Account caller = Caller();
				Store.Net net = Existing(in0);
				net.Members.Remove(caller.User.username);
				Store.NotifyMembers(net, caller.User.username, () => new DeleteNetworkMemberNotification { member = caller.User.username }, caller.User.username);
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("getNetworksReturn")]
		public object[] getNetworks(string in0)
		{
			lock (Store.Lock)
			{
				Caller();
				ArrayList networks = new ArrayList();
				foreach (Store.Net net in Store.Networks.Values)
					if (net.Members.ContainsKey(in0) && (int)net.Members[in0] == 0)
						networks.Add(Store.NetworkOf(net));
				return networks.ToArray();
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("getNetworkReturn")]
		public Network getNetwork(long in0)
		{
			lock (Store.Lock)
			{
				Caller();
				return Store.NetworkOf(Existing(in0));
			}
		}

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		[return: SoapElement("getNotificationsReturn")]
		public object[] getNotifications(string in0)
		{
			lock (Store.Lock)
			{
				Store.Account caller = Caller();
				Store.SetOnline(caller, true);
				object[] notifications = caller.Notifications.ToArray();
				caller.Notifications.Clear();
				return notifications;
			}
		}
	}

	[WebService(Namespace = CalmeTroRegWebService.NS)]
	[SoapRpcService(RoutingStyle = SoapServiceRoutingStyle.RequestElement)]
	public class CalmeTroRegWebService : WebService
	{
		public const string NS = "http://peerserver.example/axis/services/CalmeTroRegWebService";

		[WebMethod]
		[SoapRpcMethod("", RequestNamespace = NS, ResponseNamespace = NS)]
		public void registerUser(User in0, Contact in1)
		{
			lock (Store.Lock) Store.Register(in0, in1);
		}
	}
}
