/*
 * Writable share collection that identifies a share by Alias and NetId together rather than by
 * object identity. Add and Insert first demand an IShare, then, when duplicates are off, skip a
 * share matching one already stored. Remove finds the stored match the same way and deletes it
 * through RemoveAt, so the Removed callback carries the stored object.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DataModelBase.Beans;

namespace DataModelBase.Beans.Colections
{
    /// <summary>
    /// Summary description for ShareCollection.
    /// </summary>
   [Serializable()]
    public class ShareCollection:DataModelBase.BaseCollection.BaseCollection
    {
        #region Members	

        private bool _AllowDuplicates;
        private object owner_ = null;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ShareCollection class.
        /// </summary>
        public ShareCollection() { _AllowDuplicates = true; }
        public ShareCollection(bool isAllowDuplicates) { _AllowDuplicates = isAllowDuplicates; }

        public ShareCollection(bool isAllowDuplicates, object owner, string propertyName) : base(owner, propertyName) { owner_ = owner; _AllowDuplicates = isAllowDuplicates; }
        /// <summary>
        /// Unlike the constructor above, this one casts the owner, so a non-null owner that does
        /// not implement ICollectionContainer throws InvalidCastException here instead of being
        /// ignored.
        /// </summary>
        public ShareCollection(object owner, string  propertyName) : base((DataModelBase.BaseCollection.ICollectionContainer)owner, propertyName) { owner_ = owner; _AllowDuplicates = true; }
        #endregion

        #region Methods		

        public void Add(object obj)
        {
            // The type test must come before the duplicate test, because IndexOf casts to IShare
            // and would throw InvalidCastException for other objects.
            if (!typeof(IShare).IsInstanceOfType(obj)) throw new ArgumentException("The argument is not implementing IShare type");
            if (!_AllowDuplicates && IndexOf(obj) != -1) return;
            base.Add(obj);
        }
        public override void AddRange(System.Collections.ICollection collection)
        {
            IEnumerator e = collection.GetEnumerator();
            while (e.MoveNext()) Add(e.Current);
        }
        public void AddRange(object[] obj)
        {
            for (int i = 0; i < obj.Length; i++) Add(obj[i]);
        }
        public override void Insert(int index, object obj)
        {
            if (!typeof(IShare).IsInstanceOfType(obj)) throw new ArgumentException("The argument is not implementing IShare type");
            if (!_AllowDuplicates && IndexOf(obj) != -1) return;
            base.Insert(index, obj);
        }

        public override void Clear() { base.Clear(); }
        public override void RemoveAt(int index) { base.RemoveAt(index); }
        /// <summary>
        /// Example: removing a new IShare with Alias Docs and NetId n1 deletes the stored share
        /// with those values even though it is a different object; with no match nothing happens
        /// and no callback fires.
        /// </summary>
        public override void Remove(object obj) { int index = IndexOf(obj); if (index != -1) base.RemoveAt(index); }
        private int IndexOf(string name, string netId)
        {
            int index = 0;
            foreach (IShare share in this)
            {
                if (share.NetId == netId && share.Alias == name)
                    return index;
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Matches Alias alone, so a share with that alias in any network counts.
        /// </summary>
        public bool Contains(string name)
        {
            foreach (IShare share in this)
                if (share.Alias == name)
                    return true;
            return false;

        }
        public override int IndexOf(object obj)
        {
            // A null or non-IShare argument throws here; this override also sets what Remove and
            // the duplicate checks treat as equal, unlike the inherited Contains(object), which
            // still uses Equals.
            string name = ((IShare)obj).Alias;
            string netId = ((IShare)obj).NetId;
            return IndexOf(name, netId);
        }
        #endregion


        #region Indexers

        public IShare this[object index]
        {
            get { return this.GetItem(index) as IShare; }
        }

        #endregion
    }
}
