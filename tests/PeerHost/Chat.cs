using System.Windows.Forms;

namespace Leaf.Tests
{
	/// <summary>
	/// The chat window with a member as its user works it: what it shows, and Send.
	/// </summary>
	public static class Chat
	{
		public static Form Window(string partner)
		{
			foreach (Form form in Application.OpenForms)
				if (form.Text.StartsWith("Leaf Chat: " + partner + " - ")) return form;
			return null;
		}

		/// <summary>
		/// The conversation, one message a line ("id : text").
		/// </summary>
		public static string Read(string partner)
		{
			Form window = Window(partner);
			return window == null ? string.Empty : window.Controls.Find("txtRead", true)[0].Text.Replace("\n", " | ");
		}

		public static void Send(string partner, string text)
		{
			Form window = Window(partner);
			window.Controls.Find("txtWrite", true)[0].Text = text;
			((Button)window.Controls.Find("btnSend", true)[0]).PerformClick();
		}
	}
}
