using System.IO;

namespace Asn1Codec
{
	internal sealed partial class XmlDeclaration
	{
		/// <summary>Call proxy: join two paths.</summary>
		internal static string CombinePath<T0, T1>(T1 first, T0 second, int key1, int key2) where T0 : class where T1 : class
		{
			return Path.Combine((string)(object)first, (string)(object)second);
		}
	}
}
