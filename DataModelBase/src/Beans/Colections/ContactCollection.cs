/*
 * Makes the contact collection writable: Add and Insert accept only IContact objects and, when
 * duplicates are disallowed, return silently for an object already present by Equals. Clear,
 * RemoveAt and Remove are just made public, and ReadOnlyBaseCollection sends any
 * ICollectionContainer owner its callbacks. AddRange feeds each element through Add, so the checks
 * apply per item.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DataModelBase.Beans;
using DataModelBase.BaseCollection;


namespace DataModelBase.Beans.Colections
{
	/// <summary>
	/// A strongly-typed collection of Contact objects.
	/// </summary>
	[Serializable()]
    public class ContactCollection : ReadOnlyContactCollection
	{
        private bool _AllowDuplicates;
        private object owner_ = null;
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ContactCollection class.
		/// </summary>
        public ContactCollection() { _AllowDuplicates = true; }
        /// <summary>
        /// No owner is passed down, so this instance raises no container callbacks.
        /// </summary>
        public ContactCollection(bool isAllowDuplicates) { _AllowDuplicates = isAllowDuplicates; }

        public ContactCollection(object owner, string propertyName)
            : base(owner, propertyName) { owner_ = owner; _AllowDuplicates = true; }
        public ContactCollection(bool isAllowDuplicates, object owner, string propertyName)
            : base(owner, propertyName) { owner_ = owner; _AllowDuplicates = isAllowDuplicates; }

		
		#endregion

		#region Methods

		public void Add( object  obj)
		{
            // The duplicate test runs before the type test, so an object already stored returns
            // quietly without being type-checked or reported.
            if (!_AllowDuplicates && _Items.IndexOf(obj)!=-1) return;
            if (!typeof(IContact).IsInstanceOfType(obj))	throw new ArgumentException("The argument is not implementing Contact type");            
            base.Add(obj);
        }
		new public void AddRange(System.Collections.ICollection collection) 
		{
			// The first non-IContact element throws ArgumentException, leaving the elements before
			// it added.
			IEnumerator e = collection.GetEnumerator();
			while( e.MoveNext()) Add( e.Current);			
		}	
		public void AddRange(object[] obj) 
		{
			for( int i=0;i<obj.Length;i++) Add( obj[i]);			
		}
		public void Insert( int index, object obj)
        {
            if (!_AllowDuplicates && _Items.IndexOf(obj) != -1) return;
            if (!typeof(IContact).IsInstanceOfType(obj)) throw new ArgumentException("The argument is not implementing Contact type");
            base.Insert( index, obj);
		}
                
		new public void Clear() { base.Clear();}
        new public void RemoveAt(int index) { base.RemoveAt(index); }
        new public void Remove(object obj) { base.Remove(obj); }
        #endregion


        #region Indexers

        /// <summary>
        /// Non-integral index types throw in GetItem; an element that is not an IContact reads as
        /// null.
        /// </summary>
        public new IContact this[object index]
        {
            get { return this.GetItem(index) as IContact; }
        }

        #endregion
       
    } //end of class ContactCollection
}
