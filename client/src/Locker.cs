using System.Threading;

namespace client
{
	/// <summary>
	/// A gate between threads: Check waits while the locker is locked, Notify unlocks it and wakes
	/// the waiting threads.
	/// </summary>
	public class Locker
	{
		private bool isLocked = false;
		private int waiting = 0;

		public bool IsLocked
		{
			get { lock (this) return isLocked; }
			set
			{
				lock (this)
				{
					isLocked = value;
					if (!value)
						Monitor.PulseAll(this);
				}
			}
		}

		/// <summary>
		/// True when no thread waits in Check.
		/// </summary>
		public bool IsEmpty
		{
			get { lock (this) return waiting == 0; }
		}

		public void Check()
		{
			lock (this)
			{
				waiting++;
				try
				{
					while (isLocked)
						Monitor.Wait(this);
				}
				finally
				{
					waiting--;
				}
			}
		}

		public void Notify()
		{
			IsLocked = false;
		}
	}
}
