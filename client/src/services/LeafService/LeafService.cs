/*
 * Exposes the running client to other local processes through .NET remoting. Each public method is
 * an entry point that a remote caller runs on a pool thread. Most of them take one static mutex,
 * set the static busy flag and map ids through GetLeafUserId, then act only when the static Kernel
 * main form exists and is in the right display mode. Login and logout post a UI message to Kernel,
 * lock the application's RemLocker and call Check; the UI side answers through NotifyLocker, which
 * stores the static Result that LogInHelper reads back. Friend lists arrive as one
 * semicolon-separated string of id, first name and last name triples, which CreateUserList parses
 * and the helpers use to add and prune members of the first FB network.
 */
using utils.helpers;
using System;
using System.Collections;
using System.Threading;
using DataModelBase.Beans;
using DataModelBase.Beans.Colections;
using System.Runtime.Remoting.Lifetime;
using client.ui;
using client.ui.controls;
using client.ui.helpers;
using DataModelBase.BaseCollection;

namespace client.services.LeafService
{
    /// <summary>
    /// All state that matters is static, so every instance shares the same Kernel, mutex, Result
    /// and busy flag.
    /// </summary>
    public class LeafService : MarshalByRefObject, ILeafService
    {
        /// <summary>
        /// Main form that every operation acts on. It is never assigned in this class; while it is
        /// null, IsReady returns 0 and most methods do nothing or return false.
        /// </summary>
        public static MainForm Kernel = null;

        /// <summary>
        /// Unnamed, so it serializes remote calls only within this process. Every method that takes
        /// it releases it in a finally block on the same thread.
        /// </summary>
        static Mutex mtx = new Mutex();
        /// <summary>
        /// Written by NotifyLocker and cast to bool by LogInHelper after RemLocker.Check, so it
        /// must hold a bool by the time a login reply arrives.
        /// </summary>
        static object Result = null;

        private ServiceDelegate serviceEvent;

        public event ServiceDelegate ServiceEvent
        {
            // Synchronized locks the instance during add and remove, so handlers subscribed from
            // different remoting threads are not lost.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                serviceEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                serviceEvent -= value;
            }
        }

        /// <summary>
        /// True while a remote operation is running; other code reads it through IsBusy.
        /// </summary>
        static bool isBusy = false;
        #region Public Methedos
        /// <summary>
        /// Called by the UI side when a posted operation finishes. The result is stored before
        /// Notify so that the waiting thread reads the new value once it is released.
        /// </summary>
        public static void NotifyLocker(object result)
        {
            LeafService.Result = result;
            // When RemLocker is missing or nobody is waiting, Notify is skipped, but the result is
            // still stored.
            if (LeafClientApp.Locker.RemLocker != null && !LeafClientApp.Locker.RemLocker.IsEmpty)
                LeafClientApp.Locker.RemLocker.Notify();
        }

        public static bool IsBusy
        {
            get { return isBusy; }
        }

        /// <summary>
        /// Reports readiness as an int rather than a bool: 0 before Kernel is set and 1 after.
        /// </summary>
        public int IsReady()
        {
            if (Kernel == null)
                return 0;

            return 1;
        }

        /// <summary>
        /// Target of Client.Run from a second instance; it does nothing before Kernel exists.
        /// </summary>
        public void SetFocusWindow()
        {
            if (Kernel != null)
                Kernel.UpdateBInvoke(new UIEventArgs((int)Messages.InstanceAlreadyRunning));
        }

        /// <summary>
        /// Does not take the mutex, so it can run alongside the other operations; only the busy
        /// flag covers it.
        /// </summary>
        public void ShowShareFolderDlg(IntPtr hWnd, string selectShare)
        {
            // The dialog is made on the remoting thread, a pool thread, which Mono then leaves with a
            // Windows Forms synchronization context; with that context left in place, a web-service
            // call of the main window now and then did not complete until its time-out.
            SynchronizationContext context = SynchronizationContext.Current;
            isBusy = true;
            try
            {
                // The share editor gets the live network list only for a non-empty share with a
                // Kernel present; otherwise it gets an empty read-only collection.
                if (selectShare != String.Empty && Kernel != null)
                    LeafShareContainer.SCManager.FShareEditorDlg(hWnd, selectShare, Kernel.Data.Networks);
                else
                    LeafShareContainer.SCManager.FShareEditorDlg(hWnd, selectShare, new ReadOnlyNetworkCollection());
            }
            finally
            {
                // Done in finally so the saved context is put back even when the dialog throws.
                SynchronizationContext.SetSynchronizationContext(context);
                isBusy = false;
            }
        }
        #endregion

