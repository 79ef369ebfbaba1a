/*
 * Holds firewall connection settings: host, port, type, user, password, a derived authorization
 * string, realm and flags. Most of them live in one settings object, and the port lives in
 * base.Flags. Most setters refuse changes while the connected flag is set, so settings must be
 * changed before SetConnected(true). Changing the user or the password rebuilds the authorization
 * from both.
 */
namespace Asn1Codec
{
    internal sealed class FirewallSettings2 : ProtocolBase
    {
        private string user;
        private MelmeTro.help.odata.pg_RSBcontinue_rst.aqm settings;
        /// <summary>
        /// A new instance starts disconnected and enabled, with port and type 0 and every string
        /// empty.
        /// </summary>
        public FirewallSettings2() : base()
        {
            settings = new MelmeTro.help.odata.pg_RSBcontinue_rst.aqm();
            settings.H = false;
            settings.K = "";
            settings.f = "";
            settings.m = "";
            base.Flags = 0;
            settings.q = 0;
            this.user = "";
            settings.p = false;
            settings.G = "";
            settings.b = "";
            settings.Y = true;
        }
        /// <summary>
        /// The setters run in this order for two reasons. A nonzero port is already in place when
        /// SetFirewallType runs, so it is kept. The authorization is rebuilt after the password and
        /// again after the user, ending with both.
        /// </summary>
        public FirewallSettings2(string host, string password, int port, int firewallType, string user) : this()
        {
            this.SetHost(host);
            this.SetPassword(password);
            this.SetPort(port);
            this.SetFirewallType(firewallType);
            this.SetUser(user);
        }
        public string GetAuthorization()
        {
            return settings.K;
        }
        public string GetHost()
        {
            return settings.f;
        }
        public string GetPassword()
        {
            return settings.m;
        }
        /// <summary>
        /// Returns the port, which SetPort and SetFirewallType store in base.Flags.
        /// </summary>
        public int GetOperatingSystemMajor()
        {
            return base.Flags;
        }

        public int GetFirewallType()
        {
            return settings.q;
        }
        /// <summary>
        /// Returns the user set by SetUser.
        /// </summary>
        public string GetFrameworkName()
        {
            return this.user;
        }
        public bool IsConnected()
        {
            return this.settings.H;
        }
        public bool IsAutoDetect()
        {
            return this.settings.p;
        }
        /// <summary>
        /// Returns the value set by SetDomain.
        /// </summary>
        public string GetDotNetVersionLabel()
        {
            return settings.G;
        }
        public string GetRealm()
        {
            return this.settings.b;
        }
        /// <summary>
        /// Overrides the derived authorization directly, and a later SetUser or SetPassword
        /// replaces it. A null argument is stored as an empty string.
        /// </summary>
        public void SetAuthorization(string authorization)
        {
            if (this.settings.H)
            {
                throw new MimeCodecException(211, "Cannot change Firewall Authorization while connected.");
            }
            settings.K = authorization != null ? authorization : "";
        }
        public void SetHost(string hostName)
        {
            if (this.settings.H)
            {
                throw new MimeCodecException(211, "Cannot change Firewall Host while connected.");
            }
            settings.f = hostName != null ? hostName : "";
        }
        public void SetPassword(string password)
        {
            if (this.settings.H)
            {
                throw new MimeCodecException(211, "Cannot change Firewall Password while connected.");
            }
            settings.m = password != null ? password : "";
            UpdateAuthorization();
        }
        public void SetPort(int port)
        {
            if (this.settings.H)
            {
                throw new MimeCodecException(211, "Cannot change Firewall Port while connected.");
            }
            base.Flags = port;
        }
        /// <summary>
        /// Fills in a default port only while none is set. With port 0, type 1 gives 80 and any
        /// other nonzero type gives 1080, so SetFirewallType(2) on a fresh instance sets the port
        /// to 1080. Type 0, or a port already set, leaves the port unchanged.
        /// </summary>
        public void SetFirewallType(int type)
        {
            if (this.settings.H)
            {
                throw new MimeCodecException(211, "Cannot change Firewall Type while connected.");
            }
            this.settings.q = type;
            if (base.Flags == 0 && type != 0)
            {
                base.Flags = (type != 1 ? 1080 : 80);
            }
        }
        public void SetUser(string description)
        {
            if (this.settings.H)
            {
                throw new MimeCodecException(211, "Cannot change Firewall User while connected.");
            }
            this.user = description != null ? description : "";
            UpdateAuthorization();
        }
        public void SetAutoDetect(bool val)
        {
            if (this.settings.H)
            {
                throw new MimeCodecException(211, "Cannot change Firewall AutoDetect while connected.");
            }
            this.settings.p = val;
        }
        /// <summary>
        /// Unlike the guarded setters, SetDomain and SetRealm also work while connected, and they
        /// store null as given.
        /// </summary>
        public void SetDomain(string b1)
        {
            this.settings.G = b1;
        }
        public void SetRealm(string b1)
        {
            this.settings.b = b1;
        }
        private void UpdateAuthorization()
        {
            // When both user and password measure zero length, the authorization is cleared.
            // Otherwise it is built from the user, a colon and the password.
            if (ValueHelper.MeasureStringLength<string>(this.user, 878, 891) != 0 || ValueHelper.MeasureStringLength<string>(settings.m, 196, 209) != 0)
            {
                TextCodec2 codec = new TextCodec2(null, new object());
                codec.operation = 1;
                codec.SetLineLengthValue(65535);
                // The combined text is turned into bytes and run through the codec with a 65535
                // line length. The output bytes, decoded back to text, become the authorization.
                codec.SetInputBytes(PemEncodingHelper.EncodeDefault(MessageFormatter.FormatMessage<string, string, string>(this.user, ":", settings.m, '\u026E', 578)));
                try
                {
                    // A MimeCodecException from the run is swallowed, so the authorization then
                    // becomes whatever output the codec holds.
                    codec.RunOperation(2);
                }
                catch (MimeCodecException)
                {
                }
                settings.K = PemEncodingHelper.DecodeAsciiText(codec.GetOutputBytes());
                return;
            }
            settings.K = "";
        }

        public bool IsEnabled()
        {
            return this.settings.Y;
        }
        /// <summary>
        /// SetEnabled and SetConnected are never blocked. Setting connected to true locks the
        /// guarded setters until it is cleared.
        /// </summary>
        public void SetEnabled(bool b)
        {
            this.settings.Y = b;
        }
        public void SetConnected(bool b)
        {
            this.settings.H = b;
        }
    }
}
