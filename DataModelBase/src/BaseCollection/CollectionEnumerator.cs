/*
 * Forwards MoveNext, Reset and Current to a wrapped enumerator, so callers see its sequence
 * unchanged.
 */
using System;
using System.Collections;

namespace DataModelBase.BaseCollection
{
	/// <summary>
	/// Collection 的叠代器
	/// </summary>
	internal class CollectionEnumerator :IEnumerator, ICloneable
	{
		private IEnumerator _List;

		internal CollectionEnumerator(IEnumerator list)
		{
			_List = list;
		}
		/// <summary>
		/// MemberwiseClone is shallow, so a clone shares _List and advancing either advances both.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		public virtual bool MoveNext()
		{
			return _List.MoveNext();
		}

		public virtual void Reset()
		{
			_List.Reset();
		}

		public virtual object Current
		{
			get
			{
				return _List.Current;
			}
		}
}
}
