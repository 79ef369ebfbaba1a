using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class PrintTagHandler
	{
		/// <summary>Call proxy: whether a path is rooted.</summary>
		internal static bool ResolveFlag<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return Path.IsPathRooted((string)(object)path);
		}

		/// <summary>Call proxy: the encoded value's bytes.</summary>
		internal static byte[] GetRawData<T0>(T0 data, int key1, int key2) where T0 : AsnEncodedData
		{
			return data.RawData;
		}
	}
}
