/*
 * Stops and restarts the application's P2P client from the UI, reporting the outcome through a
 * MessagesMap. Start creates one shared instance on first use and queues Startp2p on the thread
 * pool. Startp2p stops the client, then starts it with the stored user name and password. It calls
 * ErrorP2P on a negative result or an exception, and OccuredStop when the manager reports a
 * connection. Stop runs Stopp2p on the calling thread.
 */
namespace client
{
namespace ui
{
	namespace helpers
	{
		using System;
		using Leaf.ThreadPool;
		using utils.helpers;
	
		public class P2PStarter:IDisposable
		{
			private P2PStarter()
			{}
			~P2PStarter()
			{
				Dispose();
			}

			static P2PStarter starter = null;

			public static void Start(MessagesMap messageMap)
			{
				if (starter == null) starter = new P2PStarter();
					LeafThreadPool.QueueUserWorkItem(new WorkItemCallback(starter.Startp2p),messageMap);
			}
			public static void Stop()
			{
				if (starter == null) starter = new P2PStarter();
					starter.Stopp2p(null);
			}

			private Object Startp2p(Object state)
			{
				int ret = 0;
				MessagesMap messMap= (MessagesMap) state;

				try
				{
					// Stopping first makes every start a restart, and any exception is swallowed
					// so the start still runs.
					LeafClientApp.P2PManager.P2PClient.Stop();
				}
				catch{}

								
				try
				{
					if ((ret = LeafClientApp.P2PManager.P2PClient.Start(ConfigurationManager.UserSettings.Name,
										 ConfigurationManager.UserSettings.Password,
										 LeafClientApp.P2PManager.P2PListener)) < 0)
					{
						if (messMap != null) messMap.ErrorP2P();
					} else
					{
						if (LeafClientApp.P2PManager.IsP2PConnect)
						{
							if (messMap != null) messMap.OccuredStop();
						}
					}
				}
				catch
				{
					if (messMap != null) messMap.ErrorP2P();
				}
				finally
				{
					// ret stays 0 when Start throws, so the log then shows 0.
					ConfigurationManager.ToConsole("********P2PClientManager.Start() return - {0}*********", ret.ToString());
				}

				return null;
			}

			private Object Stopp2p(Object state)
			{
				if (LeafClientApp.P2PManager.IsP2PConnect)
				{
					try
					{
						// The flag is cleared before Stop, so it stays false even when Stop throws
						// and the exception is only logged.
						LeafClientApp.P2PManager.IsP2PConnect = false;
						LeafClientApp.P2PManager.P2PClient.Stop();
					}
					catch (Exception ex)
					{
						ConfigurationManager.ToConsole(
							string.Format("The function P2PCliemtManager.Stop() threw the following exception: {0}.", 
							ex.Message));
					}
				}

				return null;
			}


			#region IDisposable Members

			public void Dispose()
			{
			}

			#endregion
		}
	}
}
}
