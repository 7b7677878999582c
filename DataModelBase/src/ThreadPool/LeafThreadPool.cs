using System;
using System.Threading;

namespace Leaf.ThreadPool
{
	/// <summary>
	/// A work item; its result is not used by the pool.
	/// </summary>
	public delegate object WorkItemCallback(object state);

	/// <summary>
	/// Runs each work item on a background STA thread of its own, since some items show a modal
	/// dialog or wait on a socket for a long time.
	/// </summary>
	public abstract class LeafThreadPool
	{
		public static void QueueUserWorkItem(WorkItemCallback callback, object state)
		{
			Thread thread = new Thread(delegate()
			{
				try
				{
					callback(state);
				}
				catch (Exception ex)
				{
					Console.WriteLine("Work item {0} failed: {1}", callback.Method.Name, ex);
				}
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}
	}
}
