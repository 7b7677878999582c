/*
 * A single process-wide Receiver decodes Base64 UTF-8 message text and forwards it, with its
 * contact, to a Chat. GetInstance keeps the Chat passed on the first call and ignores the argument
 * afterwards.
 */
using System;
using System.Text;

using DataModelBase.plugin.IM;

namespace LeafMessenger.tools
{
	public class Receiver : IReceiver
	{
		#region Singelton
		private static Receiver instance = null;
		
		private Chat	chat	= null;

		private Receiver(Chat chat)
		{
			this.chat	= chat;
		}

		public void Receive(MsgContent content)
		{
			chat.Receive(content.Contact, DeserializeObject(content.Message));
		}

		public static Receiver GetInstance(Chat chat)
		{
			if (instance == null)
			{
				instance = new Receiver(chat);
			}
			return instance;
		}

		#endregion

		private string DeserializeObject(string data)
		{
			// Null or empty data yields an empty string rather than reaching the Base64 decoder.
			if (data == null || data.Length == 0)
				return string.Empty;
			return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data));
		}
	}
}
