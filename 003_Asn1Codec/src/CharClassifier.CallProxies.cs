using System.IO;

namespace Asn1Codec
{
	internal static partial class CharClassifier
	{
		/// <summary>Call proxy: create a folder.</summary>
		internal static void EnsureDirectory<T0>(T0 directory, int key1, int key2) where T0 : FileSystemInfo
		{
			((DirectoryInfo)(FileSystemInfo)directory).Create();
		}

		/// <summary>Call proxy: whether the character is a decimal digit.</summary>
		internal static bool IsDigitChar(char c, char key1, int key2)
		{
			return char.IsDigit(c);
		}
	}
}
