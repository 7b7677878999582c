/*
 * One background worker runs a session. Run asks STM for each next task and Do carries it out:
 * building the authenticated client and logging in, starting the peer engine and share manager,
 * loading networks, then polling rounds. Each round sends queued local changes, starts or ends
 * member connections and reads notifications. All results reach the main window as UIEventArgs
 * through Post, and share manager notices are translated into the same messages. The UI thread
 * shares the synchronized localMessages queue, the attempts table and STM with the worker. A
 * failing task never ends the thread: Run turns the exception into an STM error state.
 */
namespace client.ui.helpers
{
	using System;
	using System.Collections;
	using System.Net;
	using System.Threading;
	using System.Web.Services.Protocols;
	using System.Windows.Forms;
	using client.CalmeTrovc;
	using client.services;
	using client.ui.controls;
	using DataModelBase.Beans;
	using DataModelBase.Beans.Colections;
	using LeafShareContainer;
	using utils.helpers;

	/// <summary>
	/// The worker behind a session: runs the STM states from log-in to log-out against the
	/// directory service, posts what it learns to the main window, and carries the user's
	/// network changes (AddMessage) to the service.
	/// </summary>
	public class MessagesMap : IEventP2PStarter
	{
		/// <summary>
		/// Milliseconds between polling rounds and between connection checks; MSG_LOOP waits it out
		/// in 20 steps of 100 ms.
		/// </summary>
		private const int POLL_INTERVAL = 2000;

		/// <summary>
		/// Replaced on every StartMessagesMap; IsAlive reads the latest one.
		/// </summary>
		private Thread worker = null;
		/// <summary>
		/// Synchronized because the UI thread enqueues through AddMessage while the worker
		/// dequeues.
		/// </summary>
		private Queue localMessages = Queue.Synchronized(new Queue());
		/// <summary>
		/// "netId|userId" of the connections asked for and not yet answered.
		/// </summary>
		private Hashtable attempts = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// When set, a session lost to a connection error posts no ConnErrorWindow.
		/// </summary>
		private bool enableError = false;
		/// <summary>
		/// Makes the log-in messages of VRF_DBSIZE go out once per session; Stoped clears it.
		/// </summary>
		private bool isLoggedIn = false;

		public bool IsAlive
		{
			get { return worker != null && worker.IsAlive; }
		}

		public void StartMessagesMap(bool enableError)
		{
			this.enableError = enableError;
			// The state machine is released and changes queued earlier are dropped before the new
			// worker starts reading them.
			STM.ReleaseSTM();
			localMessages.Clear();
			worker = new Thread(new ThreadStart(Run));
			// A background thread, so it does not keep the process alive on exit.
			worker.IsBackground = true;
			worker.Start();
		}

		public void StopMessagesMap(bool isExit)
		{
			// Only the user task is set; the worker sees it at its next state, and MSG_LOOP stops
			// waiting within 100 ms.
			STM.SetState(isExit ? USER_TASK.EXIT : USER_TASK.STOP);
		}

		/// <summary>
		/// Queues one of the Local* notifications; the worker sends it on its next round.
		/// </summary>
		public void AddMessage(NetworkNotification msg)
		{
			localMessages.Enqueue(msg);
		}

		#region IEventP2PStarter Members

		public void ErrorP2P()
		{
			STM.SetState(TYPE_ERROR.INIT_P2P);
		}

		/// <summary>
		/// The engine was started again under a live session: its state is verified anew.
		/// </summary>
		public void OccuredStop()
		{
			// With the flag cleared, ProcessConnections does nothing, and VerifyP2P checks the
			// local address again before setting it.
			LeafClientApp.P2PManager.IsP2PConnect = false;
		}

		#endregion

		#region Named connections

		/// <summary>
		/// A member asked for a connection in a network: open it to his virtual address.
		/// </summary>
		public void OpenNamedConn(string userId, string netId, string nconn, string name)
		{
			Hashtable param = new Hashtable();
			param["UserID"] = userId;
			param["NetID"] = netId;
			param["NConn"] = nconn;
			param["Name"] = name;
			// OpenConnection runs through P2PConnection, not on the calling thread.
			P2PConnection.Start(param, new P2PConnectDelegate(this.OpenConnection));
		}

		public void RejectNamedConn(string userId, string netId, string nconn, string name)
		{
			// Rejecting or closing a named connection only tells the panel; nothing is sent to the
			// member from here.
			PostConnection(MP_MESSAGE_ID.CONN_REJECT, userId, netId);
		}

