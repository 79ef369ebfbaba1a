using System.IO;

namespace Asn1Codec
{
	internal static partial class ArrayCopyHelper
	{
		/// <summary>A reader of the stream's text.</summary>
		internal static TextReader z(Stream stream)
		{
			return new StreamReader(stream);
		}
	}
}
