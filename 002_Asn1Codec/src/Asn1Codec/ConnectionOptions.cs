/*
 * Holds an identifier, a range and four strings kept in a ConnectionData, which the setters name
 * rule, exception rule, dates and exception dates. All fields are empty after construction or
 * Reset. Copy builds a separate instance field by field, and AreEqual compares two instances,
 * treating null as an instance whose fields are all empty.
 */
namespace Asn1Codec {
    using System;

    internal sealed class ConnectionOptions {
        private string identifier;
        /// <summary>
        /// SetRule and GetRule use parts.M, the exception rule uses x, the dates use u and the
        /// exception dates use F.
        /// </summary>
        private MelmeTro.AppOps.BuildConnectionString.ConnectionData parts = new MelmeTro.AppOps.BuildConnectionString.ConnectionData();
        private string range;

        public ConnectionOptions() {
            this.identifier = "";
            this.parts.M = "";
            this.parts.x = "";
            this.parts.u = "";
            this.parts.F = "";
            this.range = "";
            this.Reset ();
        }

        /// <summary>
        /// Sets every field back to empty text. The constructor calls it after its own assignments,
        /// so a new instance and a reset one end in the same state.
        /// </summary>
        public void Reset() {
            this.identifier = "";
            this.parts.x = "";
            this.parts.M = "";
            this.parts.u = "";
            this.parts.F = "";
            this.range = "";
        }

        public void SetIdentifier(string value) {
            this.identifier = value;
        }

        public void SetRule(string value) {
            this.parts.M = value;
        }

        public void SetExceptionRule(string value) {
            this.parts.x = value;
        }

        public void SetDates(string value) {
            this.parts.u = value;
        }

        public void SetExceptionDates(string value) {
            this.parts.F = value;
        }

        public void SetRange(string value) {
            this.range = value;
        }

        public string GetIdentifier() {
            return this.identifier;
        }

        public string GetRule() {
            return this.parts.M;
        }

        public string GetExceptionRule() {
            return this.parts.x;
        }

        public string GetDates() {
            return this.parts.u;
        }

        public string GetExceptionDates() {
            return this.parts.F;
        }

        public string GetRange() {
            return this.range;
        }

        public object Clone() {
            return this.MemberwiseClone ();
        }

        /// <summary>
        /// Null gives null. A non-null object of another type gives a fresh instance with every
        /// field empty, because the as cast yields null and nothing is copied. Values are assigned
        /// into the copy's own parts object.
        /// </summary>
        public static ConnectionOptions Copy(object source) {
            if (source == null) {
                return null;
            }

            ConnectionOptions copy = new ConnectionOptions();
            ConnectionOptions original = source as ConnectionOptions;
            if (original != null) {
                copy.identifier = original.identifier;
                copy.parts.M = original.parts.M;
                copy.parts.x = original.parts.x;
                copy.parts.u = original.parts.u;
                copy.parts.F = original.parts.F;
                copy.range = original.range;
            }

            return copy;
        }

        /// <summary>
        /// A null side is replaced by a newly built instance, so null is checked as if it were an
        /// empty instance. A non-null argument of another type throws InvalidCastException at the
        /// cast. The &amp;&amp; chain stops at the first unequal field, and range is compared last,
        /// with Equals.
        /// </summary>
        public static bool AreEqual(object first, object second) {
            ConnectionOptions left = first == null ? new ConnectionOptions() : (ConnectionOptions) first;
            ConnectionOptions right = second == null ? new ConnectionOptions() : (ConnectionOptions) second;
            return MelmeTro.unauth_rst.StringsEqual<string, string>(left.identifier, right.identifier, 687, 722) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.M, right.parts.M, 345, 292) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.x, right.parts.x, 887, 778) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.u, right.parts.u, 458, 439) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.F, right.parts.F, 955, 966) && left.range.Equals (right.range);
        }
    }
}
