/*
 * Receives login setting changes through three overloads: all four settings, credentials only, or
 * the remember-id flag alone.
 */
namespace client.ui
{
	/// <summary>
	/// Interface ILoginManager.
	/// </summary>
	public interface ILoginManager
	{
		void OnChangeSettings( string userId, string password, bool autologin, bool rememberId);
		void OnChangeSettings( string userId, string password);
		void OnChangeSettings( bool rememberId);
	}
}
