/*
 * Connects the IM plugin to the window layer. The shared Receiver decodes incoming text and calls
 * Receive, which passes it to the manager's IMWindow. Outgoing text goes through Sender.
 */
using DataModelBase.Beans;
using DataModelBase.plugin.IM;

namespace LeafMessenger.tools
{
	public class Chat : IIMChat
	{
		#region Private Fields

		private IMManager			manager		= null;

		#endregion // Private Fields

		#region Constructors

		public Chat(IMManager manager)
		{
			this.manager	= manager;

			// receiver
			receiver = tools.Receiver.GetInstance(this);
		}

		#endregion // Constructors
		
		#region Properties

		#region Sender

		private ISender sender = null;

		public ISender Sender
		{
			set
			{
				// Only the first non-null assignment takes effect; later values are ignored
				// without error.
				if (this.sender == null)
					this.sender = value;
			}
			get{return sender;}
		}
		#endregion // Sender

		#region Receiver

		private IReceiver receiver = null;

		public IReceiver Receiver
		{
			set{receiver = value;}
			get{return receiver;}
		}

		#endregion // Receiver

		#endregion // Properties

		#region IIMChat Members

		public void Receive(IContact contact, string message)
		{
			((IMWindow)manager.IMWindow).Receive(contact, message);
		}

		#endregion
	}
}
