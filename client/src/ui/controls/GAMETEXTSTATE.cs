/*
 * Fixed labels for the game-server toggle on a member's child node.
 */
namespace client.ui.controls
{
	public abstract class GAMETEXTSTATE
	{
		public static string X_on
		{
			get { return "Connect to game server"; }
		}

		/// <summary>
		/// X_on is the connect label; the member node treats it as the unchecked state.
		/// </summary>
		public static string X_off
		{
			get { return "Disconnect from game server"; }
		}
	}
}
