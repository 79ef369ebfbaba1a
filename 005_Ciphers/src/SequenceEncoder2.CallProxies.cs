using AnnotationSource = Asn1Codec.FeedElement;
using System;

namespace Ciphers
{
	internal sealed partial class SequenceEncoder2
	{
        static internal System.IO.FileStream OpenFile<T0>(T0 path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share, short key1, short key2) where T0 : class {
            return System.IO.File.Open(((string)((object)path)), mode, access, share);
        }
        static internal System.Globalization.CultureInfo GetInvariantCulture(short key1, short key2) {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
        static internal void SaveExtraBuffers(byte[] data, nsoftware.Sys.Internal.Public.SecBuffer[] buffers, ref int count, char key1, char key2) {
            nsoftware.Sys.Internal.Public.SSLSockFilter.SaveExtra(data, buffers, ref count);
        }
	}
}
