namespace kwo170n
{
	/// <summary>
	/// Text and byte helpers: slices of strings and arrays, splitting and comparing.
	/// </summary>
	internal partial class TextByteUtil
	{
		/// <summary>
		/// end is exclusive, so the length taken is end - start.
		/// </summary>
		internal static string Sk(string text, int start, int end)
		{
			return text.Substring(start, end - start);
		}

		internal static string BI(string text, int start)
		{
			return text.Substring(start);
		}

		internal static bool ca(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// A copy of count bytes of data from offset.
		/// </summary>
		internal static byte[] S(byte[] data, int offset, int count)
		{
			byte[] result = new byte[count];
			System.Array.Copy(data, offset, result, 0, count);
			return result;
		}

		/// <summary>
		/// True when both arrays hold the same bytes; two nulls are equal.
		/// </summary>
		internal static bool Bx(byte[] left, byte[] right)
		{
			if (left == null || right == null)
			{
				return left == right;
			}
			if (left.Length != right.Length)
			{
				return false;
			}
			for (int i = 0; i < left.Length; i++)
			{
				if (left[i] != right[i])
				{
					return false;
				}
			}
			return true;
		}

		internal static string[] Bv(string text, string separator)
		{
			return text.Split(new string[] { separator }, System.StringSplitOptions.None);
		}

		/// <summary>
		/// Equal but for case; two nulls are equal.
		/// </summary>
		internal static bool Be(string left, string right)
		{
			return string.Equals(left, right, System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The text's UTF-8 bytes; null gives no bytes.
		/// </summary>
		internal static byte[] HP(string text)
		{
			return text == null ? new byte[0] : System.Text.Encoding.UTF8.GetBytes(text);
		}

		/// <summary>
		/// Text from bytes in the default encoding, the reverse of HP, as its twin DecodeDefault.
		/// </summary>
		internal static string Hi(byte[] data)
		{
			return Asn1Codec.PemEncodingHelper.DecodeDefault(data);
		}

		/// <summary>
		/// The low count bytes of value, big-endian.
		/// </summary>
		internal static byte[] BF(long value, int count)
		{
			byte[] result = new byte[count];
			for (int i = count - 1; i >= 0; i--)
			{
				result[i] = (byte) value;
				value >>= 8;
			}
			return result;
		}

		internal static byte[] g(int value, int count)
		{
			return BF(value, count);
		}

		internal static byte[] HH(int value)
		{
			return BF(value, 4);
		}

		/// <summary>
		/// The count bytes from offset as UTF-8 text.
		/// </summary>
		internal static string Sc(byte[] data, int offset, int count)
		{
			return System.Text.Encoding.UTF8.GetString(data, offset, count);
		}

		/// <summary>
		/// The count bytes from offset as text in the named charset.
		/// </summary>
		internal static string S(byte[] data, int offset, int count, string charset)
		{
			return System.Text.Encoding.GetEncoding(charset).GetString(data, offset, count);
		}

		/// <summary>
		/// The text's bytes in the named charset.
		/// </summary>
		internal static byte[] BK(string text, string charset)
		{
			return System.Text.Encoding.GetEncoding(charset).GetBytes(text);
		}

		/// <summary>
		/// The system's default text encoding.
		/// </summary>
		internal static System.Text.Encoding u()
		{
			return System.Text.Encoding.Default;
		}

		/// <summary>
		/// The count bytes from offset read as a big-endian number.
		/// </summary>
		internal static int u(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
			{
				value = (value << 8) | data[offset + i];
			}
			return value;
		}

		/// <summary>
		/// Bytes encoded by the text codec in the given mode (8 hex, 1 base64, ...), as the twins'
		/// PemEncodingHelper.RunTransformAll.
		/// </summary>
		internal static byte[] K(int mode, byte[] data)
		{
			return Asn1Codec.PemEncodingHelper.RunTransformAll(mode, data);
		}

		/// <summary>
		/// Text encoded by the text codec in the given mode, its bytes taken as UTF-8.
		/// </summary>
		internal static string J(int mode, string text)
		{
			return Asn1Codec.PemEncodingHelper.TransformUtf8Text(mode, text);
		}

		/// <summary>
		/// A copy of the bytes.
		/// </summary>
		internal static byte[] J(byte[] data)
		{
			return (byte[])data.Clone();
		}
	}
}
