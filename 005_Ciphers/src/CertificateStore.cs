using FormatTemplate = Asn1Codec.FormatParser;
using Certificate = Asn1Codec.Certificate;
namespace Ciphers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;

    internal sealed class CertificateStore : CryptoProviderBase, IRemoteStore
    {
        private string certificateSubject;
        private CertificateStoreHolder.CertificateContext context;

        /// <summary>
        /// With true, the open store is closed before the base class is released.
        /// </summary>
        public override void Release(bool i)
        {
            if (i)
            {
                this.Commit();
            }
            base.Release(i);
        }

        public void WriteEntry(int i, byte[] z, string ag)
        {
            this.context.Name = ag;
            // Zero selects the current-user location and any other value selects the local
            // machine. The store stays open ReadWrite until Commit.
            this.context.Store = new X509Store(Asn1Codec.PemEncodingHelper.DecodeTrimmedNull(z), (i == 0) ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
            this.context.Store.Open(OpenFlags.ReadWrite);
        }

        public void Commit()
        {
            if (this.context.Store != null)
            {
                this.context.Store.Close();
                this.context.Store = null;
            }
        }

        public EntryMetadata LoadKeyBytes(string i, byte[] z)
        {
            return (EntryMetadata) this.ReadCertificateInfo("", "", i, z);
        }

        public EntryMetadata LoadKeyString(string i, string z)
        {
            return this.ReadCertificateInfo(i, z, "", null) as EntryMetadata;
        }

        /// <summary>
        /// The certificate is picked by issuer plus serial, then by exact subject, then by DN
        /// component, then by DER bytes. When several match, later ones in the store order win
        /// under the rules below. The store must be open, through WriteEntry. With no match an
        /// empty EntryMetadata is returned and also kept in context.Key.
        /// </summary>
        public EntryMetadata ReadCertificateInfo(string i, string z, string ag, byte[] ai)
        {
            X509Certificate2 c = null;
            this.certificateSubject = ag;
            // The subject and data are kept for later calls to Format and GetPayload.
            this.context.Data = Asn1Codec.PemEncodingHelper.CloneBytes(ai);
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 certificate = (X509Certificate2) enumerator.Current;
                // When both issuer and serial are given, only that pair is compared. The subject
                // and byte rules are skipped for every certificate.
                if ((i.Length > 0) && (z.Length > 0))
                {
                    if ((i == certificate.Issuer) && (z == certificate.GetSerialNumberString()))
                    {
                        c = certificate;
                    }
                    continue;
                }
                if ((ag.Length > 0) && (ag == certificate.Subject))
                {
                    c = certificate;
                    continue;
                }
                // A DN-component match is taken only while nothing has matched yet. A later exact
                // subject match still replaces it.
                if ((c == null) && (ag.Length > 0) && CertificateHelper.ContainsDnComponent(ag, certificate.Subject))
                {
                    c = certificate;
                    continue;
                }
                // Only reached when no name rule matched this certificate. It compares the DER
                // form with the unwrapped input bytes, so a later byte match can replace an
                // earlier match on a DN component.
                if (Asn1Codec.PemEncodingHelper.BytesEqual(CertificateHelper.UnwrapPrivateData(ai), certificate.Export(X509ContentType.Cert)))
                {
                    c = certificate;
                }
            }
            this.context.Key = new EntryMetadata();
            if (c == null)
            {
                return (this.context.Key as EntryMetadata);
            }
            this.context.Key.SetPayload(Asn1Codec.PemEncodingHelper.CloneBytes(c.RawData));
            this.context.Key.SetName(this.FormatNotBefore(c));
            this.context.Key.SetComment(this.FormatNotAfter(c));
            this.context.Key.SetSettings(this.ReadExtensions(c));
            this.context.Key.SetPath(this.ReverseName(c.Issuer));
            this.context.Key.SetLocation(this.GetDisplayName(c));
            this.context.Key.SetTitle(this.GetKeyAlgorithm(c));
            // The key size in bits, for example 2048.
            this.context.Key.SetRevision(c.PublicKey.Key.KeySize);
            this.context.Key.SetHash(c.GetSerialNumberString());
            this.context.Key.SetOwner(this.GetSignatureAlgorithmName(c));
            this.context.Key.SetCategory(this.ReverseName(c.Subject));
            // MD5, SHA1 and SHA256 digests of the DER certificate, stored as the three
            // fingerprints.
            this.context.Key.SetVersion(CertificateHelper.ComputeKeyHash("MD5", c.RawData));
            this.context.Key.SetSignature(CertificateHelper.ComputeKeyHash("SHA1", c.RawData));
            this.context.Key.SetKeyword(CertificateHelper.ComputeKeyHash("SHA256", c.RawData));
            this.context.Key.SetTags(this.GetVersionString(c));
            this.context.Key.SetDescription(c.FriendlyName);
            return (this.context.Key as EntryMetadata);
        }

        private string ReverseName(string i)
        {
            string z = "";
            foreach (string str2 in i.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each part is cut at its first comma and placed in front of the result, so the
                // order reverses. "CN=a, O=b, C=c" becomes "C=c, O=b, CN=a".
                z = ((z.Length > 0) ? (str2.Split(new char[] { ',' })[0] + ", ") : str2.Split(new char[] { ',' })[0]) + z;
            }
            return z;
        }

        /// <summary>
        /// Every certificate whose friendly name or subject equals the argument is removed, not
        /// only the first one.
        /// </summary>
        public void SetLicense(string i)
        {
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 certificate = (X509Certificate2) enumerator.Current;
                if ((i == certificate.FriendlyName) || (i == certificate.Subject))
                {
                    this.context.Store.Remove(certificate);
                }
            }
        }

        protected internal string FormatNotBefore(X509Certificate2 i)
        {
            return RssDate.FormatDate(i.NotBefore, "dd-MMM-yyyy HH:mm:ss");
        }

        protected internal string FormatNotAfter(X509Certificate2 i)
        {
            return RssDate.FormatDate(i.NotAfter, "dd-MMM-yyyy HH:mm:ss");
        }

        protected internal ObjectList ReadExtensions(X509Certificate2 i)
        {
            ObjectList list = new ObjectList();
            IEnumerator enumerator = i.Extensions.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Extension item = (X509Extension) enumerator.Current;
                list.Add(new DataBlob(item.Oid.Value, item.RawData, item.Critical));
            }
            return list;
        }

        protected internal string GetDisplayName(X509Certificate2 i)
        {
            // The friendly name is used when it is set, otherwise the subject.
            return ((i.FriendlyName.Length > 0) ? i.FriendlyName : i.Subject);
        }

        /// <summary>
        /// When several certificates match by friendly name or subject, the last one in store order
        /// is used. RSA and DSA private keys come back as PEM. No match, no private key, or another
        /// key type gives an empty string.
        /// </summary>
        public string Lookup(string i, string z)
        {
            X509Certificate2 certificate = null;
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 certificate2 = (X509Certificate2) enumerator.Current;
                if ((i == certificate2.FriendlyName) || (i == certificate2.Subject))
                {
                    certificate = certificate2;
                }
            }
            if (certificate != null)
            {
                if (certificate.PrivateKey is RSA)
                {
                    // Passing true exports the private parameters, which needs an exportable key.
                    RSAParameters rSAParameters = (certificate.PrivateKey as RSA).ExportParameters(true);
                    RsaPrivateKey key = new RsaPrivateKey();
                    key.Version.IntValue = 0;
                    key.Modulus.Value = new CipherKey(1, rSAParameters.Modulus).Yd();
                    key.PublicExponent.Value = new CipherKey(1, rSAParameters.Exponent).Yd();
                    key.PrivateExponent.Value = new CipherKey(1, rSAParameters.D).Yd();
                    key.Prime1.Value = new CipherKey(1, rSAParameters.P).Yd();
                    key.Prime2.Value = new CipherKey(1, rSAParameters.Q).Yd();
                    key.Exponent1.Value = new CipherKey(1, rSAParameters.DP).Yd();
                    key.Exponent2.Value = new CipherKey(1, rSAParameters.DQ).Yd();
                    key.Coefficient.Value = new CipherKey(1, rSAParameters.InverseQ).Yd();
                    key.OtherPrimes.IsBer = false;
                    SignedDataCodec info = new SignedDataCodec();
                    info.HeaderSection.IntValue = 0;
                    // The rsaEncryption OID, as in the algorithm identifier of a PKCS#8 wrapper,
                    // with the PKCS#1 key as the octet content.
                    info.BodySection.Core.P = "1.2.840.113549.1.1.1";
                    info.TrailerSection.Value = key.DecodeValue();
                    info.OptionalSection.IsBer = false;
                    return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(info.DecodeValue(), "RSA PRIVATE KEY"));
                }
                if (certificate.PrivateKey is DSA)
                {
                    DSAParameters parameters2 = (certificate.PrivateKey as DSA).ExportParameters(true);
                    DateTimeEncoding domain = new DateTimeEncoding();
                    domain.Header.Value = new CipherKey(1, parameters2.P).Yd();
                    domain.Value2.Value = new CipherKey(1, parameters2.Q).Yd();
                    domain.Trailer.Value = new CipherKey(1, parameters2.G).Yd();
                    CertificateStoreHolder privateValue = new CertificateStoreHolder();
                    privateValue.Value = new CipherKey(1, parameters2.X).Yd();
                    SignedDataCodec info = new SignedDataCodec();
                    info.HeaderSection.IntValue = 0;
                    // The DSA OID. The domain parameters P, Q and G go in the algorithm
                    // parameters, and the private value X is the key content.
                    info.BodySection.Core.P = "1.2.840.10040.4.1";
                    info.BodySection.Inner.SetBer(true);
                    info.BodySection.Inner = domain;
                    info.TrailerSection.Value = privateValue.DecodeValue();
                    info.OptionalSection.IsBer = false;
                    return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(info.DecodeValue(), "DSA PRIVATE KEY"));
                }
            }
            return "";
        }

        /// <summary>
        /// True only when the last certificate matching by friendly name or subject has a private
        /// key.
        /// </summary>
        public bool Contains(string i)
        {
            bool flag;
            X509Certificate2 certificate = null;
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 certificate2 = (X509Certificate2) enumerator.Current;
                if ((i == certificate2.FriendlyName) || (i == certificate2.Subject))
                {
                    certificate = certificate2;
                }
            }
            if (certificate != null)
            {
                flag = certificate.HasPrivateKey;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        public string Normalize(string i)
        {
            X509Certificate2 certificate = null;
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 certificate2 = (X509Certificate2) enumerator.Current;
                if ((i == certificate2.FriendlyName) || (i == certificate2.Subject))
                {
                    certificate = certificate2;
                }
            }
            if (certificate != null)
            {
                // This assumes a CSP-backed private key. It returns the key container name, or an
                // empty string when no certificate matches.
                return ((ICspAsymmetricAlgorithm) certificate.PrivateKey).CspKeyContainerInfo.KeyContainerName;
            }
            return "";
        }

        /// <summary>
        /// The same match order as Encode in Wrap: an exact subject, then a DN component while
        /// nothing has matched yet, then equal public-key parameter bytes.
        /// </summary>
        public string Encode(string i, byte[] z)
        {
            X509Certificate2 certificate = null;
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 current = (X509Certificate2) enumerator.Current;
                if (i == current.Subject)
                {
                    certificate = current;
                    continue;
                }
                if ((certificate == null) && CertificateHelper.ContainsDnComponent(i, current.Subject))
                {
                    certificate = current;
                    continue;
                }
                if (Asn1Codec.PemEncodingHelper.BytesEqual(z, current.PublicKey.EncodedParameters.RawData))
                {
                    certificate = current;
                }
            }
            if (certificate != null)
            {
                // Only RSA and DSA public keys are exported. Any other algorithm returns an empty
                // string.
                if (certificate.PublicKey.Oid.Value == "1.2.840.113549.1.1.1")
                {
                    byte[] buffer2;
                    byte[] array = certificate.GetPublicKey();
                    (buffer2 = new byte[array.Length + 1])[0] = 0;
                    Array.Copy(array, 0, buffer2, 1, array.Length);
                    SubjectPublicKeyInfo ep = new SubjectPublicKeyInfo();
                    ep.Algorithm.Core.P = "1.2.840.113549.1.1.1";
                    ep.PublicKeyBits.Value = buffer2;
                    return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(ep.DecodeValue(), "RSA PUBLIC KEY"));
                }
                if (certificate.PublicKey.Oid.Value == "1.2.840.10040.4.1")
                {
                    Asn1Element pf = new Asn1Element();
                    pf.SetTag(0x30);
                    // The DSA domain parameters are carried over as an already-encoded SEQUENCE
                    // from the certificate.
                    pf.ReadExact(certificate.PublicKey.EncodedParameters.RawData);
                    byte[] buffer2;
                    byte[] publicKey = certificate.GetPublicKey();
                    (buffer2 = new byte[publicKey.Length + 1])[0] = 0;
                    Array.Copy(publicKey, 0, buffer2, 1, publicKey.Length);
                    SubjectPublicKeyInfo ep2 = new SubjectPublicKeyInfo();
                    ep2.Algorithm.Core.P = "1.2.840.10040.4.1";
                    ep2.Algorithm.Inner.IsBer = true;
                    ep2.Algorithm.Inner.Tag = 0x30;
                    ep2.Algorithm.Inner = pf;
                    ep2.PublicKeyBits.Value = buffer2;
                    return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(ep2.DecodeValue(), "DSA PUBLIC KEY"));
                }
            }
            return "";
        }

        /// <summary>
        /// The rsaEncryption and DSA OIDs map to fixed names. Every other algorithm maps to an
        /// empty string.
        /// </summary>
        protected internal string GetKeyAlgorithm(X509Certificate2 i)
        {
            string str = i.GetKeyAlgorithm();
            if (str == "1.2.840.113549.1.1.1")
            {
                return "RSA_RSA";
            }
            if (str == "1.2.840.10040.4.1")
            {
                return "X957_DSA";
            }
            return "";
        }

        protected internal string GetSignatureAlgorithmName(X509Certificate2 i)
        {
            return CertificateHelper.GetSignatureAlgorithmName(i.SignatureAlgorithm.Value);
        }

        /// <summary>
        /// Versions outside 1 to 3 give an empty string.
        /// </summary>
        protected internal string GetVersionString(X509Certificate2 i)
        {
            switch (i.Version)
            {
                case 1:
                    return "V1";

                case 2:
                    return "V2";

                case 3:
                    return "V3";
            }
            return "";
        }

        /// <summary>
        /// Each certificate is passed to the manager as PEM, in store order.
        /// </summary>
        public void Attach(CertificateManager i)
        {
            for (int j = 0; j < this.context.Store.Certificates.Count; j++)
            {
                byte[] pfx = Asn1Codec.PemEncodingHelper.WrapPemLabel(this.context.Store.Certificates[j].RawData, "CERTIFICATE");
                Certificate certificate = new Certificate(pfx);
                i.LogStoreEntry(pfx, certificate.Yn(), certificate.YH(), certificate.JX(), certificate.YU());
            }
        }

        /// <summary>
        /// The last certificate matching by friendly name or subject is used. Its private key is
        /// exported in full. A key type that is neither RSA nor DSA, or no match, gives null.
        /// </summary>
        public AsymmetricKeyHandle Resolve(string i, string z)
        {
            X509Certificate2 certificate = null;
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 certificate2 = (X509Certificate2) enumerator.Current;
                if ((i == certificate2.FriendlyName) || (i == certificate2.Subject))
                {
                    certificate = certificate2;
                }
            }
            if (certificate != null)
            {
                if (certificate.PrivateKey is RSA)
                {
                    RSAParameters rSAParameters = (certificate.PrivateKey as RSA).ExportParameters(true);
                    return (AsymmetricKeyHandle) KeyParser.CreateDefault("RSA").CreatePrivateEncoder(new FullPrivateKeySpec(new CipherKey(1, rSAParameters.Modulus), new CipherKey(1, rSAParameters.Exponent), new CipherKey(1, rSAParameters.D), new CipherKey(1, rSAParameters.P), new CipherKey(1, rSAParameters.Q), new CipherKey(1, rSAParameters.DP), new CipherKey(1, rSAParameters.DQ), new CipherKey(1, rSAParameters.InverseQ)));
                }
                if (certificate.PrivateKey is DSA)
                {
                    DSAParameters parameters2 = (certificate.PrivateKey as DSA).ExportParameters(true);
                    return (AsymmetricKeyHandle) KeyParser.CreateDefault("DSA").CreatePrivateEncoder(new EcKeySpec(new CipherKey(1, parameters2.X), new CipherKey(1, parameters2.P), new CipherKey(1, parameters2.Q), new CipherKey(1, parameters2.G)));
                }
            }
            return null;
        }

        /// <summary>
        /// Only CryptoServiceProvider keys are converted. Any other key class returns null.
        /// </summary>
        public IPublicKey Wrap(string i, byte[] z)
        {
            X509Certificate2 certificate = null;
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 current = (X509Certificate2) enumerator.Current;
                if (i == current.Subject)
                {
                    certificate = current;
                    continue;
                }
                if ((certificate == null) && CertificateHelper.ContainsDnComponent(i, current.Subject))
                {
                    certificate = current;
                    continue;
                }
                if (Asn1Codec.PemEncodingHelper.BytesEqual(z, current.PublicKey.EncodedParameters.RawData))
                {
                    certificate = current;
                }
            }
            if (certificate != null)
            {
                // Only the public parameters are exported, as false requests.
                if (certificate.PublicKey.Key is RSACryptoServiceProvider)
                {
                    RSAParameters rSAParameters = (certificate.PublicKey.Key as RSACryptoServiceProvider).ExportParameters(false);
                    PublicKeySpec h = new PublicKeySpec(new CipherKey(1, rSAParameters.Modulus), new CipherKey(1, rSAParameters.Exponent));
                    return (IPublicKey) KeyParser.CreateDefault("RSA").CreatePublicEncoder(h);
                }
                if (certificate.PublicKey.Key is DSACryptoServiceProvider)
                {
                    DSAParameters parameters2 = (certificate.PublicKey.Key as DSACryptoServiceProvider).ExportParameters(false);
                    CipherKey em = new CipherKey(1, parameters2.Y);
                    CipherKey em2 = new CipherKey(1, parameters2.P);
                    CipherKey em3 = new CipherKey(1, parameters2.Q);
                    CipherKey em4 = new CipherKey(1, parameters2.G);
                    DsaKeySpec spec = new DsaKeySpec(em, em2, em3, em4);
                    return (IPublicKey) KeyParser.CreateDefault("DSA").CreatePublicEncoder(spec);
                }
            }
            return null;
        }

        public IntPtr GetHandle()
        {
            throw new CodecException(0x2be, "Functionality not available");
        }

        public void Release(IntPtr i)
        {
            throw new CodecException(0x2be, "Functionality not available");
        }

        /// <summary>
        /// A count of -1 means the count is not available from this store.
        /// </summary>
        public int GetCount()
        {
            return -1;
        }

        /// <summary>
        /// The result holds the matched certificate first, then its issuers in order toward the
        /// root. With no match it is empty.
        /// </summary>
        public Certificate[] ListItems(string i)
        {
            ObjectList z = new ObjectList();
            X509Certificate2 certificate = null;
            foreach (X509Certificate2 certificate2 in this.context.Store.Certificates)
            {
                if ((i == certificate2.FriendlyName) || (i == certificate2.Subject))
                {
                    certificate = certificate2;
                }
            }
            if (certificate != null)
            {
                byte[] pfx = Asn1Codec.PemEncodingHelper.WrapPemLabel(certificate.RawData, "CERTIFICATE");
                z.Add(new Certificate(pfx));
                this.AddIssuerChain(certificate, z);
            }
            return (z.ToArray(typeof(Certificate)) as Certificate[]);
        }

        private void AddIssuerChain(X509Certificate2 i, ObjectList z)
        {
            // A self-signed certificate ends the recursion. A certificate whose issuer appears in
            // no store also ends it.
            if (i.Subject != i.Issuer)
            {
                X509Certificate2 certificate;
                CertificateManager pt = new CertificateManager(null, new object());
                // Current-user stores are searched before local-machine stores. The first issuer
                // whose signature verifies is added, and the method recurses from it and returns,
                // so each link is added once.
                foreach (string str in Asn1Codec.PemEncodingHelper.SplitString(pt.EnumerateStores(), "\r\n", true, false))
                {
                    X509Store store = new X509Store(str, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.ReadOnly);
                    IEnumerator enumerator = store.Certificates.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        certificate = (X509Certificate2) enumerator.Current;
                        if (i.Issuer == certificate.Subject)
                        {
                            byte[] buffer2 = Asn1Codec.PemEncodingHelper.WrapPemLabel(certificate.RawData, "CERTIFICATE");
                            // The store is closed before the signature check. That check runs on
                            // bytes already copied out, so closing does not affect it.
                            store.Close();
                            if (CertificateHelper.VerifyCertificateSignature(i.RawData, buffer2))
                            {
                                z.Add(new Certificate(buffer2));
                                this.AddIssuerChain(certificate, z);
                                return;
                            }
                        }
                    }
                    store.Close();
                }
                foreach (string str2 in Asn1Codec.PemEncodingHelper.SplitString(pt.EnumerateMachineStores(), "\r\n", true, false))
                {
                    X509Store store2 = new X509Store(str2, StoreLocation.LocalMachine);
                    store2.Open(OpenFlags.ReadOnly);
                    IEnumerator enumerator2 = store2.Certificates.GetEnumerator();
                    while (enumerator2.MoveNext())
                    {
                        certificate = (X509Certificate2) enumerator2.Current;
                        if (i.Issuer == certificate.Subject)
                        {
                            byte[] buffer3 = Asn1Codec.PemEncodingHelper.WrapPemLabel(certificate.RawData, "CERTIFICATE");
                            store2.Close();
                            if (CertificateHelper.VerifyCertificateSignature(i.RawData, buffer3))
                            {
                                z.Add(new Certificate(buffer3));
                                this.AddIssuerChain(certificate, z);
                                return;
                            }
                        }
                    }
                    store2.Close();
                }
            }
        }

        public void Configure(string i, int z, int ag, int ai, Certificate am, EntryMetadata an, ObjectList ao, string aq, int ar, string @as)
        {
            byte[] rawData = CertificateHelper.BuildPkcs12(i, z, this.context.Name, ag, ai, am, an, ao, ar, @as);
            X509Certificate2 certificate = null;
            if (this.context.Name.Length > 0)
            {
                // The stored entry name is used as the PKCS#12 password. With an empty name the
                // file is opened with no password. The key is kept in the machine key set, stays
                // exportable, and persists after this object is gone.
                certificate = new X509Certificate2(rawData, this.context.Name, X509KeyStorageFlags.PersistKeySet | (X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable));
            }
            else
            {
                certificate = new X509Certificate2(rawData, (string) null, X509KeyStorageFlags.PersistKeySet | (X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable));
            }
            // The certificate is added under a fresh ReadWrite open and then closed. After this,
            // context.Store is closed, and Commit's later Close has no store left to close.
            this.context.Store.Open(OpenFlags.ReadWrite);
            this.context.Store.Add(certificate);
            this.context.Store.Close();
        }

        public byte[] GetPayload(string i)
        {
            byte[] rawData = new byte[0];
            this.context.Store.Open(OpenFlags.ReadWrite);
            IEnumerator enumerator = this.context.Store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 certificate = (X509Certificate2) enumerator.Current;
                // The subject from the last ReadCertificateInfo call is used as the filter, and
                // "*" exports every certificate. When several certificates match, only the last
                // one's PFX is returned. With no match the result is an empty array.
                if ((this.certificateSubject == "*") || CertificateHelper.ContainsDnComponent(this.certificateSubject, certificate.Subject))
                {
                    // An empty password is passed as null, so the PFX is exported without a
                    // password.
                    rawData = certificate.Export(X509ContentType.Pfx, (i.Length == 0) ? null : i);
                }
            }
            this.context.Store.Close();
            return (rawData as byte[]);
        }

        public void Register(string i, string z, string ag, int ai)
        {
            this.context.Store.Open(OpenFlags.ReadWrite);
            // The file at this path is loaded. An empty password is passed as null, and the key
            // goes to the machine key set and stays exportable.
            X509Certificate2 certificate = new X509Certificate2(i, (z.Length == 0) ? null : z, X509KeyStorageFlags.PersistKeySet | (X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable));
            this.context.Store.Add(certificate);
            this.context.Store.Close();
        }

        public void ApplyOptions(string i, int z, int ag, int ai, Certificate am, EntryMetadata an, ObjectList ao, string aq, int ar, string @as)
        {
            byte[] rawData = CertificateHelper.BuildPkcs12(i, z, this.context.Name, ag, ai, am, an, ao, ar, @as);
            X509Certificate2 certificate = null;
            if (this.context.Name.Length > 0)
            {
                certificate = new X509Certificate2(rawData, this.context.Name, X509KeyStorageFlags.PersistKeySet | (X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable));
            }
            else
            {
                certificate = new X509Certificate2(rawData, (string) null, X509KeyStorageFlags.PersistKeySet | (X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable));
            }
            this.context.Store.Open(OpenFlags.ReadWrite);
            this.context.Store.Add(certificate);
            this.context.Store.Close();
        }

        public string Format(byte[] i, long z, int ag, int ai, string am)
        {
            byte[] o = Asn1Codec.PemEncodingHelper.ExtractPemBlock(i, "NEW CERTIFICATE REQUEST");
            PrivateKeyInfo request = new PrivateKeyInfo();
            request.ReadExact(o);
            Asn1IntegerElement version = new Asn1IntegerElement();
            // Version value 2 encodes an X.509 v3 certificate.
            version.IntValue = 2;
            Certificate2 requestInfo = new Certificate2();
            // The leading zero byte is the BIT STRING's unused-bits count, so the key bytes follow
            // whole. For a 270-byte key blob the buffer is 271 bytes, with index 0 set to 0.
            requestInfo.TbsCertificate.I.x = version;
            // The serial number comes from the 64-bit input value converted to bytes.
            byte[] buffer = Asn1Codec.PemEncodingHelper.ToBytes64(z);
            requestInfo.TbsCertificate.Q.Value = new CipherKey(1, buffer).Yd();
            // The sha1WithRSAEncryption OID. It is also set on the outer SignatureAlgorithm, and
            // both must agree.
            requestInfo.TbsCertificate.P.Core.P = "1.2.840.113549.1.1.5";
            // The issuer is the subject stored by the last ReadCertificateInfo call, not the
            // subject of the request.
            requestInfo.TbsCertificate.O.T = CertificateHelper.ParseDistinguishedName(this.certificateSubject);
            Asn1TimeElement jo = requestInfo.TbsCertificate.h.I;
            DateTime time = DateTimeProvider.I('\u0157', '\u0127');
            jo.TimeText = CertificateHelper.FormatUtcTime(FirewallSettings.ComputeExpiry(ref time, ag, 429, 414));
            Asn1TimeElement jo2 = requestInfo.TbsCertificate.h.T;
            time = DateTimeProvider.I('\u038E', '\u03FE');
            time = FirewallSettings.ComputeExpiry(ref time, ag, 145, 162);
            jo2.TimeText = CertificateHelper.FormatUtcTime(FirewallSettings.ComputeExpiry(ref time, ai, 566, 517));
            requestInfo.TbsCertificate.u = request.Version.J;
            requestInfo.TbsCertificate.cga.Algorithm.Core.P = "1.2.840.113549.1.1.1";
            requestInfo.TbsCertificate.cga.PublicKeyBits = request.Version.F.PublicKeyBits;
            requestInfo.SignatureAlgorithm.Core.P = "1.2.840.113549.1.1.5";
            AttributeTypeSet rt = (AttributeTypeSet) request.Version.B;
            // The extension field is written only when the request carries at least one attribute.
            if (!((rt == null) || (rt.ChildCount() <= 0)))
            {
                requestInfo.TbsCertificate.L.IsBer = true;
                requestInfo.TbsCertificate.L.Value = CertificateHelper.ParseAttributes(rt).DecodeValue();
            }
            // The private key comes from the entry found by the last ReadCertificateInfo. The
            // public key comes from the stored subject and data, so ReadCertificateInfo must run
            // before this method.
            RsaKeyInfo rsakey = this.Resolve(this.context.Key.GetLocation(), this.context.Name) as RsaKeyInfo;
            RsaPublicKey est = this.Wrap(this.certificateSubject, this.context.Data) as RsaPublicKey;
            // The signer is built only when a private or a public key was resolved. Otherwise the
            // method returns null and no certificate is issued.
            if ((rsakey != null) || (est != null))
            {
                RSAParameters parameters = new RSAParameters();
                // Encode returns an empty string when no RSA or DSA certificate matches. A
                // non-empty result means the certificate lookup succeeded, and its modulus and
                // exponent seed the signer.
                if (this.Encode(this.certificateSubject, this.context.Data).Length > 0)
                {
                    parameters.Modulus = ToBytes(est.GetModulus());
                    parameters.Exponent = ToBytes(est.GetExponent());
                }
                // This runs after the public-key step, so when a private key is found its modulus
                // and exponent replace the ones taken from the public certificate.
                if (this.Contains(this.context.Key.GetLocation()))
                {
                    parameters.Modulus = ToBytes(rsakey.GetModulus());
                    parameters.D = ToBytes(rsakey.GetPrivateExponent());
                    if (rsakey is global::RsaPrivateKey)
                    {
                        global::RsaPrivateKey fullKey = rsakey as global::RsaPrivateKey;
                        parameters.Exponent = ToBytes(fullKey.GetPublicExponent());
                        parameters.P = ToBytes(fullKey.GetPrime1());
                        parameters.Q = ToBytes(fullKey.GetPrime2());
                        parameters.DP = ToBytes(fullKey.GetExponent1());
                        parameters.DQ = ToBytes(fullKey.GetExponent2());
                        parameters.InverseQ = ToBytes(fullKey.GetCoefficient());
                    }
                }
                PaddedRsaAlgorithm signer = new PaddedRsaAlgorithm();
                signer.ImportParameters(parameters);
                object obj2 = signer.SignDigest(requestInfo.TbsCertificate.DecodeValue(), CryptoProvider.GetDefaultProvider().CreateHashAlgorithm(am));
                // A signature gets one zero byte added in front, so a 256-byte value becomes 257
                // bytes. A value that is empty or not a byte array is stored unchanged.
                if ((obj2 is byte[]) && (((byte[]) obj2).Length > 0))
                {
                    byte[] destinationArray = new byte[((byte[]) obj2).Length + 1];
                    Array.Copy((byte[]) obj2, 0, destinationArray, 1, ((byte[]) obj2).Length);
                    requestInfo.SignatureValue.Value = destinationArray;
                }
                else
                {
                    requestInfo.SignatureValue.Value = (byte[]) obj2;
                }
                return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(requestInfo.DecodeValue(), "CERTIFICATE"));
            }
            return null;
        }

        public void StoreBlob(byte[] i, string z, string ag, int ai)
        {
            uint keyType = CryptoKeyContainer.GetProviderType(ref ag);
            // The container must already exist. This check fails before any key object is created,
            // because creating one could make a new empty container.
            if (!new CspKeyContainerInfo(new CspParameters((int) keyType, ag, z)).Accessible)
            {
                throw new CodecException(0xdd, "Could not find key: a key with that name does not exist.");
            }
            RSACryptoServiceProvider key = new RSACryptoServiceProvider(new CspParameters((int) keyType, ag, z) { KeyNumber = ai });
            byte[] array = Asn1Codec.PemEncodingHelper.ExtractPemBlock(i, "CERTIFICATE");
            X509Certificate2 certificate = new X509Certificate2(array);
            // The key check runs only when a container name is given. It compares the CSP public
            // blobs of the certificate and of the container key.
            if (!Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(z) && !Asn1Codec.PemEncodingHelper.BytesEqual((certificate.PublicKey.Key as RSACryptoServiceProvider).ExportCspBlob(false), key.ExportCspBlob(false)))
            {
                throw new CodecException(0x11a, "The public key doesn't match!");
            }
            // The container key is attached before the add, so the stored certificate carries its
            // private key.
            certificate.PrivateKey = key;
            this.context.Store.Open(OpenFlags.ReadWrite);
            this.context.Store.Add(certificate);
            this.context.Store.Close();
        }

        /// <summary>
        /// A null key maps to null, so optional RSA parameters stay unset.
        /// </summary>
        private static byte[] ToBytes(CipherKey i)
        {
            if (i != null)
            {
                return i.Yd();
            }
            return null;
        }

        internal sealed class PemParseState
        {
            internal int Position;
            internal FormatTemplate Source;
            internal FeedNode Tokens;
            internal Regex Pattern;

            internal PemParseState()
            {
            }
        }
        internal static bool TryParseInt<T0>(T0 text, ref int value, int key1, int key2) where T0 : class
        {
            return int.TryParse((string)(object)text, out value);
        }
    }
}
