namespace client.ui
{
	/// <summary>
	/// Default search type in LookUpPanel.
	/// </summary>	
	public enum LookUpType
	{
		/// <summary>
		/// Values are explicit (0 to 3), so keep them if they are stored or compared as numbers.
		/// </summary>
		FLName		= 0,
		UserId		= 1,
		Email		= 2,
        Error       = 3
	}
}
