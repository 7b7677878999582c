using System;
using System.Windows.Forms;
using DataModelBase.Beans;
using DataModelBase.BaseCollection;


namespace DataModelBase.Beans.Colections
{
	/// <summary>
	/// A strongly-typed collection of ReadOnly Contact objects.
	/// </summary>
	[Serializable()]
	public class ReadOnlyContactCollection : ReadOnlyBaseCollection
	{
		
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ReadOnlyContactCollection class.
		/// </summary>
		public ReadOnlyContactCollection() {}
        /// <summary>
        /// The flag is ignored and no container is attached.
        /// </summary>
        public ReadOnlyContactCollection(bool isAllowDuplicates) { }
		public ReadOnlyContactCollection(object owner,string propertyName):base(owner,propertyName) {}
        public ReadOnlyContactCollection(bool isAllowDuplicates, object owner, string propertyName) : base(owner, propertyName) { }
		#endregion

		#region Methods

        /// <summary>
        /// Returns the index of the contact with the given user id, or -1
        /// </summary>
        /// <param name="username">The user id to locate in the collection</param>
        public int IndexOf(string username)
        {
            // Matching is by exact, case-sensitive UserID, and the first match wins, so duplicates
            // after it are never found.
            int index = 0;
            foreach (IContact contact in this)
            {
                if (contact.UserID == username)
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Returns null when no contact has the id; a non-IContact element makes the foreach cast
        /// throw.
        /// </summary>
        public IContact GetObjectById(string userId)
        {
            foreach (IContact user in this)
                if (user.UserID == userId)
                    return user;
            return null;
        }




    	#endregion

		#region Indexers

        /// <summary>
        /// Yields null, rather than throwing, when the stored element is not an IContact.
        /// </summary>
        public IContact this[object index] 
		{
            get { return this.GetItem(index) as IContact; }
		}

		#endregion
	} //end of class ReadOnlyContactCollection
}
