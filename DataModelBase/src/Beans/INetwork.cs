/*
 * Describes one network: id, name, owner, P2P and auto-connect flags, its contacts both as a
 * Windows Forms tree and as a read-only contact collection, and its share types, with XML
 * round-tripping through ToXml and FromXml.
 */
using DataModelBase.Beans.Colections;
using System.Collections;
using System.Windows.Forms;

namespace DataModelBase.Beans
{
	/// <summary>
	/// Summary description for INetwork.
	/// </summary>
	public interface INetwork
	{
        bool IsRanAutoConn
        {
            get; set;
        }
		string  NetID{
			get; set;
		}
        string NetworkName
        {
            get; set;
        }
        string FullNetworkName
        {
            get;
        }
        string NetworkOwner
        {
            get; set;           
        }
        bool P2PConnected
        {
            get; set;
        }
        TreeNodeCollection Contacts
        {
            get;
        }
        ReadOnlyContactCollection SyncContacts
        {
            get;
        }
        ArrayList ShareTypes
        {
            get;
        }
        bool AutoConnect
        {
            get; set;
        }
        /// <summary>
        /// Takes the tree nodes to update alongside the user id and new status.
        /// </summary>
        void ChangeStatus(string userId, int status, TreeNode[] nodes);
        void ChangeConnectionStatus(string userId, P2PCONN_STATUS connStatus, string ip);
        string ToXml();
        void FromXml(string xmlText);
    

   }
}
