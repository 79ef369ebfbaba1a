using System.IO;

namespace Asn1Codec
{
	internal partial class ExtensionChecks
	{
		/// <summary>Call proxy: whether a folder exists.</summary>
		internal static bool F<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return Directory.Exists((string)(object)path);
		}
	}
}
