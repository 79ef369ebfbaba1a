namespace Asn1Codec {
    internal partial class AeadTransforms {
        internal sealed partial class GcmEncryptor {
            /// <summary>
            /// The three JSON writers a Swagger document is built with: V the whole document, J the
            /// "paths" object and u the "definitions" object.
            /// </summary>
            internal sealed class GcmEncryptorMarker {
                internal JsonWriter4 V;

                internal JsonWriter4 J;

                internal JsonWriter4 u;
            }
        }
    }
}