        #region Leaf Users Functions

        /// <summary>
        /// Registers only while the login screen is showing. On any exception it logs and returns
        /// the current bRet, which is false unless RegisterUser already succeeded.
        /// </summary>
        public bool Register(string userId, string name, string email, string friendids)
        {            
            bool bRet = false;
            try
            {
                isBusy = true;
                mtx.WaitOne();
                userId = ConfigurationManager.GetLeafUserId(userId);
                if (Kernel != null && Kernel.DISPLAY_MODE == DISPLAY_MODE.Login)
                {
                    // Both sides went through GetLeafUserId, so the ids compare in the same form.
                    // For friendids "42;Ann;Lee" and caller 42, name becomes "Ann;Lee"; if several
                    // entries match, the last one wins.
                    foreach (UserInfo user in CreateUserList(friendids.Split(';')))
                        if (user.UserId == userId)
                        {
                            name = string.Format("{0};{1}", user.FName, user.LName);
                        }
                    
                    ConfigurationManager.ToConsole("Registering step LeafService.Register - {0}.", userId);
                    bRet = Kernel.LoginManager.RegisterUser(userId, name, email);
                    // The settings change is reported with the registration outcome, but the
                    // registry is written only on success.
                    Kernel.LoginManager.OnChangeSettings(bRet);
                    if(bRet)
                        Kernel.LoginManager.UpdateRegistrySetting();
                }

                return bRet;
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole(e.Message);
                return bRet;
            }
            finally
            {
                mtx.ReleaseMutex();
                ConfigurationManager.ToConsole("Registering is {0}.", bRet ? "Successful" : "not Successful");
                isBusy = false;
            }
        }       

