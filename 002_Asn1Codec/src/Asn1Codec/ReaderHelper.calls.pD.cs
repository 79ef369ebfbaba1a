using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxy: the rest of a reader's text.</summary>
	internal static partial class ReaderHelper
	{
		internal static string F(TextReader reader)
		{
			return reader.ReadToEnd();
		}
	}
}
