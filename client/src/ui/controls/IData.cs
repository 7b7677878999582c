/*
 * Read-only access to the known networks and a separate FB network collection, with lookups of
 * members by user ID and of networks by ID.
 */
using DataModelBase.Beans;
using DataModelBase.Beans.Colections;

namespace client.ui.controls
{
    public interface IData
    {
        ReadOnlyNetworkCollection Networks { get; }
        ReadOnlyNetworkCollection FBNetworks { get; }
        IContact LookUpMemberForNetwork(string userID, string netID);
        IContact LookUpMember(string userID);
        IContact LookUpMember(string userID, int status, out string netId);
        INetwork LookUpNetwork(string netID);
    }
}