		public void CloseNamedConn(string userId, string netId, string nconn, string name)
		{
			PostConnection(MP_MESSAGE_ID.CONN_CLOSE_REALLY, userId, netId);
		}

		private void OpenConnection(Hashtable parametrs, p2pclient.P2PConnPgrsHandler antFunction, ref ChangeConnectionEventArgs error)
		{
			string userId = (string)parametrs["UserID"];
			// An empty address means he is offline; otherwise the panel gets CONN_OPEN_REALLY with
			// that address.
			string ip = LeafClientApp.P2PManager.P2PClient.GetIp(userId);
			if (StringUtils.IsEmpty(ip))
				PostConnection(MP_MESSAGE_ID.CONN_OFFLINE_REALLY, userId, (string)parametrs["NetID"]);
			else
				PostOpenReally(userId, (string)parametrs["NetID"], ip);
		}

		/// <summary>
		/// On the UI thread each round: members the panel marked CONECT get a connection in that
		/// network, members marked DISCONNECT leave it. The work and its messages go to pool threads:
		/// posting from here could wait on a worker that holds the main window for UpdateInvoke.
		/// </summary>
		private void ProcessConnections()
		{
			// Nothing is done until the share manager exists and VerifyP2P has found the engine's
			// local address.
			if (SCManager.ShareManager == null || !LeafClientApp.P2PManager.IsP2PConnect) return;
			foreach (INetwork net in ((MainForm)LeafClientApp.MainWindow).Data.Networks)
			{
				foreach (IContact member in net.SyncContacts)
				{
					string key = net.NetID + "|" + member.UserID;
					// The key stops a second attempt from starting while one is pending. It is
					// removed when the member is offline, when connecting throws, or when the
					// share manager reports the link.
					if (member.VirtualConn.ConnTask == P2PCONN_TASK.CONECT && member.VirtualConn.ConnState != P2PCONN_STATE.CONNECTED
					    && !attempts.ContainsKey(key))
					{
						attempts[key] = true;
						Hashtable param = new Hashtable();
						param["UserID"] = member.UserID;
						param["NetID"] = net.NetID;
						P2PConnection.Start(param, new P2PConnectDelegate(this.ConnectMember));
					}
					else if (member.VirtualConn.ConnTask == P2PCONN_TASK.DISCONNECT && member.VirtualConn.IsVirtualConn)
					{
						member.VirtualConn.SetConnState(P2PCONN_STATE.NONE);
						Hashtable param = new Hashtable();
						param["UserID"] = member.UserID;
						param["NetID"] = net.NetID;
						// The address comes from the real link map; it may be empty if he was
						// never linked, which DisconnectMember tolerates.
						param["IP"] = ReallyP2PConnMap.GetIpByUserId(member.UserID);
						P2PConnection.Start(param, new P2PConnectDelegate(this.DisconnectMember));
					}
				}
			}
		}

		/// <summary>
		/// Opens the link to the member's virtual address, if there is none yet, and asks him to
		/// join the network; his answer comes back through the share manager and ends the attempt.
		/// </summary>
		private void ConnectMember(Hashtable parametrs, p2pclient.P2PConnPgrsHandler antFunction, ref ChangeConnectionEventArgs error)
		{
			string userId = (string)parametrs["UserID"];
			string netId = (string)parametrs["NetID"];
			// The panel shows progress before any network work begins.
			PostConnection(MP_MESSAGE_ID.ENABLE_PROGRESS, userId, netId);
			try
			{
				// The address of an existing real link is preferred; the engine is asked for his
				// address only when there is none.
				string ip = ReallyP2PConnMap.GetIpByUserId(userId);
				if (StringUtils.IsEmpty(ip))
				{
					ip = LeafClientApp.P2PManager.P2PClient.GetIp(userId);
					if (StringUtils.IsEmpty(ip))
					{
						attempts.Remove(netId + "|" + userId);
						PostConnection(MP_MESSAGE_ID.CONN_OFFLINE_REALLY, userId, netId);
						return;
					}
				}
				try
				{
					SCManager.ConnectToNetwork(ip, netId);
				}
				// No link with him yet, from either side (one address, one link): open it.
				catch (Exception)
				{
					SCManager.InitilizeConnection(ip);
					// A failure here reaches the outer catch, which ends the attempt and reports
					// the error.
					SCManager.ConnectToNetwork(ip, netId);
				}
			}
			catch (Exception e)
			{
				attempts.Remove(netId + "|" + userId);
				PostConnectionError(userId, netId, e.Message);
			}
		}

