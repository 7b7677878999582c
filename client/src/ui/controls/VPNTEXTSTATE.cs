/*
 * Fixed labels for the computer-connection toggle on a member's VPN child node.
 */
namespace client.ui.controls
{
	public abstract class VPNTEXTSTATE
	{
		public static string X_on
		{
			get { return "Connect to computer"; }
		}

		/// <summary>
		/// The disconnect label is the one that marks the VPN node as checked.
		/// </summary>
		public static string X_off
		{
			get { return "Disconnect from computer"; }
		}

	}
}
