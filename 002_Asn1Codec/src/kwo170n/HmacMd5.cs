/*
 * HMAC subclass that fixes the hash name to MD5, with the key optional. It also holds a guarded
 * NameValueCollection helper and a field-only state record.
 */
using System;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace kwo170n {
	internal sealed class HmacMd5 : HmacAlgorithm {
		public HmacMd5() : this(null) {}
		public HmacMd5(byte[] key) : base("MD5", key) {}
		/// <summary>
		/// Returns collection.GetKey(index) only when keyB XOR keyA equals 92. Otherwise it returns
		/// null.
		/// </summary>
		internal static string GetKey<T0>(T0 collection, int index, int keyA, char keyB) where T0: NameValueCollection {
			string result = null;
			if(((keyB ^ keyA) - 92) == 0)
				result = collection.GetKey(index);
			return result;
		}
		internal sealed class State {
			internal StreamWrapperBase Hash;
			internal byte[] Buffer;
			internal int Offset;
			internal int Count;
			internal int Position;
			internal bool Done;
		}
	}
}
