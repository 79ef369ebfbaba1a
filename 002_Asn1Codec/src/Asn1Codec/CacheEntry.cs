using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// A cached entry keyed by the hex form of its value bytes, stamped with its creation time so
	/// it can expire.
	/// </summary>
	internal sealed class CacheEntry
	{
		public CacheEntry(byte[] c, byte[] d)
		{
			holder.Bytes = c;
			sealedData = d;
			timestamp = ArrayCopier2.x();
		}

		public byte[] GetValue()
		{
			return holder.Bytes;
		}

		public byte[] GetSealedData()
		{
			return sealedData;
		}

		public void SetKey(string c)
		{
			key = c;
		}

		public bool IsKeyValid(string c)
		{
			bool result;
			if (c != null)
			{
				// A null argument is rejected before comparison, so a null key never matches.
				result = MelmeTro.unauth_rst.StringsEqual<string, string>(c, key, 767, 642);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public string GetKey()
		{
			return CacheEntry.DecodeKey(holder.Bytes);
		}

		/// <summary>
		/// An entry with null or empty value bytes is never fresh, whatever its age.
		/// </summary>
		public bool IsFresh()
		{
			bool result;
			if (holder.Bytes == null || holder.Bytes.Length == 0)
			{
				result = false;
			}
			else
			{
				result = (ArrayCopier2.x() < timestamp + TimeToLive);
			}
			return result;
		}

		/// <summary>
		/// Any entry counts as older than null, so the first entry seen during an oldest-entry scan
		/// always becomes the candidate.
		/// </summary>
		public bool IsOlderThan(CacheEntry c)
		{
			bool result;
			if (c == null)
			{
				result = true;
			}
			else
			{
				result = (timestamp < c.timestamp);
			}
			return result;
		}

		public static string DecodeKey(byte[] c)
		{
			return BufferHelper.Uk(TextCodec2.EncodeBase64Bytes(c, true));
		}

		/// <summary>
		/// Throws if the argument or the stored bytes are null; lengths are compared first so the
		/// loop never reads past either array.
		/// </summary>
		public bool MatchesBytes(byte[] c)
		{
			bool result;
			if (c.Length != holder.Bytes.Length)
			{
				result = false;
			}
			else
			{
				for (int i = 0; i < c.Length; i++)
				{
					if (c[i] != holder.Bytes[i])
					{
						result = false;
						return result;
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// 36,000,000 in the same units as the timestamp; if those are milliseconds this is 10
		/// hours.
		/// </summary>
		public static long TimeToLive = 36000000L;

		private byte[] sealedData;

		private MelmeTro.api_rsc.ByteHolder holder = new MelmeTro.api_rsc.ByteHolder();

		private long timestamp;

		private string key;
	}
}
