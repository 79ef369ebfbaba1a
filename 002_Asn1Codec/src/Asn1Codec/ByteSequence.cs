namespace Asn1Codec
{
	/// <summary>
	/// binary matching / parsing
	/// </summary>
	internal sealed class ByteSequence
	{

		// fields
		private byte[] data = new byte[0];

		// constructors
		public ByteSequence(byte[] bytes)
		{
			data = bytes;
		}

		// methods
		public void SetBytes(byte[] bytes)
		{
			data = bytes;
		}

		public int IndexOf(byte value)
		{
			return IndexOfFrom(value, 0);
		}

		public int IndexOfFrom(byte value, int start)
		{
			for (int j = start; j < data.Length; j++)
			{
				if (data[j] == value)
				{
					return j;
				}
			}
			return -1;
		}


		/// <summary>
		/// Finds the first position where the whole pattern occurs. A one-byte pattern never
		/// matches, because the inner loop does not run, and an empty pattern throws.
		/// </summary>
		public int IndexOfSequence(byte[] pattern, int start)
		{
			for (int i = start; i < data.Length; i++)
			{
				if (data[i] == pattern[0])
				{
					for (int j = 1; j < pattern.Length; j++)
					{
						// Stops before reading past the end. A pattern cut off at the end of the
						// data counts as no match.
						if (i + j >= data.Length || data[i + j] != pattern[j])
						{
							break;
						}
						if (j == pattern.Length - 1)
						{
							return i;
						}
					}
				}
			}
			return -1;
		}

		public byte[] Slice(int start)
		{
			return CopyRange(start, data.Length);
		}

		/// <summary>
		/// The end index is exclusive. For example, CopyRange(2, 5) copies bytes 2, 3 and 4.
		/// </summary>
		public byte[] CopyRange(int start, int end)
		{
			byte[] result = new byte[end - start];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = data[start + i];
			}
			return result;
		}

		/// <summary>
		/// Strips only ASCII spaces (32) from both ends. The check j &gt; i keeps at least one
		/// byte, so an all-space array returns its last space.
		/// </summary>
		public static byte[] TrimSpaces(byte[] bytes)
		{
			int i = 0;
			while (i < bytes.Length)
			{
				if (bytes[i] != 32)
				{
					break;
				}
				i++;
			}
			int j = bytes.Length - 1;
			while (j > i)
			{
				if (bytes[j] != 32)
				{
					break;
				}
				j--;
			}
			byte[] trimmed = new byte[j + 1 - i];
			ArrayCopier2.CopyArray(bytes, i, trimmed, 0, j + 1 - i);
			return trimmed;
		}



	}
}
