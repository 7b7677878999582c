/*
 * Keeps values by key and in insertion order so callers can index them by position; Put throws on
 * a duplicate key, and Remove of an unknown key does nothing.
 */
using System.Collections;
namespace PacketRoutingPlugin
{
	public class OrderedMap
	{
		ArrayList list;
		Hashtable map;
		public OrderedMap()
		{
			list = new ArrayList();
			map = new Hashtable();
		}
		public void Put(object key,object val)
		{
			map.Add(key,val);
			list.Add(val);
		}
		public int Count()
		{
			return list.Count;
		}
		public object Get(int i)
		{
			return list[i];
		}
		public object Get(object key)
		{
			return map[key];
		}
		public void Remove(object key)
		{
			object val = Get(key);
			if(val!=null)
			{
				list.Remove(val);
				map.Remove(key);
			}
		}
	}
}
