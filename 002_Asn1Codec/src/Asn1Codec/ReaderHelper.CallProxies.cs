using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxy: the rest of a reader's text.</summary>
	internal static partial class ReaderHelper
	{
		/// <summary>Call proxy: the rest of a reader's text.</summary>
		internal static string F<T0>(T0 reader, int key1, int key2) where T0 : TextReader
		{
			return reader.ReadToEnd();
		}

		internal static string F(TextReader reader)
		{
			return reader.ReadToEnd();
		}
	}
}
