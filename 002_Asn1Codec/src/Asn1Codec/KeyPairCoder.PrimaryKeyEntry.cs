namespace Asn1Codec {
    internal sealed partial class KeyPairCoder {
        
        internal sealed class PrimaryKeyEntry {
            
            internal BigNumber Key;
            
            internal DateDifference Label;
            
            internal PrimaryKeyEntry() {
            }
        }
    }
}
