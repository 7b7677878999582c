/*
 * Keeps login details loaded from the database and registry, shows the login and registration
 * forms, and writes the chosen settings back. LoadRegistrySettings must run before IsLogIn,
 * because the form receives the user map and flags read there. The forms report the user's choices
 * through the OnChangeSettings overloads. UpdateRegistrySetting then saves those choices to the
 * database and registry.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using utils.helpers;
namespace client.ui
{
    /// <summary>
    /// 1. 레지스트리로부터의 설정치 검색
    /// 2. 사용자 등록폼 확인
    /// 3. 사용자 등록폼 출력
    /// 4. 로그인 폼 출력
    /// 5. 레지스트리 설정 저장
    /// 
    /// </summary>
    public class LoginManager : IDisposable, client.ui.ILoginManager
    {
        private Hashtable userMap = new Hashtable();
        private string lastUser = string.Empty;
        private string password = string.Empty;
        private bool autoLogin = false;
        private bool rememberID = false;
		
		public LoginManager()
		{
		}
		
		public void LoadRegistrySettings()
		{
			userMap = DBConnection.Instance.GetUsers();
			lastUser = LeafRegistryHelper.LastUser;
			// A non-empty saved last user is taken to mean the ID was remembered.
			if(lastUser != string.Empty)
				rememberID = true;

			// Becomes null when the last user has no stored entry, which keeps AutoLogin false.
			password = (string) userMap[LeafRegistryHelper.LastUser];

			autoLogin = LeafRegistryHelper.AutoLogin;
		}

		public bool IsLogIn(Form owner)
		{
			if(LoginForm.Show(owner, this, userMap, lastUser, autoLogin, rememberID)
				== DialogResult.OK)
				return true;
			else
				return false;
		}

		public void UpdateRegistrySetting()
		{
			// Remembering stores the password both in the database and in the in-memory map, so
			// the two stay in step.
			if(rememberID)
			{
				DBConnection.Instance.SetUser(lastUser, password);
				userMap[lastUser] = password;
				LeafRegistryHelper.LastUser = lastUser;
			}
			else
			{
				// This also runs when lastUser is empty, so the database and map are asked to
				// remove an empty ID.
				DBConnection.Instance.RemoveUser(lastUser);
				userMap.Remove(lastUser);

				LeafRegistryHelper.LastUser = string.Empty;
			}

			LeafRegistryHelper.AutoLogin = autoLogin;
		}

		public bool IsEnterNewUser(Form owner)
		{
			if(RegistrationForm.Show(owner, this)
				== DialogResult.OK)
				return true;
			else
				return false;
		}
		public bool RegisterUser(string userId, string name, string email)
		{
			// Known IDs count as registered without showing the registration form.
			if(userMap.ContainsKey(userId))
			{
				return true;
			}
			else
				return RegistrationForm.Run(this, userId, name, email);
		}

		#region ILoginManager 멤버

		public string UserId
		{
			get
			{
				return lastUser;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
		}

		public bool AutoLogin
		{
			get
			{
				// All three must hold: for example, lastUser "a", password "x" and autoLogin true
				// give true, while a null password from a missing map entry gives false.
				return lastUser != string.Empty && !StringUtils.IsEmpty(password)
					&& autoLogin == true;
			}
		}

		#endregion

		#region IDisposable 멤버

		/// <summary>
		/// Only clears the map; the other fields keep their values.
		/// </summary>
		public void Dispose()
		{
			userMap.Clear();
		}

		#endregion

		#region ILoginManager 멤버


		public void OnChangeSettings(bool rememberId)
		{
			this.rememberID = rememberId;
		}

		public void OnChangeSettings(string userId, string password)
		{
			this.lastUser = userId;
			this.password = password;
		}

		public void OnChangeSettings(string userId, string password, bool autologin,
			bool rememberId)
		{
			this.lastUser = userId;
			this.password = password;
			this.autoLogin = autologin;
			this.rememberID = rememberId;
		}

		#endregion
	}
}
