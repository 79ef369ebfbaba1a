/*
 * Defines a TarHeader subclass whose constructors only forward to the base, a guarded helper that
 * stores one key/value pair in a NameValueCollection, and two field-only holder types.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class QueryBuilder : TarHeader
	{

		public QueryBuilder()
		{

		}

		public QueryBuilder(string message)
		: base(message)
		{

		}
		public QueryBuilder(string message, string resultCode)
		: base(message, resultCode)
		{

		}

		public QueryBuilder(string message, StreamAdapter stream)
		: base(message, stream)
		{

		}

		static internal void CopyEntry<T0, T1, T2>(T1 collection, T2 key, T0 value, int seed, int check)
			where T0 : class
			where T1 : System.Collections.Specialized.NameValueCollection
			where T2 : class
		{
			// Writes only when seed XOR check equals 95; for example, seed 90 XOR check 5 gives
			// 95, so the entry is stored.
			if ((seed ^ check) - 95 == 0)
			{
				// The casts throw unless key and value are strings or null, and the indexer
				// replaces any earlier values under that key.
				collection[(string)(object)key] = (string)(object)value;
			}
		}

		#region Nested type: DotState

		internal sealed class DotState
		{
			internal int Total;
			internal int Index;
			internal bool IsLast;
		}

		#endregion

		#region Nested type: RecordState

		internal sealed class RecordState
		{
			internal string Key;
			internal AttributeCollector Source;
			internal string Value;
			internal StreamAdapter Owner;
			internal bool IsDirty;
			internal bool IsValid;
		}
		#endregion
	}
}
