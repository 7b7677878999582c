/*
 * Orders DictionaryEntry items by their int Value, ascending, so entries follow their recorded
 * offsets.
 */
using System;
using System.Collections;

namespace lnservinstaller
{
	class MyComparer : IComparer
	{
		public Int32 Compare(Object x, Object y)
		{
			DictionaryEntry entry = (DictionaryEntry) x;
			int xVal = (int) entry.Value;
            return xVal.CompareTo(((DictionaryEntry) y).Value);
        } 
	}
}