		/// <summary>
		/// Leaves the network at the member (DISCONNECT); he answers nothing, so it closes here.
		/// </summary>
		private void DisconnectMember(Hashtable parametrs, p2pclient.P2PConnPgrsHandler antFunction, ref ChangeConnectionEventArgs error)
		{
			// A delegate of P2PConnection must not throw, or its lock on the member calls stays on.
			// Without his address (never linked) or the share manager (logged out) there is no
			// link to leave.
			try
			{
				SCManager.DisconnectFromNetwork((string)parametrs["IP"], (string)parametrs["NetID"]);
			}
			catch (Exception)
			{
			}
			// CONN_CLOSE is posted whether or not the disconnect call succeeded.
			PostConnection(MP_MESSAGE_ID.CONN_CLOSE, (string)parametrs["UserID"], (string)parametrs["NetID"]);
		}

		/// <summary>
		/// The share manager's notices (its key names) as the panel's messages (the panel's).
		/// </summary>
		private void OnShareManager(object state)
		{
			Hashtable hash = (Hashtable)state;
			string userId = (string)hash["userId"];
			string netId = (string)hash["netId"];
			UIEventArgs args = null;
			switch ((string)hash["typeCallback"])
			{
				case "ConnectDisconnect":
					bool isIncoming = (bool)hash["IsIncomConn"];
					// Read before the key is removed. A closed link asked for here is reported as
					// an error, while a closed outgoing link nobody asked for posts nothing, since
					// args stays null.
					bool isAsked = attempts.ContainsKey(netId + "|" + userId);
					attempts.Remove(netId + "|" + userId);
					if ((bool)hash["IsOpen"])
					{
						string ip = ReallyP2PConnMap.GetIpByUserId(userId);
						if (StringUtils.IsEmpty(ip))
							PostOpenReally(userId, netId, ip = LeafClientApp.P2PManager.P2PClient.GetIp(userId));
						SetVirtualConn(userId, netId, P2PCONN_STATE.P2P);
						// The shares he allows this user, as they stand now.
						SCManager.BeginInitilizeData(ip, netId);
						args = new ChangeConnectionEventArgs((int)MP_MESSAGE_ID.CONN_OPEN);
						// CONN_OPEN carries whether the link came from him.
						args.hash["IncomConn"] = isIncoming;
					}
					else if (isIncoming)
					{
						SetVirtualConn(userId, netId, P2PCONN_STATE.NONE);
						args = new ChangeConnectionEventArgs((int)MP_MESSAGE_ID.CONN_CLOSE);
					}
					else if (isAsked)
						PostConnectionError(userId, netId, ConfigurationManager.GetString("P2PCONNECTION_ERROR", userId));
					break;
				case "ConnectionError":
					string hostName = (string)hash["hostName"];
					userId = ReallyP2PConnMap.GetUserIdByIp(hostName);
					// Only error type 1, with a known host and a user linked to it, is handled;
					// any other notice is dropped.
					if ((int)hash["errortype"] != 1 || StringUtils.IsEmpty(hostName) || StringUtils.IsEmpty(userId)) return;
					SCManager.CloseConnection(hostName);
					// A null network id closes his virtual connection in every network and clears
					// the real link too.
					SetVirtualConn(userId, null, P2PCONN_STATE.NONE);
					args = new ChangeConnectionEventArgs((int)MP_MESSAGE_ID.CONN_CLOSE_REALLY);
					break;
				case "ChatMessage":
					args = new UIEventArgs((int)MP_MESSAGE_ID.USR_MSG);
					args.hash["Message"] = hash["message"];
					break;
				case "ChangeOfShares":
					args = new UIEventArgs((int)MP_MESSAGE_ID.CHANGESHARE);
					args.hash["IP"] = userId;
					break;
				case "XboxConnectedForMe":
					args = new UIEventArgs((int)MP_MESSAGE_ID.XBOX_CONNECT);
					break;
				case "ConnectedXboxClient":
					args = new UIEventArgs((int)MP_MESSAGE_ID.XBOX_REMOTE_CLIENT_CONNECT);
					break;
				case "DisconnectedXboxClient":
					args = new UIEventArgs((int)MP_MESSAGE_ID.XBOX_REMOTE_CLIENT_DISCONNECT);
					break;
				case "XboxConectedForOther":
					args = new UIEventArgs((int)MP_MESSAGE_ID.XBOX_REMOTE_CLIENT_WAS_CONNECTED);
					break;
				case "XboxDiconectedForOther":
					args = new UIEventArgs((int)MP_MESSAGE_ID.XBOX_REMOTE_CLIENT_WAS_DISCONNECTED);
					break;
			}
			if (args == null) return;
			// Both key spellings are filled, so handlers reading either one find the ids; for
			// ConnectionError, netId is whatever the notice carried.
			args.hash["UserID"] = args.hash["userId"] = userId;
			args.hash["NetID"] = args.hash["netId"] = netId;
			Post(args);
		}

