using System.IO;

namespace Ciphers
{
	internal sealed partial class ByteArrayReadStream
	{
		internal static void W<T0, T1>(T0 source, T1 destination, bool overwrite, int key1, int key2) where T0 : class where T1 : class
		{
			File.Copy((string)(object)source, (string)(object)destination, overwrite);
		}
	}
}
