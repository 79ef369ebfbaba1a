/*
 * Empty virtual status and total callbacks; a subclass overrides only those it needs.
 */
namespace Asn1Codec {
    public abstract class NotifierBase : Asn1Codec.ILogSink2 {
        // Methods
        public virtual void NotifyStatus(int code, string message) {
        }

        public virtual void NotifyTotal(long total, int count) {
        }
    }
}
