using System;
using System.Collections;

namespace lnservinstaller
{
	/// <summary>
	/// Orders Hashtable entries by their Value, which must be a boxed int (a start offset), so
	/// ascending means command-line order.
	/// </summary>
	class MyComparer : IComparer
	{
		public Int32 Compare(Object x, Object y)
		{
			DictionaryEntry dictionary = (DictionaryEntry) x;
			int xVal = (int) dictionary.Value;
            return xVal.CompareTo(((DictionaryEntry) y).Value);
        } 
	}
}
