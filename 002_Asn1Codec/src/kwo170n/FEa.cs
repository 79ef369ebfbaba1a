using System;

namespace kwo170n {
    /// <summary>This class represents a PGP key. A key is a pair of a public key and a secret key. A null value indicates that the part is not available.</summary>
    internal sealed class FEa : Asn1Codec.KeyBase {
        private Fi.zr state;
        /// <summary>Public key (maybe null).</summary>
        private FRQ publicKey;
        /// <summary>Secret key (maybe null).</summary>
        private FRQ secretKey;
        /// <summary>Reference to the keyring.</summary>
        private FRB keyring;
        /// <summary>Monitor verifying the user IDs (maybe null).</summary>
        private FEB monitor;
        /// <summary>Pattern the key was loaded with.</summary>
        private GrowableByteBuffer pattern;


        /// <summary>Constructs a new, empty key.</summary>
        public FEa() {
            state = new Fi.zr();
            state.n = new GrowableByteBuffer();
            pattern = new GrowableByteBuffer();
            state.t = new GrowableByteBuffer();
            publicKey = null;
            secretKey = null;
            keyring = null;
            monitor = null;
            state.u = null;
        }

        /// <summary>Constructor that loads the first key in the pubring and secring of a directory.</summary>
        /// <param name="directory">Key directory containing the public keyring and the secret keyring.</param>
        public FEa(string directory) : this(directory, "*") {
        }

        /// <summary>Constructor that loads the first key in the byte array representing the keyring.</summary>
        /// <param name="keyringBuffer">Buffer containing the keyring.</param>
        public FEa(byte[] keyringBuffer) : this(keyringBuffer, "*") {
        }

        /// <summary>Constructor that loads a key from the first matched key in the pubring and secring.</summary>
        /// <param name="directory">Key directory containing the public keyring and the secret keyring.</param>
        /// <param name="searchPattern">Pattern string: a key id, a user ID, an e-mail address or a user name.</param>
        public FEa(string directory, string searchPattern) {
            state = new Fi.zr();
            state.n = new GrowableByteBuffer();
            pattern = new GrowableByteBuffer();
            state.t = new GrowableByteBuffer();
            this.f(directory, "pubring.gpg", "secring.gpg", searchPattern);
        }

        /// <summary>Constructor that loads a key from the first matched key in the given keyring files.</summary>
        /// <param name="directory">Key directory containing the keyrings.</param>
        /// <param name="publicFileName">Public keyring file name.</param>
        /// <param name="secretFileName">Secret keyring file name.</param>
        /// <param name="searchPattern">Pattern string.</param>
        public FEa(string directory, string publicFileName, string secretFileName, string searchPattern) {
            state = new Fi.zr();
            state.n = new GrowableByteBuffer();
            pattern = new GrowableByteBuffer();
            state.t = new GrowableByteBuffer();
            this.f(directory, publicFileName, secretFileName, searchPattern);
        }

        /// <summary>Constructor that loads a key from the byte array representing the keyring.</summary>
        /// <param name="keyringBuffer">Buffer containing the keyring.</param>
        /// <param name="searchPattern">Pattern string.</param>
        public FEa(byte[] keyringBuffer, string searchPattern) {
            state = new Fi.zr();
            state.n = new GrowableByteBuffer();
            pattern = new GrowableByteBuffer();
            state.t = new GrowableByteBuffer();
            this.T(keyringBuffer, keyringBuffer.Length, searchPattern);
        }

        /// <summary>Loads a key from the first matched key in the pubring and secring.</summary>
        /// <param name="directory">Key directory containing the public keyring and the secret keyring.</param>
        /// <param name="publicFileName">Public keyring file name.</param>
        /// <param name="secretFileName">Secret keyring file name.</param>
        /// <param name="searchPattern">Pattern string: a key id, a user ID, an e-mail address or a user name.</param>
        public void f(string directory, string publicFileName, string secretFileName, string searchPattern) {
            pattern.m(searchPattern);

            this.qZ();

            this.S(directory, publicFileName, secretFileName);
            FEa found = this.JM(searchPattern);
            bool loaded = !(found == null);

            if (!loaded) {
                throw new CodedException(114, FgL.pH(114));

            }

            this.JF(found);
        }

        /// <summary>Loads a key from the first matched key in the keyring buffer.</summary>
        /// <param name="keyringBuffer">Buffer containing the keyring.</param>
        /// <param name="bufferLength">Buffer length.</param>
        /// <param name="searchPattern">Pattern string: a key id, a user ID, an e-mail address or a user name.</param>
        public void T(byte[] keyringBuffer, int bufferLength, string searchPattern) {
            pattern.m(searchPattern);

            this.qZ();

            this.nk(keyringBuffer, bufferLength);
            FEa found = this.JM(searchPattern);
            bool loaded = !(found == null);

            if (!loaded) {
                throw new CodedException(114, FgL.pH(114));

            }

            this.JF(found);
        }