		/// <summary>
		/// The member's virtual connection in a network (every network for null) opens (P2P) or
		/// closes (NONE); with the last one closed the real link is gone too.
		/// </summary>
		private static void SetVirtualConn(string userId, string netId, P2PCONN_STATE state)
		{
			// BeginInvoke runs the update on the UI thread, which reads this data in
			// ProcessConnections, and returns without waiting.
			LeafClientApp.MainWindow.BeginInvoke(new MethodInvoker(delegate
			{
				foreach (INetwork net in ((MainForm)LeafClientApp.MainWindow).Data.Networks)
				{
					IContact member = net.SyncContacts.GetObjectById(userId);
					if (member != null && (netId == null || net.NetID == netId))
						member.VirtualConn.SetConnState(state);
				}
				// Closing one network (netId set, NONE) leaves the real link's state as it is;
				// only opening, or closing in all networks, updates it.
				if (state == P2PCONN_STATE.P2P || netId == null)
					ReallyP2PConnMap.SetNewP2PConnState(userId, state);
			}));
		}

		private static void PostOpenReally(string userId, string netId, string ip)
		{
			ChangeConnectionEventArgs args = new ChangeConnectionEventArgs((int)MP_MESSAGE_ID.CONN_OPEN_REALLY);
			args.hash["UserID"] = userId;
			args.hash["NetID"] = netId;
			args.hash["IP"] = ip;
			// The result is always reported as RouteConnection.
			args.hash["RESULT"] = (int)NAT_TRAVERSAL_TYPE.RouteConnection;
			Post(args);
		}

		private static void PostConnectionError(string userId, string netId, string error)
		{
			ChangeConnectionEventArgs args = new ChangeConnectionEventArgs((int)MP_MESSAGE_ID.CONN_ERROR);
			args.hash["UserID"] = userId;
			args.hash["NetID"] = netId;
			args.hash["Conn_Error"] = error;
			Post(args);
		}

		private static void PostConnection(MP_MESSAGE_ID id, string userId, string netId)
		{
			ChangeConnectionEventArgs args = new ChangeConnectionEventArgs((int)id);
			args.hash["UserID"] = userId;
			args.hash["NetID"] = netId;
			Post(args);
		}

		#endregion

		#region State machine

		private void Run()
		{
			CURRENT_TASK task = CURRENT_TASK.NONE;
			while (task != CURRENT_TASK.STOPED)
			{
				// STM decides the order of tasks; Run only carries them out until it returns
				// STOPED.
				task = STM.GetNextState();
				try
				{
					Do(task);
				}
				catch (Exception e)
				{
					ConfigurationManager.ToConsole("MessagesMap: {0} failed - {1}", task.ToString(), e.Message);
					// Network-level faults become CONNECTION|WEB_CONN and any other fault becomes
					// WEB_CONN|WEB_METHOD; either way the loop goes on and STM picks the next
					// task.
					STM.SetState(IsConnectionError(e) ? TYPE_ERROR.CONNECTION | TYPE_ERROR.WEB_CONN
					                                  : TYPE_ERROR.WEB_CONN | TYPE_ERROR.WEB_METHOD);
				}
			}
			// Runs on the worker after the loop, so the main window learns the reason only once
			// the session has stopped.
			Stoped();
		}

