namespace Asn1Codec {
    internal sealed partial class KeyPairCoder {
        
        internal sealed class SecondaryKeyEntry {
            
            internal JsonStreamWriter Key;
            
            internal IParserEventSink Label;
            
            internal SecondaryKeyEntry() {
            }
        }
    }
}
