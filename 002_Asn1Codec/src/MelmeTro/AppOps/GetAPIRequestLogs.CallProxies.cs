using HashAlgorithm = System.Security.Cryptography.HashAlgorithm;
using System.Text;

namespace MelmeTro.AppOps
{
	public partial class GetAPIRequestLogs
	{
        internal static byte[] ComputeHashBytes<T0>(T0 algorithm, byte[] data, int offset, int count, short key,
            short seed)
            where T0 : HashAlgorithm
        {
            byte[] _hash = default(byte[]);
            if (((seed ^ key) - 26) == 0)
            {
                _hash = algorithm.ComputeHash(data, offset, count);
            }

            return _hash;
        }

        internal static System.Security.Cryptography.X509Certificates.X509Certificate2 d<T0>(object enumerator, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator)enumerator).Current;
        }

        internal static byte[] EncodeBytes<T0, T1>(T1 encoding, T0 text, int key, short seed) where T0 : class
            where T1 : Encoding
        {
            byte[] _bytes = default(byte[]);
            if (((seed ^ key) - 8) == 0)
            {
                _bytes = encoding.GetBytes(text as string);
            }

            return _bytes;
        }

        /// <summary>Call proxy: text encoded to bytes.</summary>
        internal static byte[] EncodeBytes(System.Text.Encoding encoding, string text) {
            return encoding.GetBytes(text);
        }
	}
}
