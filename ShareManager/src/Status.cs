namespace ShareManager.p2p.Share
{
	/// <summary>
	/// State of the share manager's TCP server (ServerThread).
	/// </summary>
	public enum Status { Started, Stoped, Error };
}
