using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using execmodel;

namespace Asn1Codec
{
	internal sealed partial class CompressionStream2
	{
        internal static void SetCommandText<T0, T1>(T1 command, T0 text, int first, int second) where T0 : class where T1 : DbCommand
        {
            // The command text is set only when second XOR first equals 113; otherwise the command
            // is left unchanged.
            if (((second ^ first) - 113) == 0)
            {
                command.CommandText = (string)(object)text;
            }
        }

        internal static Encoding ResolveEncoding(char key, short salt)
        {
            // Returns the default encoding only when salt XOR key equals 65, otherwise null.
            return ((salt ^ key) - 65) == 0 ? Encoding.Default : null;
        }

		/// <summary>Call proxy: UTF-8 with no byte order mark, the encoding files are written in when none is named.</summary>
		internal static Encoding ResolveEncoding()
		{
			return new UTF8Encoding(false);
		}
	}
}
