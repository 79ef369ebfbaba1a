using HashAlgorithm = System.Security.Cryptography.HashAlgorithm;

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
	}
}
