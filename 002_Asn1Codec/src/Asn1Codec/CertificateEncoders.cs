using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Web;
using MelmeTro;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class SignedCertificateEncoder : CertificateEncoder
    {
        public SignedCertificateEncoder() { }
    }

    internal sealed class SocketStateEncoder : ConnectionEncoder
    {
        public SocketStateEncoder() { }
    }

    // SEQUENCE of a byte string followed by an integer
    internal sealed partial class TimeRangeEncoder : AsnValue
    {
        internal ByteStringField Start = new ByteStringField();

        internal AsnInteger End = new AsnInteger();

        // Constructor
        public TimeRangeEncoder()
        {
            // SEQUENCE
            expectedTag = 48;
        }

        // Encode `this` into `stream`
        public override void Encode(BerStream stream)
        {
            // Create a stream to serialize the value to, so that we can ultimately
            // calculate the full tag-length-value encoding with a definite length.
            object buffer = new BerStream();

            // Serialize each component into the temporary stream
            this.Start.Encode((BerStream)buffer);

            // Encode the temporary stream into the output stream
            End.Encode((BerStream)buffer);
            (buffer as BerStream).SetTag(expectedTag);

            // Write the encoded TLV to the underlying stream
            stream.WriteEncoded(((BerStream)buffer).ReadValue());
        }

        // Decode instance from stream
        protected internal override int DecodeValue(byte[] data, int offset)
        {
            offset = this.Start.DecodeContents(data, offset);
            int result;
            bool ok = this.Start.complete;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = End.DecodeContents(data, offset);
                ok = End.complete;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = DecodeEndOfContents(data, offset);
                    result = offset;
                }
            }

            return result;
        }
    }

    internal sealed class X509ExtensionEncoder : AsnValue
    {
        internal SubjectPublicKeyEncoder ExtensionIdentifier = new SubjectPublicKeyEncoder();

        internal ExplicitElement ExtensionValue = new ExplicitElement(160);

        // Construct
        public X509ExtensionEncoder()
        {
            // SEQUENCE
            expectedTag = 48;
        }

        // Encode `this` into `stream`
        public override void Encode(BerStream stream)
        {
            object buffer = new BerStream();
            this.ExtensionIdentifier.Encode(buffer as BerStream);
            ExtensionValue.Encode((BerStream)buffer);
            ((BerStream)buffer).SetTag(expectedTag);
            stream.WriteEncoded((buffer as BerStream).ReadValue());
        }

        // Decode instance from stream
        protected internal override int DecodeValue(byte[] data, int offset)
        {
            offset = this.ExtensionIdentifier.DecodeContents(data, offset);
            int result;
            bool ok = this.ExtensionIdentifier.complete;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                ok = !MelmeTro.unauth_rst.StringsEqual<string, string>(this.ExtensionIdentifier.oid, ObjectIdentifiers.X509Certificate, 207, 178);
                if (!ok)
                {
                    offset = ExtensionValue.DecodeWith(data, offset, new ValidityPeriodEncoder());
                    ok = ExtensionValue.complete;
                    if (!ok)
                    {
                        return offset;
                    }
                }
                else
                {
                    // Any other certificate type is read as it stands, so decoding goes on after it.
                    var other = new ByteStringField();
                    other.SetDefinite(false);
                    offset = ExtensionValue.DecodeWith(data, offset, other);
                    if (!ExtensionValue.complete)
                    {
                        return offset;
                    }
                }
                offset = DecodeEndOfContents(data, offset);
                result = offset;
            }
            return result;
        }
    }

    internal sealed class SubjectPublicKeyEncoder : AsnObjectIdentifier
    {
        public SubjectPublicKeyEncoder() { }
    }

    internal sealed class RelativeDistinguishedNameEncoder : AsnValue
    {
        internal AttributeTypeEncoder AttributeTypeField = new AttributeTypeEncoder();

        internal AsnValue AttributeValueField = new AsnValue();

        public RelativeDistinguishedNameEncoder()
        {
            base.expectedTag = 48; // SEQUENCE
            AttributeValueField.SetDefinite(false);
        }

        public override void Encode(BerStream stream)
        {
            object buffer = new BerStream();

            AttributeTypeField.Encode(buffer as BerStream);
            AttributeValueField.Encode(buffer as BerStream);
            ((BerStream)buffer).BeginSequence();
            stream.WriteEncoded(((BerStream)buffer).ReadValue());
        }

        protected internal override int DecodeValue(byte[] data, int offset)
        {
            offset = AttributeTypeField.DecodeContents(data, offset);
            int result;
            bool ok = AttributeTypeField.complete;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = AttributeValueField.DecodeContents(data, offset);
                ok = AttributeValueField.complete;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    AttributeValueField.SetTagFromDecoded();
                    offset = DecodeEndOfContents(data, offset);
                    result = offset;
                }
            }

            return result;
        }

        internal sealed class ObjectIdHolder
        {
            internal uint[] ObjectIdArray;

            internal ObjectIdHolder() { }
        }
    }

    internal sealed partial class SetOfObjectEncoder : NodeListBase
    {
        public SetOfObjectEncoder()
        {
            ((AsnValue)this).expectedTag = 49; // SET
        }

        public override void Encode(BerStream stream)
        {
            object buffer = new BerStream();

            int index;
            for (index = 0; index < this.Elements.GetCount(); index++)
            {
                if (!(this.Elements.ReadAt(index) is AsnValue))
                {
                    throw new MimeCodecException(222, "Type validation error in SetOfAttributeValues.");
                }
                ((AsnValue)this.Elements.ReadAt(index)).Encode((BerStream)buffer);
            }

            ((BerStream)buffer).SetTag(((AsnValue)this).expectedTag);
            stream.WriteEncoded((buffer as BerStream).ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            return new AsnValue();
        }

        internal sealed class AttributeHolder
        {
            internal IConnectionHandler AttributeValue;

            internal AttributeHolder() { }
        }
    }

    internal sealed class SetOfAttributeValuesEncoder : NodeListBase
    {
        public SetOfAttributeValuesEncoder()
        {
            ((AsnValue)this).expectedTag = 49; // SET
        }

        public override void Encode(BerStream stream)
        {
            object buffer = new BerStream();

            int index;
            for (index = 0; index < this.Elements.GetCount(); index++)
            {
                if (!(this.Elements.ReadAt(index) is BagAttributeSequence))
                {
                    throw new MimeCodecException(222, "Type validation error in SetOfAttributeValues.");
                }
                ((BagAttributeSequence)this.Elements.ReadAt(index)).Encode(buffer as BerStream);
            }

            (buffer as BerStream).SetTag(((AsnValue)this).expectedTag);
            stream.WriteEncoded(((BerStream)buffer).ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            object node = new BagAttributeSequence();
            return node as AsnValue;
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct AttributePair
        {
            internal BigNumber First;
            internal BigNumber Second;
            internal int Index;
        }
    }

    internal sealed class ObjectIdentifiers
    {
        // Algorithms
        public const string DsaPublicKey = "1.2.840.10040.4.1"; // dsa public key
        public const string DsaWithSha1 = "1.2.840.10040.4.3"; // dsa signature
        public const string RsaEncryption = "1.2.840.113549.1.1.1"; // rsa public key
        public const string Md2WithRsa = "1.2.840.113549.1.1.2"; // md2 rsa signature
        public const string Md5WithRsa = "1.2.840.113549.1.1.4"; // md5 rsa signature
        public const string Sha1WithRsa = "1.2.840.113549.1.1.5"; // sha1 rsa signature
        public const string Mgf1 = "1.2.840.113549.1.1.8"; // mgf1
        public const string RsaPss = "1.2.840.113549.1.1.10"; // rsa-pss
        public const string Sha256WithRsa = "1.2.840.113549.1.1.11"; // sha256 rsa signature
        public const string Sha384WithRsa = "1.2.840.113549.1.1.12"; // sha384 rsa signature
        public const string Sha512WithRsa = "1.2.840.113549.1.1.13"; // sha512 rsa signature
        public const string Sha224WithRsa = "1.2.840.113549.1.1.14"; // sha224 rsa signature
        public const string RsaesOaep = "1.2.840.113549.1.1.7"; // rsaes-oaep
        public const string EcPublicKey = "1.2.840.10045.2.1"; // ecdsa public key
        public const string EcdsaWithSha1 = "1.2.840.10045.4.1"; // sha1 ecdsa signature
        public const string EcdsaWithSha224 = "1.2.840.10045.4.3.1"; // sha224 ecdsa signature
        public const string EcdsaWithSha256 = "1.2.840.10045.4.3.2"; // sha256 ecdsa signature
        public const string EcdsaWithSha384 = "1.2.840.10045.4.3.3"; // sha384 ecdsa signature
        public const string EcdsaWithSha512 = "1.2.840.10045.4.3.4"; // sha512 ecdsa signature
        public const string PkcsData = "1.2.840.113549.1.7.1"; // PKCS#7 data
        public const string EnvelopedData = "1.2.840.113549.1.7.3"; // PKCS#7 enveloped data
        public const string SignedData = "1.2.840.113549.1.7.2"; // PKCS#7 signed data
        public const string EncryptedData = "1.2.840.113549.1.7.6"; // PKCS#7 encrypted data
        public const string UnstructuredName = "1.2.840.113549.1.9.2"; // PKCS#9 unstructured name
        public const string ContentType = "1.2.840.113549.1.9.3"; // content_type
        public const string MessageDigest = "1.2.840.113549.1.9.4"; // message_digest
        public const string SigningTime = "1.2.840.113549.1.9.5"; // signing_time
        public const string UnstructuredAddress = "1.2.840.113549.1.9.8";
        public const string SmimeCapabilities = "1.2.840.113549.1.9.15"; // smimeCapabilities (RFC 3851)
        public const string CompressedData = "1.2.840.113549.1.9.16.1.9";
        public const string ZlibCompress = "1.2.840.113549.1.9.16.3.8";
        public const string FriendlyName = "1.2.840.113549.1.9.20"; // friendlyName
        public const string LocalKeyId = "1.2.840.113549.1.9.21"; // localKeyID
        public const string X509Certificate = "1.2.840.113549.1.9.22.1"; // x509Certificate
        public const string PbeSha1Rc4128 = "1.2.840.113549.1.12.1.1"; // PBE SHA1 RC4 128
        public const string PbeSha1Rc440 = "1.2.840.113549.1.12.1.2"; // PBE SHA1 RC4 40
        public const string PbeSha1TripleDes = "1.2.840.113549.1.12.1.3"; // PBE SHA1 3DES
        public const string PbeSha1TwoKeyDes = "1.2.840.113549.1.12.1.4";
        public const string PbeSha1Rc2128 = "1.2.840.113549.1.12.1.5";
        public const string PbeSha1Rc240 = "1.2.840.113549.1.12.1.6";
        public const string KeyBag = "1.2.840.113549.1.12.10.1.1"; // keyBag
        public const string Pkcs8ShroudedKeyBag = "1.2.840.113549.1.12.10.1.2"; // pkcs8ShroudedKeyBag
        public const string CertBag = "1.2.840.113549.1.12.10.1.3"; // certBag
        public const string Md5 = "1.2.840.113549.2.5"; // MD5
        public const string Rc2Cbc = "1.2.840.113549.3.2"; // rc2CBC
        public const string Rc4 = "1.2.840.113549.3.4"; // rc4
        public const string DesEde3Cbc = "1.2.840.113549.3.7"; // des-ede3-cbc
        public const string CspName = "1.3.6.1.4.1.311.17.1";
        public const string PrincipalName = "1.3.6.1.4.1.311.20.2.3";
        public const string NtdsReplication = "1.3.6.1.4.1.311.25.1";
        public const string DesCbc = "1.3.14.3.2.7"; // desCBC
        public const string Sha1 = "1.3.14.3.2.26"; // sha1
        public const string Sha1WithRsaSignature = "1.3.14.3.2.29";
        public const string Sha256 = "2.16.840.1.101.3.4.2.1"; // sha256
        public const string Sha384 = "2.16.840.1.101.3.4.2.2"; // sha384
        public const string Sha512 = "2.16.840.1.101.3.4.2.3"; // sha512
        public const string Sha224 = "2.16.840.1.101.3.4.2.4"; // sha224
        public const string NistAlgorithms = "2.16.840.1.101.3.4.1"; // nist algorithms
        public const string Aes128Cbc = "2.16.840.1.101.3.4.1.2"; // aes-128-cbc
        public const string Aes192Cbc = "2.16.840.1.101.3.4.1.22"; // aes-192-cbc
        public const string Aes256Cbc = "2.16.840.1.101.3.4.1.42"; // aes-256-cbc
        public const string CommonName = "2.5.4.3"; // DN: commonName
        public const string Surname = "2.5.4.4"; // DN: surname
        public const string SerialNumber = "2.5.4.5"; // DN: serialNumber
        public const string CountryName = "2.5.4.6"; // DN: countryName
        public const string LocalityName = "2.5.4.7"; // DN: localityName
        public const string StateOrProvinceName = "2.5.4.8"; // DN: stateOrProvinceName
        public const string StreetAddress = "2.5.4.9"; // DN: streetAddress
        public const string OrganizationName = "2.5.4.10"; // DN: organizationName
        public const string OrganizationalUnitName = "2.5.4.11"; // DN: organizationUnitName
        public const string Title = "2.5.4.12"; // DN: title
        public const string PostalCode = "2.5.4.17"; // DN: postalCode
        public const string GivenName = "2.5.4.42"; // DN: givenName
        public const string Initials = "2.5.4.43"; // DN: initials
        public const string UserId = "0.9.2342.19200300.100.1.1";
        public const string Mail = "0.9.2342.19200300.100.1.3";
        public const string EmailAddress = "1.2.840.113549.1.9.1";
        public const string DomainComponent = "0.9.2342.19200300.100.1.2.25"; // DN: DomainComponent
        public const string SubjectKeyIdentifier = "2.5.29.14";
        public const string KeyUsage = "2.5.29.15";
        public const string SubjectAltName = "2.5.29.17";
        public const string BasicConstraints = "2.5.29.19";
        public const string AuthorityKeyIdentifier = "2.5.29.35";
        public const string ExtendedKeyUsage = "2.5.29.37";
        public const string ExtensionRequest = "1.2.840.113549.1.9.14";

        // Returns the hash algorithm name given its OID.
        public static string GetHashAlgorithmName(string oid)
        {
            object name;
            bool differs;
            differs = !MelmeTro.unauth_rst.StringsEqual<string, string>(oid, ObjectIdentifiers.Md5, 886, 779);
            if (!differs)
            {
                name = "md5";
            }
            else
            {
                differs = !MelmeTro.unauth_rst.StringsEqual<string, string>(oid, ObjectIdentifiers.Sha1, 752, 653);
                if (!differs)
                {
                    name = "sha1";
                }
                else
                {
                    differs = !MelmeTro.unauth_rst.StringsEqual<string, string>(oid, ObjectIdentifiers.Sha256, 95, 34);
                    if (!differs)
                    {
                        name = "sha256";
                    }
                    else
                    {
                        differs = !MelmeTro.unauth_rst.StringsEqual<string, string>(oid, ObjectIdentifiers.Sha384, 260, 377);
                        if (!differs)
                        {
                            name = "sha384";
                        }
                        else
                        {
                            differs = !MelmeTro.unauth_rst.StringsEqual<string, string>(oid, ObjectIdentifiers.Sha512, 106, 23);
                            if (!differs)
                            {
                                name = "sha512";
                            }
                            else
                            {
                                differs = !MelmeTro.unauth_rst.StringsEqual<string, string>(oid, ObjectIdentifiers.Sha224, 566, 587);
                                if (!differs)
                                {
                                    name = "sha224";
                                }
                                else
                                {
                                    throw new MimeCodecException("Unknown hash oid:" + oid);
                                }
                            }
                        }
                    }
                }
            }
            return (string)name;
        }
        internal sealed class SignatureParameters
        {
            internal JsonTreeReader PrivateKeyInfo;
            internal IStepSink PublicKeyInfo;

            internal SignatureParameters() { }
        }
    }

    internal partial class ConnectionEncoder : AsnValue
    {
        internal EmptyIdentifier Header = new EmptyIdentifier();

        internal ByteStringField Body = new ByteStringField();

        // Constructor
        public ConnectionEncoder()
        {
            // SEQUENCE
            expectedTag = 48;
        }

        // Encode `this` into `stream`
        public override void Encode(BerStream stream)
        {
            object buffer = new BerStream();
            Header.Encode(buffer as BerStream);
            this.Body.Encode((BerStream)buffer);
            (buffer as BerStream).SetTag(expectedTag);
            stream.WriteEncoded(((BerStream)buffer).ReadValue());
        }

        // Decode instance from stream
        protected internal override int DecodeValue(byte[] data, int offset)
        {
            offset = Header.DecodeContents(data, offset);
            int result;
            bool ok = Header.complete;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = this.Body.DecodeContents(data, offset);
                ok = this.Body.complete;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = DecodeEndOfContents(data, offset);
                    result = offset;
                }
            }

            return result;
        }
    }

    internal partial class CertificateEncoder : AsnValue
    {
        internal UriPathElement Version = new UriPathElement();

        internal DefaultBlock SerialNumber = new DefaultBlock();

        internal DefaultNode Signature = new DefaultNode();

        // Optional attributes, tagged [0]
        internal SetOfAttributeValuesEncoder Attributes = new SetOfAttributeValuesEncoder();

        // Constructor
        public CertificateEncoder()
        {
            base.isPrimitive = false;

            // SEQUENCE
            expectedTag = 48;

            Attributes.SetFlag(false);
            ((AsnValue)Attributes).expectedTag = 160;
        }

        // Encode `this` into `stream`
        public override void Encode(BerStream stream)
        {
            // Create a stream to serialize values into, to wrap them.
            object buffer = new BerStream();

            // Serialize each component into the temporary stream
            Version.Encode((BerStream)buffer);
            SerialNumber.Encode((BerStream)buffer);
            Signature.Encode((BerStream)buffer);
            bool absent = !Attributes.GetFlag();
            if (!absent)
            {
                Attributes.SetExpectedTag(160);
                Attributes.Encode((BerStream)buffer);
            }

            // Encode the temporary stream into the output stream
            (buffer as BerStream).SetTag(expectedTag);

            stream.WriteEncoded((buffer as BerStream).ReadValue());
        }

        // Decode instance from stream
        protected internal override int DecodeValue(byte[] data, int offset)
        {
            int end = offset + contentLength;
            offset = Version.DecodeContents(data, offset);
            int result;
            bool ok = Version.complete;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = SerialNumber.DecodeContents(data, offset);
                ok = SerialNumber.complete;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = Signature.DecodeContents(data, offset);
                    ok = Signature.complete;
                    if (!ok)
                    {
                        result = offset;
                    }
                    else
                    {
                        ok = !(offset == end);
                        if (!ok)
                        {
                            offset = this.DecodeEndOfContents(data, offset);
                            result = offset;
                        }
                        else
                        {
                            ok = base.isPrimitive;
                            if (!ok)
                            {
                                ok = offset < data.Length;
                                if (!ok)
                                {
                                    return offset;
                                }
                                this.CheckAttributesTag(data, offset);
                            }
                            ok = !Attributes.GetFlag();
                            if (!ok)
                            {
                                offset = Attributes.DecodeContents(data, offset);
                            }
                            offset = this.DecodeEndOfContents(data, offset);
                            result = offset;
                        }
                    }
                }
            }
            return result;
        }

        private void CheckAttributesTag(byte[] data, int offset)
        {
            bool notTagged = !(ReadByteAt(data, offset) == 160); // Check whether the attributes start with [0]
            if (!notTagged)
            {
                Attributes.SetFlag(true);
            }
            base.isPrimitive = true;
        }
    }

    internal sealed class DistinguishedNameEncoder : NodeListBase
    {
        public DistinguishedNameEncoder()
        {
            ((AsnValue)this).expectedTag = 48; // SEQUENCE
        }

        public override void Encode(BerStream stream)
        {
            object buffer = new BerStream();

            int index;
            for (index = 0; index < this.Elements.GetCount(); index++)
            {
                if (!(this.Elements.ReadAt(index) is RdnSequenceEncoder))
                {
                    throw new MimeCodecException(222, "Type validation error in RDNSequence.");
                }
                ((RdnSequenceEncoder)this.Elements.ReadAt(index)).Encode((BerStream)buffer);
            }

            ((BerStream)buffer).SetTag(((AsnValue)this).expectedTag);
            stream.WriteEncoded((buffer as BerStream).ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            object node = new RdnSequenceEncoder();
            return node as AsnValue;
        }
    }

    internal sealed class AttributeTypeEncoder : AsnObjectIdentifier
    {
        // Construct
        public AttributeTypeEncoder()
        {
        }
    }

    internal sealed partial class DistinguishedNameWrapper : AsnValue
    {
        public override void Encode(BerStream stream)
        {
            this.NameSequence.Encode(stream);
        }

        public override int DecodeContents(byte[] data, int offset)
        {
            int result;
            bool pending = !complete;
            if (!pending)
            {
                result = offset;
            }
            else
            {
                offset = this.NameSequence.DecodeContents(data, offset);
                complete = this.NameSequence.complete;
                result = offset;
            }

            return result;
        }

        internal DistinguishedNameEncoder NameSequence = new DistinguishedNameEncoder();
        public DistinguishedNameWrapper() { }
    }

    internal sealed partial class ValidityPeriodEncoder : ByteStringField
    {
        public ValidityPeriodEncoder() { }

        internal sealed class ValidityState
        {
            internal ByteBuffer3 Period;
            internal int Length;
            internal bool HasNotBefore;
            internal bool HasNotAfter;

            internal ValidityState() { }
        }
    }

    internal sealed class RdnSequenceEncoder : NodeListBase
    {
        public RdnSequenceEncoder()
        {
            ((AsnValue)this).expectedTag = 49; // SET
        }

        public override void Encode(BerStream stream)
        {
            object buffer = new BerStream();

            int index;
            for (index = 0; index < this.Elements.GetCount(); index++)
            {
                if (!(this.Elements.ReadAt(index) is RelativeDistinguishedNameEncoder))
                {
                    throw new MimeCodecException(222, "Type validation error in RDNSequence.");
                }
                ((RelativeDistinguishedNameEncoder)this.Elements.ReadAt(index)).Encode((BerStream)buffer);
            }

            (buffer as BerStream).SetTag(((AsnValue)this).expectedTag);
            stream.WriteEncoded(((BerStream)buffer).ReadValue());
        }

        protected internal override AsnValue CreateNextNode()
        {
            object node = new RelativeDistinguishedNameEncoder();
            return node as AsnValue;
        }
    }

    internal sealed class SecureChannelEncoder : AsnBigInteger
    {
        public SecureChannelEncoder() { }

        internal sealed class SecurityInfoHolder
        {
            internal Expression SecurityInfo;

            internal SecurityInfoHolder() { }
        }
    }
}
