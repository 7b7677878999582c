using System;
using System.Collections;

namespace DataModelBase.Beans
{
    /// <summary>
    /// A data structure to manage common game information
    /// </summary>
    [Serializable]
    public class GameInfo
    {
        #region Member fields
            private ArrayList contacts = new ArrayList();        // Contains the ContactInfo objects of the users currently playing this game
            private string gamename = string.Empty;              // Game Name
            private string description = string.Empty;           // Game Description
            private string ip = string.Empty;                    // IP address the last user playing this game used
            private string fbNetId = string.Empty;               // FBNetId corresponding to the last IP address
            private string friendName = string.Empty;            // Friendly Name of the last user playing this game
        #endregion

        #region Constructors
            public GameInfo() { }

            /// <summary>
            /// Elements are read by position: 0 name, 1 description, 2 FBNetId; extras are ignored.
            /// A null array or {"Chess"} leaves the missing fields empty.
            /// </summary>
            public GameInfo(string[] gameinfo)
            {
                if( gameinfo != null )
                {
                    gamename = gameinfo.Length > 0 ? gameinfo[0] : string.Empty;
                    description = gameinfo.Length > 1 ? gameinfo[1] : string.Empty;
                    fbNetId = gameinfo.Length > 2 ? gameinfo[2] : string.Empty;
                }
            }

            /// <summary>
            /// Arguments are stored unchecked, so null values stay null; IP and FBNetId remain
            /// empty.
            /// </summary>
            public GameInfo(string gamename, string description, string friendName)
            {
                this.gamename = gamename;
                this.description = description;
                this.friendName = friendName;
            }
        #endregion

        #region Properties
            public string Name
            {
                get{ return gamename; }
                set{ gamename = value; }
            }

            public string Description
            {
                get{ return description; }
                set{ description = value; }
            }

            /// <summary>
            /// No setter, so the list is never replaced; callers add and remove contacts in place.
            /// </summary>
            public ArrayList Contacts
            {
                get{ return contacts; }
            }

            public string IP
            {
                get{ return ip; }
                set{ ip= value;}
            }

            /// <summary>
            /// Read-only: only the array constructor can set this value.
            /// </summary>
            public string FBNetId
            {
                get{ return fbNetId; }
            }

            public string FriendName
            {
                get { return friendName;}
                set { friendName = value;}
            }
        #endregion
    }
}
