/*
 * Keeps values in insertion order in an ArrayList while a Hashtable maps keys to the same values,
 * so entries can be read by position or by key.
 */
using System.Collections;

namespace p2p.Plugin {
	public class OrderedMap {
	
		private ArrayList	list;
		private Hashtable	map;
	
		public OrderedMap()
		{
			list = new ArrayList();
			map = new Hashtable();
		}
	
		public void Put( object key, object val )
		{
			list.Add( val );
			map.Add( key, val );
		}
	
		public int Count()
		{
			return list.Count;
		}
	
		public object Get( int i )
		{
			return list[i];
		}
		
		public object Get( object key )
		{
			return map[key];
		}
		
		public void Remove( object key )
		{
			object val = Get( key );
			if( val != null ) {
				// ArrayList.Remove drops only the first value equal to this one.
				list.Remove( val );
				map.Remove( key );
			}
		}
	}
}
