namespace DataModelBase.Beans
{
	/// <summary>
	/// Share kinds by the number stored in Share.Type and in the shares/list folder names.
	/// </summary>
	public abstract class ShareTypes
	{
		public const int NONE = 0;
		public const int SharedFolder = 1;
		public const int XBOX = 2;
		public const int WINDOWS_MEDIA = 3;
	}

	/// <summary>
	/// Share kinds served by a p2p plug-in rather than by a shared folder.
	/// </summary>
	public enum TypeOfShareList { SHARE_FILE = ShareTypes.SharedFolder, SHARE_PLUGIN = ShareTypes.XBOX };

	/// <summary>
	/// IContact.Status values.
	/// </summary>
	public enum NETSTATUS { OFFLINE = 0, ONLINE = 1 };

	/// <summary>
	/// IContact.InviteStatus values: the member has accepted, or is only invited.
	/// </summary>
	public enum CONTSTATUS { ACCEPT = 0, INVITE = 1 };
}
