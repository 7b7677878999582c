/*
 * Contract for the client service: logging in and out, registering, joining and leaving P2P
 * networks by id, listing networks, managing game entries and users, and creating networks;
 * ServiceEvent carries notifications through ServiceDelegate, which passes only the sender.
 */
using DataModelBase.Beans;
using DataModelBase.Beans.Colections;
using System.Windows.Forms;

namespace DataModelBase.Beans
{
	/// <summary>
	/// Summary description for ServiceDelegate.
	/// </summary>
    public delegate void ServiceDelegate(object sender);

    public interface ILeafService
	{
		
        int IsReady();
        void SetFocusWindow();
        void ShowShareFolderDlg(System.IntPtr hWnd, string selectShare);
		bool LogIn(string userId,string friendsId);
		bool LogInToFriend(string userId);
		void LogOut();
		void CloseClient();
        bool Register(string userId, string name, string email, string friendids);
        bool P2PConnect(string netId);
        bool P2PDisconnect(string netId);
        /// <summary>
        /// Returns the read-only network type, so callers cannot add or remove networks through
        /// that type.
        /// </summary>
        DataModelBase.Beans.Colections.ReadOnlyNetworkCollection GetNetwors();
        bool SetGame(string userId,string gamename, string description, string friendids); 
        GameInfo GetGame(string userid, string ownerid);
        bool RemoveGame(string userId);
        bool AddUser(string netid, string userid, string fname,string lname, string email);
        string CreateNetwork(string netName);
        event ServiceDelegate ServiceEvent;
	}
}
