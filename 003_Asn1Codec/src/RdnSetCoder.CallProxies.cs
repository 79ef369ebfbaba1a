using System.IO;

namespace Asn1Codec
{
	internal sealed partial class RdnSetCoder
	{
		/// <summary>Call proxy: whether a file exists.</summary>
		internal static bool EvaluateBoolSource<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return File.Exists((string)(object)path);
		}
	}
}
