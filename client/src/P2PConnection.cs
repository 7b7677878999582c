/*
 * Runs a caller-supplied connect delegate on a pool thread, passing it a parameter table, while a
 * static counter keeps a shared P2P lock set as long as any attempt is running. Start builds a
 * private instance, stores the table and delegate in it, and queues p2pConnect. p2pConnect raises
 * the counter, invokes the delegate with a progress handler, and in finally lowers the counter and
 * clears the table.
 */
namespace client
{
namespace ui
{
	namespace helpers
	{
		using System;
		using System.Collections;
		using Leaf.ThreadPool;
		using utils.helpers;
	
		public class P2PConnection:IDisposable
		{
			private Hashtable parametrs = new Hashtable();
			private P2PConnectDelegate p2pconnDelg=null;
			private ChangeConnectionEventArgs connError=null;
			static int countThread = 0;
				
			private P2PConnection()
			{}
			~P2PConnection()
			{
				Dispose();
			}
	
			public static void Start(Hashtable Parametrs,P2PConnectDelegate P2PconnDelg)
			{
				P2PConnection conn = new P2PConnection();
				
				// Returns before anything is queued, so no thread starts and the lock and counter
				// stay unchanged.
				if (Parametrs["UserID"]==null || (string)Parametrs["UserID"]=="") return;
				// The caller's Hashtable is kept by reference, so the later Clear calls empty the
				// caller's own table.
				conn.parametrs=Parametrs;
				conn.p2pconnDelg=P2PconnDelg;
				LeafThreadPool.QueueUserWorkItem(new WorkItemCallback(conn.p2pConnect),null);
			}
			private object p2pConnect(object state)
			{
				OnStartThread();
				try
				{
					// Runs synchronously on the pool thread, and the progress handler calls back
					// into this instance.
					p2pconnDelg.Invoke(parametrs,GetProgressHandler(),ref connError);
				}
				finally
				{
					// Ends the attempt also when the delegate throws, so the lock is released.
					OnStopedThread();	
				}
				return null;
			}

			private void ProgressError(int errclass, int errcode, string description) 
			{
			}
			private void ProgressDone() 
			{
			}
			private void ProgressMax(int max) 
			{
			}
			private void ProgressNext() 
			{
			}
			
			/// <summary>
			/// Every callback is bound to an empty method, so progress and error reports from the
			/// delegate are dropped.
			/// </summary>
			private p2pclient.P2PConnPgrsHandler GetProgressHandler() 
			{
				p2pclient.P2PConnPgrsHandler handler = new p2pclient.P2PConnPgrsHandler();
				handler.progress_max = new p2pclient.P2PConnPgrsHandler.ProgressMax(ProgressMax);
				handler.progress_next = new p2pclient.P2PConnPgrsHandler.ProgressNext(ProgressNext);
				handler.progress_done = new p2pclient.P2PConnPgrsHandler.ProgressDone(ProgressDone);
				handler.progress_error = new p2pclient.P2PConnPgrsHandler.ProgressError(ProgressError);
				
				return handler;
			}
			
			private void OnStartThread()
			{
				// countThread is static and shared by every attempt. With two attempts, the count
				// goes 1, 2, 1, 0: the lock is set at 1 and released at 0. The count and the lock
				// change together under the lock's monitor.
				lock (LeafClientApp.Locker.P2PLocker)
				{
					countThread++;				
					if (countThread==1) LeafClientApp.Locker.P2PLocker.IsLocked=true;
				}
			}
			
			private void OnStopedThread()
			{
				lock (LeafClientApp.Locker.P2PLocker)
				{
					countThread--;
					if (countThread == 0) LeafClientApp.Locker.P2PLocker.IsLocked=false;
				}
				
				// The table is emptied after the counter update, so its contents are gone once the
				// attempt ends.
				parametrs.Clear();
			}
			
			#region IDisposable Members
			/// <summary>
			/// Also called by the finalizer; it only clears the table and drops references.
			/// </summary>
			public void Dispose()
			{
				parametrs.Clear();
				p2pconnDelg=null;
				connError=null;
			}
			#endregion
		}
	}
}
}
