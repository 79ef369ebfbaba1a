using System;
using System.Collections.Generic;

namespace Asn1Codec
{
	internal class ObjectSortedMap : SortedDictionary<Object, Object>
	{
		public  void SetValue(Object key, Object value)
		{
			base.Remove(key);
			base.Add(key, value);
		}

		public Object GetValue(Object key)
		{
			return base[key];
		}

		public int Size()
		{
			return base.Keys.Count;
		}
	}
}