		private void Do(CURRENT_TASK task)
		{
			// Read before the switch, so the client built by INIT_WEB is used from the next task
			// on.
			CalmeTroService service = LeafClientApp.CalmeTroService;
			switch (task)
			{
				case CURRENT_TASK.INIT_WEB:
					SetProgress("Connecting...");
					LeafClientApp.CalmeTroService = CalmeTroService.InitializeService(
						ConfigurationManager.UserSettings.Name, ConfigurationManager.UserSettings.Password);
					break;
				case CURRENT_TASK.INIT_CONN:
					if (!service.VerifyConnection())
						STM.SetState(TYPE_ERROR.CONNECTION | TYPE_ERROR.NET_CONN);
					break;
				case CURRENT_TASK.LOGIN:
					SetProgress("Logging in...");
					try
					{
						service.vrfyLogin();
					}
					catch (Exception e)
					{
						// A lost connection goes to Run as a connection error; any other refusal
						// becomes a validation error, and the contact is not read.
						if (IsConnectionError(e)) throw;
						STM.SetState(TYPE_ERROR.VALIDATION);
						break;
					}
					Contact me = service.getContact(ConfigurationManager.UserSettings.Name);
					ConfigurationManager.UserSettings.FirstName = me.fname;
					ConfigurationManager.UserSettings.LastName = me.lname;
					ConfigurationManager.UserSettings.Email = me.email;
					break;
				case CURRENT_TASK.INIT_P2P:
					SetProgress("Starting the network engine...");
					P2PStarter.Start(this);
					// The share manager is started only once, and its notices come to
					// OnShareManager.
					if (SCManager.ShareManager == null)
					{
						Hashtable data = new Hashtable();
						data["LocalSettings"] = ConfigurationManager.DefaultPath;
						data["ApplicationData"] = ConfigurationManager.ApplicationData;
						data["Username"] = ConfigurationManager.UserSettings.Name;
						SCManager.StartShareManager(data, new WaitCallback(OnShareManager));
					}
					break;
				case CURRENT_TASK.INIT_NET_LIST:
					LoadNetworks(service);
					break;
				case CURRENT_TASK.VRF_P2P_CONN:
					VerifyP2P();
					break;
				case CURRENT_TASK.VRF_DBSIZE:
					bool showWnd = false;
					// The pop-up shows only when the check finds the database big and also asks
					// for the window through showWnd.
					if (DBConnection.Instance.IsBigDBSize(ref showWnd) && showWnd)
						PostWindow(ConfigurationManager.GetString("MESSAGE_BIG_DBSIZE"));
					// The log-in messages go out the first time this task runs in a session.
					if (!isLoggedIn)
					{
						isLoggedIn = true;
						Post(new UIEventArgs((int)Messages.ThrowWaitingConnectionState));
						Post(new UIEventArgs((int)Messages.LoginSucceeded));
						Post(new UIEventArgs((int)MP_MESSAGE_ID.RETRY_CONN));
					}
					break;
				case CURRENT_TASK.MSG_RECEIVING:
					// Each round sends local changes out, hands the connection work to the UI
					// thread, then reads the service's notifications.
					SendLocalMessages(service);
					LeafClientApp.MainWindow.BeginInvoke(new MethodInvoker(ProcessConnections));
					foreach (object notification in service.getNotifications(ConfigurationManager.UserSettings.Name))
						Receive(service, (Notification)notification);
					break;
				case CURRENT_TASK.MSG_LOOP:
					// A restored web connection is set back to NONE at the first quiet loop.
					if (STM.GetError() == TYPE_ERROR.WEB_CONN_RESTORE) STM.SetState(TYPE_ERROR.NONE);
					// With nothing queued and no user task, 20 sleeps of 100 ms wait 2 s; a queued
					// change or a stop ends the wait at the next step.
					for (int i = 0; i < POLL_INTERVAL / 100 && localMessages.Count == 0 && STM.GetUState() == USER_TASK.NONE; i++)
						Thread.Sleep(100);
					break;
				case CURRENT_TASK.ERROR_NET_CONN:
					Post(new UIEventArgs((int)MP_MESSAGE_ID.TCP_CONN_LOST));
					// The WEB_CONN bit picks VRF_WEB_CONN, whose success sets WEB_CONN_RESTORE
					// instead of NONE.
					STM.SetState((STM.GetError() & TYPE_ERROR.WEB_CONN) != 0 ? CURRENT_TASK.VRF_WEB_CONN : CURRENT_TASK.VRF_NET_CONN);
					break;
				case CURRENT_TASK.VRF_NET_CONN:
				case CURRENT_TASK.VRF_WEB_CONN:
					// Each check waits POLL_INTERVAL first; a failed check changes no state.
					Thread.Sleep(POLL_INTERVAL);
					if (service.VerifyConnection())
					{
						STM.SetState(task == CURRENT_TASK.VRF_WEB_CONN ? TYPE_ERROR.WEB_CONN_RESTORE : TYPE_ERROR.NONE);
						Post(new UIEventArgs((int)MP_MESSAGE_ID.TCP_CONN_RESTORE));
					}
					break;
				case CURRENT_TASK.ERROR_WEB_CONN:
					STM.SetState(TYPE_ERROR.NONE);
					break;
				case CURRENT_TASK.STOPING:
					// The share manager and engine stop before the panel is told to clear all
					// networks, and pending attempts are dropped with them.
					SCManager.StopShareManager();
					attempts.Clear();
					P2PStarter.Stop();
					Post(new UIEventArgs((int)MP_MESSAGE_ID.CLEAR_ALL_NETWORKS));
					break;
			}
		}

