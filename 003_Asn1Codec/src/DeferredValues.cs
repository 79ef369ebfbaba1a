/*
 * Buffers five lock values (owner, scope, timeout, token and base URI) until a CalendarClient is
 * attached, then keeps them in step with it. Attach pushes the buffered values into the client.
 * After that, each setter writes to both the client and the local field, and each getter reads
 * from the client, not the local copy. Before Attach, the getters return the buffered values.
 */
namespace Asn1Codec {
    internal sealed class DeferredValues {
        private string name;
        private string description;
        private AdapterConfig.RequestKey key;
        private CalendarClient target = null;
        private int priority = 0;
        public DeferredValues() {
            key.Value = "";
            key.Name = "";
            description = "";
            name = "";
            priority = 0;
        }
        /// <summary>
        /// The client is used at once, so passing null throws a NullReferenceException. Calling
        /// Attach again switches to the new client and pushes the local values into it.
        /// </summary>
        public void Attach(CalendarClient client) {
            target = client;
            target.SetLockOwner(key.Name);
            target.SetLockScopeValue(description);
            target.SetLockTimeout(priority);
            target.SetLockToken(name);
            target.SetBaseUri(key.Value);
        }
        public CalendarClient GetTarget() {
            return target;
        }
        public void SetName(string value) {
            if (target != null) {
                target.SetLockToken(value);
            }
            name = value;
        }
        public void SetDescription(string value) {
            if (target != null) {
                target.SetLockScopeValue(value);
            }
            description = value;
        }
        public void SetValue(string value) {
            if (target != null) {
                target.SetLockOwner(value);
            }
            key.Name = value;
        }
        public void SetAlternate(string value) {
            if (target != null) {
                target.SetBaseUri(value);
            }
            key.Value = value;
        }
        public void SetPriority(int value) {
            if (target != null) {
                target.SetLockTimeout(value);
            }
            priority = value;
        }
        public string GetName() {
            return target == null ? name : target.GetLockToken();
        }
        public string GetDescription() {
            // The getter casts the target to DavSession, so an attached client of any other type
            // makes this throw InvalidCastException.
            return target == null ? description : ((DavSession)target).GetLockScopeValue();
        }
        public string GetValue() {
            return target == null ? key.Name : target.GetLockOwner();
        }
        public string GetAlternate() {
            return target == null ? key.Value : target.GetBaseUri();
        }
        public int GetPriority() {
            return target == null ? priority : target.GetLockTimeout();
        }
        /// <summary>
        /// The shallow copy shares the attached target, so a setter on the duplicate also changes
        /// the original's client.
        /// </summary>
        public object Duplicate() {
            return MemberwiseClone();
        }
    }
}
