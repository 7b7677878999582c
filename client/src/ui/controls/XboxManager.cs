using DataModelBase.Beans;
using DataModelBase.Beans.Colections;
using DataModelBase.BaseCollection;
using LeafShareContainer;
using utils.helpers;

namespace client.ui.controls
{
	/// <summary>
	/// Управляет процессом регисторования шар в Xbox дескрипторе
	/// </summary>
	public class XboxManager
	{
		/// <summary>
		/// Сеть которая обрабатывается
		/// </summary>
		private INetwork network = null;

		/// <summary>
		/// Конструктор
		/// </summary>
		public XboxManager()
		{
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public XboxManager(INetwork network)
		{
			// Every member except GetLocalShares dereferences network, so an instance made with
			// the parameterless constructor throws on any call.
			this.network = network;
		}

		/// <summary>
		/// Обработка шар для создателя сети
		/// </summary>
		public void EnableXboxShareForCreater(bool enable)
		{
			foreach (IShare share in GetRemoteShares())
			{
				// Always passes indirection as false for the owner, unlike
				// EnableXboxShareForMember, where the caller chooses.
				LeafShareContainer.SCManager.SetXBoxRule(network.NetworkOwner, network.NetID, enable, false, share);
			}
		}

		/// <summary>
		/// Обработка шар для пользователя сети
		/// </summary>
		public void EnableXboxShareForMember(string userId, bool enable, bool indirection)
		{
			foreach (IShare share in GetRemoteShares())
			{
				LeafShareContainer.SCManager.SetXBoxRule(userId, network.NetID, enable, indirection, share);
			}
		}

		/// <summary>
		/// Обработка шар для всех пользователей сети
		/// </summary>
		public void EnableXboxShareForMembers(bool enable)
		{
			foreach (IShare share in GetRemoteShares())
			{
				foreach (System.Collections.DictionaryEntry item in share.ExtContacts)
				{
                    // A null value marks a contact without an active entry; the local user is
                    // skipped so no rule is set against ourselves.
                    if (item.Value != null && (string)item.Key != ConfigurationManager.UserSettings.Name)
					{
						SCManager.SetXBoxRule((string)item.Key, network.NetID, enable, false, share);
					}
				}
			}
		}

		/// <summary>
		/// Отключить фильтрацию для всех пользователей
		/// в remote shares сети
		/// </summary>
		public void DisableXboxShareForMembers()
		{
			// The user list comes from SCManager, not from the shares, so users no longer in any
			// share are reset too; a null share is passed because the rule is cleared per network.
			foreach (string userId in LeafShareContainer.SCManager.GetUserList(network.NetID))
			{
				LeafShareContainer.SCManager.SetXBoxRule(userId, network.NetID, false, true, null);
			}
		}

		/// <summary>
		/// Верифицирует закрытые сети и на наличие изменений
		/// в списке контактов
		/// </summary>
		public void VerifyListUser()
		{
			// Without a share nobody is reset.
			ShareCollection shares = GetRemoteShares();
			if (shares.Count == 0) return;

			// The owner is skipped so his rule survives while members missing from every share are
			// reset.
			foreach (string userId in LeafShareContainer.SCManager.GetUserList(network.NetID))
			{
				if (userId == network.NetworkOwner) continue;
				bool exist = false;

				foreach (IShare share in shares)
				{
					foreach (string key in share.Contacts)
					{
						if (userId == key)
						{
							exist = true;
						}
					}
				}

				// если пользователь в списке не существует то отключаем 
				// фильтрацию для него если она была активирована
				if (!exist)
				{
					LeafShareContainer.SCManager.SetXBoxRule(userId, network.NetID, false, true, null);
				}
			}
		}

		/// <summary>
		/// Возвращает список remote шар для сети
		/// </summary>
		public ShareCollection GetRemoteShares()
		{
			ShareCollection shares = new ShareCollection();

			foreach (DataModelBase.Beans.IShare share in LeafShareContainer.SCManager.GetRemoteShares(this.network.NetworkOwner, this.network.NetID))
			{
				// Only Xbox shares are kept; the caller sees an empty collection when the owner
				// has none.
				if (share.ShareType == (int)TypeOfShare.Game)
				{
					shares.Add(share);
				}
			}

            // Placeholder {0} is the count, {1} the network id and {2} the owner, matching the
            // array order.
            ConfigurationManager.ToConsole("+++++++++GetRemoteShare({1}, {2}) for type 2 returned following count shares {0}", 
                new string[]{shares.Count.ToString(), this.network.NetID, this.network.NetworkOwner});

			return shares;
		}

		/// <summary>
		/// Возвращает список локальных шар для сети
		/// </summary>
		public ShareCollection GetLocalShares()
		{
			return LeafShareContainer.SCManager.GetLocalShare(this.network.NetID, (int)TypeOfShare.Game);
		}

		/// <summary>
		/// Проверяет между всеми пользователями наличие p2p коннекта
		/// если есть то true иначе false
		/// </summary>
		public bool VrfyConnectBetweenUsers()
		{
			foreach (IShare share in GetRemoteShares())
			{
				foreach (System.Collections.DictionaryEntry item in share.ExtContacts)
				{
					foreach (IContact contact in this.network.Contacts)
					{
						// A single contact with an active entry and a direct, non-virtual
						// connection makes the whole check false.
						if ((string)item.Key == contact.UserID && item.Value != null && !contact.VirtualConn.IsVirtualConn)
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Уведомляет всех других пользователей xbox шар о том 
		/// какие пользователи были подключены к другим d-серверам
		/// </summary>
		/// <param name="userId">пользователь с которым был p2p коннект</param>
		public void OnNotifyAllXboxMembers(string userId, bool isConn)
		{
			foreach (IShare share in GetLocalShares())
			{
				foreach (System.Collections.DictionaryEntry item in share.ExtContacts)
				{
					foreach (IContact contact in this.network.Contacts)
					{
						// The user the notice is about is excluded so he is not told about
						// himself; only contacts with a non-null entry are notified.
						if ((string)item.Key != userId && item.Value != null && contact.UserID == (string)item.Key)
						{
                            LeafShareContainer.SCManager.NotifyFromXbox(contact.IP, this.network.NetID, userId, isConn);

                            ConfigurationManager.ToConsole("++++++++Notify other user: {0}+++++++", new string[]{contact.UserID});
						}
					}
				}
			}
		}

		/// <summary>
		/// Когда пользователь отключается от сети удаляет userId из 
		/// контактов и уведомляет всех пользователей xbox шар
		/// что userId больше недоступен для группы
		/// </summary>
		public void Notifyp2pDosconnected(string userId)
		{
            // Only the network owner keeps local Xbox shares to update, so on other machines this
            // does nothing.
            if (this.network.NetworkOwner == ConfigurationManager.UserSettings.Name)
			{
				foreach (IShare share in GetLocalShares())
				{
					// The key is kept with a null value, which the loops above treat as inactive,
					// rather than removed.
					share.ExtContacts[userId] = null;
				}

				this.OnNotifyAllXboxMembers(userId, false);
			}
		}

		/// <summary>
		/// Сбрасывает настройки для локальных xbox shares
		/// </summary>
		public void ResetLocalShareSettings()
		{
            if (this.network.NetworkOwner == ConfigurationManager.UserSettings.Name)
			{
				foreach (IShare share in GetLocalShares())
				{
					// Contacts are copied first because ExtContacts is written inside the loop.
					foreach (string contactId in new System.Collections.ArrayList(share.Contacts))
					{
						share.ExtContacts[contactId] = null;
					}
				}
			}
		}

		/// <summary>
		/// Сбрасывает настройки для remote xbox shares
		/// </summary>
		public void ResetRemoteShareSettings(string userId)
		{
            // Runs only on a member's machine and only when the user who left is the owner,
            // because the owner's departure invalidates every remote Xbox share.
            if (this.network.NetworkOwner != ConfigurationManager.UserSettings.Name && userId == this.network.NetworkOwner)
			{
				foreach (IShare share in GetRemoteShares())
				{
					share.ExtContacts.Clear();
				}
			}
		}
	}
}
