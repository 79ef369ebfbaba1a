namespace Ciphers {
    internal sealed partial class DsaKeySpec {
        internal sealed class KeyMetadata {
            internal string name;
            internal ArgumentTable owner;
            internal bool isValid;
            internal string label;

            internal KeyMetadata() {

            }

        }
    }
}
