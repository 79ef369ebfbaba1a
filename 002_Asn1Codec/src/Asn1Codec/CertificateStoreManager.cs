/*
 * Wraps one Windows X509Store and runs certificate and key lookups, imports and exports against
 * it. SendBytes chooses the store and keeps the password, and every later method reads
 * this.state.CertificateStore, so SendBytes has to run first; Disconnect, or ReleaseResources with
 * true, lets the store go. Most lookups walk the whole store, match on friendly name, subject or
 * key bytes, and keep the last match. They then turn that certificate into a record, PEM text, key
 * objects, PFX bytes or an issuer chain. BuildCertificateRecord also leaves the subject, key bytes
 * and built record in shared state, and GetBytesFor and ExecuteLong read that state later, so
 * ExecuteLong depends on an earlier record lookup.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec {
    internal sealed partial class CertificateStoreManager : SessionBase, IConnectionHost {
        /// <summary>
        /// Subject text from the latest BuildCertificateRecord call. GetBytesFor matches
        /// certificates against it, where "*" selects every certificate, and ExecuteLong passes it
        /// to GetSessionText and GetSessionBytes to find the public key.
        /// </summary>
        private string subjectPattern;
        /// <summary>
        /// Per-instance state that several methods share: the store, the password kept as Target,
        /// the public key bytes kept as Token and the last record kept as Context. Methods read
        /// these values as earlier calls left them rather than taking them as arguments.
        /// </summary>
        private SspiTokenHelper2.SspiContextState state;

        public CertificateStoreManager() : base(new object()) {
            // The state object is created here, but the store inside it stays unset until
            // SendBytes supplies one.
            this.state = new SspiTokenHelper2.SspiContextState();
        }

        /// <summary>
        /// When disposing, the store goes through Disconnect before the base class releases its own
        /// resources. A call with false leaves the store reference in place.
        /// </summary>
        public override void ReleaseResources(bool disposing) {
            if (disposing) {
                this.Disconnect();
            }

            base.ReleaseResources(disposing);
        }

        /// <summary>
        /// Chooses the store that every other method works on and keeps password as Target for
        /// later PFX building and imports. A location of 0 selects CurrentUser; any other value,
        /// such as 1 or -1, selects LocalMachine.
        /// </summary>
        public void SendBytes(int location, byte[] storeName, string password) {
            this.state.Target = password;
            this.state.CertificateStore = new X509Store(BufferHelper.UI(storeName), location == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
            // The new store is passed here with OpenFlags.ReadWrite before any lookup runs. The
            // lookups that follow enumerate its certificates without passing it again.
            JwsSigner.s<X509Store>(this.state.CertificateStore, OpenFlags.ReadWrite, 'ȴ', 541);
        }

        public void Disconnect() {
            // With no store held, nothing happens, so repeated calls or a call before SendBytes
            // have no effect.
            if (this.state.CertificateStore != null) {
                OutputWriter.t<X509Store>(this.state.CertificateStore, 'ř', 'Ÿ');
                // After the reference is cleared, the other methods need a new SendBytes call
                // before they can reach a store.
                this.state.CertificateStore = null;
            }
        }

        /// <summary>
        /// Lookup by subject and public key. The empty issuer and serial number keep
        /// BuildCertificateRecord away from its issuer-and-serial test.
        /// </summary>
        public TableInfo2 GetCredential(string subject, byte[] publicKey) {
            return this.BuildCertificateRecord("", "", subject, publicKey);
        }

        /// <summary>
        /// Lookup by issuer and serial number. When both are non-empty they alone decide which
        /// certificate is chosen, because the subject passed on is empty.
        /// </summary>
        public TableInfo2 GetCredentialText(string issuer, string serialNumber) {
            return this.BuildCertificateRecord(issuer, serialNumber, "", null);
        }

        /// <summary>
        /// Walks every certificate in the store and builds a TableInfo2 for the chosen one. When
        /// issuer and serialNumber are both non-empty, a certificate is chosen only if both match
        /// its issuer name and serial. Otherwise four tests run in order: an exact subject match, a
        /// subject pattern test (only while nothing is chosen), and a public key comparison. The
        /// loop never stops early, so a later certificate that passes can replace an earlier
        /// choice.
        /// </summary>
        public TableInfo2 BuildCertificateRecord(string issuer, string serialNumber, string subject, byte[] publicKey) {
            X509Certificate2 found = null;

            // Subject and key bytes are stored before the search, so GetBytesFor and ExecuteLong
            // can repeat the lookup later even when nothing matches here.
            this.subjectPattern = subject;
            this.state.Token = BufferHelper.e(publicKey);

            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 640, 683), 's', 95);

            while (SqlParameterizer.C<X509Certificate2Enumerator>(enumerator, 'Û', 242)) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 50, 'o');

                // This branch takes priority. While both strings are non-empty, a certificate that
                // fails the issuer-and-serial test is never tried against the subject or key
                // tests.
                if (ValueHelper.MeasureStringLength<string>(issuer, 17, 4) > 0 && ValueHelper.MeasureStringLength<string>(serialNumber, 68, 81) > 0) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(issuer, MelmeTro.help.odata.pg_RSBthrow_rst.GetIssuerName<X509Certificate>(current, 249, 181), 104, 21) && MelmeTro.unauth_rst.StringsEqual<string, string>(serialNumber, EvdeFen.Sql.SqlSelectStatement.i<X509Certificate2>(current, 'ϟ', 1012), 574, 579)) {
                        found = current;
                    }
                } else if (ValueHelper.MeasureStringLength<string>(subject, 232, 253) > 0 && MelmeTro.unauth_rst.StringsEqual<string, string>(subject, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 83, '/'), 466, 431)) {
                    found = current;
                } else if (found == null && ValueHelper.MeasureStringLength<string>(subject, 994, 1015) > 0 && CertificateKeyExtractor.x(subject, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 878, '̒'))) {
                    found = current;
                } else if (BufferHelper.c(CertificateKeyExtractor.a(publicKey), FormatContext.K<X509Certificate>(current, X509ContentType.Cert, 741, 'ʡ'))) {
                    found = current;
                }
            }

            // Context gets a fresh record on every call. A failed lookup therefore leaves an empty
            // record, not the previous certificate's data, for ExecuteLong to read.
            this.state.Context = new TableInfo2();

            if (found == null) {
                return this.state.Context;
            }

            // The record takes several values from the chosen certificate: raw data, both validity
            // dates, extensions, issuer and subject with their components reversed, friendly name
            // or subject, key algorithm label, key size, serial number, signature algorithm,
            // version label and the plain friendly name.
            this.state.Context.SetData(BufferHelper.e(DateLiteralRegistry.GetRawData<X509Certificate2>(found, 647, 'ʰ')));
            this.state.Context.SetName(FormatNotBefore(found));
            this.state.Context.SetTableName(FormatNotAfter(found));
            this.state.Context.SetColumns(GetExtensions(found));
            this.state.Context.SetSchemaName(FormatDistinguishedName(MelmeTro.help.odata.pg_RSBthrow_rst.GetIssuerName<X509Certificate>(found, 941, 993)));
            this.state.Context.SetAlias(GetFriendlyName(found));
            this.state.Context.SetCatalog(GetKeyAlgorithm(found));
            this.state.Context.SetOrdinal(MelmeTro.help.odata.pg_serveriisconfigmft_rst.GetKeySize<AsymmetricAlgorithm>(CipherSettings.y<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(found, 924, 969), 761, 710), 993, 993));
            this.state.Context.SetRemarks(EvdeFen.Sql.SqlSelectStatement.i<X509Certificate2>(found, 'Ğ', 309));
            this.state.Context.SetComment(GetSignatureAlgorithm(found));
            this.state.Context.SetDefault(FormatDistinguishedName(found.Subject));
            // Each of these three calls passes an algorithm name and RawData to
            // CertificateKeyExtractor.d. RawData is the DER encoding of the whole certificate.
            this.state.Context.SetDescription(CertificateKeyExtractor.d("MD5", found.RawData));
            this.state.Context.SetCategory(CertificateKeyExtractor.d("SHA1", found.RawData));
            this.state.Context.SetKind(CertificateKeyExtractor.d("SHA256", found.RawData));
            this.state.Context.SetTypeName(GetCertificateVersion(found));
            this.state.Context.SetDefaultValue(found.FriendlyName);

            return this.state.Context;
        }

        /// <summary>
        /// Splits a distinguished name on ", " and rebuilds it with the components in reverse
        /// order. Example: "CN=a, O=b, C=c" gives the parts CN=a, O=b and C=c. CN=a is taken first
        /// with no separator. Then "O=b, " and "C=c, " are each put in front of the text so far by
        /// ConcatPair(part, result), giving "C=c, O=b, CN=a". Empty pieces are dropped by
        /// RemoveEmptyEntries, and an empty name gives an empty result.
        /// </summary>
        private string FormatDistinguishedName(string name) {
            string[] separators = new string[1];

            separators[0] = ", ";

            string[] parts = UsageStats.SplitText<string>(name, separators, StringSplitOptions.RemoveEmptyEntries, 178, 243);
            string result = "";

            for (int i = 0; i < parts.Length; i++) {
                string part;

                // Only the part taken while result is still empty goes in without a trailing ", ".
                // That leaves one separator between components and none at the end.
                if (ValueHelper.MeasureStringLength<string>(result, 121, 108) <= 0) {
                    part = SplitHelper.l<string>(parts[i], new char[] { ',' }, 'ɴ', 525);
                } else {
                    part = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(SplitHelper.l<string>(parts[i], new char[] { ',' }, 'Ǣ', 411), ", ", 191, '\u0086');
                }

                result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(part, result, 433, 'ƈ');
            }

            return result;
        }

        /// <summary>
        /// Removes from the store every certificate whose friendly name or subject exactly equals
        /// name, so one call can remove several certificates.
        /// </summary>
        public void SetServer(string name) {
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 90, 113), 'ŗ', 379);

            while (enumerator.MoveNext()) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 170, '÷');

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.help.odata.pg_serverjbossmft_rst.GetCertificateFriendlyName<X509Certificate2>(current, 708, 727), 849, 812) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 951, 'ϋ'), 499, 398)) {
                    this.state.CertificateStore.Remove(current);
                }
            }
        }

        protected internal string FormatNotBefore(X509Certificate2 certificate) {
            // The date is written as a two-digit day, an abbreviated month name, a four-digit year
            // and a 24-hour time with seconds.
            return DateValue.FormatDate(ValidityPeriodEncoder.GetCertificateDate<X509Certificate2>(certificate, '\u008D', '\u008E'), "dd-MMM-yyyy HH:mm:ss");
        }

        protected internal string FormatNotAfter(X509Certificate2 certificate) {
            // Uses the same pattern as FormatNotBefore. The two methods differ only in the values
            // passed to GetCertificateDate.
            return DateValue.FormatDate(ValidityPeriodEncoder.GetCertificateDate<X509Certificate2>(certificate, 'ʀ', 'ʄ'), "dd-MMM-yyyy HH:mm:ss");
        }

        /// <summary>
        /// Copies each extension, in the certificate's own order, into an Attachment. Each one
        /// holds the extension's Oid (through SmimeEncoder.j), its raw data and its Critical flag.
        /// A certificate without extensions gives an empty list.
        /// </summary>
        protected internal EntryList GetExtensions(X509Certificate2 certificate) {
            EntryList extensions = new EntryList();
            X509ExtensionEnumerator enumerator = PgpSubkey.y<X509ExtensionCollection>(CertificateExtensionsCodec.ExtractExtensions<X509Certificate2>(certificate, 'ɥ', 512), 921, 999);

            while (enumerator.MoveNext()) {
                X509Extension extension = ValueHelper.A<X509ExtensionEnumerator>(enumerator, 613, 'ɶ');

                extensions.Add(new Attachment(SmimeEncoder.j<Oid>(dbops.SQLiteDataAccess.ExtractOid<AsnEncodedData>(extension, 805, 778), 454, 'ƍ'), PrintTagHandler.GetRawData<AsnEncodedData>(extension, 404, 499), extension.Critical));
            }

            return extensions;
        }

        protected internal string GetFriendlyName(X509Certificate2 certificate) {
            // The friendly name is used when it is non-empty; otherwise the subject stands in.
            // ExecuteLong later uses this alias to find the private key by name.
            return ValueHelper.MeasureStringLength<string>(MelmeTro.help.odata.pg_serverjbossmft_rst.GetCertificateFriendlyName<X509Certificate2>(certificate, 784, 771), 600, 589) > 0 ? certificate.FriendlyName : MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(certificate, 344, 'Ĥ');
        }

        /// <summary>
        /// Exports, as PEM text, the private key of the last certificate whose friendly name or
        /// subject equals name. RSA and DSA keys produce text. No match, or any other key type,
        /// gives "".
        /// </summary>
        public string GetSetting(string name, string password) {
            X509Certificate2 found = null;
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 418, 393), 'Ʈ', 386);

            while (SqlParameterizer.C<X509Certificate2Enumerator>(enumerator, 'ͭ', 836)) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 183, 'ê');

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.help.odata.pg_serverjbossmft_rst.GetCertificateFriendlyName<X509Certificate2>(current, 253, 238), 750, 659) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 209, '\u00AD'), 662, 747)) {
                    found = current;
                }
            }

            if (found != null) {
                if (WriterScope.GetPrivateKey<X509Certificate2>(found, 428, 406) is RSA) {
                    // Passing true asks for the private parameters, which requires an exportable
                    // key. OpenConnection, OpenConnectionWithTimeout and Execute import with
                    // X509KeyStorageFlags.Exportable.
                    RSAParameters rsaParameters = StreamSink.ExportRsaParameters<RSA>((RSA)WriterScope.GetPrivateKey<X509Certificate2>(found, 369, 331), true, '͜', 'ͬ');
                    DateShifter rsaKey = new DateShifter();

                    // The nine fields follow the PKCS#1 RSAPrivateKey order: version 0, modulus,
                    // public exponent, private exponent, both primes, both CRT exponents and the
                    // coefficient. RSAParameters arrays are unsigned big-endian, so each one is
                    // wrapped with sign 1 to stay positive.
                    rsaKey.Version.Value = 0;
                    rsaKey.Modulus.content = new BigNumber(1, rsaParameters.Modulus).HE();
                    rsaKey.PublicExponent.content = new BigNumber(1, rsaParameters.Exponent).HE();
                    rsaKey.PrivateExponent.content = new BigNumber(1, rsaParameters.D).HE();
                    rsaKey.Prime1.content = new BigNumber(1, rsaParameters.P).HE();
                    rsaKey.Prime2.content = new BigNumber(1, rsaParameters.Q).HE();
                    rsaKey.Exponent1.content = new BigNumber(1, rsaParameters.DP).HE();
                    rsaKey.Exponent2.content = new BigNumber(1, rsaParameters.DQ).HE();
                    rsaKey.Coefficient.content = new BigNumber(1, rsaParameters.InverseQ).HE();

                    EncryptedContentInfo keyInfo = new EncryptedContentInfo();

                    // The outer structure holds version 0, the rsaEncryption OID and, as its key
                    // content, the encoded RSA key built above.
                    keyInfo.Algorithm.Value = 0;
                    keyInfo.Content.Oid.Value = "1.2.840.113549.1.1.1";
                    keyInfo.Extra.content = rsaKey.ToBytes();
                    keyInfo.Options.emptyAllowed = false;

                    return BufferHelper.Us(BufferHelper.PemEncode(keyInfo.ToBytes(), "RSA PRIVATE KEY"));
                }

                if (WriterScope.GetPrivateKey<X509Certificate2>(found, 975, 1013) is DSA) {
                    DSAParameters dsaParameters = MelmeTro.help.odata.pg_RSBbreak_rst.ExportDsaParameters<DSA>((DSA)WriterScope.GetPrivateKey<X509Certificate2>(found, 423, 413), true, 610, 581);
                    DssParameters domain = new DssParameters();

                    // The DSA domain values P, Q and G go into the algorithm parameters, while the
                    // private value X is encoded on its own as the key content under the id-dsa
                    // OID.
                    domain.Prime.content = new BigNumber(1, dsaParameters.P).HE();
                    domain.SubPrime.content = new BigNumber(1, dsaParameters.Q).HE();
                    domain.Generator.content = new BigNumber(1, dsaParameters.G).HE();

                    CoderBase privateValue = new CoderBase();

                    privateValue.content = new BigNumber(1, dsaParameters.X).HE();

                    EncryptedContentInfo keyInfo = new EncryptedContentInfo();

                    keyInfo.Algorithm.Value = 0;
                    keyInfo.Content.Oid.Value = "1.2.840.10040.4.1";
                    keyInfo.Content.Payload.SetEmptyAllowed(true);
                    keyInfo.Content.Payload = domain;
                    keyInfo.Extra.content = privateValue.ToBytes();
                    keyInfo.Options.emptyAllowed = false;

                    return BufferHelper.Us(BufferHelper.PemEncode(keyInfo.ToBytes(), "DSA PRIVATE KEY"));
                }
            }

            return "";
        }

        /// <summary>
        /// Reports whether the last certificate whose friendly name or subject equals name has a
        /// private key. With no match it returns false. ExecuteLong uses this answer to decide
        /// whether private key parts go into the signing parameters.
        /// </summary>
        public bool HasSetting(string name) {
            X509Certificate2 found = null;
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 58, 17), 'ʚ', 694);

            while (enumerator.MoveNext()) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 967, 'Κ');

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.help.odata.pg_serverjbossmft_rst.GetCertificateFriendlyName<X509Certificate2>(current, 208, 195), 1008, 909) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 299, 'ŗ'), 641, 764)) {
                    found = current;
                }
            }

            if (found != null) {
                return found.HasPrivateKey;
            }
            return false;
        }

        /// <summary>
        /// Returns the CSP key container name of the matched certificate's private key, or "" when
        /// nothing matches. The cast requires a private key backed by ICspAsymmetricAlgorithm.
        /// </summary>
        public string GetSettingText(string name) {
            X509Certificate2 found = null;
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 22, 61), 'Ĳ', 286);

            while (SqlParameterizer.C<X509Certificate2Enumerator>(enumerator, 'μ', 917)) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 590, 'ȓ');

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.help.odata.pg_serverjbossmft_rst.GetCertificateFriendlyName<X509Certificate2>(current, 585, 602), 176, 205) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 111, '\u0013'), 356, 281)) {
                    found = current;
                }
            }

            if (found != null) {
                return ((ICspAsymmetricAlgorithm)found.PrivateKey).CspKeyContainerInfo.KeyContainerName;
            }
            return "";
        }

        /// <summary>
        /// Exports a public key as PEM text. It chooses the certificate by exact subject, by
        /// subject pattern while nothing is chosen yet, or by key bytes, and the last passing
        /// certificate wins. Only RSA and DSA keys produce text; anything else gives "".
        /// ExecuteLong checks the length of this result to decide whether to take the modulus and
        /// exponent from the public key.
        /// </summary>
        public string GetSessionText(string subject, byte[] publicKey) {
            X509Certificate2 found = null;
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 595, 632), '\u038D', 929);

            while (SqlParameterizer.C<X509Certificate2Enumerator>(enumerator, 'ʌ', 677)) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 434, 'ǯ');

                // This exact subject test and the key test below replace any earlier choice, while
                // the pattern test between them only fills an empty choice.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(subject, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 604, 'Ƞ'), 335, 306)) {
                    found = current;
                } else if (found == null && CertificateKeyExtractor.x(subject, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 67, '?'))) {
                    found = current;
                } else if (BufferHelper.c(publicKey, PrintTagHandler.GetRawData<AsnEncodedData>(MelmeTro.src.tables_rsd.U<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(current, 873, 828), 'Ü', 'Ç'), 875, 780))) {
                    found = current;
                }
            }

            if (found != null) {
                // The branch is chosen by the OID of the certificate's public key algorithm;
                // rsaEncryption leads here.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(SmimeEncoder.j<Oid>(PrimaryForwarder.l<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(found, 31, 74), 36, 65), 943, 'Ϥ'), "1.2.840.113549.1.1.1", 564, 585)) {
                    byte[] keyData = (byte[])EvdeFen.Functions.DbFunctions.GetCertificateData<X509Certificate>(found, 168, 189);
                    // A zero byte is put in front of the key bytes as the unused-bits count of a
                    // DER BIT STRING. For example, 270 key bytes become 271, with byte 0 equal to
                    // 0.
                    byte[] paddedKey = new byte[keyData.Length + 1];

                    ArrayCopier.s<Array, Array>(keyData, 0, paddedKey, 1, keyData.Length, 'ĭ', 289);

                    SubjectPublicKeyInfoCodec keyInfo = new SubjectPublicKeyInfoCodec();

                    keyInfo.Algorithm.Oid.Value = "1.2.840.113549.1.1.1";
                    keyInfo.PublicKey.content = paddedKey;

                    return BufferHelper.Us(BufferHelper.PemEncode(keyInfo.ToBytes(), "RSA PUBLIC KEY"));
                }

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(SmimeEncoder.j<Oid>(PrimaryForwarder.l<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(found, 735, 650), 7, 98), 380, 'ķ'), "1.2.840.10040.4.1", 554, 599)) {
                    BerReader domain = new BerReader();

                    // Tag 48 is 0x30, the DER SEQUENCE tag. The certificate's encoded key
                    // parameters are read into this object so they can be written back as the
                    // algorithm parameters of the exported key.
                    domain.SetTagNumber(48);
                    domain.ReadComplete(ThisYearRange.GetPublicKey<X509Certificate2>(found, 1, 84).EncodedParameters.RawData);

                    // GetPublicKey gives the contents of the subject public key without the BIT
                    // STRING padding byte, so the same leading zero is added as in the RSA branch.
                    byte[] keyData = found.GetPublicKey();
                    byte[] paddedKey = new byte[keyData.Length + 1];

                    Array.Copy(keyData, 0, paddedKey, 1, keyData.Length);

                    SubjectPublicKeyInfoCodec keyInfo = new SubjectPublicKeyInfoCodec();

                    keyInfo.Algorithm.Oid.Value = "1.2.840.10040.4.1";
                    // The algorithm parameters expect a SEQUENCE, tag 48, and are then replaced by
                    // the parsed domain object.
                    keyInfo.Algorithm.Payload.emptyAllowed = true;
                    keyInfo.Algorithm.Payload.expectedTag = 48;
                    keyInfo.Algorithm.Payload = domain;
                    keyInfo.PublicKey.content = paddedKey;

                    return BufferHelper.Us(BufferHelper.PemEncode(keyInfo.ToBytes(), "DSA PUBLIC KEY"));
                }
            }

            return "";
        }

        /// <summary>
        /// Compares the value returned here with two OID strings. rsaEncryption gives "RSA_RSA",
        /// id-dsa gives "X957_DSA", and any other value gives "".
        /// </summary>
        protected internal string GetKeyAlgorithm(X509Certificate2 certificate) {
            string algorithm = (string)execmodel.ServerSourcePath.a<X509Certificate>(certificate, 'Ɛ', 'ǳ');

            if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "1.2.840.113549.1.1.1", 208, 173)) {
                return "RSA_RSA";
            }

            if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithm, "1.2.840.10040.4.1", 786, 879)) {
                return "X957_DSA";
            }

            return "";
        }

        protected internal string GetSignatureAlgorithm(X509Certificate2 certificate) {
            return CertificateKeyExtractor.hI(SmimeEncoder.j<Oid>(EvdeFen.Sql.CommandBehaviors.GetSignatureAlgorithmOid<X509Certificate2>(certificate, 256, 296), 744, 'ʣ'));
        }

        /// <summary>
        /// Maps version numbers 1, 2 and 3 to "V1", "V2" and "V3"; any other number gives "".
        /// </summary>
        protected internal string GetCertificateVersion(X509Certificate2 certificate) {
            string version;
            switch (DataProviderHooks.GetCertificateVersion<X509Certificate2>(certificate, 'ƌ', 510)) {
                case 1:
                    version = "V1";
                    break;
                case 2:
                    version = "V2";
                    break;
                case 3:
                    version = "V3";
                    break;
                default:
                    version = "";
                    break;
            }
            return version;
        }

        /// <summary>
        /// Passes each certificate in the store to manager.LogKeyEntry, PEM encoded, together with
        /// four values read from a CertificateHolder built on the same bytes. The store's Count is
        /// read again on every pass of the loop.
        /// </summary>
        public void SetHandler(CertificateManager manager) {
            for (int index = 0; index < this.state.CertificateStore.Certificates.Count; index++) {
                byte[] encoded = BufferHelper.PemEncode(DateLiteralRegistry.GetRawData<X509Certificate2>(execmodel.SubQueryExecutor.GetCertificateAt<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 100, 79), index, 707, '˖'), 675, 'ʔ'), "CERTIFICATE") as byte[];
                CertificateHolder holder = new CertificateHolder(encoded);

                manager.LogKeyEntry(encoded, holder.Wx(), holder.WP(), holder.Ta(), holder.Wz());
            }
        }

        /// <summary>
        /// Returns the private key of the last certificate whose friendly name or subject equals
        /// name, as an IKeyProvider built by AsymmetricAlgorithm2. Returns null when nothing
        /// matches or the key is neither RSA nor DSA.
        /// </summary>
        public IKeyProvider GetSession(string name, string password) {
            X509Certificate2 found = null;
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 574, 533), 'µ', 153);

            while (SqlParameterizer.C<X509Certificate2Enumerator>(enumerator, 'ǔ', 509)) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 367, 'Ĳ');

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.help.odata.pg_serverjbossmft_rst.GetCertificateFriendlyName<X509Certificate2>(current, 930, 945), 835, 830) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 469, 'Ʃ'), 380, 257)) {
                    found = current;
                }
            }

            if (found != null) {
                if (WriterScope.GetPrivateKey<X509Certificate2>(found, 119, 77) is RSA) {
                    RSAParameters rsaParameters = StreamSink.ExportRsaParameters<RSA>((RSA)WriterScope.GetPrivateKey<X509Certificate2>(found, 536, 546), true, 'Î', 'þ');
                    // The CRT spec takes, in order: modulus, public exponent, private exponent,
                    // both primes, both CRT exponents and the coefficient. ExecuteLong reads the
                    // last six back in that order through IRootedNode's child getters.
                    RsaPrivateCrtKeySpec keySpec = new RsaPrivateCrtKeySpec(new BigNumber(1, rsaParameters.Modulus), new BigNumber(1, rsaParameters.Exponent), new BigNumber(1, rsaParameters.D), new BigNumber(1, rsaParameters.P), new BigNumber(1, rsaParameters.Q), new BigNumber(1, rsaParameters.DP), new BigNumber(1, rsaParameters.DQ), new BigNumber(1, rsaParameters.InverseQ));
                    AsymmetricAlgorithm2 algorithm = AsymmetricAlgorithm2.T("RSA");
                    return algorithm.ToPrivateKey((IKeyParameters)keySpec);
                }

                if (WriterScope.GetPrivateKey<X509Certificate2>(found, 469, 495) is DSA) {
                    DSAParameters dsaParameters = ((DSA)WriterScope.GetPrivateKey<X509Certificate2>(found, 20, 46)).ExportParameters(true);
                    // The DSA spec is built in the order X, P, Q, G, with the private value first.
                    DsaKeySpec keySpec = new DsaKeySpec(new BigNumber(1, dsaParameters.X), new BigNumber(1, dsaParameters.P), new BigNumber(1, dsaParameters.Q), new BigNumber(1, dsaParameters.G));
                    AsymmetricAlgorithm2 algorithm = AsymmetricAlgorithm2.T("DSA");
                    return algorithm.ToPrivateKey((IKeyParameters)keySpec);
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a certificate with the same three tests as GetSessionText and returns its public
        /// key as an IPublicKey. Returns null when nothing matches or the key object is neither an
        /// RSACryptoServiceProvider nor a DSACryptoServiceProvider.
        /// </summary>
        public IPublicKey GetSessionBytes(string subject, byte[] publicKey) {
            X509Certificate2 found = null;
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 566, 541), 'Ί', 934);

            while (SqlParameterizer.C<X509Certificate2Enumerator>(enumerator, '˜', 757)) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 331, 'Ė');

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(subject, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 737, 'ʝ'), 481, 412)) {
                    found = current;
                } else if (found == null && CertificateKeyExtractor.x(subject, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 9, 'u'))) {
                    found = current;
                } else if (BufferHelper.c(publicKey, PrintTagHandler.GetRawData<AsnEncodedData>(MelmeTro.src.tables_rsd.U<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(current, 167, 242), 'ϔ', 'Ϗ'), 77, 42))) {
                    found = current;
                }
            }

            if (found != null) {
                if (CipherSettings.y<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(found, 876, 825), 855, 872) is RSACryptoServiceProvider) {
                    // Passing false exports only the public parameters, so the certificate needs
                    // no private key here.
                    RSAParameters rsaParameters = StreamSink.ExportRsaParameters<RSA>((RSACryptoServiceProvider)CipherSettings.y<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(found, 10, 95), 750, 721), false, '˭', '˝');
                    BigNumber modulus = new BigNumber(1, rsaParameters.Modulus);
                    BigNumber exponent = new BigNumber(1, rsaParameters.Exponent);
                    IRsaPublicKeySpec keySpec = new IRsaPublicKeySpec(modulus, exponent);
                    AsymmetricAlgorithm2 algorithm = AsymmetricAlgorithm2.T("RSA");
                    return algorithm.ToPublicKey((IKeyParameters)keySpec);
                }

                if (CipherSettings.y<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(found, 373, 288), 660, 683) is DSACryptoServiceProvider) {
                    DSAParameters dsaParameters = ((DSACryptoServiceProvider)found.PublicKey.Key).ExportParameters(false);
                    // The DSA public spec is built in the order Y, P, Q, G.
                    BigNumber y = new BigNumber(1, dsaParameters.Y);
                    BigNumber p = new BigNumber(1, dsaParameters.P);
                    BigNumber q = new BigNumber(1, dsaParameters.Q);
                    BigNumber g = new BigNumber(1, dsaParameters.G);
                    EncryptionKeySpec keySpec = new EncryptionKeySpec(y, p, q, g);
                    AsymmetricAlgorithm2 algorithm = AsymmetricAlgorithm2.T("DSA");
                    return algorithm.ToPublicKey((IKeyParameters)keySpec);
                }
            }

            return null;
        }

        public IntPtr GetTimeout() {
            // Always throws OpmlException with code 702.
            throw new OpmlException(702, "Functionality not available");
        }

        public void SetLimit(IntPtr value) {
            // Always throws OpmlException with code 702.
            throw new OpmlException(702, "Functionality not available");
        }

        public int GetPoolSize() {
            // Always returns -1.
            return -1;
        }

        /// <summary>
        /// Returns the certificate whose friendly name or subject equals name, followed by the
        /// issuers that AddIssuerChain finds, leaf first and each issuer after the certificate it
        /// signed. With no match the array is empty.
        /// </summary>
        public CertificateHolder[] GetTables(string name) {
            EntryList chain = new EntryList();
            X509Certificate2 found = null;
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 690, 665), '˻', 727);

            while (SqlParameterizer.C<X509Certificate2Enumerator>(enumerator, '2', 27)) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 429, 'ǰ');

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.help.odata.pg_serverjbossmft_rst.GetCertificateFriendlyName<X509Certificate2>(current, 197, 214), 77, 48) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 972, 'ΰ'), 782, 883)) {
                    found = current;
                }
            }

            if (found != null) {
                byte[] encoded = BufferHelper.PemEncode(found.RawData, "CERTIFICATE");

                chain.Add(new CertificateHolder(encoded));
                AddIssuerChain(found, chain);
            }

            return (CertificateHolder[])chain.ToArray(typeof(CertificateHolder));
        }

        /// <summary>
        /// Appends issuer certificates to chain by recursion, stopping when a certificate's subject
        /// equals its issuer. Candidates are sought first across the current-user stores and then
        /// across the local-machine stores, each store passed with OpenFlags.ReadOnly. The first
        /// candidate whose subject equals the issuer name and that passes CertificateKeyExtractor.g
        /// is appended, and the search goes on from it. When no store yields one, the chain ends
        /// with the last certificate added.
        /// </summary>
        private void AddIssuerChain(X509Certificate2 certificate, EntryList chain) {
            string subject = MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(certificate, 653, '˱');
            string issuer = MelmeTro.help.odata.pg_RSBthrow_rst.GetIssuerName<X509Certificate>(certificate, 767, 691);

            if (MelmeTro.unauth_rst.StringsEqual<string, string>(subject, issuer, 932, 985)) {
                return;
            }

            CertificateManager manager = new CertificateManager(null, new object());
            // The list from EnumerateCurrentUserStores goes to BufferHelper.a along with "\r\n".
            // Each resulting name opens one X509Store under CurrentUser.
            string[] userStores = BufferHelper.a(manager.EnumerateCurrentUserStores(), "\r\n", true, false);

            for (int index = 0; index < userStores.Length; index++) {
                X509Store store = new X509Store(userStores[index], StoreLocation.CurrentUser);

                JwsSigner.s<X509Store>(store, OpenFlags.ReadOnly, 'µ', 156);
                X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(store, 20, 63), '̸', 788);

                while (SqlParameterizer.C<X509Certificate2Enumerator>(enumerator, 'Ϊ', 899)) {
                    X509Certificate2 candidate = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 369, 'Ĭ');

                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(issuer, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(candidate, 536, 'ɤ'), 453, 440)) {
                        byte[] encoded = BufferHelper.PemEncode(DateLiteralRegistry.GetRawData<X509Certificate2>(candidate, 686, 'ʙ'), "CERTIFICATE");

                        OutputWriter.t<X509Store>(store, '͍', 'ͬ');

                        // The check receives the child's raw data and the candidate as PEM. A
                        // candidate whose name matches but which fails the check is passed over,
                        // and the enumeration continues.
                        if (CertificateKeyExtractor.g(DateLiteralRegistry.GetRawData<X509Certificate2>(certificate, 990, 'ϩ'), encoded)) {
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(chain, new CertificateHolder(encoded), 6, '\u0010');
                            // The method returns right after a hit, so each level of recursion
                            // adds at most one issuer.
                            AddIssuerChain(candidate, chain);
                            return;
                        }
                    }
                }

                OutputWriter.t<X509Store>(store, 'Ϗ', 'Ϯ');
            }

            // The local-machine stores are searched only when no current-user store yielded an
            // accepted issuer.
            string[] machineStores = BufferHelper.a(manager.EnumerateLocalMachineStores(), "\r\n", true, false);

            for (int index = 0; index < machineStores.Length; index++) {
                X509Store store = new X509Store(machineStores[index], StoreLocation.LocalMachine);

                JwsSigner.s<X509Store>(store, OpenFlags.ReadOnly, 'ǣ', 458);
                X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(store, 709, 750), 'ǝ', 497);

                while (enumerator.MoveNext()) {
                    X509Certificate2 candidate = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 480, 'ƽ');

                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(issuer, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(candidate, 389, 'ǹ'), 73, 52)) {
                        byte[] encoded = BufferHelper.PemEncode(candidate.RawData, "CERTIFICATE");

                        store.Close();

                        if (CertificateKeyExtractor.g(certificate.RawData, encoded)) {
                            chain.Add(new CertificateHolder(encoded));
                            AddIssuerChain(candidate, chain);
                            return;
                        }
                    }
                }

                store.Close();
            }
        }

        /// <summary>
        /// Builds a PFX through CertificateKeyExtractor.BuildPfx using the password stored by
        /// SendBytes, imports it and adds it to the store. An empty stored password becomes null
        /// for the import. MachineKeySet places the key in the machine key set, Exportable lets
        /// GetSetting and GetSession export it later, and PersistKeySet keeps the imported key.
        /// </summary>
        public void OpenConnection(string subject, int keyType, int startDays, int validDays, CertificateHolder issuerCertificate, TableInfo2 details, EntryList extensions, string label, int serialNumber, string hashAlgorithm) {
            byte[] data = (byte[])CertificateKeyExtractor.BuildPfx(subject, keyType, this.state.Target, startDays, validDays, issuerCertificate, details, extensions, serialNumber, hashAlgorithm);
            X509Certificate2 certificate;

            if (ValueHelper.MeasureStringLength<string>(this.state.Target, 739, 758) > 0) {
                certificate = new X509Certificate2(data, this.state.Target, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            } else {
                certificate = new X509Certificate2(data, (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }

            // The store is passed with OpenFlags.ReadWrite before the add and closed right after
            // it, so each import is a complete open-add-close sequence.
            JwsSigner.s<X509Store>(this.state.CertificateStore, OpenFlags.ReadWrite, '˘', 753);
            NntpSession.j<X509Certificate2, X509Store>(this.state.CertificateStore, certificate, 661, 671);
            this.state.CertificateStore.Close();
        }

        /// <summary>
        /// Exports as PFX the last certificate whose subject matches subjectPattern, the value
        /// BuildCertificateRecord stored. "*" selects every certificate, so the last one enumerated
        /// becomes the result. With no match it returns SessionBase.EmptyBytes.
        /// </summary>
        public byte[] GetBytesFor(string password) {
            byte[] result = SessionBase.EmptyBytes;

            JwsSigner.s<X509Store>(this.state.CertificateStore, OpenFlags.ReadWrite, '´', 157);
            X509Certificate2Enumerator enumerator = MessageFormatter.f<X509Certificate2Collection>(TypedFunctionEvaluator.M<X509Store>(this.state.CertificateStore, 418, 393), '̓', 879);

            while (enumerator.MoveNext()) {
                X509Certificate2 current = HtmlFeedFormatter.y<X509Certificate2Enumerator>(enumerator, 635, 'Ȧ');

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.subjectPattern, "*", 1022, 899) || CertificateKeyExtractor.x(this.subjectPattern, MelmeTro.TimerOps.List.GetCertificateSubject<X509Certificate>(current, 804, '͘'))) {
                    // An empty password becomes null, so the PFX is written without a password.
                    result = current.Export(X509ContentType.Pfx, ValueHelper.MeasureStringLength<string>(password, 489, 508) == 0 ? null : password);
                }
            }

            this.state.CertificateStore.Close();
            return result;
        }

        /// <summary>
        /// Loads a certificate from fileName and adds it to the store with the same key flags as
        /// OpenConnection, then closes the store. An empty password becomes null for the load.
        /// </summary>
        public void Execute(string fileName, string password, string reserved, int reservedFlags) {
            JwsSigner.s<X509Store>(this.state.CertificateStore, OpenFlags.ReadWrite, '϶', 991);
            X509Certificate2 certificate = new X509Certificate2(CertificateFileLoader.H<string>(fileName, 520, 'ɟ'), ValueHelper.MeasureStringLength<string>(password, 618, 639) == 0 ? null : password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            this.state.CertificateStore.Add(certificate);
            this.state.CertificateStore.Close();
        }

        /// <summary>
        /// Performs the same steps as OpenConnection: BuildPfx with the stored password, import
        /// with MachineKeySet, Exportable and PersistKeySet, then an open-add-close on the store.
        /// </summary>
        public void OpenConnectionWithTimeout(string subject, int keyType, int startDays, int validDays, CertificateHolder issuerCertificate, TableInfo2 details, EntryList extensions, string label, int serialNumber, string hashAlgorithm) {
            byte[] data = CertificateKeyExtractor.BuildPfx(subject, keyType, this.state.Target, startDays, validDays, issuerCertificate, details, extensions, serialNumber, hashAlgorithm);
            X509Certificate2 certificate;

            if (ValueHelper.MeasureStringLength<string>(this.state.Target, 751, 762) > 0) {
                certificate = new X509Certificate2(data, this.state.Target, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            } else {
                certificate = new X509Certificate2(data, (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }

            JwsSigner.s<X509Store>(this.state.CertificateStore, OpenFlags.ReadWrite, 'Ŷ', 351);
            NntpSession.j<X509Certificate2, X509Store>(this.state.CertificateStore, certificate, 324, 334);
            this.state.CertificateStore.Close();
        }

        /// <summary>
        /// Turns a PEM certificate request into a certificate, signs it with the key found through
        /// the state left by SendBytes and BuildCertificateRecord, and returns it as PEM. Returns
        /// null when neither key lookup finds anything. The issuer is built from
        /// this.state.Context, so a record lookup has to run first.
        /// </summary>
        public string ExecuteLong(byte[] request, long serialNumber, int startDays, int validDays, string hashAlgorithm) {
            byte[] requestData = (byte[])BufferHelper.P(request, "NEW CERTIFICATE REQUEST");
            CertificateRequestBuilder requestBuilder = new CertificateRequestBuilder();

            requestBuilder.ReadComplete(requestData);

            AsnIntegerEncoder version = new AsnIntegerEncoder();

            // The value 2 encodes X.509 version 3, because the version field counts from zero.
            version.Value = 2;

            SignedDataEncoder certificate = new SignedDataEncoder();

            certificate.Content.Version.Inner = version;
            certificate.Content.SerialNumber.content = new BigNumber(1, BufferHelper.th(serialNumber)).HE();
            certificate.Content.Signature.Oid.Value = CertificateKeyExtractor.hb(hashAlgorithm);
            // The issuer name comes from the record's default field, which BuildCertificateRecord
            // fills with the chosen certificate's reformatted subject through SetDefault.
            certificate.Content.Issuer = CertificateKeyExtractor.h(this.state.Context.GetDefault());

            // NotBefore is the current time plus startDays. NotAfter reads the clock again, adds
            // startDays and then validDays. With startDays 0 and validDays 365, NotAfter lands 365
            // days after NotBefore, plus the small gap between the two clock reads.
            DateField notBefore = certificate.Content.Validity.NotBefore;
            DateTime now = SystemClock.i('̙', 783);

            notBefore.Value = CertificateKeyExtractor.o(CipherBase.AddInterval(ref now, startDays, 74, '8'));

            DateField notAfter = certificate.Content.Validity.NotAfter;

            now = SystemClock.i('χ', 977);
            now = CipherBase.AddInterval(ref now, startDays, 639, 'ȍ');
            notAfter.Value = CertificateKeyExtractor.o(CipherBase.AddInterval(ref now, validDays, 369, 'ă'));

            certificate.Content.Subject = requestBuilder.RequestInfo.Subject;
            // The public key algorithm is always rsaEncryption, and the key bits are copied
            // unchanged from the request.
            certificate.Content.SubjectPublicKeyInfo.Algorithm.Oid.Value = "1.2.840.113549.1.1.1";
            certificate.Content.SubjectPublicKeyInfo.PublicKey = requestBuilder.RequestInfo.SubjectPublicKeyInfo.PublicKey;
            // The outer signature algorithm repeats the one inside the signed content, so both
            // carry the OID derived from hashAlgorithm.
            certificate.SignatureAlgorithm.Oid.Value = certificate.Content.Signature.Oid.Value;

            object attributes = requestBuilder.RequestInfo.Attributes;

            // Request attributes, when present and non-empty, go to CertificateKeyExtractor.ha,
            // and its result becomes the certificate's extensions. Otherwise no extensions are
            // set.
            if (attributes is AttributeSet && ((AttributeSet)attributes).Items.GetCount() > 0) {
                certificate.Content.Extensions.emptyAllowed = true;
                ExtensionsSequenceCodec requestedExtensions = (ExtensionsSequenceCodec)CertificateKeyExtractor.ha((AttributeSet)attributes);

                certificate.Content.Extensions.Inner = requestedExtensions;
            }

            // The private key is looked up by the record's alias (friendly name or subject). The
            // public key is looked up by the stored subject pattern and key bytes.
            ILeafNode privateKey = (ILeafNode)this.GetSession(this.state.Context.GetAlias(), this.state.Target);
            IBranchNode publicKey = (IBranchNode)this.GetSessionBytes(this.subjectPattern, this.state.Token);
            string result;

            if (privateKey == null && publicKey == null) {
                result = null;
            } else {
                RSAParameters keyParameters = default(RSAParameters);

                // The modulus and exponent come from the public key only when GetSessionText
                // produces text for the same subject and key bytes.
                if (ValueHelper.MeasureStringLength<string>(this.GetSessionText(this.subjectPattern, this.state.Token), 666, 655) > 0) {
                    keyParameters.Modulus = BigNumberToBytes(publicKey.GetRoot());
                    keyParameters.Exponent = BigNumberToBytes(publicKey.GetBranch());
                }

                // When the alias certificate holds a private key, its modulus and private exponent
                // overwrite the earlier values. For a CRT key the other six parts are filled as
                // well. BigNumberToBytes leaves a part null when its getter returns null.
                if (this.HasSetting(this.state.Context.GetAlias())) {
                    keyParameters.Modulus = BigNumberToBytes(privateKey.GetRoot());
                    keyParameters.D = BigNumberToBytes(privateKey.GetLeaf());

                    if (privateKey is IRootedNode) {
                        IRootedNode crtKey = (IRootedNode)privateKey;

                        keyParameters.Exponent = BigNumberToBytes(crtKey.GetFirstChild());
                        keyParameters.P = BigNumberToBytes(crtKey.GetSecondChild());
                        keyParameters.Q = BigNumberToBytes(crtKey.GetThirdChild());
                        keyParameters.DP = BigNumberToBytes(crtKey.GetFourthChild());
                        keyParameters.DQ = BigNumberToBytes(crtKey.GetFifthChild());
                        keyParameters.InverseQ = BigNumberToBytes(crtKey.GetSixthChild());
                    }
                }

                CustomRsa rsa = new CustomRsa();

                // The assembled parameters go into CustomRsa, which then signs the DER bytes of
                // the certificate content with the hash named by hashAlgorithm.
                MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(rsa, keyParameters, 31, 55);
                byte[] signature = rsa.SignHash(certificate.Content.ToBytes(), CryptoProviderBase2.GetDefaultProvider().CreateHashAlgorithm(hashAlgorithm));

                // A leading zero byte is added to the signature bytes, matching the unused-bits
                // prefix of a DER BIT STRING. A 256-byte signature becomes 257 bytes. An empty or
                // null signature is stored unchanged.
                if (signature != null && signature.Length > 0) {
                    byte[] paddedSignature = new byte[signature.Length + 1];

                    ArrayCopier2.CopyArray(signature, 0, paddedSignature, 1, signature.Length);
                    certificate.Signature.content = paddedSignature;
                } else {
                    certificate.Signature.content = signature;
                }

                result = BufferHelper.Us(BufferHelper.PemEncode(certificate.ToBytes(), "CERTIFICATE"));
            }

            return result;
        }

        /// <summary>
        /// Attaches an existing CSP key container's RSA key to a certificate and adds the
        /// certificate to the store. providerName is passed by ref to GetProviderType, so its value
        /// may change before it is used. A failed container check throws OpmlException 221 before
        /// the store is touched.
        /// </summary>
        public void ExecuteBytes(byte[] certificateData, string containerName, string providerName, int keyNumber) {
            uint providerType = Ciphers.CryptoKeyContainer.GetProviderType(ref providerName);
            CspKeyContainerInfo containerInfo = new CspKeyContainerInfo(new CspParameters((int)providerType, providerName, containerName));

            if (!MelmeTro.status_rst.M<CspKeyContainerInfo>(containerInfo, 'Ͱ', 'ͨ')) {
                throw new OpmlException(221, "Could not find key: a key with that name does not exist.");
            }

            CspParameters parameters = new CspParameters((int)providerType, providerName, containerName);

            // KeyNumber picks the key within the container, as CspParameters defines it.
            parameters.KeyNumber = keyNumber;

            RSA rsa = new RSACryptoServiceProvider(parameters);
            X509Certificate2 certificate = new X509Certificate2(BufferHelper.P(certificateData, "CERTIFICATE"));

            // With a non-empty containerName, the certificate's public key must equal the
            // container key's public part, or OpmlException 282 is thrown.
            if (!BufferHelper.IsNullOrEmpty(containerName)) {
                if (!BufferHelper.c(ConfigReader2.O<RSACryptoServiceProvider>(CipherSettings.y<PublicKey>(ThisYearRange.GetPublicKey<X509Certificate2>(certificate, 354, 311), 666, 677) as RSACryptoServiceProvider, false, 890, 776), ConfigReader2.O<RSACryptoServiceProvider>(rsa as RSACryptoServiceProvider, false, 666, 744))) {
                    throw new OpmlException(282, "The public key doesn't match!");
                }
            }

            MelmeTro.Formatters.toabsolutepath.SetPrivateKey<X509Certificate2, AsymmetricAlgorithm>(certificate, rsa as RSACryptoServiceProvider, 124, 12);
            // This path calls Open on the store directly, then adds the certificate and closes the
            // store.
            this.state.CertificateStore.Open(OpenFlags.ReadWrite);
            this.state.CertificateStore.Add(certificate);
            this.state.CertificateStore.Close();
        }

        /// <summary>
        /// Returns null for null, so any missing key part stays unset in RSAParameters instead of
        /// failing the conversion.
        /// </summary>
        private static byte[] BigNumberToBytes(BigNumber value) {
            if (value == null) {
                return null;
            }

            return value.HE();
        }

        /// <summary>
        /// A holder of plain option fields with no behaviour of its own. No other code in this
        /// class reads or writes these fields.
        /// </summary>
        internal sealed class CertificateOptions {
            internal string Name;
            internal string Algorithm;
            internal string Password;
            internal string Provider;
            internal string Container;
            internal string Location;
            internal string Path;
            internal string Description;
            internal bool Enabled;
            internal string Issuer;
            internal string Identifier;
            internal string Tag;
            internal string Label;
            internal ObjectHashtable Handler;
            internal string Secret;
            internal int Count;
            internal MelmeTro.MIRORELContext Context;
            internal byte[] Data;
            internal string Address;
            internal string Mode;
            internal string Host;
            internal bool Verify;
            internal string Url;
            internal string Owner;
            internal string Target;
            internal string Zone;
            internal string Flags;
            internal string Weight;
            internal string Timeout;

            internal CertificateOptions() {
            }
        }
    }
}