		/// <summary>
		/// The end of a session: the message the main window waits for, by why it ended.
		/// </summary>
		private void Stoped()
		{
			USER_TASK userTask = STM.GetUState();
			TYPE_ERROR error = STM.GetError();
			isLoggedIn = false;

			// The user's own exit or stop wins over any error; then P2P, validation and other
			// errors follow, in that order.
			if (userTask == USER_TASK.EXIT)
				Post(new UIEventArgs((int)Messages.FormClosed));
			else if (userTask == USER_TASK.STOP)
				Post(new UIEventArgs((int)Messages.LogoutSucceeded));
			else if (error == TYPE_ERROR.INIT_P2P || error == TYPE_ERROR.REM_P2P)
				Post(new UIEventArgs((int)Messages.P2PConnectError));
			else if (error == TYPE_ERROR.VALIDATION)
				Post(new UIEventArgs((int)Messages.LoginError));
			else
			{
				// enableError suppresses only the error window; LogoutSucceeded is always posted.
				if (!enableError) Post(new UIEventArgs((int)Messages.ConnErrorWindow));
				Post(new UIEventArgs((int)Messages.LogoutSucceeded));
				// Without the network, the connectivity monitor logs in again once it is back.
				if ((error & TYPE_ERROR.NET_CONN) != 0)
					Post(new UIEventArgs((int)Messages.SetWaitingConnectionState));
			}
		}

		private void VerifyP2P()
		{
			if (!LeafClientApp.P2PManager.IsP2PConnect)
			{
				// Until the engine has a local address, each pass sets WAIT_INIT_P2P and pauses
				// 200 ms instead of marking P2P as connected.
				if (StringUtils.IsEmpty(LeafClientApp.P2PManager.P2PClient.GetIp()))
				{
					STM.SetState(TYPE_ERROR.WAIT_INIT_P2P);
					Thread.Sleep(200);
					return;
				}
				LeafClientApp.P2PManager.IsP2PConnect = true;
			}
			STM.SetState(TYPE_ERROR.NONE);
		}

		#endregion

		#region Networks and notifications

		private void LoadNetworks(CalmeTroService service)
		{
			SetProgress("Loading networks...");
			foreach (Network network in service.getNetworks(ConfigurationManager.UserSettings.Name))
			{
				NetworkEventArgs networkEvent = new NetworkEventArgs((int)MP_MESSAGE_ID.ADD_NEW_NETWORK);
				// Ids go to the panel as strings, the form NetID takes throughout the data.
				networkEvent.hash["NetID"] = network.id.ToString();
				networkEvent.hash["NetName"] = network.name;
				networkEvent.hash["NetOwner"] = network.owner;
				Post(networkEvent);

				// Each member costs one getContact call, the owner included.
				foreach (IContact member in GetMembers(service, network))
					PostAddMember(network.id.ToString(), member, null);
			}
			// Set only after every network and its members have been posted.
			LeafClientApp.IsInitNetList = true;
		}

		/// <summary>
		/// A network's members with their names and whether they are online; the owner included.
		/// </summary>
		private static ContactCollection GetMembers(CalmeTroService service, Network network)
		{
			ContactCollection members = new ContactCollection();
			// A network without a member array yields an empty collection.
			if (network.members == null) return members;
			foreach (Member member in network.members)
				members.Add(GetMemberNode(service, member.username, member.status));
			return members;
		}

