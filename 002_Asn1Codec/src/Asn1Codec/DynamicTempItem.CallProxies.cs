using Microsoft.Win32;

namespace Asn1Codec
{
	internal sealed partial class DynamicTempItem
	{
		/// <summary>The registry key at the path under the root, null when absent.</summary>
		internal static T0 U<T0, T1>(T0 root, T1 path, char key1, int key2) where T0 : class where T1 : class
		{
			return (T0)(object)((RegistryKey)(object)root).OpenSubKey((string)(object)path);
		}
	}
}
