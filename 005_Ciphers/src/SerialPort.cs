using CryptoBridge = Asn1Codec.CryptoHelper3;
using Certificate = Asn1Codec.Certificate;
namespace Ciphers {
    internal sealed class SubjectPublicKeyInfo : Asn1Element {
        public const int KeyFormatErrorCode = 225;
        internal PssSignatureEncoder Algorithm = new PssSignatureEncoder();
        internal CountSegment PublicKeyBits = new CountSegment();
        internal Asn1Element KeyParser = null;
        public SubjectPublicKeyInfo() {
            Tag = 48;
        }
        public override void Encode(BerStream stream) {
            BerStream content = new BerStream();
            Algorithm.Encode(content);
            PublicKeyBits.Encode(content);
            content.SetTag(Tag);
            stream.WriteSegment(content.BuildEncoded());
        }
        protected internal override int ReadValue(byte[] data, int pos) {
            pos = Algorithm.ReadElement(data, pos);
            bool flag = Algorithm.IsDone;
            int result;
            if (!flag) {
                result = pos;
            } else {
                pos = PublicKeyBits.ReadElement(data, pos);
                flag = PublicKeyBits.IsDone;
                if (!flag) {
                    result = pos;
                } else {
                    byte[] bits = PublicKeyBits.Value;
                    flag = bits[0] == 0;
                    if (!flag) {
                        throw new CodecException(KeyFormatErrorCode, "Unrecognized public key format.");
                    }
                    byte[] key = new byte[bits.Length - 1];
                    ArrayUtil.Copy(bits, 1, key, 0, key.Length);
                    flag = !ObjectStack.AreStringsEqual<string, string>(Algorithm.Core.Oid, "1.2.840.113549.1.1.1", 595, 557);
                    if (!flag) {
                        KeyParser = new AlgorithmPair();
                        KeyParser.ReadElement(key, 0);
                    } else {
                        flag = !ObjectStack.AreStringsEqual<string, string>(Algorithm.Core.Oid, "1.2.840.10040.4.1", 650, 756);
                        if (!flag) {
                            KeyParser = new Asn1BitStringElement();
                            KeyParser.ReadElement(key, 0);
                        } else {
                            flag = !ObjectStack.AreStringsEqual<string, string>(Algorithm.Core.Oid, "1.2.840.10045.2.1", 231, 153);
                            if (!flag) {
                                KeyParser = PublicKeyBits;
                            } else {
                                throw new CodecException(KeyFormatErrorCode, "Unrecognized public key format.");
                            }
                        }
                    }
                    pos = SkipEndMarker(data, pos);
                    result = pos;
                }
            }
            return result;
        }
        internal sealed class KeyState {
            internal byte[] Encoded;
            internal AsnPublicKeyAlgorithm KeyAlgorithm;
            internal KeyState() {
            }
        }
    }
    internal sealed class TbsCertificate : Asn1Element {
        internal ContentWrapper Version;
        internal TaggedEmpty SerialNumber;
        internal PssSignatureEncoder SignatureAlgorithm;
        internal NameHolder Issuer;
        internal DigestAlgorithms Validity;
        internal NameHolder Subject;
        internal SubjectPublicKeyInfo PublicKeyInfo;
        internal Asn1ConstructedElement IssuerUniqueId;
        internal Asn1ConstructedElement SubjectUniqueId;
        internal Asn1ConstructedElement Extensions;

