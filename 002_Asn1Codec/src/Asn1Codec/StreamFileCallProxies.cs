using System.IO;

namespace Asn1Codec
{
	internal sealed partial class ContentBox
	{
		/// <summary>Call proxy: opens the file with the given mode and access.</summary>
		internal static FileStream G<T>(T path, FileMode mode, FileAccess access, char key1, char key2) where T : class
		{
			return new FileStream((string)(object)path, mode, access);
		}
	}

	internal partial class ColumnFinder
	{
		/// <summary>Call proxy: sets the stream's position.</summary>
		internal static void N<T>(T stream, long position, int key1, int key2) where T : Stream
		{
			stream.Position = position;
		}
	}

	internal partial class IndexFinder
	{
		/// <summary>Call proxy: the index of the last occurrence of the value in the text, -1 if none.</summary>
		internal static int o<T0, T1>(T0 text, T1 value, int key1, char key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).LastIndexOf((string)(object)value, System.StringComparison.Ordinal);
		}
	}
}
