namespace Asn1Codec {
    internal partial class KeywordBase {
        public OperationInfo GetOperation() {
            return GetInfo();
        }
    }
}
