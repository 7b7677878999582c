/*
 * Holds objects in an ArrayList and, when built with an owner that implements
 * ICollectionContainer, reports Add, Insert, Clear, RemoveAt and Remove to that owner along with
 * the property name it was given. The mutators are protected, so derived collections choose which
 * to expose and can run their own checks before calling down. Reads go through GetItem, which
 * accepts only integral index types. Without a container the collection behaves as a plain list.
 */
using System;
using System.Collections;


namespace DataModelBase.BaseCollection
{
	/// <summary>
	/// A strongly-types collection of read-only objects.
	/// </summary>
	[Serializable() ]
    public class  ReadOnlyBaseCollection : ICollection , IDisposable
    {
		#region Members

		/// <summary>
		/// A collection of elements of type Object
		/// </summary>
		protected ArrayList _Items = new ArrayList( 0);
        /// <summary>
        /// Stays null when the owner is null or not an ICollectionContainer, and a null container
        /// turns every notification off.
        /// </summary>
        private ICollectionContainer collcontainer_=null;
        /// <summary>
        /// Passed back on each callback so the container can tell which of its collections changed.
        /// </summary>
        private string propertyName_ = String.Empty;

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ReadOnlyBaseCollection class.
		/// </summary>
        public ReadOnlyBaseCollection() {}

		public ReadOnlyBaseCollection( object collcontainer,string propertyName)
		{
            if(collcontainer!=null &&  typeof(ICollectionContainer).IsInstanceOfType(collcontainer))
                collcontainer_=(ICollectionContainer)collcontainer;		
            propertyName_ = propertyName;
		}

		#endregion
		#region Methods

        protected virtual int Add( object obj)
        {
            // Notifies before appending, so the container sees the collection without the new
            // item; the return value is the ArrayList index of the appended item.
            if(collcontainer_!=null)
            {
                ElementAdded args = new ElementAdded();
                args.ChangedObject = obj;
                collcontainer_.Added(propertyName_,args);
            }
            return _Items.Add( obj);
        }
		protected virtual void AddRange( System.Collections.ICollection collection) 
		{
			// Appends straight to the list, so no Added callback is raised for these items.
			foreach(object obj in collection) _Items.Add(obj);		
		}
        protected virtual void Insert( int index, object obj)
        {
            // Captures the item now at the index, which shifts to index + 1 after insertion;
            // appending at index == Count gives null. Example: inserting X at 1 into [A, B]
            // reports OldElement B and leaves [A, X, B].
            object oldobj = index < _Items.Count ? this[index] : null;
            _Items.Insert( index, obj);
            if (collcontainer_ != null) 
            {
                ElementInserted args = new ElementInserted();
                args.ChangedObject = obj;
                args.OldElement = oldobj;
                args.Index = index;
                collcontainer_.Inserted(propertyName_,args);
            }

        }
        protected virtual void Clear() 
        {
            _Items.Clear();
            // Notifies after emptying the list and passes null instead of an ElementRemoved, so
            // Cleared handlers must accept null args.
            if (collcontainer_!=null) collcontainer_.Cleared(propertyName_,null);
        }
        protected virtual  void RemoveAt( int index) 
        {
                  // Reads the item first so the callback can report it; a negative index fails
                  // here in GetItem, before anything changes.
                  object obj =   this[index];
                  _Items.RemoveAt( index);
                 if (collcontainer_!=null) 
                  {
                      ElementRemoved args = new ElementRemoved();
                      args.ChangedObject = obj;
                      collcontainer_.Removed(propertyName_,args);
                  }
        }
        protected virtual void Remove( object obj)
        {
            _Items.Remove(obj);
                       if (collcontainer_ != null) 
                       {
                            ElementRemoved args = new ElementRemoved();
                            args.ChangedObject = obj;
                            collcontainer_.Removed(propertyName_,args);
                       }
        }
		public virtual bool Contains( object obj)
		{
			return _Items.Contains( obj);
		}

        public virtual int IndexOf(object obj) 
        {
			return _Items.IndexOf( obj);
		}

        protected virtual object GetItem(object index)
        {
            if (index == null) throw new ArgumentNullException("index");
            int myIndex;
            // Only boxed int, short, uint and ushort pass; a long, byte or string index is
            // rejected. Example: (ushort)2 becomes 2, while a uint above int.MaxValue makes
            // Convert.ToInt32 throw OverflowException.
            if (index is ushort || index is uint || index is short || index is int)
            {
                myIndex = Convert.ToInt32(index);
                if (myIndex < 0)
                    throw new ArgumentException("index can't be less than zero.");
            }
            else
                throw new ArgumentException("index has not a correct type.");

            // An index past the end still reaches ArrayList, which throws
            // ArgumentOutOfRangeException.
            return _Items[myIndex];
        }



        public object this[int index]
        {
            get { return GetItem(index); }
            // Replaces the item in place with no container notification and no type check.
            set { _Items[index] = value; }
        }



		#endregion
		#region ICollection
		public bool IsSynchronized
		{
			get { return false; }
		}
		public int Count
		{
			get { return _Items.Count;}
		}
		public void CopyTo( Array array, int index)
		{
			if ( array == null) throw new ArgumentNullException( "array");		
			// Copies into a fresh ArrayList first, then into the target, so ArrayList.CopyTo
			// raises the usual errors for a too-small array or bad index.
			ArrayList alist = new ArrayList( _Items.Count);
			alist.AddRange( _Items);
			alist.CopyTo( array, index);
		}
		public object SyncRoot
		{
			get { return _Items.SyncRoot; }
		}
		public IEnumerator GetEnumerator()
		{
			return new CollectionEnumerator( _Items.GetEnumerator());
		}
		#endregion
        #region IDisposable

        public void Dispose()
        {
            // Only empties the list; the container gets no Cleared callback from here.
            _Items.Clear();
        }

        #endregion
    }
}