		private static MemberNode GetMemberNode(CalmeTroService service, string userId, int inviteStatus)
		{
			Contact contact = service.getContact(userId);
			if (contact == null)
				return new MemberNode(userId, string.Empty, string.Empty, userId, Convert.ToInt32(NETSTATUS.OFFLINE), inviteStatus);
			return new MemberNode(userId, contact.fname, contact.lname, contact.email, contact.userStatus, inviteStatus);
		}

		/// <summary>
		/// What another user's action means for this user's panel.
		/// </summary>
		private void Receive(CalmeTroService service, Notification notification)
		{
			NetworkNotification networkNotification = notification as NetworkNotification;
			// Notifications not about a network are ignored, and member stays null for those not
			// about a member.
			if (networkNotification == null) return;
			string netId = networkNotification.network.ToString();
			string member = notification is NetworkMemberNotification ? ((NetworkMemberNotification)notification).member : null;

			if (notification is InviteNetworkNotification)
			{
				Network network = service.getNetwork(networkNotification.network);
				UIEventArgs args = new UIEventArgs((int)MP_MESSAGE_ID.INVITE_TO_DEFAULT_NET);
				args.hash["NetID"] = netId;
				args.hash["NetName"] = network.name;
				args.hash["NetOwner"] = network.owner;
				args.hash["Contacts"] = GetMembers(service, network);
				Post(args);
			}
			else if (notification is AddNetworkMemberNotification)
			{
				MemberNode node = GetMemberNode(service, member, Convert.ToInt32(CONTSTATUS.ACCEPT));
				// The owner's pop-up comes with the member's status, which also connects him in a connected network.
				bool owner = service.getNetwork(networkNotification.network).owner == ConfigurationManager.UserSettings.Name;
				// Removing first replaces the earlier entry, such as an invited one, with the
				// accepted node.
				PostRemoveMember(netId, member, null);
				PostAddMember(netId, node, owner ? null : CONTACT_MESSAGE_TYPE.ADD_MEMBER_MESSAGE_FOR_BROADCAST);
				PostMemberStatus(netId, member, node.Status, owner ? CONTACT_MESSAGE_TYPE.ADD_MEMBER_MESSAGE : null);
			}
			else if (notification is SignupNetworkMemberNotification)
			{
				UIEventArgs args = new UIEventArgs((int)MP_MESSAGE_ID.CHANGE_MEMBER_ID);
				args.hash["NetID"] = netId;
				args.hash["User"] = GetMemberNode(service, member, Convert.ToInt32(CONTSTATUS.INVITE));
				// CHANGE_MEMBER_ID carries the previous id beside the new node.
				args.hash["PrevUserID"] = ((SignupNetworkMemberNotification)notification).prevmember;
				Post(args);
			}
			else if (notification is UpdateMemberContactNotification)
			{
				MemberNode node = GetMemberNode(service, member, Convert.ToInt32(CONTSTATUS.ACCEPT));
				// A member's panel lists the members online when he logged in: one who comes
				// online later is added, unless the panel shows him already.
				if (node.Status == Convert.ToInt32(NETSTATUS.ONLINE))
					PostAddMember(netId, node, null);
				PostMemberStatus(netId, member, node.Status, null);
			}
			else if (notification is DeclineNetworkInviteNotification)
			{
				PostRemoveMember(netId, member, null);
			}
			else if (notification is DeleteNetworkMemberNotification)
			{
				// A user removed from a network by someone else loses the whole network from the
				// panel.
				if (member == ConfigurationManager.UserSettings.Name)
					PostRemoveNetwork(netId, NETWORK_MESSAGE_TYPE.DEL_NETWORK_MESSAGE_FOR_HIMSELF_BY_ANOTHER);
				else
					PostRemoveMember(netId, member, CONTACT_MESSAGE_TYPE.DEL_MEMBER_MESSAGE);
			}
			else if (notification is DeleteNetworkNotification)
			{
				PostRemoveNetwork(netId, NETWORK_MESSAGE_TYPE.DEL_NETWORK_MESSAGE);
			}
		}

