namespace kwo170n
{
	/// <summary>
	/// Text and byte helpers: slices of strings and arrays, splitting and comparing.
	/// </summary>
	internal static partial class Rjk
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
	}
}
