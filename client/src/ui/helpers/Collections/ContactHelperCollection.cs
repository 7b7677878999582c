/*
 * A BaseCollection of ContactHelper items with lookups by user name and network id, and counts by
 * state, invite status or both network and state. Most members pass straight through to the base
 * collection. Remove(string) repeatedly finds the first contact on a network and removes it until
 * none are left. The indexer casts the base item to ContactHelper.
 */
using System;
using System.Collections;
using DataModelBase.BaseCollection;
using DataModelBase.Beans;

namespace client.ui.helpers.Collections
{
	[Serializable]
	public class ContactHelperCollection : DataModelBase.BaseCollection.BaseCollection
	{
		public ContactHelperCollection()
		{
		}

		public void Add(object obj)
		{
			base.Add(obj);
		}

		public override void AddRange(ICollection collection)
		{
			base.AddRange(collection);
		}
		
		public void AddRange(object[] obj) 
		{
			for (int i = 0; i < obj.Length; i++) 
			{
				// Each element goes through base.Add one at a time, in array order.
				base.Add(obj[i]);
			}
		}

		public override void Insert( int index , object obj )
		{
			base.Insert(index , obj); 
		}

		public override void Clear()
		{
			base.Clear ();
		}

		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		public override void Remove(object obj)
		{
			base.Remove(obj);
		}

		public void Remove(string networkId)
		{
			while(base.Count >0)
			{
				// An empty user name makes IndexOf match on network id alone, so three contacts on
				// one network are removed in three passes.
				int index = this.IndexOf(string.Empty,networkId);
				if(index != -1)
					base.RemoveAt(index);
				else
					break;
			}
		}
		public int IndexOf(string username)
		{	
			int index = 0;
			// Each item is cast to ContactHelper, so any other item type throws
			// InvalidCastException.
			foreach(ContactHelper obj in this)
			{
				if(obj.UserName.Equals(username))
					return index;
				index ++;
			}
			return -1;
		}

		public int IndexOf(string username , string networkID)
		{
			int index = 0;
			// A null or empty user name means only the network id is compared; otherwise the user
			// name and the network id must both match.
			if(username != null && username != string.Empty )
			{
				foreach(ContactHelper obj in this)
				{
					if( obj.UserName == username && obj.NetworkID == networkID)
						return index;
					// The returned index is the position in enumeration order, counting every item
					// passed over.
					index ++;
				}
			}
			else
			{									
				foreach(ContactHelper obj in this)
				{
					if(obj.NetworkID.Equals(networkID))
						return index;
					index ++;
				}
			}
			return -1;
		}

		public int Count(StateMember stMem)
		{
			int count =0;
			foreach(ContactHelper obj in this)
			{
				if(obj.CurrentState == stMem)
					count ++;
			}
			return count;
		}

		public int Count(int inviteState)
		{
			int count =0;
			foreach(ContactHelper obj in this)
			{
				if(obj.InviteStatus == inviteState)
					count ++;
			}
			return count;
		}

		public int Count(string netID ,StateMember stMem)
		{
			int count =0;
			foreach(ContactHelper obj in this)
			{
				// Only contacts on the given network that are also in the given state are counted.
				if(obj.NetworkID == netID && obj.CurrentState == stMem)
					count ++;
			}
			return count;
		}
		
		public ContactHelper this[object index]
		{
			// `as` gives null when the stored item is not a ContactHelper.
			get{ return base.GetItem( index ) as ContactHelper ; }
		}
	
	}
}
