using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class PrintTagHandler
	{
		/// <summary>Call proxy: the encoded value's bytes.</summary>
		internal static byte[] GetRawData<T0>(T0 data, int key1, int key2) where T0 : AsnEncodedData
		{
			return data.RawData;
		}
	}
}
