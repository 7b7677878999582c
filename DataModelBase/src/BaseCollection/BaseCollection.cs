using System;
using System.Collections;


namespace DataModelBase.BaseCollection
{
	/// <summary>
	/// A collection of objects that can be modified.
	/// </summary>
	[Serializable()]
	public class BaseCollection : ReadOnlyBaseCollection
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the BaseCollection class.
		/// </summary>
		public BaseCollection(): base() { }
		/// <summary>
		/// Re-exposes the protected members of the base as public, so callers can change the
		/// collection and drive the same notifications.
		/// </summary>
		public BaseCollection( object collcontainer, string propertyName) : base (collcontainer,propertyName) { }


		#endregion
		#region Methods

		public virtual int Add( object obj) { return base.Add( obj); }
		public virtual void AddRange( System.Collections.ICollection collection) { base.AddRange( collection); }
		public virtual void Insert( int index, object obj) { base.Insert( index, obj); }
	    public virtual void Clear() { base.Clear(); }
		public virtual void RemoveAt( int index) { base.RemoveAt( index); }
		public virtual void Remove( object obj){ base.Remove(obj); }
		/// <summary>
		/// GetItem is widened here to public, which lets typed collections index by a boxed
		/// integer.
		/// </summary>
		public virtual object GetItem(object index){ return base.GetItem(index); }
		#endregion
    }
}
