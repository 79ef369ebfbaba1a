using System.Text;

namespace Asn1Codec
{
	internal sealed partial class CompressionStream2
	{
		/// <summary>Call proxy: UTF-8 with no byte order mark, the encoding files are written in when none is named.</summary>
		internal static Encoding ResolveEncoding()
		{
			return new UTF8Encoding(false);
		}
	}
}
