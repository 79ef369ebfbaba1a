/*
 * Keeps five settings locally until a CalDavClient is attached, then forwards them: token to lock
 * type, name to scope, attendees through the WebDavResource view, alias to lock id and position to
 * timeout. While a client is attached, every setter writes to both the client and the local copy,
 * and every getter reads from the client instead of the local copy.
 */
namespace Asn1Codec {
    internal sealed class SyncStateProxy {
        private CalDavClient client;
        private string token;
        private string attendees;
        private execmodel.ConditionExecutor.ConditionState state;

        public SyncStateProxy() {
            this.state = new execmodel.ConditionExecutor.ConditionState();
            this.client = null;
            string empty = "";
            this.state.Position = 0;
            this.state.Alias = empty;
            this.token = empty;
            this.attendees = empty;
            this.state.Name = empty;
            this.state.Position = 0;
        }

        /// <summary>
        /// Pushes all five stored values into the new client at once, so values set before
        /// attaching take effect. The client must be non-null, because its methods are called
        /// straight away.
        /// </summary>
        public void SetClient(CalDavClient client) {
            this.client = client;
            ((WebDavResource) this.client).SetAttendees (this.attendees);
            this.client.SetScope (this.state.Name);
            this.client.SetTimeout (this.state.Position);
            this.client.SetLockType (this.token);
            this.client.SetLockId (this.state.Alias);
        }

        public CalDavClient GetClient() {
            return this.client;
        }

        /// <summary>
        /// The client is updated before the local field, so if that call throws, the local value
        /// keeps its old contents; the other setters follow the same order.
        /// </summary>
        public void SetToken(string value) {
            if (this.client != null) {
                this.client.SetLockType (value);
            }

            this.token = value;
        }

        public void SetName(string value) {
            if (this.client != null) {
                this.client.SetScope (value);
            }

            this.state.Name = value;
        }

        public void SetAttendees(string value) {
            if (this.client != null) {
                ((WebDavResource) this.client).SetAttendees (value);
            }

            this.attendees = value;
        }

        public void SetAlias(string value) {
            if (this.client != null) {
                this.client.SetLockId (value);
            }

            this.state.Alias = value;
        }

        public void SetPosition(int value) {
            if (this.client != null) {
                this.client.SetTimeout (value);
            }

            this.state.Position = value;
        }

        /// <summary>
        /// Each getter prefers the attached client, so a value changed on the client directly is
        /// what the proxy reports.
        /// </summary>
        public string GetToken() {
            return this.client == null ? this.token : ((WebDavResource) this.client).GetLockType();
        }

        public string GetName() {
            return this.client == null ? this.state.Name : this.client.GetScope();
        }

        public string GetAttendees() {
            return this.client == null ? this.attendees : ((WebDavResource) this.client).GetRecurrenceRules();
        }

        public string GetAlias() {
            return this.client == null ? this.state.Alias : this.client.GetLockId();
        }

        public int GetPosition() {
            return this.client == null ? this.state.Position : this.client.GetTimeout();
        }

        public object Clone() {
            return this.MemberwiseClone ();
        }
    }
}
