/*
 * Holds one cached key/value pair with an optional tag and a creation stamp taken from
 * ArrayUtils.J() at construction. Freshness compares a later J() reading against that stamp plus
 * the shared Lifetime, and age ordering compares stamps between entries. The cache looks entries
 * up by the text form of the key from KeyToText, while KeyEquals compares the raw bytes.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace SqlFunctions
{
	sealed class CacheEntry5
	{
		public CacheEntry5(byte[] key, byte[] value)
		{
			this.key = key;
			this.value = value;
			this.created = ArrayUtils.J();
		}

		public byte[] GetKey()
		{
			return this.key;
		}

		public byte[] GetValue()
		{
			return this.value;
		}

		public void SetTag(string tag)
		{
			this.tag = tag;
		}

		public bool MatchesTag(string tag)
		{
			bool flag = tag != null;
			bool result;
			if (flag)
			{
				result = tag.Equals(this.tag);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public string GetKeyText()
		{
			string text = CacheEntry5.KeyToText(this.key);
			return text;
		}

		public bool IsFresh()
		{
			bool result;
			// An entry with a null or empty key is never fresh, whatever its age.
			bool flag = this.key == null || this.key.Length == 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				long now = ArrayUtils.J();
				// The entry is fresh only while the reading is strictly below created + Lifetime,
				// so at exactly that value it counts as expired.
				result = (now < this.created + CacheEntry5.Lifetime);
			}
			return result;
		}

		public bool IsOlderThan(CacheEntry5 other)
		{
			bool flag = other == null;
			bool result;
			if (flag)
			{
				// A null entry counts as older than this one, so a scan that starts with no
				// candidate takes the first entry it meets.
				result = true;
			}
			else
			{
				result = (this.created < other.created);
			}
			return result;
		}

		public static string KeyToText(byte[] key)
		{
			string text = ByteUtils.wC(ByteEncoder.q(key, true));
			return text;
		}

		public bool KeyEquals(byte[] other)
		{
			// A length mismatch returns false at once, and the loop then compares byte by byte.
			bool flag = other.Length != this.key.Length;
			if (flag)
			{
				return false;
			}
			for (int i = 0; i < other.Length; i++)
			{
				if (other[i] != this.key[i])
				{
					return false;
				}
			}
			return true;
		}

		public static long Lifetime = 36000000L;
		private byte[] key;
		private byte[] value;
		private long created;
		private string tag;
	}
}
