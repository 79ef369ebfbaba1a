using Certificate = Asn1Codec.Certificate;

namespace Ciphers
{
	internal sealed partial class OaepParameters
	{
        internal static System.DateTime GetTimestamp(int key, short salt) {
            return System.DateTime.Now;
        }
        internal static void DeleteFile<T0>(T0 file, int key, short salt) where T0 : System.IO.FileSystemInfo {
            file.Delete();
        }
	}
}
