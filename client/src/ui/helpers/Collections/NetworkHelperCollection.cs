/*
 * A BaseCollection of NetworkHelper items that can refuse duplicates, where two items count as the
 * same when their ID strings are equal. Add and Insert check IndexOf(object) first when duplicates
 * are off, and both AddRange overloads go through Add, so the same check applies to them. The
 * default constructor allows duplicates.
 */
using System;
using System.Collections;
using DataModelBase.BaseCollection;
using DataModelBase.Beans;

namespace client.ui.helpers.Collections
{
	[Serializable]
	public class NetworkHelperCollection : DataModelBase.BaseCollection.BaseCollection 
	{		
		//if false then the same network can not be added
		//more than once to the list
		private bool _AllowDuplicates ;

		public NetworkHelperCollection()
		{
			_AllowDuplicates = true;
		}
		
		public NetworkHelperCollection( bool isAllowDuplicates )
		{
			_AllowDuplicates = isAllowDuplicates ;
		}
		
		public void Add( object obj )
		{
			// With duplicates off, adding a second helper whose ID is already present is ignored,
			// leaving Count unchanged.
			if ( !_AllowDuplicates && IndexOf ( obj ) != -1 )
				return ;
			
			base.Add ( obj ); 
		}

		public override void AddRange( ICollection collection )
		{
			// Routed through Add so the duplicate rule applies; each element is cast to
			// NetworkHelper.
			foreach( NetworkHelper obj in collection)
				Add ( obj ) ;
		}
		
		public void AddRange( object[] obj ) 
		{
			for ( int i = 0; i < obj.Length; i++ ) 
				Add ( obj[i] ) ;
		
		}

		public override void Insert( int index , object obj )
		{
			if ( !_AllowDuplicates && IndexOf ( obj ) != -1 )
				return ;
			
			base.Insert ( index , obj ); 
		}

		public override void Clear()
		{
			base.Clear ();
		}

		public override void RemoveAt(int index)
		{
			base.RemoveAt (index);
		}

		public override void Remove(object obj)
		{
			base.Remove (obj);
		}

		public int IndexOf ( string Id )
		{	
			int index = 0 ;
			foreach( NetworkHelper obj in this )
			{
				if (obj.ID.Equals(Id))
					return index ;
				index ++;
			}
			return -1 ;
		}

		public override int IndexOf( object obj )
		{
			int index = 0;
			// The argument must be a NetworkHelper; matching is by ID, not by reference, so
			// distinct objects with the same ID are found.
			string Id = ((NetworkHelper)obj).ID;
			foreach( NetworkHelper obj1 in this )
			{
				if (obj1.ID.Equals(Id))
					return index ;
				index ++ ;
			}
			return -1 ;
		}
		
		public int Count(StateMember stMem)
		{
			int count =0;
			foreach(NetworkHelper obj in this)
			{
				if(obj.CurrentState == stMem)
					count ++;
			}
			return count;
		}
	
		public NetworkHelper this[object index]
		{
			get{ return base.GetItem( index ) as NetworkHelper ; }
		}
	}
}
