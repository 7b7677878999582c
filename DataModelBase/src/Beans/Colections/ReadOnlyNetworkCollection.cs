using System;
using System.Windows.Forms;
using DataModelBase.Beans;
using DataModelBase.BaseCollection;


namespace DataModelBase.Beans.Colections
{
    /// <summary>
    /// A strongly-typed collection of ReadOnly Network objects.
    /// </summary>
    [Serializable()]
    public class ReadOnlyNetworkCollection : ReadOnlyBaseCollection
    {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ReadOnlyNetworkCollection class.
        /// </summary>
        public ReadOnlyNetworkCollection() { }
        /// <summary>
        /// The flag is ignored and no container is attached.
        /// </summary>
        public ReadOnlyNetworkCollection(bool isAllowDuplicates) { }
        public ReadOnlyNetworkCollection(object owner, string propertyName) : base(owner, propertyName) { }
        public ReadOnlyNetworkCollection(bool isAllowDuplicates, object owner, string propertyName) : base(owner, propertyName) { }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the index of the network with the given id, or -1
        /// </summary>
        /// <param name="netId">The network id to locate in the collection</param>
        public int IndexOf(string netId)
        {
            // Matching is by exact NetID, and only the first match is reported.
            int index = 0;
            foreach (INetwork network in this)
            {
                if (network.NetID == netId)
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Returns null when no network has the id.
        /// </summary>
        public INetwork GetObjectById(string netId)
        {
            foreach (INetwork network in this)
                if (network.NetID ==netId)
                    return network;
            return null;
        }




        #endregion

        #region Indexers

        /// <summary>
        /// Returns null when the stored element is not an INetwork.
        /// </summary>
        public INetwork this[object index]
        {
            get { return this.GetItem(index) as INetwork; }
        }

        #endregion
    } //end of class ReadOnlyNetworkCollection
}
