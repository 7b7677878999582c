/*
 * Runs a TCP listener on its own background thread, polls for connections every 10 ms and hands
 * each accepted socket to UserConnection.InitilizeConnection. The owner stops it by setting
 * stopEvent and can wait on stoppedEvent. The callback gets the status as an int and a message
 * string.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net;

using utils.helpers;

namespace ShareManager.p2p.Share
{
	internal class ServerThread
	{
		private ManualResetEvent stopEvent;
        private ManualResetEvent stoppedEvent;
		private Thread thread = null;
		private Delegate callback = null;
		public ServerThread(ManualResetEvent stopEvent,ManualResetEvent stoppedEvent,Delegate callback)
		{
			this.stopEvent = stopEvent;
			this.stoppedEvent = stoppedEvent;
            this.callback = callback;
            // The thread starts in the constructor. As a background thread, it does not keep the
            // process alive.
            thread = new Thread(new ThreadStart(StartListener));
            thread.IsBackground = true;
			thread.Start();
		}

		public bool IsAlive
		{
			get
			{
				return thread.IsAlive;
			}
		}

		private void StartListener()
		{

			TcpListener newListener =null;
			try
			{
				IPAddress ipAddress= IPAddress.Any;
				newListener = new TcpListener(ipAddress, 6887);
				newListener.Start();
				ConfigurationManager.ToConsole(String.Format("Started of the server on port {0}.", 6887));
				if(callback!=null)
				{
					callback.DynamicInvoke(new Object[]{(int)Status.Started,String.Empty});
				}
				while(true)
				{
										
					// Pending does not block, so the loop can check stopEvent between polls. Each
					// connection is set up on this thread before the next poll.
					if(newListener.Pending())
					{
						ConfigurationManager.ToConsole(String.Format("Pending of the server on port {0}.", 6887));
						UserConnection.InitilizeConnection(newListener.AcceptSocket());
					}
					
					if(stopEvent.WaitOne(0, true))
					{
						newListener.Stop();
						ConfigurationManager.ToConsole(String.Format("Stoped the server on port {0}.", 6887));
						// stoppedEvent is set only on this path, and before the Stoped callback
						// runs.
						stoppedEvent.Set();
						if(callback!=null)
						{
							callback.DynamicInvoke(new Object[]{(int)Status.Stoped,String.Empty});
						}
						return;
					}
					Thread.Sleep(10);
				}
			}
			catch (Exception exception)
			{
                // Any exception, including failure to bind the port, ends the thread with an Error
                // callback that carries the exception message.
                ConfigurationManager.ToConsole(String.Format("The server threw a exception {0}.", exception.Message));
				newListener.Stop();
				if(callback!=null)
				{
					callback.DynamicInvoke(new Object[]{(int)Status.Error,exception.Message});
				}
			}
		}
	}
}