        // the fields above under the names the certificate writers and readers use
        internal ContentWrapper I { get { return Version; } set { Version = value; } }
        internal TaggedEmpty Q { get { return SerialNumber; } set { SerialNumber = value; } }
        internal PssSignatureEncoder P { get { return SignatureAlgorithm; } set { SignatureAlgorithm = value; } }
        internal NameHolder O { get { return Issuer; } set { Issuer = value; } }
        internal DigestAlgorithms h { get { return Validity; } set { Validity = value; } }
        internal NameHolder u { get { return Subject; } set { Subject = value; } }
        internal SubjectPublicKeyInfo cga { get { return PublicKeyInfo; } set { PublicKeyInfo = value; } }
        internal SubjectPublicKeyInfo SubjectPublicKeyInfo { get { return PublicKeyInfo; } set { PublicKeyInfo = value; } }
        internal Asn1ConstructedElement L { get { return Extensions; } set { Extensions = value; } }
        private bool subjectUniqueIdChecked;
        private bool extensionsChecked;
        internal static char[] ReservedChars;
        public TbsCertificate() {
            this.Version = new ContentWrapper(160);
            SerialNumber = new TaggedEmpty();
            this.SignatureAlgorithm = new PssSignatureEncoder();
            Issuer = new NameHolder();
            this.Validity = new DigestAlgorithms();
            Subject = new NameHolder();
            PublicKeyInfo = new SubjectPublicKeyInfo();
            this.IssuerUniqueId = new Asn1ConstructedElement();
            SubjectUniqueId = new Asn1ConstructedElement();
            Extensions = new Asn1ConstructedElement();
            IsContinued = false;
            subjectUniqueIdChecked = false;
            this.extensionsChecked = false;
            Tag = 48;
            this.IssuerUniqueId.SetTag(161);
            SubjectUniqueId.SetTag(162);
            Extensions.SetTag(163);
            this.IssuerUniqueId.SetBer(false);
            SubjectUniqueId.SetBer(false);
            Extensions.SetBer(false);
            this.Version.Inner = new CertificateExtensionEncoder();
        }
        public override void Encode(BerStream stream) {
            BerStream content = new BerStream();
            bool absent = !this.Version.IsBer;
            if (!absent) {
                this.Version.Encode(content);
            }
            SerialNumber.Encode(content);
            this.SignatureAlgorithm.Encode(content);
            Issuer.Encode(content);
            this.Validity.Encode(content);
            Subject.Encode(content);
            PublicKeyInfo.Encode(content);
            content.SetTag(Tag);
            absent = !this.IssuerUniqueId.GetBer();
            if (!absent) {
                this.IssuerUniqueId.SetTag(161);
                this.IssuerUniqueId.Encode(content);
            }
            absent = !SubjectUniqueId.GetBer();
            if (!absent) {
                SubjectUniqueId.SetTag(162);
                SubjectUniqueId.Encode(content);
            }
            absent = !Extensions.GetBer();
            if (!absent) {
                Extensions.SetTag(163);
                Extensions.Encode(content);
            }
            stream.WriteSegment(content.BuildEncoded());
        }
        protected internal override int ReadValue(byte[] data, int pos) {
            bool flag = pos < data.Length;
            int result;
            if (!flag) {
                result = pos;
            } else {
                flag = !(ReadUnsignedByte(data, pos) == 160);
                if (!flag) {
                    pos = this.Version.ReadElement(data, pos);
                } else {
                    this.Version.SetBer(false);
                }
                pos = SerialNumber.ReadElement(data, pos);
                flag = SerialNumber.IsDone;
                if (!flag) {
                    result = pos;
                } else {
                    pos = this.SignatureAlgorithm.ReadElement(data, pos);
                    flag = this.SignatureAlgorithm.IsDone;
                    if (!flag) {
                        result = pos;
                    } else {
                        pos = Issuer.ReadElement(data, pos);
                        flag = Issuer.IsDone;
                        if (!flag) {
                            result = pos;
                        } else {
                            pos = this.Validity.ReadElement(data, pos);
                            flag = this.Validity.IsDone;
                            if (!flag) {
                                result = pos;
                            } else {
                                pos = Subject.ReadElement(data, pos);
                                flag = Subject.IsDone;
                                if (!flag) {
                                    result = pos;
                                } else {
                                    pos = PublicKeyInfo.ReadElement(data, pos);
                                    flag = PublicKeyInfo.IsDone;
                                    if (!flag) {
                                        result = pos;
                                    } else {
                                        flag = IsContinued;
                                        if (!flag) {
                                            flag = pos < data.Length;
                                            if (!flag) {
                                                return pos;
                                            }
                                            CheckIssuerUniqueId(data, pos);
                                        }
                                        flag = !this.IssuerUniqueId.GetBer();
                                        if (!flag) {
                                            pos = this.IssuerUniqueId.ReadElement(data, pos);
                                        }
                                        flag = subjectUniqueIdChecked;
                                        if (!flag) {
                                            flag = pos < data.Length;
                                            if (!flag) {
                                                return pos;
                                            }
                                            this.CheckSubjectUniqueId(data, pos);
                                        }
                                        flag = !SubjectUniqueId.GetBer();
                                        if (!flag) {
                                            pos = SubjectUniqueId.ReadElement(data, pos);
                                        }
                                        flag = this.extensionsChecked;
                                        if (!flag) {
                                            flag = pos < data.Length;
                                            if (!flag) {
                                                return pos;
                                            }
                                            this.CheckExtensions(data, pos);
                                        }
                                        flag = !Extensions.GetBer();
                                        if (!flag) {
                                            pos = Extensions.ReadElement(data, pos);
                                        }
                                        pos = this.SkipEndMarker(data, pos);
                                        result = pos;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        private void CheckIssuerUniqueId(byte[] data, int pos) {
            bool other = !(ReadUnsignedByte(data, pos) == 161);
            if (!other) {
                this.IssuerUniqueId.SetBer(true);
            }
            IsContinued = true;
        }
        private void CheckSubjectUniqueId(byte[] data, int pos) {
            bool other = !(ReadUnsignedByte(data, pos) == 162);
            if (!other) {
                SubjectUniqueId.SetBer(true);
            }
            subjectUniqueIdChecked = true;
        }
        private void CheckExtensions(byte[] data, int pos) {
            bool other = !(ReadUnsignedByte(data, pos) == 163);
            if (!other) {
                Extensions.SetBer(true);
            }
            this.extensionsChecked = true;
        }
    }
    internal sealed class Certificate2 : Asn1Element {
        internal TbsCertificate TbsCertificate = new TbsCertificate();
        internal PssSignatureEncoder SignatureAlgorithm = new PssSignatureEncoder();
        internal CountSegment SignatureValue = new CountSegment();
        public Certificate2() {
            Tag = 48;
        }
        public override void Encode(BerStream stream) {
            BerStream content = new BerStream();
            TbsCertificate.Encode(content);
            SignatureAlgorithm.Encode(content);
            SignatureValue.Encode(content);
            content.SetTag(Tag);
            stream.WriteSegment(content.BuildEncoded());
        }
        protected internal override int ReadValue(byte[] data, int pos) {
            pos = TbsCertificate.ReadElement(data, pos);
            bool flag = TbsCertificate.IsDone;
            int result;
            if (!flag) {
                result = pos;
            } else {
                pos = SignatureAlgorithm.ReadElement(data, pos);
                flag = SignatureAlgorithm.IsDone;
                if (!flag) {
                    result = pos;
                } else {
                    pos = SignatureValue.ReadElement(data, pos);
                    flag = SignatureValue.IsDone;
                    if (!flag) {
                        result = pos;
                    } else {
                        pos = this.SkipEndMarker(data, pos);
                        result = pos;
                    }
                }
            }
            return result;
        }
    }
    internal sealed class XmlElementReader : PssSignatureEncoder {
        public XmlElementReader() {
        }
        internal static bool ReadNextNode<T0>(T0 reader, char key, short salt) where T0 : System.Xml.XmlReader {
            return reader.Read();
        }
    }
    internal sealed class MaskGenerationAlgorithm : PssSignatureEncoder {
        internal AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier();
        public MaskGenerationAlgorithm() {
            Core.Oid = "1.2.840.113549.1.1.8";
            base.Inner = HashAlgorithm;
            HashAlgorithm.Inner.SetBer(false);
            HashAlgorithm.Core.Oid = "1.3.14.3.2.26";
        }
        internal static string GetIssuer<T0>(T0 certificate, char key, int salt) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate {
            return certificate.Issuer;
        }
        internal sealed class IssuerState {
            internal Asn1Codec.IArchiveCallback IssuerName;
            internal IssuerState() {
            }
        }
    }
    internal sealed partial class OaepParameters : Asn1Element {
        internal AlgorithmIdentifier Hash = new AlgorithmIdentifier();
        internal MaskGenerationAlgorithm MaskGenParameters = new MaskGenerationAlgorithm();
        internal Asn1IntegerElement SaltLength = new Asn1IntegerElement();
        internal Asn1IntegerElement TrailerField = new Asn1IntegerElement();
        public OaepParameters() {
            Hash.Core.Oid = "1.3.14.3.2.26";
            Hash.Inner.SetBer(false);
            this.SaltLength.IntValue = 20;
            TrailerField.IntValue = 1;
            Tag = 48;
        }
        public OaepParameters(string hashOid, string maskHashOid, int saltLength) {
            Hash.Core.Oid = "1.3.14.3.2.26";
            Hash.Inner.SetBer(false);
            this.SaltLength.IntValue = 20;
            TrailerField.IntValue = 1;
            Tag = 48;
            Hash.Core.Oid = hashOid;
            this.MaskGenParameters.HashAlgorithm.Core.Oid = maskHashOid;
            bool given = saltLength >= 0;
            if (!given) {
                try {
                    saltLength = CryptoBridge.GetHashSize(TeaCipher.CreateHashAlgorithm<string>(ObjectIds.GetHashNameFromOid(hashOid), 759, 708)) / 8;
                } catch (System.Security.Cryptography.CryptographicException ex) {
                    throw new CodecException(ex);
                }
            }
            this.SaltLength.IntValue = saltLength;
        }
        protected internal override int ReadValue(byte[] data, int pos) {
            Asn1Element wrapper;
            bool other = !(ReadUnsignedByte(data, pos) == 160);
            if (!other) {
                wrapper = new Asn1Element();
                wrapper.SetTag(160);
                pos = wrapper.ReadElement(data, pos);
                Hash.ReadExact(wrapper.Value);
            }
            other = !(ReadUnsignedByte(data, pos) == 161);
            if (!other) {
                wrapper = new Asn1Element();
                wrapper.SetTag(161);
                pos = wrapper.ReadElement(data, pos);
                this.MaskGenParameters.ReadExact(wrapper.Value);
            }
            other = !(ReadUnsignedByte(data, pos) == 162);
            if (!other) {
                wrapper = new Asn1Element();
                wrapper.SetTag(162);
                pos = wrapper.ReadElement(data, pos);
                this.SaltLength.ReadExact(wrapper.Value);
            }
            other = !(ReadUnsignedByte(data, pos) == 163);
            if (!other) {
                wrapper = new Asn1Element();
                wrapper.SetTag(163);
                pos = wrapper.ReadElement(data, pos);
                TrailerField.ReadExact(wrapper.Value);
            }
            base.IsDone = true;
            return pos;
        }
        public override void Encode(BerStream stream) {
            BerStream content = new BerStream();
            BerStream field = new BerStream();
            Hash.Encode(field);
            field.SetTag(160);
            content.WriteSegment(field.BuildEncoded());
            field = new BerStream();
            this.MaskGenParameters.Encode(field);
            field.SetTag(161);
            content.WriteSegment(field.BuildEncoded());
            field = new BerStream();
            this.SaltLength.Encode(field);
            field.SetTag(162);
            content.WriteSegment(field.BuildEncoded());
            field = new BerStream();
            TrailerField.Encode(field);
            field.SetTag(163);
            content.WriteSegment(field.BuildEncoded());
            content.SetTag(Tag);
            stream.WriteSegment(content.BuildEncoded());
        }
        internal static void FillRandomBytes<T0>(T0 generator, byte[] buffer, char key, short salt) where T0 : System.Security.Cryptography.RandomNumberGenerator {
            generator.GetNonZeroBytes(buffer);
        }
        internal sealed class KeyWords {
            internal uint[] Words;
            internal KeyWords() {
            }
        }
    }
    internal sealed class ExtendedCertificateInfo : Asn1Element {
        internal CertificateExtensionEncoder Version = new CertificateExtensionEncoder();
        internal Certificate2 Certificate = new Certificate2();
        internal Asn1ConstructedElement Attributes = new Asn1ConstructedElement();
        public ExtendedCertificateInfo() {
            Tag = 48;
        }
        public override void Encode(BerStream stream) {
            BerStream content = new BerStream();
            Version.Encode(content);
            Certificate.Encode(content);
            Attributes.Encode(content);
            content.SetTag(Tag);
            stream.WriteSegment(content.BuildEncoded());
        }
        protected internal override int ReadValue(byte[] data, int pos) {
            pos = Version.ReadElement(data, pos);
            bool flag = Version.IsDone;
            int result;
            if (!flag) {
                result = pos;
            } else {
                pos = Certificate.ReadElement(data, pos);
                flag = Certificate.IsDone;
                if (!flag) {
                    result = pos;
                } else {
                    pos = Attributes.ReadElement(data, pos);
                    flag = Attributes.IsDone;
                    if (!flag) {
                        result = pos;
                    } else {
                        pos = this.SkipEndMarker(data, pos);
                        result = pos;
                    }
                }
            }
            return result;
        }
        internal static nint ReadPointer(nint address, int key, char salt) {
            return System.Runtime.InteropServices.Marshal.ReadIntPtr(address);
        }
    }
    internal sealed partial class ExtendedCertificate : Asn1Element {
        internal ExtendedCertificateInfo CertificateInfo = new ExtendedCertificateInfo();
        internal XmlElementReader Element = new XmlElementReader();
        internal CountSegment RawData = new CountSegment();
        public ExtendedCertificate() {
            Tag = 48;
        }
        public override void Encode(BerStream stream) {
            BerStream content = new BerStream();
            CertificateInfo.Encode(content);
            Element.Encode(content);
            RawData.Encode(content);
            content.SetTag(Tag);
            stream.WriteSegment(content.BuildEncoded());
        }
        protected internal override int ReadValue(byte[] data, int pos) {
            pos = CertificateInfo.ReadElement(data, pos);
            bool flag = CertificateInfo.IsDone;
            int result;
            if (!flag) {
                result = pos;
            } else {
                pos = Element.ReadElement(data, pos);
                flag = Element.IsDone;
                if (!flag) {
                    result = pos;
                } else {
                    pos = RawData.ReadElement(data, pos);
                    flag = RawData.IsDone;
                    if (!flag) {
                        result = pos;
                    } else {
                        pos = this.SkipEndMarker(data, pos);
                        result = pos;
                    }
                }
            }
            return result;
        }
        internal static System.Net.WebResponse FetchResponse<T0>(T0 request, int key, short salt) where T0 : System.Net.WebRequest {
            return request.GetResponse();
        }
    }
    internal sealed class CertificateChoice : Asn1GenericElement {
        public const int ChoiceErrorCode = 226;
        internal Certificate2 CertificateValue = null;
        internal ExtendedCertificate ExtendedCertificateValue = null;
        private bool choiceResolved = false;
        public CertificateChoice() {
        }
        public override void Encode(BerStream stream) {
            bool chosen = this.CertificateValue != null || ExtendedCertificateValue != null;
            if (!chosen) {
                throw new CodecException(ChoiceErrorCode, "None of the choices were specified in ExtendedCertificateOrCertificate.");
            }
            chosen = this.CertificateValue == null;
            if (!chosen) {
                this.CertificateValue.Encode(stream);
            } else {
                chosen = ExtendedCertificateValue == null;
                if (!chosen) {
                    ExtendedCertificateValue.Encode(stream);
                }
            }
        }
        public override int ReadElement(byte[] data, int pos) {
            bool flag = !IsDone;
            int result;
            if (!flag) {
                result = pos;
            } else {
                CertificateValue = null;
                ExtendedCertificateValue = null;
                flag = choiceResolved;
                if (!flag) {
                    flag = pos < data.Length;
                    if (!flag) {
                        return pos;
                    }
                    flag = !(ReadUnsignedByte(data, pos) == 160);
                    if (!flag) {
                        ExtendedCertificateValue = new ExtendedCertificate();
                        choiceResolved = true;
                    } else {
                        flag = !(ReadUnsignedByte(data, pos) == 48);
                        if (!flag) {
                            CertificateValue = new Certificate2();
                            choiceResolved = true;
                        } else {
                            throw new CodecException(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
                        }
                    }
                }
                flag = ExtendedCertificateValue == null;
                if (!flag) {
                    pos = ExtendedCertificateValue.ReadElement(data, pos);
                    HeaderLength = ExtendedCertificateValue.HeaderLength;
                    Length = ExtendedCertificateValue.Length;
                    IsDone = ExtendedCertificateValue.IsDone;
                } else {
                    flag = CertificateValue == null;
                    if (!flag) {
                        pos = CertificateValue.ReadElement(data, pos);
                        HeaderLength = CertificateValue.HeaderLength;
                        Length = CertificateValue.Length;
                        IsDone = CertificateValue.IsDone;
                    }
                }
                result = pos;
            }
            return result;
        }
        internal static byte[] NtlmAuthToken<T0, T1, T2, T3, T4>(T4 userName, T0 password, T3 domain, T1 workstation, T2 target, byte[] input, bool initial, ref nsoftware.Sys.Internal.Public.SecHandle credentialHandle, ref nsoftware.Sys.Internal.Public.SecHandle contextHandle, ref nsoftware.Sys.Internal.Public.SecHandle newContextHandle, bool negotiate, int flags, char key, int salt) where T0 : class where T1 : class where T2 : class where T3 : class where T4 : class {
            object token = nsoftware.Sys.Internal.Public.SystemNTLM.GetAuthenticationToken((string)(object)userName, (string)(object)password, (string)(object)domain, (string)(object)workstation, (string)(object)target, input, initial, ref credentialHandle, ref contextHandle, ref newContextHandle, negotiate, flags);
            return (byte[])token;
        }
        internal static void SetCommandText<T0, T1>(T1 command, T0 text, int key, short salt) where T0 : class where T1 : System.Data.Common.DbCommand {
            command.CommandText = (string)(object)text;
        }
        internal sealed class ConnectionState2 {
            internal System.Net.IPAddress LocalAddress;
            internal object Token;
            internal System.Net.IPAddress RemoteAddress;
            internal int LocalPort;
            internal int RemotePort;
            internal int BufferSize;
            internal bool IsReady;
            internal bool IsOpen;
            internal bool IsBusy;
            internal bool IsClosed;
            internal bool IsPending;
            internal System.Threading.WaitCallback Callback;
            internal ConnectionState2() {
            }
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct Segment {
            internal int Length;
            internal byte[] Buffer;
        }
    }
    internal sealed class CertificateChoiceSequence : SegmentGroup {
        public CertificateChoiceSequence() {
            Tag = 49;
        }
        public override void Encode(BerStream stream) {
            BerStream content = new BerStream();
            int index = 0;
            while (index < Children.ItemCount()) {
                bool valid = Children.ItemAt(index) is Asn1Element;
                if (!valid) {
                    throw new CodecException(222, "Type validation error in ExtendedCertificatesAndCertificates.");
                }
                ((CertificateChoice)Children.ItemAt(index)).Encode(content);
                index++;
            }
            content.SetTag(Tag);
            stream.WriteSegment(content.BuildEncoded());
        }
        protected internal override Asn1Element CreateItem() {
            return new CertificateChoice();
        }
    }
    internal sealed class AlgorithmIdentifier : PssSignatureEncoder {
        public AlgorithmIdentifier() {
        }
    }
}
