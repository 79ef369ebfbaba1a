using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class CheckCacheCommand
	{
		/// <summary>Whether the system's proxy settings can be read (CoreFoundation is loaded).</summary>
		internal static bool O(short key1, char key2)
		{
			return CFLib.IsCFAvailable();
		}
	}
}
