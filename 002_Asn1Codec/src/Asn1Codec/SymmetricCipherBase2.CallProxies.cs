using System.IO;

namespace Asn1Codec {

    public abstract partial class SymmetricCipherBase2 {
		/// <summary>
		/// seed and key are not used; the reader is closed and nothing else happens.
		/// </summary>
		internal static void CloseReader<T0>(T0 reader, char seed, short key) where T0 : TextReader {
			reader.Close();
		}
    }
}
