namespace DataModelBase.Beans
{
	/// <summary>
	/// Share kinds by the number stored in Share.Type and in the shares/list folder names.
	/// </summary>
	public enum ShareTypes { NONE = 0, AUDIO_VIDEO = 1, SharedFolder = AUDIO_VIDEO, XBOX = 2, WINDOWS_MEDIA = 3 };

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
