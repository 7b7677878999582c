namespace DataModelBase.Beans
{
	/// <summary>
	/// Share kinds by the number stored in Share.Type and in the shares/list folder names.
	/// </summary>
	public abstract class ShareTypes
	{
		public const int NONE = 0;
		public const int AUDIO_VIDEO = 1;
		public const int SharedFolder = AUDIO_VIDEO;
		public const int XBOX = 2;
		public const int WINDOWS_MEDIA = 3;
	}

	/// <summary>
	/// Share kinds served by a p2p plug-in rather than by a shared folder.
	/// </summary>
	public enum TypeOfShareList { SHARE_FILE = ShareTypes.AUDIO_VIDEO, SHARE_PLUGIN = ShareTypes.XBOX };

	/// <summary>
	/// IContact.Status values.
	/// </summary>
	public enum ContactStatuses { OFFLINE = 0, ONLINE = 1 };
	public enum NETSTATUS { OFFLINE = 0, ONLINE = 1 };

	/// <summary>
	/// IContact.InviteStatus values: the member has accepted, or is only invited.
	/// </summary>
	public enum InviteStatuses { ACCEPT = 0, INVITED = 1 };
	public enum CONTSTATUS { ACCEPT = 0, INVITE = 1 };

	/// <summary>
	/// The same values as int constants, for comparing with IContact members directly.
	/// </summary>
	public abstract class ContactStatus
	{
		public const int Offline = (int)ContactStatuses.OFFLINE;
		public const int Online = (int)ContactStatuses.ONLINE;
	}

	public abstract class InviteStatus
	{
		public const int Accept = (int)InviteStatuses.ACCEPT;
		public const int Invited = (int)InviteStatuses.INVITED;
	}
}
