/*
 * Derives from CipherConfig and adds empty virtual message and progress hooks for subclasses to
 * override, plus a nested ProviderBinding that holds an EntryList and a WriterScope.
 */
namespace Asn1Codec {
    public abstract class ProgressNotifier : Asn1Codec.CipherConfig {
        // Methods
        public virtual void NotifyMessage(int code, string message) {
        }

        public virtual void NotifyProgress(long position, int percent) {
        }

        internal sealed class ProviderBinding {
            internal Asn1Codec.EntryList provider;
            internal Asn1Codec.WriterScope callback;

            internal ProviderBinding() {
            }
        }
    }
}
