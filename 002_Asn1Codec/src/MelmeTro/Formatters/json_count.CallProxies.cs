using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace MelmeTro.Formatters
{
    public partial class json_count
    {
        internal static System.Text.StringBuilder AppendText<T0, T1>(object builder, object text, int key1, int key2) {
            return ((System.Text.StringBuilder)builder).Append((string)text);
        }

        internal static System.Text.StringBuilder l<T0, T1>(object builder, object text, int key1, int key2) {
            return ((System.Text.StringBuilder)builder).Append((string)text);
        }

		/// <summary>The header, trailer and maximum message sizes of the security context.</summary>
		internal static int QueryStreamSizes<T0>(T0 context, ref SecPkgContext_StreamSizes sizes, int key1, int key2) where T0 : SecHandle
		{
			return SchannelHelper.QueryStreamSizes(context, ref sizes);
		}
    }
}
