using System.IO;

namespace Asn1Codec
{
	internal static partial class CharClassifier
	{
		/// <summary>Whether the character is a decimal digit.</summary>
		internal static bool IsDigit(char c, char key1, int key2)
		{
			return char.IsDigit(c);
		}

		/// <summary>Whether the character is a decimal digit.</summary>
		internal static bool P(char c, char key1, int key2)
		{
			return char.IsDigit(c);
		}

		/// <summary>Whether the character is white space.</summary>
		internal static bool j(char c, char key1, int key2) { return char.IsWhiteSpace(c); }

		/// <summary>Call proxy: open a file stream.</summary>
		internal static FileStream J<T0>(T0 path, FileMode mode, FileAccess access, FileShare share, int key1, int key2) where T0 : class
		{
			return new FileStream((string)(object)path, mode, access, share);
		}
	}
}
