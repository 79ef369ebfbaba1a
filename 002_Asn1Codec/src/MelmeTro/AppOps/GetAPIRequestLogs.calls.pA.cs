using System.Text;

namespace MelmeTro.AppOps
{
	public partial class GetAPIRequestLogs
	{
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
	}
}
