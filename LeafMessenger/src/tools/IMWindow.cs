/*
 * Keeps one MessengerForm per contact in openwins, keyed by UserID, and routes chat traffic to it.
 * Receive opens a window if none exists, then hands over the message. Send passes text to the
 * manager's Chat sender. PreClose must run when a window closes, so that the next message for that
 * contact opens a fresh window.
 */
using System.Collections;
using System.Windows.Forms;

using LeafMessenger.windows;

using DataModelBase.Beans;
using DataModelBase.plugin.IM;

using utils.helpers;

namespace LeafMessenger.tools
{
	public class IMWindow : IIMWindow
	{
		#region Private Fields

		private IMManager	manager		= null;
		private Hashtable	openwins	= new Hashtable();

		#endregion // Private Fields

		#region Constructors

		public IMWindow(IMManager manager)
		{
			this.manager	= manager;
		}

		#endregion // Constructors
		
		#region IIMWindow Members

		public void Show(IContact contact, bool isBottom)
		{
			// A new window flashes unless it is opened at the bottom. An existing window flashes
			// only while it is inactive.
			if (openwins[contact.UserID] == null)
			{
				openwins[contact.UserID] = MessengerForm.Show(this, contact, manager.Owner, isBottom);
				if (!isBottom) Win32API.FlashWindowHelper(((Control)openwins[contact.UserID]).Handle, true);
			}
			else if (!((MessengerForm)openwins[contact.UserID]).IsActive)
			{
				Win32API.FlashWindowHelper(((Control)openwins[contact.UserID]).Handle, true);
			}
		}

		public void Enable(string userId, bool enablerich)
		{
			if (openwins[userId] != null)
			{
				((MessengerForm)openwins[userId]).EnableRichBox(enablerich);
			}
		}

		public void PreClose(string userId)
		{
			openwins.Remove(userId);
		}

		public void Receive(IContact contact, string content)
		{
			// A message from a contact without an open window opens one.
			if (openwins[contact.UserID] == null) Show(contact, false);
			((MessengerForm)openwins[contact.UserID]).SetMessage(contact, content);
		}

		public void Send(IContact contact, string content)
		{
			// Without a sender the message is dropped silently.
			if (manager.Chat.Sender != null)
			{
				manager.Chat.Sender.Send(new MsgContent(contact, content));
			}
		}

		#endregion
	}
}
