/*
 * Holds firewall connection settings and derives an authorization string from the user and
 * password. A DecodeState doubles as storage: its Text holds the user, and its Complete flag, set
 * only through SetConnected, marks the connection as live. While that flag is true, the setters
 * for authorization, host, password, port, type, user and auto-detect throw CodecException 211, so
 * these must be changed before connecting. Auto-detect and the header value are kept in the
 * inherited IsFinished and CommandName.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Timers;
using System.Web.Security;

namespace Ciphers {
    internal sealed class FirewallSettings : CommandBase {
        private string authorization;

        private string host;

        private string password;

        private int port;

        private int proxyType;

        private string bypassList;

        private bool enabled;

        private HuffmanDecoder.DecodeState state;

        public FirewallSettings() {
            this.state = new HuffmanDecoder.DecodeState();
            bool flag = false;
            this.state.Complete = flag;
            this.authorization = "";
            this.host = "";
            this.password = "";
            this.port = 0;
            this.proxyType = 0;
            string s = "";
            this.state.Text = s;
            base.IsFinished = false;
            this.bypassList = "";
            base.CommandName = "";
            this.enabled = true;
        }

        /// <summary>
        /// Defaults come first, then the setters run in this order. The port is stored before
        /// SetProxyType so that a port of 0 can be replaced by the type's default. SetUser runs
        /// last so the authorization computed inside SetPassword is recomputed once the user is in
        /// place.
        /// </summary>
        public FirewallSettings(string v, string z, int ag, int ai, string am) {
            this.state = new HuffmanDecoder.DecodeState();
            bool flag = false;
            this.state.Complete = flag;
            this.authorization = "";
            this.host = "";
            this.password = "";
            this.port = 0;
            this.proxyType = 0;
            string s = "";
            this.state.Text = s;
            base.IsFinished = false;
            this.bypassList = "";
            base.CommandName = "";
            this.enabled = true;
            this.SetHost(v);
            this.SetPassword(z);
            this.SetPort(ag);
            this.SetProxyType(ai);
            this.SetUser(am);
        }

        /// <summary>
        /// Returns the string derived by UpdateAuthorization, or one stored through
        /// SetAuthorization; it is "" when both user and password are empty.
        /// </summary>
        public string GetOsMajorVersion() {
            return this.authorization;
        }

        public string GetHost() {
            return this.host;
        }

        public string GetPassword() {
            return this.password;
        }

        public int GetPort() {
            return this.port;
        }

        public int GetProxyType() {
            return this.proxyType;
        }

        public string GetUser() {
            return this.state.Text;
        }

        /// <summary>
        /// Reports the connected flag that SetConnected writes and that the guarded setters check.
        /// </summary>
        public bool GetDotNetVersionString() {
            return this.state.Complete;
        }

        public bool IsAutoDetectSet() {
            return base.IsFinished;
        }

        public string GetBypassList() {
            return this.bypassList;
        }

        public string GetHeaderValue() {
            return base.CommandName;
        }

        /// <summary>
        /// Stores v directly, but any later SetUser or SetPassword call overwrites it with a value
        /// derived from those two.
        /// </summary>
        public void SetAuthorization(string v) {
            bool flag = this.state.Complete;
            if (flag)
                throw new CodecException(211, "Cannot change Firewall Authorization while connected.");
            if (v == null)
                v = "";
            this.authorization = v;
        }

        public void SetHost(string v) {
            bool flag = this.state.Complete;
            if (flag)
                throw new CodecException(211, "Cannot change Firewall Host while connected.");
            if (v == null)
                v = "";
            this.host = v;
        }

        public void SetPassword(string v) {
            bool flag = this.state.Complete;
            if (flag)
                throw new CodecException(211, "Cannot change Firewall Password while connected.");
            if (v == null)
                v = "";
            this.password = v;
            this.UpdateAuthorization();
        }

        public void SetPort(int v) {
            bool flag = this.state.Complete;
            if (flag)
                throw new CodecException(211, "Cannot change Firewall Port while connected.");
            this.port = v;
        }

        public void SetProxyType(int v) {
            bool flag = this.state.Complete;
            if (flag)
                throw new CodecException(211, "Cannot change Firewall Type while connected.");
            this.proxyType = v;
            // A default port is filled in only when none is set and the type is non-zero. With
            // port 0, type 1 gives 80 and any other non-zero type gives 1080; with port 8080, or
            // with type 0, the port is left as it is.
            flag = (this.port != 0 || v == 0);
            if (!flag)
                this.port = ((v == 1) ? 80 : 1080);
        }

        public void SetUser(string v) {
            bool flag = this.state.Complete;
            if (flag)
                throw new CodecException(211, "Cannot change Firewall User while connected.");
            string obj;
            if (v == null)
                obj = "";
            else
                obj = v;
            this.state.Text = obj;
            this.UpdateAuthorization();
        }

        public void SetAutoDetect(bool v) {
            bool flag = this.state.Complete;
            if (flag)
                throw new CodecException(211, "Cannot change Firewall AutoDetect while connected.");
            base.IsFinished = v;
        }

        /// <summary>
        /// Unlike the guarded setters, the bypass list, header value and enabled flag can change
        /// while connected, and a null bypass list is stored as null.
        /// </summary>
        public void SetBypassList(string v) {
            this.bypassList = v;
        }

        public void SetHeaderValue(string v) {
            base.CommandName = v;
        }

        private void UpdateAuthorization() {
            // Authorization is cleared only when both user and password are empty; a user with no
            // password, or the reverse, still yields a value.
            bool flag = AtomFeedWriter3.GetStringLength<string>(this.state.Text, 'Ϊ', 982) != 0 || AtomFeedWriter3.GetStringLength<string>(this.password, 'ʰ', 716) != 0;
            if (!flag) {
                this.authorization = "";
            } else {
                // Credentials are joined as user:password, e.g. "bob" and "pw" give "bob:pw".
                // Their UTF-8 bytes are passed through the transcoder with format 1 and 65535, and
                // its output is read back as ASCII text.
                string credentials = Pbkdf2.JoinStrings<string, string, string>(this.state.Text, ":", this.password, 'ȟ', 'ȗ');
                Transcoder transcoder = new Transcoder(null, new object());
                transcoder.format = 1;
                transcoder.x(65535);
                transcoder.M(EncodingUtilities.EncodeUtf8(credentials));
                // A CodecException from Process is caught here, so it never reaches the setter,
                // and authorization takes whatever L() then returns.
                try {
                    transcoder.Process(2);
                } catch (CodecException) {
                }
                this.authorization = Asn1Codec.PemEncodingHelper.DecodeAsciiText(transcoder.L());
            }
        }

        public bool IsEnabled() {
            return this.enabled;
        }

        public void SetEnabled(bool v) {
            this.enabled = v;
        }

        public void SetConnected(bool v) {
            this.state.Complete = v;
        }
        /// <summary>
        /// Returns time shifted by days, where a fraction adds part of a day and a negative value
        /// moves back; the caller's variable is not reassigned.
        /// </summary>
        internal static System.DateTime ComputeExpiry(ref System.DateTime time, double days, int key1, int key2)
        {
            return time.AddDays(days);
        }
    }
}
