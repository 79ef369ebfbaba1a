namespace Asn1Codec {
    /// <summary>
    /// Every callback has an empty default, so subclasses override only the events they need.
    /// </summary>
    public abstract class MessageListenerBase : IArchiveListener {
        public virtual void OnMessage(int lineno, string text) {}

        public virtual void OnBatchStart(string prefix, string schema, string[] restrictions) {
        }

        public virtual void OnFrame(long offset, int success, int failure, bool[] succeeded) {
        }

        public virtual void OnPair(string table, string typeName) {
        }

        public virtual void OnTagged(string name, string precision, string isnullable) {

        }

        public virtual void OnCompleted(string table) {
        }

        public virtual void OnCode(string keyname, int type) {

        }

        /// <summary>
        /// The constructor is protected because the class is abstract and only subclasses create
        /// instances.
        /// </summary>
        protected MessageListenerBase() {}
    }
}