        /// <summary>
        /// Handles three cases. On the login screen it logs in. When a different user is logged in,
        /// it logs that user out first and then logs in. When the same user is already logged in,
        /// it returns true at once. After a successful login the FB network is created or reused
        /// and synced to friendsId. With Kernel null no branch runs and false is returned.
        /// </summary>
        public bool LogIn(string userId, string friendsId)
        {
            bool bRet = false;

            try
            {
                isBusy = true;
                mtx.WaitOne();
                userId = ConfigurationManager.GetLeafUserId(userId);
                if (Kernel != null && Kernel.DISPLAY_MODE == DISPLAY_MODE.Login)
                {
                    bRet = LogInHelper(userId);
                    if (bRet)
                        CreateNetworkHelper(userId, friendsId);
                }
                else if (Kernel != null && Kernel.DISPLAY_MODE != DISPLAY_MODE.Login && userId != ConfigurationManager.UserSettings.Name)
                {
                    // Switching users goes through the full logout round trip before the new login
                    // message is posted.
                    LogOutHelper();
                    bRet = LogInHelper(userId);
                    if (bRet)
                        CreateNetworkHelper(userId, friendsId);
                }
                else if (Kernel != null && Kernel.DISPLAY_MODE != DISPLAY_MODE.Login && userId == ConfigurationManager.UserSettings.Name)
                {
                    return true;
                }

                return bRet;
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole("LogIn threw exception - {0}", e.Message);
                return bRet;
            }
            finally
            {
                ConfigurationManager.ToConsole("Login is {0}.", bRet ? "Successful" : "not Successful");
                isBusy = false;
                mtx.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same three cases as LogIn, but the FB network is neither created nor synced; an
        /// exception logs only the stack trace.
        /// </summary>
        public bool LogInToFriend(string userId)
        {
            bool bRet = false;

            try
            {
                isBusy = true;
                mtx.WaitOne();
                userId = ConfigurationManager.GetLeafUserId(userId);
                if (Kernel != null && Kernel.DISPLAY_MODE == DISPLAY_MODE.Login)
                {
                    bRet = LogInHelper(userId);
                }
                else if (Kernel != null && Kernel.DISPLAY_MODE != DISPLAY_MODE.Login && userId != ConfigurationManager.UserSettings.Name)
                {
                    LogOutHelper();
                    bRet = LogInHelper(userId);
                }
                else if (Kernel != null && Kernel.DISPLAY_MODE != DISPLAY_MODE.Login && userId == ConfigurationManager.UserSettings.Name)
                {
                    return true;
                }

                return bRet;
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole(e.StackTrace);
                return bRet;
            }
            finally
            {
                mtx.ReleaseMutex();
                ConfigurationManager.ToConsole("Login is {0}.", bRet ? "Successful" : "not Successful");
                isBusy = false;
            }
        }

        /// <summary>
        /// Has no catch block, so a failure in LogOutHelper reaches the remote caller after the
        /// mutex is released.
        /// </summary>
        public void LogOut()
        {
            try
            {
                isBusy = true;
                mtx.WaitOne();
                if (Kernel != null && Kernel.DISPLAY_MODE != DISPLAY_MODE.Login)
                {
                    ConfigurationManager.ToConsole("Logout from user.");
                    LogOutHelper();
                }
            }
            finally
            {
                mtx.ReleaseMutex();
                ConfigurationManager.ToConsole("Logout is Successful.");
                isBusy = false;
            }
        }

        /// <summary>
        /// Expects the caller to hold the mutex and to have checked that Kernel is non-null, since
        /// Kernel is dereferenced directly.
        /// </summary>
        private bool LogInHelper(string userId)
        {
            UIEventArgs uiargs = new UIEventArgs((int)Messages.Loggin);
            uiargs.hash["userid"] = userId;
            uiargs.hash["password"] = DBConnection.Instance.GetPassword(userId);
            // The password stored in the database is preferred; an empty or null one falls back to
            // GetRemotePassword.
            if (uiargs.hash["password"] == string.Empty || uiargs.hash["password"] == null)
                uiargs.hash["password"] = ConfigurationManager.Constraint.GetRemotePassword(userId);

            ConfigurationManager.ToConsole("Login to user - {0}.", userId);

            // The locker is locked before UpdateInvoke posts the message, so it is already locked
            // when the UI side replies through NotifyLocker.
            LeafClientApp.Locker.RemLocker.IsLocked = true;
            Kernel.LoginManager.OnChangeSettings(true);
            Kernel.UpdateInvoke(uiargs);
            LeafClientApp.Locker.RemLocker.Check();
    
            // A null or non-bool Result makes this unboxing cast throw; LogIn and LogInToFriend
            // catch that, log it and return false.
            return (bool)Result;
        }

        /// <summary>
        /// Follows the same lock, post and Check order as LogInHelper, with a ChangeAccount message
        /// sent through UpdateBInvoke. Result is ignored.
        /// </summary>
        private void LogOutHelper()
        {   
            LeafClientApp.Locker.RemLocker.IsLocked = true;
            Kernel.UpdateBInvoke(new UIEventArgs((int)Messages.ChangeAccount));
            LeafClientApp.Locker.RemLocker.Check();
        }

        /// <summary>
        /// Connects to every network owned by the mapped user, with no network-name filter. True
        /// means the connect requests were issued while logged in, not that any connection
        /// succeeded. Exceptions are not caught here.
        /// </summary>
        public bool P2PConnect(string userId)
        {
            bool bRet = false;
            try
            {
                isBusy = true;
                mtx.WaitOne();
                userId = ConfigurationManager.GetLeafUserId(userId);
                if (Kernel != null && Kernel.DISPLAY_MODE != DISPLAY_MODE.Login)
                {
                    ConfigurationManager.ToConsole("p2p connection to owner of network {0}.", userId);
                    foreach (INetwork n in Kernel.Data.Networks)
                        if (n.NetworkOwner == userId)
                        {
                            ((MainPanel)Kernel.Data).p2pConnect(n, true, false);
                        }
                    // The fixed five-second pause happens while the mutex is held, so every other
                    // locked call waits at least this long as well.
                    Thread.Sleep(5000);
                    return bRet = true;
                }
                return bRet = false;
            }
            finally
            {
                mtx.ReleaseMutex();
                ConfigurationManager.ToConsole("p2p connection is {0}.", bRet ? "Successful" : "not Successful");
                isBusy = false;
            }
        }

        /// <summary>
        /// Disconnects only the owner's network that carries the default FB network name. It
        /// returns true whenever a user is logged in, even if no network matched.
        /// </summary>
        public bool P2PDisconnect(string userId)
        {
            try
            {
                isBusy = true;
                mtx.WaitOne();
                userId = ConfigurationManager.GetLeafUserId(userId);
                if (Kernel != null && Kernel.DISPLAY_MODE != DISPLAY_MODE.Login)
                {
                    ConfigurationManager.ToConsole("p2p disconnection from owner of network - {0}.", userId);
                    foreach (INetwork n in Kernel.Data.Networks)
                        if (n.NetworkOwner == userId && n.NetworkName == ConfigurationManager.DefaultFBNetworkName)
                        {
                            ((MainPanel)Kernel.Data).p2pConnect(n, false, false);
                        }
                    return true;
                }
                return false;
            }
            finally
            {
                mtx.ReleaseMutex();
                ConfigurationManager.ToConsole("p2p disconnection is Successful.");
                isBusy = false;
            }
        }

        /// <summary>
        /// Posts CloseWindow to the main form, and does nothing if Kernel is null.
        /// </summary>
        public void CloseClient()
        {
            try
            {
                isBusy = true;
                mtx.WaitOne();
                UIEventArgs uiargs = new UIEventArgs((int)Messages.CloseWindow);
                if (Kernel != null)
                    Kernel.UpdateBInvoke(uiargs);
            }
            finally
            {
                mtx.ReleaseMutex();
                isBusy = false;
            }
        }

        #endregion

        #region Leaf Game Functions

        /// <summary>
        /// Only the logged-in user may set their own game. Any earlier game is removed before the
        /// new name and description are stored. The FB network is then created or synced to
        /// friendids, and the first FB network gets the VPN dialog and a p2p connection if it is
        /// not already connected. With Kernel null, the resulting exception is caught and false is
        /// returned.
        /// </summary>
        public bool SetGame(string userId, string gamename, string description, string friendids)
        {
            
            try
            {
                isBusy = true;
                mtx.WaitOne();
                userId = ConfigurationManager.GetLeafUserId(userId);
                if (Kernel.DISPLAY_MODE != DISPLAY_MODE.Login && userId == ConfigurationManager.UserSettings.Name)
                {
                    GameInfo game = new GameInfo(DBConnection.Instance.GetGameInfo(userId));
                    // A non-empty Name in the stored game info means a game already exists for
                    // this user.
                    if (game.Name != string.Empty)
                        DBConnection.Instance.RemoveGame(userId);
                    DBConnection.Instance.SetGameInfo(userId, gamename, description);

                    CreateNetworkHelper(userId, friendids);

                    if (Kernel.Data.FBNetworks.Count > 0)
                    {
                        LeafShareContainer.SCManager.VPNDlg(Kernel.Data.FBNetworks[0]);
                        if (!Kernel.Data.FBNetworks[0].P2PConnected)
                            ((MainPanel) Kernel.Data).p2pConnect(Kernel.Data.FBNetworks[0], true, false);
                    }
                    
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole("SetGame throw exception - {0}.", e.Message);
                return false;
            }
            finally
            {
                mtx.ReleaseMutex();
                isBusy = false;
            }
        }

        /// <summary>
        /// Builds UserInfo objects from consecutive id, first name, last name entries, mapping each
        /// id through GetLeafUserId.
        /// </summary>
        private ArrayList CreateUserList(string[] friendsid)
        {
            ArrayList userList = new ArrayList();
            // Integer division means only complete triples are read. For "1;Ann;Lee;2;Bob" the
            // split has 5 parts and 5/3 is 1, so one user is built and the trailing pair is
            // dropped. An empty string splits into one part and yields no users.
            for (int i = 0; Convert.ToInt32(i / 3) < Convert.ToInt32(friendsid.Length / 3); )
            {
                UserInfo user = new UserInfo();
                user.UserId = ConfigurationManager.GetLeafUserId(i < friendsid.Length ? friendsid[i] : string.Empty);
                i++;
                user.FName = i < friendsid.Length ? friendsid[i] : string.Empty;
                i++;
                user.LName = i < friendsid.Length ? friendsid[i] : string.Empty;
                i++;
                userList.Add(user);
            }
            return userList;
        }

        /// <summary>
        /// For the caller's own game, with at least one FB network, it returns the stored game with
        /// this machine's IP. For another owner's game it takes the game from the share container,
        /// uses that owner's IP and sets FriendName to the caller. Contacts are "first;last;ip"
        /// strings: the caller first, then every synced contact on a virtual connection. Any other
        /// case, or an exception, yields an empty GameInfo.
        /// </summary>
        public GameInfo GetGame(string userid, string ownerid)
        {
            try
            {
                isBusy = true;

                ConfigurationManager.ToConsole("GetGame to WaitOne.");
                mtx.WaitOne();
                userid = ConfigurationManager.GetLeafUserId(userid);
                ownerid = ConfigurationManager.GetLeafUserId(ownerid);
                ConfigurationManager.ToConsole("GetGame after WaitOne.");

                string[] sGameInfo = new string[3];
                GameInfo gameinfo = new GameInfo();
                if (Kernel.DISPLAY_MODE != DISPLAY_MODE.Login && userid == ConfigurationManager.UserSettings.Name)
                {
                    if (userid == ownerid && Kernel.Data.FBNetworks.Count > 0)
                    {
                        sGameInfo = DBConnection.Instance.GetGameInfo(userid);
                        gameinfo = new GameInfo(sGameInfo);
                        gameinfo.IP = LeafClientApp.P2PManager.P2PClient.GetIp();
                        gameinfo.Contacts.Add(string.Format("{0};{1};{2}",
                           ConfigurationManager.UserSettings.FirstName,
                           ConfigurationManager.UserSettings.LastName,
                           gameinfo.IP));
                        foreach (IContact u in Kernel.Data.FBNetworks[0].SyncContacts)
                            if (u.VirtualConn.IsVirtualConn)
                                gameinfo.Contacts.Add(string.Format("{0};{1};{2}",
                                    u.FirstName,
                                    u.LastName,
                                    u.IP));
                    }
                    else if(userid != ownerid)
                    {
                        sGameInfo = LeafShareContainer.SCManager.GetGameInfo(ownerid);
                        gameinfo = new GameInfo(sGameInfo);
                        gameinfo.IP = LeafClientApp.P2PManager.P2PClient.GetIp(ownerid);
                        gameinfo.FriendName = ConfigurationManager.UserSettings.FullName;
                        gameinfo.Contacts.Add(string.Format("{0};{1};{2}",
                           ConfigurationManager.UserSettings.FirstName,
                           ConfigurationManager.UserSettings.LastName,
                           LeafClientApp.P2PManager.P2PClient.GetIp()));

                        // If the game's FBNetId is not one of the known networks, only the caller
                        // is listed as a contact.
                        if (Kernel.Data.Networks.GetObjectById(gameinfo.FBNetId) != null)
                            foreach (IContact u in Kernel.Data.Networks.GetObjectById(gameinfo.FBNetId).SyncContacts)
                                if (u.VirtualConn.IsVirtualConn)
                                    gameinfo.Contacts.Add(string.Format("{0};{1};{2}",
                                        u.FirstName,
                                        u.LastName,
                                        u.IP));
                    }
                }
                return gameinfo;
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole("GetGame throw exception - {0}.", e.Message);
                return new GameInfo();
            }
            finally
            {
                ConfigurationManager.ToConsole("GetGame finally.");
                mtx.ReleaseMutex();
                isBusy = false;
            }
        }

        /// <summary>
        /// Drops the p2p link to the caller's own default FB network before deleting the stored
        /// game. It has no catch, so failures reach the remote caller.
        /// </summary>
        public bool RemoveGame(string userId)
        {
            try
            {
                isBusy = true;
                mtx.WaitOne();
                userId = ConfigurationManager.GetLeafUserId(userId);
                if (Kernel.DISPLAY_MODE != DISPLAY_MODE.Login && userId == ConfigurationManager.UserSettings.Name)
                {
                    foreach (INetwork n in Kernel.Data.Networks)
                        if (n.NetworkOwner == userId && n.NetworkName == ConfigurationManager.DefaultFBNetworkName)
                        {
                            ((MainPanel)Kernel.Data).p2pConnect(n, false, false);
                        }
                    DBConnection.Instance.RemoveGame(userId);
                    return true;
                }
                return false;
            }
            finally
            {
                mtx.ReleaseMutex();
                isBusy = false;
            }

        }

        #endregion

        #region NetworkFunctions

        /// <summary>
        /// The mutex is taken before the try, so the finally block releases it only after it has
        /// been acquired. The member is added through UserManager, and its result is cast to bool.
        /// </summary>
        public bool AddUser(string ownerid, string userid, string fname, string lname, string email)
        {
            mtx.WaitOne();
            try
            {
                userid = ConfigurationManager.GetLeafUserId(userid);
                if (Kernel.DISPLAY_MODE != DISPLAY_MODE.Login)
                {
                    UserInfo user = new UserInfo(userid, fname, lname);
                    return (bool)new UserManager().AddMember(user);
                }
                return false;
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole("AddUser method exception {0}", e.Message);
                return false;
            }
            finally
            {
                mtx.ReleaseMutex();
                isBusy = false;
            }
        }

        /// <summary>
        /// Returns the live FB network collection without taking the mutex. Before Kernel exists it
        /// returns an empty collection.
        /// </summary>
        public ReadOnlyNetworkCollection GetNetwors()
        {
            try
            {
                isBusy = true;
                if (Kernel != null)
                    return Kernel.Data.FBNetworks;
                else
                    return new ReadOnlyNetworkCollection();
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole(e.StackTrace);
                return new ReadOnlyNetworkCollection();
            }
            finally
            {
                isBusy = false;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Creates a network named netName through UserManager while a user is logged in and
        /// returns its id. On the login screen or after an exception it returns an empty string.
        /// </summary>
        public string CreateNetwork(string netName)
        {
            mtx.WaitOne();
            try
            {
                if (Kernel.DISPLAY_MODE != DISPLAY_MODE.Login)
                {
                    return CreateNetworkHelper(netName);
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                ConfigurationManager.ToConsole("CreateNetwork method exception {0}", e.Message);
                return string.Empty;
            }
            finally
            {
                mtx.ReleaseMutex();
                isBusy = false;
            }
        }

        private string CreateNetworkHelper(string netName)
        {
            return (string)new UserManager().CreateNetwork(netName);
        }

        /// <summary>
        /// Adds each parsed friend who is not yet among the first FB network's synced contacts. It
        /// indexes FBNetworks[0], so at least one FB network must exist.
        /// </summary>
        private void AddUserHelper(string userId, string friendids)
        {
            ConfigurationManager.ToConsole("List of users from flash - {0}", friendids);
            foreach (UserInfo user in CreateUserList(friendids.Split(';')))
            {
                if (Kernel.Data.FBNetworks[0].SyncContacts.GetObjectById(user.UserId) == null)
                {
                    new UserManager().AddMember(user);
                }
            }
        }

        /// <summary>
        /// Removes every synced contact of the first FB network whose id is missing from friendids.
        /// For contacts 1, 2 and 3 and friendids "1;A;B;3;C;D", only 2 is removed.
        /// </summary>
        private void RemoveUserHelper(string friendids)
        {

            ArrayList users = CreateUserList(friendids.Split(';'));
            ArrayList removearray = new ArrayList();
            foreach (IContact c in Kernel.Data.FBNetworks[0].SyncContacts)
            {
                bool bFind = false;
                foreach (UserInfo u in users)
                {
                    if (u.UserId == c.UserID)
                    {
                        bFind = true;
                    }
                }
                if(!bFind)
                    removearray.Add(c);
            }

            // Removals are collected first and applied in this second loop, so the contact
            // collection is not changed while it is being enumerated.
            foreach (IContact c in removearray)
            {
                new UserManager().RemoveMember(new UserInfo(c.UserID, c.FirstName, c.LastName));
            }
        }

        /// <summary>
        /// Makes sure the default FB network exists. If creating it returns an empty id, the id of
        /// the existing first FB network is used instead. The share container is initialised with
        /// that id, and then the members are synced so the network matches friendids.
        /// </summary>
        private string CreateNetworkHelper(string userId, string friendids)
        {
            string fbid = CreateNetworkHelper(ConfigurationManager.DefaultFBNetworkName);
            if(fbid == string.Empty && Kernel.Data.FBNetworks.Count > 0)
                fbid = Kernel.Data.FBNetworks[0].NetID;

            LeafShareContainer.SCManager.InitilizeFBNetwork(fbid != string.Empty ? fbid : string.Empty);

            AddUserHelper(userId, friendids);
            RemoveUserHelper(friendids);
            return fbid;
        }
        #endregion
    
    }
}
