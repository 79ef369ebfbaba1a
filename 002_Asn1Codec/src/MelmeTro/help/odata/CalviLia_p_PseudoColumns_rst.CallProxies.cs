namespace MelmeTro.help.odata
{
    sealed partial class CalviLia_p_PseudoColumns_rst
    {
        // The password encoding of the PKCS#12 key derivation (KeyDeriver): big-endian UTF-16.
        internal static System.Text.Encoding PickEncoding(int key1, int key2) {
            return System.Text.Encoding.BigEndianUnicode;
        }
    }
}
