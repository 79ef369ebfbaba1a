namespace MelmeTro.help.odata {
    internal sealed partial class CalviLia_p_MaxLogFileSize_rst {
        /// <summary>State of Asn1Codec.EnvelopeDecryptor: its listener, the message being read and the bytes not yet parsed.</summary>
        internal sealed class DecryptionContext {
            internal Asn1Codec.AttributeCollector y;
            internal Asn1Codec.ContentTypeChoice h;
            internal byte[] i;
        }
    }
}