        /// <summary>Gets the pattern the key was loaded with.</summary>
        /// <returns>Pattern string.</returns>
        public string T() {
            string text = pattern.i();
            return text;
        }


        /// <summary>Gets the key id.</summary>
        /// <returns>If failed, null.</returns>
        public string v() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.Q(buffer);
            string keyId = buffer.i();
            return keyId;
        }


        /// <summary>Puts the key id.</summary>
        public void Q(GrowableByteBuffer output) {
            FRQ key;
            bool hasKey = !this.qa();

            if (!hasKey) {
                return;
            }

            key = this.Jv(true);
            key.O(output);
        }

        /// <summary>Gets the key id in hexadecimals.</summary>
        /// <returns>If failed, null.</returns>
        public string L() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.J(buffer);
            string keyId = buffer.i();
            return keyId;
        }


        /// <summary>Gets the key id in hexadecimals.</summary>
        public void J(GrowableByteBuffer output) {
            FRQ key;
            bool hasKey = !qa();

            if (!hasKey) {
                return;
            }

            key = this.Jv(true);
            key.C(output);
        }

        /// <summary>Gets the key fingerprint.</summary>
        /// <returns>If failed, null.</returns>
        public string P() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.i(buffer);
            string fingerprint = buffer.i();
            return fingerprint;
        }


        /// <summary>Gets the key fingerprint.</summary>
        public void i(GrowableByteBuffer output) {
            FRQ key;
            bool hasKey = !this.qa();

            if (!hasKey) {
                return;
            }

            key = this.Jv(true);
            key.L(output);
        }

        /// <summary>Gets the public key Base64 encoded representation of the key. It is the body part of an <c>.asc</c> file.</summary>
        /// <returns>If failed, null.</returns>
        public string r() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.v(buffer);
            string encoded = buffer.i();
            return encoded;
        }

        /// <summary>Gets the public key Base64 encoded representation of the key.</summary>
        public void v(GrowableByteBuffer output) {
            GrowableByteBuffer encoded;
            FRQ key;
            bool hasKey = !qa();
            if (!hasKey) {
                return;
            }

            encoded = new GrowableByteBuffer();
            key = Jv(true);

            key.B(encoded);
            FgL.L(encoded);
            output.y(encoded.i(), encoded.O());
        }

        /// <summary>Gets the stored passphrase.</summary>
        /// <returns>Passphrase.</returns>
        public string E() {
            string passphrase = this.state.n.i();
            return passphrase;
        }

        /// <summary>Sets the stored passphrase.</summary>
        /// <param name="passphrase">New passphrase.</param>
        public void L(string passphrase) {
            state.n.m(passphrase);
        }

        /// <summary>Gets the creation time.</summary>
        /// <returns>Creation time string.</returns>
        public string u() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.O(buffer);
            string created = buffer.i();
            return created;
        }


        /// <summary>Gets the creation time.</summary>
        public void O(GrowableByteBuffer output) {
            FRQ key;
            bool hasKey = !qa();

            if (!hasKey) {
                return;
            }

            key = Jv(true);
            key.P(output);
        }

        /// <summary>Gets the phase string of the key.</summary>
        /// <returns>Phase string if the key is available, empty string otherwise.</returns>
        public string y() {
            FRQ key;
            string phase;
            bool hasKey = !qa();

            if (!hasKey) {
                phase = "";

            } else {
                key = this.Jv(true);
                phase = key.v();
            }

            return phase;
        }

        /// <summary>Gets the key size.</summary>
        /// <returns>Key size in bits.</returns>
        public int a() {
            FRQ key;
            int size;
            bool hasKey = !qa();

            if (!hasKey) {
                size = 0;

            } else {
                key = Jv(true);
                size = key.T();
            }

            return size;
        }

        /// <summary>Gets the key type.</summary>
        /// <returns>PGP key type.</returns>
        public int S() {
            FRQ key;
            int type;
            bool hasKey = !qa();

            if (!hasKey) {
                type = 0;
            } else {
                key = Jv(true);
                type = key.X();
            }

            return type;
        }

        /// <summary>Indicates whether the secret key is available.</summary>
        /// <returns>True iff the secret key is available.</returns>
        public bool f() {
            bool available = !(secretKey == null);
            return available;
        }

        /// <summary>Indicates whether the public key is available.</summary>
        /// <returns>True iff the public key is available.</returns>
        public bool w() {
            bool available = !(publicKey == null);
            return available;
        }

        public bool O() {
            bool result = publicKey != null && publicKey.O();
            return result;
        }

        public string H() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.S(buffer);
            string text = buffer.i();
            return text;
        }

        public void S(GrowableByteBuffer output) {
            bool hasKey = !this.qa();

            if (!hasKey) {
                return;
            }

            FgL.Wa(N(), output);
        }

        /// <summary>Gets the user ID count.</summary>
        /// <returns>Number of user IDs.</returns>
        public int N() {
            FRQ key;
            int count;
            bool hasKey = !this.qa();

            if (!hasKey) {
                count = 0;

            } else {
                key = Jv(true);
                count = key.r();
            }

            return count;
        }

        /// <summary>Gets user attribute count.</summary>
        /// <returns>Number of user attributes.</returns>
        public int Z() {
            FRQ key;
            int count;
            bool hasKey = !this.qa();

            if (!hasKey) {
                count = 0;

            } else {
                key = Jv(false);
                count = key.K();
            }

            return count;
        }

        /// <summary>Gets the key flags.</summary>
        /// <returns>Key flags string.</returns>
        public string qT() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.a(buffer);
            string flags = buffer.i();
            return flags;
        }

        /// <summary>Gets the key flags.</summary>
        public void a(GrowableByteBuffer output) {
            FRQ key;
            bool hasKey = !qa();

            if (!hasKey) {
                return;
            }

            key = Jv(true);
            key.S(output);

        }

        /// <summary>Selects the key matching the pattern.</summary>
        /// <param name="searchPattern">Pattern of the key to select.</param>
        public void B(string searchPattern) {
            FEa found;
            bool noMonitor = monitor == null;
            if (!noMonitor) {
                monitor.Vb(searchPattern);

            } else {
                bool hasKeyring = keyring != null;
                if (!hasKeyring) {
                    return;
                }

                pattern.m(searchPattern);
                found = JM(searchPattern);
                bool loaded = !(found == null);

                if (!loaded) {
                    throw new CodedException(114, FgL.pH(114));

                }

                JF(found);
            }
        }

        /// <summary>Gets the latest self signature time of an user ID.</summary>
        /// <returns>Self signature time string if self signature found, <c>""(empty string)</c> otherwise.</returns>
        public string qv() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.WQ(buffer);
            string time = buffer.i();
            return time;
        }

        /// <summary>Gets the latest self signature time of an user ID.</summary>
        public void WQ(GrowableByteBuffer output) {
            GrowableByteBuffer times;
            bool hasKey = w() || this.f();

            if (!hasKey) {
                return;
            }

            times = new GrowableByteBuffer();
            FRQ.v(qO(), times);
            FEY.v(output, times.w(), times.O(), 1);
        }

        /// <summary>Gets the latest trust signature time of an user ID.</summary>
        /// <returns>Trust signature time string if trust signature found, <c>""(empty string)</c> otherwise.</returns>
        public string qL() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.WJ(buffer);
            string time = buffer.i();
            return time;
        }

        /// <summary>Gets the latest trust signature time of an user ID.</summary>
        public void WJ(GrowableByteBuffer output) {
            GrowableByteBuffer times;
            bool hasSecret = this.f();

            if (!hasSecret) {
                return;
            }

            times = new GrowableByteBuffer();
            FRQ.v(qH(), times);
            FEY.v(output, times.w(), times.O(), 2);
        }

        /// <summary>Gets All expiration times as a lump binary data.</summary>
        /// <returns>If no expiration times found, null.</returns>
        public byte[] qP() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.Wi(buffer);
            object data = buffer.w();
            return data as byte[];
        }

        /// <summary>Gets All expiration times as a lump binary data.</summary>
        public void Wi(GrowableByteBuffer output) {
            ObjectVector times = new ObjectVector();

            bool skip = !this.w();

            if (!skip) {
                ListAddProxy.R<object, System.Collections.ArrayList>(times, qO(), 420, 455);
            }
            skip = !this.f();

            if (!skip) {
                ListAddProxy.R<object, System.Collections.ArrayList>(times, qH(), 45, 78);
            }
            bool found = times.v() > 0;

            if (!found) {
                return;
            }

            FRQ.O(times, output);
        }

        /// <summary>Reads a key from a byte array and sets it to the variables.</summary>
        /// <param name="keys">Byte array representing a key.</param>
        public void Wv(byte[] keys) {
            this.N(keys, 0, keys.Length);
        }

        /// <summary>Reads a key from a byte array and sets it to the variables.</summary>
        /// <param name="keys">Byte array representing a key.</param>
        /// <param name="offset">Offset at which the key information begins.</param>
        /// <param name="length">Key information length.</param>
        public void N(byte[] keys, int offset, int length) {
            FEa found;

            bool hasData = keys != null && length > 0;

            if (!hasData) {
                return;
            }

            pattern.m("*");

            this.qZ();

            nk(TextByteUtil.S(keys, offset, length), length);
            found = this.JM("*");

            bool loaded = !(found == null);

            if (!loaded) {
                throw new CodedException(114, FgL.pH(114));

            }

            JF(found);
        }

        /// <summary>Sets the primary user ID of the key.</summary>
        /// <param name="subpacket">Primary user ID subpacket.</param>
        public void WL(GrowableByteBuffer subpacket) {
            FRQ key = Jv(true);

            key.Q(subpacket);
        }

        /// <summary>Sets the expiration time of the key.</summary>
        /// <param name="subpacket">Key expiration time subpacket.</param>
        public void WO(GrowableByteBuffer subpacket) {
            FRQ key = Jv(true);

            key.a(subpacket);
        }

        /// <summary>Sets the key flag of the key.</summary>
        /// <param name="subpacket">Key flags subpacket.</param>
        public void WS(GrowableByteBuffer subpacket) {
            FRQ key = this.Jv(true);

            key.K(subpacket);
        }

        /// <summary>Indicates the key is revoked or not.</summary>
        /// <returns>True if revoked.</returns>
        public bool qr() {
            FRQ key = this.Jv(false);
            bool revoked = key.J();
            return revoked;
        }

        /// <summary>Gets the primary user ID status.</summary>
        /// <returns>One of the primary user ID status strings.</returns>
        public string qE() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            Wa(buffer);
            string status = buffer.i();
            return status;
        }

        /// <summary>Gets the primary user ID status.</summary>
        public void Wa(GrowableByteBuffer output) {
            FRQ key;
            bool hasKey = !this.qa();

            if (!hasKey) {
                return;
            }

            key = Jv(false);
            key.E(output);
        }

        /// <summary>Gets the key expiration time.</summary>
        /// <returns>Key expiration time in relative seconds, zero if not exist.</returns>
        public int qu() {
            FRQ key;
            int expiration;
            bool hasKey = !this.qa();

            if (!hasKey) {
                expiration = 0;

            } else {
                key = Jv(false);
                expiration = key.D();
            }

            return expiration;
        }

        /// <summary>Gets the revocation reason.</summary>
        /// <returns>Revocation reason string.</returns>
        public string qy() {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.WB(buffer);
            string reason = buffer.i();
            return reason;
        }

        /// <summary>Gets the revocation reason.</summary>
        public void WB(GrowableByteBuffer output) {
            FRQ key;
            bool hasKey = !qa();

            if (!hasKey) {
                return;
            }

            key = Jv(false);

            key.y(output);
        }

        /// <summary>Indicates the key is null or not.</summary>
        /// <returns>True iff the key is null.</returns>
        public bool qa() {
            bool empty = secretKey == null && publicKey == null;
            return empty;
        }

        public void qS() {
            this.publicKey = null;
            this.secretKey = null;
            this.keyring = null;
            this.monitor = null;
            this.state.u = null;
            this.state.n.D();
            this.state.t.D();
        }

        public void nI(byte code, FRX item) {
            this.qN();

            bool hasSecret = this.f();

            if (!hasSecret) {
                throw new CodedException(114, "The secret key is not available in the current key.");
            }

            this.qH().f(code, item);
        }

        /// <summary>Adds an user ID signature to the key.</summary>
        /// <param name="sha1">Resulting SHA-1 hash value.</param>
        /// <param name="signatureClass">Signature class value.</param>
        /// <param name="s2k">An S2K.</param>
        public void H(System.Security.Cryptography.HashAlgorithm sha1, byte signatureClass, FFS s2k) {
            this.qN();
            GrowableByteBuffer passphrase;

            bool hasHash = !(sha1 == null);

            if (!hasHash) {
                return;
            }

            bool hasSecret = this.f();

            if (!hasSecret) {
                throw new CodedException(114, "The secret key is not available in the current key.");

            }

            passphrase = new GrowableByteBuffer();
            this.tS(passphrase);

            qH().E(sha1, signatureClass, passphrase.i(), s2k);
        }

        /// <summary>Verifies a signature.</summary>
        /// <param name="signature">Signature to verify.</param>
        /// <param name="text">Signed text.</param>
        /// <param name="hash">Hash value.</param>
        /// <returns><c>true</c> if verification is succeeded, <c>false</c> otherwise.</returns>
        public bool B(FFS signature, string text, System.Security.Cryptography.HashAlgorithm hash) {
            this.qN();

            bool verified;

            bool hasInput = signature != null && hash != null;

            if (!hasInput) {
                verified = false;

            } else {
                bool hasKey = w() || this.f();

                if (!hasKey) {
                    throw new CodedException(114, "The public key is not available in the current key.");

                }

                verified = qO().H(signature, text, hash);
            }

            return verified;
        }

        internal FEa tQ(string searchPattern) {
            FEa found;
            bool hasKeyring = !(keyring == null);

            if (!hasKeyring) {
                found = null;

            } else {
                found = JM(searchPattern);
            }

            return found;
        }

        internal void tJ(FFE signature) {
            this.qN();
            GrowableByteBuffer passphrase;

            bool hasSignature = !(signature == null);

            if (!hasSignature) {
                return;
            }

            bool hasSecret = this.f();

            if (!hasSecret) {
                throw new CodedException(114, "The secret key is not available in the current key.");
            }

            passphrase = new GrowableByteBuffer();
            this.tS(passphrase);
            qH().Q(signature, passphrase.i());
        }

        internal void ti(FFE signature) {
            this.qN();

            bool hasSignature = !(signature == null);

            if (!hasSignature) {
                return;
            }

            bool hasKey = w() || this.f();

            if (!hasKey) {
                throw new CodedException(114, "The public key is not available in the current key.");

            }

            qO().OU(signature);
        }

        internal void O(string userId, FEa issuer, byte signatureClass) {
            this.qN();
            GrowableByteBuffer passphrase;

            bool issuerHasSecret = issuer.f();

            if (!issuerHasSecret) {
                throw new CodedException(114, "The secret key is not available in the issuer key.");
            }

            passphrase = new GrowableByteBuffer();
            issuer.tS(passphrase);
            bool skip = !w();

            if (!skip) {
                qO().P(issuer.qH(), passphrase.i(), signatureClass, userId);
            }

            skip = !this.f();

            if (!skip) {
                qH().P(issuer.qH(), passphrase.i(), signatureClass, userId);
                bool hasPublic = w();

                if (!hasPublic) {
                    tB(new FRQ());
                    qH().r(qO());
                }
            }
        }

        internal void qf() {
            qN();

            bool hasMonitor = !(monitor == null);

            if (!hasMonitor) {
                throw new CodedException(508, "No UserIdSetMonitor, should not happen!");
            }

            GrowableByteBuffer timeText = new GrowableByteBuffer();
            GrowableByteBuffer expirationText = new GrowableByteBuffer();
            GrowableByteBuffer countText = new GrowableByteBuffer();

            ObjectVector userIds = (ObjectVector)(object)Jv(true).w();

            for (int index = 0; index < userIds.v(); index++) {
                FRw userId = (FRw)userIds.r(index);
                long time = userId.D();

                timeText.D();
                expirationText.D();
                countText.D();

                FgL.Wa(userId.C(), countText);
                FgL.df(time, "dd-MMM-yyyy HH:mm:ss", timeText);
                FgL.Z(userId.E(), time, expirationText);

                monitor.I(userId.N(), userId.u(), FgL.QN(userId.K()), userId.a(), userId.C(), countText.i(), timeText.i(), expirationText.i(), userId.g());
            }
        }

        /// <summary>Fetches user attribute signature informations and calls the monitor.</summary>
        internal void qw() {
            qN();

            bool hasMonitor = !(monitor == null);

            if (!hasMonitor) {
                throw new CodedException(508, "No UserIdSetMonitor, should not happen!");
            }

            GrowableByteBuffer timeText = new GrowableByteBuffer();
            GrowableByteBuffer flagsText = new GrowableByteBuffer();
            GrowableByteBuffer keyIdText = new GrowableByteBuffer();
            FRQ key = Jv(false);

            ObjectVector attributes = (ObjectVector)(object)key.Ln();

            for (int index = 0; index < attributes.v(); index++) {
                flagsText.D();
                keyIdText.D();

                FRa attribute = (FRa)attributes.r(index);
                object issuer = monitor.Vs(attribute.P());

                if (!(issuer is FEa) && keyring != null) {
                    issuer = JM(attribute.P());
                }

                FEa issuerKey = issuer as FEa;

                if (issuerKey == null) {
                    keyIdText.m(attribute.P());

                    attribute.L(3);

                } else {
                    issuerKey.a(flagsText);
                    issuerKey.i(keyIdText);

                    bool skipVerify = attribute.N() == 2 || attribute.N() == 4;

                    if (!skipVerify) {
                        FRS signature = attribute.H();
                        object data = attribute.u();
                        bool verified = qO().u(issuerKey.qO(), (FFS)(object)signature, (FRS)(FFR)data);

                        if (verified) {
                            attribute.L(2);

                        } else {
                            attribute.L(1);
                        }
                    }
                }

                timeText.D();
                FgL.df(attribute.T(), "dd-MMM-yyyy HH:mm:ss", timeText);

                this.a(flagsText);
                monitor.l(flagsText.i(), keyIdText.i(), flagsText.i(), FgL.QN(attribute.r()), FgL.QW(attribute.J()), timeText.i(), attribute.w(), attribute.N());
            }

            ObjectVector userIds = (ObjectVector)(object)key.g();

            for (int index = 0; index < userIds.v(); index++) {
                FRj userId = (FRj)userIds.r(index);
                object name = userId.u();

                if (userId.P()) {
                    keyIdText.D();
                    this.v(keyIdText);
                    flagsText.D();
                    this.a(flagsText);
                    timeText.D();
                    FgL.df(userId.O(), "dd-MMM-yyyy HH:mm:ss", timeText);

                    monitor.l((string)name, keyIdText.i(), flagsText.i(), FgL.QN(userId.i()), FgL.QW(userId.a()), timeText.i(), 19, 2);
                }

                for (int sigIndex = 0; sigIndex < userId.f(); sigIndex++) {
                    if (userId.H(sigIndex) == 0) {
                        object issuer = monitor.Vs(userId.E(sigIndex));

                        if ((FEa)issuer == null && keyring != null) {
                            issuer = JM(userId.E(sigIndex));
                        }

                        FEa issuerKey = issuer as FEa;

                        if (issuerKey == null) {
                            userId.B(sigIndex, 3);

                        } else {
                            FRS signature = userId.f(sigIndex);
                            FRM data = userId.N();
                            bool verified = qO().u(issuerKey.qO(), (object)signature as FFS, (FRS)((object)data as FRC));

                            if (verified) {
                                userId.B(sigIndex, 2);

                            } else {
                                userId.B(sigIndex, 1);
                            }

                            flagsText.D();
                            issuerKey.a(flagsText);
                            userId.y(sigIndex, flagsText.i());
                        }
                    }

                    timeText.D();
                    FgL.df(userId.w(sigIndex), "dd-MMM-yyyy HH:mm:ss", timeText);
                    monitor.l(name as string, userId.E(sigIndex), userId.a(sigIndex), FgL.QN(userId.tu(sigIndex)), FgL.QW(userId.tL(sigIndex)), timeText.i(), userId.tP(sigIndex), userId.H(sigIndex));
                }
            }
        }

        /// <summary>Changes the expiration time of the key.</summary>
        /// <param name="expirationRelativeTime">Relative expiration time in seconds.</param>
        internal void tv(int expirationRelativeTime) {
            GrowableByteBuffer message = new GrowableByteBuffer();
            this.qN();

            message.m("Changing expiration time to \"");
            message.T(expirationRelativeTime);
            message.S(" sec\"");
            JR(message.i());

            GrowableByteBuffer passphrase;
            bool hasSecret = this.f();

            if (!hasSecret) {
                throw new CodedException(114, "The secret key is not available in the current key.");

            }

            passphrase = new GrowableByteBuffer();
            this.tS(passphrase);
            this.qH().g(qH(), passphrase.i(), expirationRelativeTime);

            bool hasPublic = this.w();

            if (hasPublic) {
                this.qO().g(qH(), passphrase.i(), expirationRelativeTime);

            } else {
                this.tB(new FRQ());
                this.qH().r(qO());
            }

            this.JR("The expiration time is changed");
        }

        internal void nR(string userId, byte signatureClass) {
            this.qN();

            GrowableByteBuffer passphrase;

            bool valid = this.f();

            if (!valid) {
                throw new CodedException(114, "The secret key is not available in the current key.");
            }

            valid = FgL.S(userId);

            if (!valid) {
                throw new CodedException(121, FgL.pH(121));

            }

            passphrase = new GrowableByteBuffer();
            this.tS(passphrase);
            qH().u(qH(), passphrase.i(), signatureClass, userId);
            bool skip = !w();

            if (!skip) {
                qO().u(qH(), passphrase.i(), signatureClass, userId);

            } else {
                this.tB(new FRQ());
                qH().r(qO());
            }
        }

        /// <summary>Designates the specified key as a valid revoker of the key.</summary>
        /// <param name="revoker">Revoker key.</param>
        /// <param name="sensitive">Sensitive or non-sensitive designation.</param>
        /// <param name="signatureClass">Signature class value.</param>
        internal void E(FEa revoker, bool sensitive, byte signatureClass) {
            GrowableByteBuffer fingerprint = new GrowableByteBuffer();
            this.qN();
            revoker.qN();
            revoker.i(fingerprint);

            GrowableByteBuffer passphrase;

            bool valid = this.f();

            if (!valid) {
                throw new CodedException(114, "The secret key is not available in the current key.");
            }

            valid = !qH().OC(fingerprint.i());

            if (!valid) {
                throw new CodedException(114, "This key has already been designated as a revoker");

            }

            passphrase = new GrowableByteBuffer();
            this.tS(passphrase);
            qH().Q(qH(), passphrase.i(), signatureClass, fingerprint.i(), sensitive);
            bool skip = !w();

            if (!skip) {
                qO().Q(qH(), passphrase.i(), signatureClass, fingerprint.i(), sensitive);

            } else {
                this.tB(new FRQ());
                qH().r(qO());
            }
        }

        internal void tL(FEa revocation) {
            bool valid = revocation.O() && revocation.w();

            if (!valid) {
                throw new CodedException(508, "Not revocation cert key, should not happen!");

            }

            bool skip = !w();

            if (!skip) {
                publicKey.OM(revocation.qO());
            }

            skip = !this.f();

            if (!skip) {
                secretKey.OM(revocation.qO());
            }
        }

        internal void i(FEa issuer, string userId, byte signatureClass, int value, string text) {
            this.qN();
            issuer.qN();

            GrowableByteBuffer passphrase;

            bool issuerHasSecret = issuer.f();

            if (!issuerHasSecret) {
                throw new CodedException(114, "The secret key is not available in the current key.");

            }

            passphrase = new GrowableByteBuffer();
            issuer.tS(passphrase);

            bool skip = !w();

            if (!skip) {
                qO().D(issuer.qH(), passphrase.i(), userId, signatureClass, value, text);
            }

            skip = !this.f();

            if (!skip) {
                qH().D(issuer.qH(), passphrase.i(), userId, signatureClass, value, text);

                bool hasPublic = w();

                if (!hasPublic) {
                    this.tB(new FRQ());
                    qH().r(qO());
                }
            }
        }

        internal void nY(string keyId, GrowableByteBuffer output) {
            bool found = this.Ji(keyId);

            if (!found) {
                throw new CodedException(508, "Cannot generate revocation cert, should not happen!");
            }

            qO().w(keyId, output);
        }

        /// <summary>Changes the passphrase of the secret key.</summary>
        /// <param name="newPassphrase">New passphrase.</param>
        internal void tO(string newPassphrase) {
            qN();
            JR("");

            GrowableByteBuffer passphrase;

            bool hasSecret = this.f();

            if (!hasSecret) {
                throw new CodedException(114, "The secret key is not available in the current key.");

            }

            passphrase = new GrowableByteBuffer();
            tS(passphrase);
            qH().T(passphrase.i(), newPassphrase);
            JR("The passphrase is changed");
        }

        internal void tS(GrowableByteBuffer output) {
            qN();
            string[] passphrase;
            GrowableByteBuffer flags, armored;

            bool noProvider = state.u == null;
            if (!noProvider) {
                output.m(this.E());
                passphrase = new string[1];
                passphrase[0] = output.i();

                flags = new GrowableByteBuffer();
                armored = new GrowableByteBuffer();
                this.a(flags);
                this.v(armored);
                state.u.YA(flags.i(), armored.i(), passphrase);
                this.qH().Od(passphrase[0]);
                output.m(passphrase[0]);

            } else {
                this.qH().Od(this.E());
                output.m(this.E());
            }
        }

        internal bool ta(string passphrase) {
            this.qN();
            bool accepted;
            bool hasSecret = !(this.qH() == null);

            if (!hasSecret) {
                accepted = false;
            } else {
                try {
                    qH().Od(passphrase);
                    accepted = true;
                } catch (Exception) {
                    accepted = false;
                }
            }

            return accepted;
        }

        /// <summary>Gets the public key, creating it from the secret key if needed.</summary>
        /// <returns>PGP key. if not exist, null.</returns>
        internal FRQ qO() {
            bool ready = this.publicKey != null || !this.f();

            if (!ready) {
                this.publicKey = new FRQ();
                this.qH().r(this.publicKey);
            }

            return this.publicKey;
        }

        /// <summary>Puts the public key.</summary>
        internal void tB(FRQ key) {
            this.publicKey = key;
        }

        /// <summary>Gets the secret key.</summary>
        /// <returns>PGP key. if not exist, null.</returns>
        internal FRQ qH() {
            return this.secretKey;
        }

        /// <summary>Puts the secret key.</summary>
        internal void JQ(FRQ key) {
            secretKey = key;
        }

        /// <summary>Puts the user ID verifier.</summary>
        internal void JW(FEB verifier) {
            monitor = verifier;
        }

        internal void Jt(FEQ provider) {
            this.state.u = provider;
        }

        /// <summary>Indicates the specified key ID exists as a valid revoker of the key.</summary>
        /// <param name="revokerKeyId">Revoker key ID string.</param>
        internal bool JJ(string revokerKeyId) {
            bool found;

            bool notInSecret = secretKey == null || !secretKey.Oh(revokerKeyId);

            if (!notInSecret) {
                found = true;

            } else {
                bool notInPublic = publicKey == null || !publicKey.Oh(revokerKeyId);

                if (!notInPublic) {
                    found = true;

                } else {
                    found = false;
                }
            }

            return found;
        }

        /// <summary>Indicates whether specified key ID exists as a revoking key ID.</summary>
        /// <param name="revokingKeyId">Revoking key ID string.</param>
        /// <returns><c>true</c> iff found.</returns>
        internal bool Ji(string revokingKeyId) {
            bool found;

            bool notInSecret = secretKey == null || !secretKey.OO(revokingKeyId);

            if (!notInSecret) {
                found = true;

            } else {
                bool notInPublic = publicKey == null || !publicKey.OO(revokingKeyId);

                if (!notInPublic) {
                    found = true;

                } else {
                    found = false;
                }
            }

            return found;
        }

        internal void JU(int direction) {
            bool skip = !w() || !this.f();

            if (!skip) {
                skip = !(direction == 1);

                if (!skip) {
                    publicKey.Ot(secretKey);
                } else {
                    skip = !(direction == 2);

                    if (!skip) {
                        secretKey.Ot(publicKey);
                    }
                }
            }
        }

        private FRQ Jv(bool preferSecret) {
            FRQ key;

            bool skipSecret = !preferSecret || secretKey == null;

            if (!skipSecret) {
                key = secretKey;

            } else {
                bool noPublic = publicKey == null;

                if (!noPublic) {
                    key = publicKey;

                } else {
                    bool noSecret = secretKey == null;

                    if (!noSecret) {
                        key = secretKey;

                    } else {
                        throw new CodedException(508, "No PGPKey, should not happen!");

                    }
                }
            }

            return key;
        }

        private void JF(FEa source) {
            JQ(source.secretKey);
            tB(source.publicKey);
        }

        private void qN() {
            bool missing = publicKey == null;

            if (!missing) {
                publicKey.LL();
            }

            missing = secretKey == null;

            if (!missing) {
                secretKey.LL();
            }
        }

        private void JR(string message) {
            bool noMonitor = monitor == null;

            if (!noMonitor) {
                monitor.Vh(message);
            }
        }

        private void JL(string message) {
            bool noMonitor = monitor == null;

            if (!noMonitor) {
                monitor.VM(message);
            }
        }

        private void Jn(string message) {
            bool noMonitor = monitor == null;

            if (!noMonitor) {
                monitor.VF(message);
            }
        }

        private void Je(ObjectVector items) {
            bool noMonitor = monitor == null;

            if (!noMonitor) {
                monitor.VV(items);
            }
        }

        private void Jc(FRS item) {
            bool noMonitor = monitor == null;

            if (!noMonitor) {
                monitor.VV(item);
            }
        }

        internal void qZ() {
            keyring = new FRB();
            keyring.m(monitor);
        }

        internal void S(string directory, string publicFileName, string secretFileName) {
            bool noKeyring = keyring == null;

            if (noKeyring) {
                throw new CodedException(508, "keyring is null, should not happen!");
            }

            keyring.g(directory, publicFileName, secretFileName);
            keyring.f(directory, publicFileName, secretFileName);
        }

        internal void nk(byte[] keyringBuffer, int bufferLength) {
            bool hasKeyring = !(keyring == null);

            if (!hasKeyring) {
                throw new CodedException(508, "keyring is null, should not happen!");
            }

            keyring.S(keyringBuffer, bufferLength);
        }

        internal FEa JM(string searchPattern) {
            bool noKeyring = keyring == null;
            if (noKeyring) {
                throw new CodedException(508, "keyring is null, should not happen!");
            }

            FEa found = (FEa)keyring.J(searchPattern);
            return found;
        }

        /// <summary>Produces a string consisting of the information the key represents.</summary>
        /// <param name="includeSignatures">Passed to the formatter to include the signature details.</param>
        /// <param name="includePublic">When true, it outputs the informations of the public key.</param>
        /// <param name="includeSecret">When true, it outputs the informations of the secret key.</param>
        /// <returns>Informational string.</returns>
        public string K(bool includeSignatures, bool includePublic, bool includeSecret) {
            this.state.t.D();
            this.state.t.S("[KeyId: ");
            this.v(this.state.t);
            this.state.t.S("]\r\n");

            ObjectVector packets;
            string text;

            bool skip = !includeSecret;
            if (!skip) {
                skip = this.secretKey == null;
                if (!skip) {
                    this.state.t.S(">Secret Key:\r\n");
                    packets = new ObjectVector();
                    FRQ.r(secretKey, false, packets);
                    FRS.X(this.state.t, packets, includeSignatures);

                } else {
                    this.state.t.S(">No Secret Key\r\n");
                }
            }

            skip = !includePublic;

            if (!skip) {
                skip = this.publicKey == null || !includePublic;

                if (!skip) {
                    this.state.t.S(">Public Key:\r\n");
                    packets = new ObjectVector();

                    FRQ.r(publicKey, false, packets);
                    FRS.X(this.state.t, packets, includeSignatures);

                } else {
                    this.state.t.S(">No Public Key\r\n");
                }
            }

            text = state.t.i();
            return text;
        }

        /// <summary>Produces a string consisting of the information the key represents, which includes the public key, the secret key and all signatures.</summary>
        /// <returns>Informational string.</returns>
        public override string ToString() {
            string text = this.K(true, true, true);
            return text;
        }

        /// <summary>Creates a new key from parameters and stores the passphrase.</summary>
        /// <returns>Generated PGP key.</returns>
        public static FEa f(string userId, string passphrase, int creationTime, byte publicKeyAlgorithm, byte symmetricAlgorithm, byte hashAlgorithm, int keyLength, int subkeyLength, int expirationTime, bool primary) {
            FEa key = new FEa();
            key.publicKey = new FRQ();

            key.secretKey = FRQ.F(userId, passphrase, creationTime, publicKeyAlgorithm, symmetricAlgorithm, hashAlgorithm, keyLength, subkeyLength, expirationTime, primary);

            key.state.n.m(passphrase);
            key.secretKey.r(key.publicKey);

            return key;
        }
    }
}
