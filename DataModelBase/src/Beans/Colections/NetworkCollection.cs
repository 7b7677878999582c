/*
 * Writable network collection built on ReadOnlyNetworkCollection: Add and Insert reject anything
 * that is not an INetwork with ArgumentException, and when duplicates are off they return without
 * change for an object already in the list by Equals. Clear, RemoveAt and Remove are only
 * re-exposed publicly, and the base class sends the owner's ICollectionContainer its callbacks.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DataModelBase.Beans;
using DataModelBase.BaseCollection;


namespace DataModelBase.Beans.Colections
{
    /// <summary>
    /// A strongly-typed collection of Network objects.
    /// </summary>
    [Serializable()]
    public class NetworkCollection : ReadOnlyNetworkCollection
    {
        private bool _AllowDuplicates;
        private object owner_ = null;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the NetworkCollection class.
        /// </summary>
        public NetworkCollection() { _AllowDuplicates = true; }
        /// <summary>
        /// Takes no owner, so the base keeps no container and raises no callbacks; duplicates
        /// follow the flag.
        /// </summary>
        public NetworkCollection(bool isAllowDuplicates) { _AllowDuplicates = isAllowDuplicates; }

        /// <summary>
        /// The owner reaches the base constructor, which keeps it as the container only if it
        /// implements ICollectionContainer; duplicates are allowed.
        /// </summary>
        public NetworkCollection(object owner, string propertyName)
            : base(owner, propertyName) { owner_ = owner; _AllowDuplicates = true; }
        public NetworkCollection(bool isAllowDuplicates, object owner, string propertyName)
            : base(owner, propertyName) { owner_ = owner; _AllowDuplicates = isAllowDuplicates; }


        #endregion

        #region Methods

        public void Add(object obj)
        {
            // Checking duplicates first means a repeat of an object already stored returns
            // silently, with no Added callback.
            if (!_AllowDuplicates && _Items.IndexOf(obj) != -1) return;
            if (!typeof(INetwork).IsInstanceOfType(obj)) throw new ArgumentException("The argument is not implementing Network type");
            base.Add(obj);
        }
        new public void AddRange(System.Collections.ICollection collection)
        {
            IEnumerator e = collection.GetEnumerator();
            while (e.MoveNext()) Add(e.Current);
        }
        public void AddRange(object[] obj)
        {
            // Each array element goes through Add in order; a null array throws
            // NullReferenceException on Length.
            for (int i = 0; i < obj.Length; i++) Add(obj[i]);
        }
        public void Insert(int index, object obj)
        {
            // Insert follows the same rules as Add, so a skipped duplicate raises no Inserted
            // callback.
            if (!_AllowDuplicates && _Items.IndexOf(obj) != -1) return;
            if (!typeof(INetwork).IsInstanceOfType(obj)) throw new ArgumentException("The argument is not implementing Network type");
            base.Insert(index, obj);
        }

        new public void Clear() { base.Clear(); }
        new public void RemoveAt(int index) { base.RemoveAt(index); }
        new public void Remove(object obj) { base.Remove(obj); }
        #endregion


        #region Indexers

        /// <summary>
        /// GetItem accepts only boxed int, short, uint and ushort indexes, and a stored item that
        /// is not an INetwork comes back null.
        /// </summary>
        public new INetwork this[object index]
        {
            get { return this.GetItem(index) as INetwork; }
        }

        #endregion

    } //end of class NetworkCollection
}
