/*
 * A static registry keeps one ReallyP2PConn per user id, holding the real peer connection's state,
 * address and counters. VirtualP2PConn adjusts those counters, and SetNewP2PConnState keeps
 * IsReallyP2PConn in step with the current state. Switching that flag turns the user's IM window
 * on or off through the IM plugin, when that plugin is loaded. Every lookup is a linear scan that
 * matches on UserId or IP.
 */
namespace client.ui.controls
{
	using System;
	using System.Collections;
	using DataModelBase.Beans;
	using DataModelBase.plugin.IM;
	using utils.helpers;

	using utils.plugins;

	public class ReallyP2PConn
	{
		private bool isReallyP2PConn = false;
		private int _CountTryingP2PConn = 0;

		public string UserId = string.Empty;
		public string FullName = string.Empty;
		public string IP = string.Empty;
		/// <summary>
		/// Counts VirtualP2PConn objects for this user whose IsVirtualConn is true.
		/// </summary>
		public int CountVirtualP2PConn = 0;
		public P2PCONN_STATE CurrentConnection = P2PCONN_STATE.NONE;
		public bool IsProxy = false;

		public ReallyP2PConn(string userId, string FName, string LName)
		{
			UserId = userId;
			FullName = String.Format("{0} {1}", FName, LName);
		}

		public int CountTryingP2PConn
		{
			get { return _CountTryingP2PConn; }
			// Every assignment, including one that does not change the value, is logged to the
			// console.
			set
			{
				_CountTryingP2PConn = value;
				utils.helpers.ConfigurationManager.ToConsole("Current count of the connection trying is {0} for user - {1}", 
					_CountTryingP2PConn.ToString(), UserId);
			}
		}

				public bool IsReallyP2PConn
		{
			get { return isReallyP2PConn; }
			set
			{
				// Acts only on a real change; clearing the flag also empties IP before disabling
				// the IM window for this user.
				if (isReallyP2PConn != value)
				{
					isReallyP2PConn = value;
					if (isReallyP2PConn == false)
					{
						IP = String.Empty;
						IIMManager objClientPluginIM = (IIMManager)(PluginManager.Instance.GetPlugin(PLUGINID.IM));
						if (objClientPluginIM != null)
						{
							objClientPluginIM.IMWindow.Enable(UserId, false);
						}
					}
					else
					{
						IIMManager objClientPluginIM = (IIMManager)(PluginManager.Instance.GetPlugin(PLUGINID.IM));
						if (objClientPluginIM != null)
						{
							objClientPluginIM.IMWindow.Enable(UserId, true);
						}
					}
				}
			}
		}


	}

	public abstract class ReallyP2PConnMap
	{
		private static ArrayList map = new ArrayList();

		public static void AddUser(string userId, string FName, string LName)
		{
			// An existing id is left as it is, so the names from the first registration are kept.
			bool contains = false;
			foreach (ReallyP2PConn conn in map)
			{
				if (conn.UserId == userId)
				{
					contains = true;
				}
			}

			if (!contains)
			{
				map.Add(new ReallyP2PConn(userId, FName, LName));
			}
		}

		public static void RemoveUser(string userId)
		{
			ReallyP2PConn del = null;
			foreach (ReallyP2PConn conn in map)
			{
				if (conn.UserId == userId)
				{
					del = conn;
				}
			}
			// When no entry matches, del stays null and nothing is removed; with duplicates, the
			// last match would be the one removed.
			map.Remove(del);
		}

		public static void Clear()
		{
			map.Clear();
			// A list returned earlier by GetConns is emptied too and is no longer the registry.
			map = new ArrayList();
		}

		public static ReallyP2PConn GetConn(string userId)
		{
			foreach (ReallyP2PConn conn in map)
			{
				if (conn.UserId == userId)
				{
					return conn;
				}
			}
			return null;
		}

		public static string GetUserIdByIp(string hostname)
		{
			foreach (ReallyP2PConn conn in map)
			{
				// An empty hostname matches the first entry whose IP is empty, such as one whose
				// IsReallyP2PConn was cleared.
				if (conn.IP == hostname)
				{
					return conn.UserId;
				}
			}
			return string.Empty;
		}

		public static string GetIpByUserId(string userId)
		{
			foreach (ReallyP2PConn conn in map)
			{
				if (conn.UserId == userId)
				{
					return conn.IP;
				}
			}
			return string.Empty;
		}

		public static ArrayList GetConns()
		{
			// This is the live list, so changes made by callers change the registry.
			return map;
		}

		public static int GetReallyConnCount()
		{
			int c = 0;

			foreach (ReallyP2PConn conn in map)
			{
				if (conn.IsReallyP2PConn)
				{
					c++;
				}
			}
			return c;
		}

		public static void SetNewP2PConnState(string userId, P2PCONN_STATE p2pConnSate)
		{
			foreach (ReallyP2PConn conn in map)
			{
				if (conn.UserId == userId)
				{
					conn.CurrentConnection = p2pConnSate;

					// P2P sets the real-connection flag and NONE clears it; any other state leaves
					// the flag as it was.
					if (p2pConnSate == P2PCONN_STATE.P2P)
						conn.IsReallyP2PConn = true;
					else if (p2pConnSate == P2PCONN_STATE.NONE)
						conn.IsReallyP2PConn = false;
				}
			}
		}

		public static P2PCONN_STATE GetP2PConnState(string userId)
		{
			foreach (ReallyP2PConn conn in map)
			{
				if (conn.UserId == userId)
				{
					return conn.CurrentConnection;
				}
			}
			// An unknown user reads as NONE.
			return P2PCONN_STATE.NONE;
		}

		public static ArrayList GetUsers(P2PCONN_STATE p2pConnSate)
		{
			ArrayList users = new ArrayList();

			foreach (ReallyP2PConn conn in map)
			{
				if (conn.CurrentConnection == p2pConnSate)
				{
					users.Add(conn.UserId);
				}
			}
			return users;

		}
	}
}
