namespace Asn1Codec {
    public partial class MultipleResultSet {
        internal sealed class DecodeState {
            internal byte[] ScriptBytes;
            
            internal EcCurve3 Command;
            
            internal bool IsValid;
            
            internal int Offset;
            
            internal byte[] Buffer;
        }
    }
}