		/// <summary>
		/// The user's own network changes, queued by the panel, sent to the service.
		/// </summary>
		private void SendLocalMessages(CalmeTroService service)
		{
			while (localMessages.Count > 0)
			{
				NetworkNotification msg = (NetworkNotification)localMessages.Dequeue();
				string netId = msg.network.ToString();

				// Checked before each change's web calls, as OnLookup also does.
				LeafClientApp.Locker.P2PLocker.Check();
				if (msg is LocalAcceptNetworkNotification)
				{
					service.acceptNetworkInvite(msg.network, msg.username);
					// The members as they are now, not as the invitation listed them when it came.
					foreach (IContact member in GetMembers(service, service.getNetwork(msg.network)))
					{
						// Each member is removed and added again, replacing the entry that came
						// with the invitation.
						PostRemoveMember(netId, member.UserID, null);
						PostAddMember(netId, member, null);
					}
				}
				else if (msg is LocalDeclineNetworkNotification)
					service.declineNetworkInvite(msg.network, msg.username);
				else if (msg is LocalDeleteNetworkNotification)
				{
					service.deleteNetwork(msg.network);
					PostRemoveNetwork(netId, null);
				}
				else if (msg is LocalDeleteMemberNotification && msg.username == ConfigurationManager.UserSettings.Name)
				{
					// A delete of the user's own id means leaving the network, which removes the
					// network from the panel.
					service.leaveNetwork(msg.network, msg.username);
					PostRemoveNetwork(netId, null);
				}
				else if (msg is LocalDeleteMemberNotification)
				{
					service.deleteNetworkMember(msg.network, msg.username);
					PostRemoveMember(netId, msg.username, null);
				}
			}
		}

		private void PostRemoveNetwork(string netId, object messageType)
		{
			NetworkEventArgs args = new NetworkEventArgs((int)MP_MESSAGE_ID.DELETE_NETWORK);
			args.hash["NetID"] = netId;
			// A null message type adds no MESSAGE_TYPE key.
			if (messageType != null) args.hash["MESSAGE_TYPE"] = (int)messageType;
			Post(args);
		}

		private void PostAddMember(string netId, IContact member, object messageType)
		{
			// Members are posted under ADD_NEW_NETWORK too; the ContactEventArgs type and the User
			// key set them apart from a network.
			ContactEventArgs args = new ContactEventArgs((int)MP_MESSAGE_ID.ADD_NEW_NETWORK);
			args.hash["NetID"] = netId;
			args.hash["User"] = member;
			if (messageType != null) args.hash["MESSAGE_TYPE"] = (int)messageType;
			Post(args);
		}

		private void PostMemberStatus(string netId, string userId, int status, object messageType)
		{
			UIEventArgs args = new UIEventArgs((int)MP_MESSAGE_ID.MEMBER_STATUS);
			args.hash["NetID"] = netId;
			args.hash["UserID"] = userId;
			args.hash["Status"] = status;
			if (messageType != null) args.hash["MESSAGE_TYPE"] = (int)messageType;
			Post(args);
		}

		private void PostRemoveMember(string netId, string userId, object messageType)
		{
			// DELETE_NETWORK with ContactEventArgs and a UserID key is what sets this apart from
			// PostRemoveNetwork.
			ContactEventArgs args = new ContactEventArgs((int)MP_MESSAGE_ID.DELETE_NETWORK);
			args.hash["NetID"] = netId;
			args.hash["UserID"] = userId;
			if (messageType != null) args.hash["MESSAGE_TYPE"] = (int)messageType;
			Post(args);
		}

		#endregion

		#region Posting

		private static bool IsConnectionError(Exception e)
		{
			WebException web = e as WebException;
			// Only a WebException without an HTTP error status counts, such as a timeout or a
			// failed connection. An HTTP error response, a SOAP fault or any other exception is
			// not a connection error.
			return web != null && web.Status != WebExceptionStatus.ProtocolError;
		}

		private static void SetProgress(string text)
		{
			UIEventArgs args = new UIEventArgs((int)Messages.SetProgState);
			args.hash["PRG_STR"] = text;
			// The text goes to the progress line and, prefixed by the application name, to the
			// notification text.
			args.hash["NTFY_STR"] = String.Format("{0} - {1}", ConfigurationManager.AppName, text);
			Post(args);
		}

		private static void PostWindow(string text)
		{
			UIEventArgs args = new UIEventArgs((int)Messages.PopUpWindow);
			args.hash["text"] = text;
			args.hash["parent"] = true;
			Post(args);
		}

		/// <summary>
		/// Every message reaches the main window through UpdateBInvoke, the worker's one way out to
		/// the UI.
		/// </summary>
		private static void Post(UIEventArgs args)
		{
			((MainForm)LeafClientApp.MainWindow).UpdateBInvoke(args);
		}

		#endregion
	}
}
