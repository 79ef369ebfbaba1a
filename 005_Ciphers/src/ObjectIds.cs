using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace Ciphers
{
    internal sealed class ObjectIds
    {
        internal static string GetHashNameFromOid(string b)
        {
            object result;

            if (ObjectStack.AreStringsEqual<string, string>(b, "1.2.840.113549.2.5", 712, 694))
            {
                result = "md5";
            }
            else
            {
                if (ObjectStack.AreStringsEqual<string, string>(b, "1.3.14.3.2.26", 516, 634))
                {
                    result = "sha1";
                }
                else
                {
                    if (ObjectStack.AreStringsEqual<string, string>(b, ObjectIds.Sha256Digest, 1022, 896))
                    {
                        result = "sha256";
                    }
                    else
                    {
                        if (ObjectStack.AreStringsEqual<string, string>(b, ObjectIds.Sha384Digest, 389, 507))
                        {
                            result = "sha384";
                        }
                        else
                        {
                            if (ObjectStack.AreStringsEqual<string, string>(b, "2.16.840.1.101.3.4.2.3", 220, 162))
                            {
                                result = "sha512";
                            }
                            else
                            {
                                if (ObjectStack.AreStringsEqual<string, string>(b, "2.16.840.1.101.3.4.2.4", 484, 410))
                                {
                                    result = "sha224";
                                }
                                else
                                {
                                    throw new CodecException("Unknown hash oid:" + b);
                                }
                            }
                        }
                    }
                }
            }

            return result as string;
        }

        internal static int GetCodePage<T0>(T0 encoding, int check1, int check2) where T0 : Encoding
        {
            return encoding.CodePage;
        }

        internal static Stream GetManifestResourceStream<T0, T1>(T0 assembly, T1 name, char check1, char check2) where T0 : Assembly where T1 : class
        {
            return assembly.GetManifestResourceStream((string)(object)name);
        }

        internal static int GetCommandTimeout<T0>(T0 command, char check1, char check2) where T0 : DbCommand
        {
            return command.CommandTimeout;
        }

        internal static IDbCommand GetCommand<T0>(T0 args, char check1, char check2) where T0 : RowUpdatingEventArgs
        {
            return args.Command;
        }

        internal static bool TryParseDouble<T0, T1>(T0 text, NumberStyles styles, T1 provider, ref double value, char check1, char check2) where T0 : class where T1 : System.IFormatProvider
        {
            return double.TryParse((string)(object)text, styles, (System.IFormatProvider)provider, out value);
        }


        public const string DsaKeyAlgorithm = "1.2.840.10040.4.1";


        public const string DsaWithSha1 = "1.2.840.10040.4.3";

        public const string RsaEncryption = "1.2.840.113549.1.1.1";

        public const string Md2WithRsaEncryption = "1.2.840.113549.1.1.2";

        public const string Md5WithRsaEncryption = "1.2.840.113549.1.1.4";

        public const string Sha1WithRsaEncryption = "1.2.840.113549.1.1.5";

        public const string Mgf1 = "1.2.840.113549.1.1.8";

        public const string RsaPssSignature = "1.2.840.113549.1.1.10";

        public const string Sha256WithRsaEncryption = "1.2.840.113549.1.1.11";

        public const string Sha384WithRsaEncryption = "1.2.840.113549.1.1.12";

        public const string Sha512WithRsaEncryption = "1.2.840.113549.1.1.13";

        public const string Sha224WithRsaEncryption = "1.2.840.113549.1.1.14";

        public const string RsaesOaep = "1.2.840.113549.1.1.7";

        public const string EcPublicKey = "1.2.840.10045.2.1";

        public const string EcdsaWithSha1 = "1.2.840.10045.4.1";

        public const string EcdsaWithSha224 = "1.2.840.10045.4.3.1";

        public const string EcdsaWithSha256 = "1.2.840.10045.4.3.2";

        public const string EcdsaWithSha384 = "1.2.840.10045.4.3.3";

        public const string EcdsaWithSha512 = "1.2.840.10045.4.3.4";

        public const string Pkcs7Data = "1.2.840.113549.1.7.1";

        public const string Pkcs7EnvelopedData = "1.2.840.113549.1.7.3";

        public const string Pkcs7SignedData = "1.2.840.113549.1.7.2";

        public const string Pkcs7EncryptedData = "1.2.840.113549.1.7.6";

        public const string UnstructuredName = "1.2.840.113549.1.9.2";

        public const string ContentType = "1.2.840.113549.1.9.3";

        public const string MessageDigest = "1.2.840.113549.1.9.4";

        public const string SigningTime = "1.2.840.113549.1.9.5";

        public const string CounterSignature = "1.2.840.113549.1.9.8";

        public const string SmimeCapabilities = "1.2.840.113549.1.9.15";

        public const string SmimeSigningCertificate = "1.2.840.113549.1.9.16.1.9";

        public const string SmimeCompressionAlgorithm = "1.2.840.113549.1.9.16.3.8";

        public const string FriendlyName = "1.2.840.113549.1.9.20";

        public const string LocalKeyId = "1.2.840.113549.1.9.21";

        public const string TrustedCertificateList = "1.2.840.113549.1.9.22.1";

        public const string Pkcs12Pbe40BitRc4 = "1.2.840.113549.1.12.1.1";

        public const string Pkcs12Pbe128BitRc4 = "1.2.840.113549.1.12.1.2";

        public const string Pkcs12PbeTripleDes = "1.2.840.113549.1.12.1.3";

        public const string Pkcs12PbeRc2128 = "1.2.840.113549.1.12.1.4";

        public const string Pkcs12PbeRc240 = "1.2.840.113549.1.12.1.5";

        public const string Pkcs12PbeRc2Alt = "1.2.840.113549.1.12.1.6";

        public const string Pkcs12KeyBag = "1.2.840.113549.1.12.10.1.1";

        public const string Pkcs12ShroudedKeyBag = "1.2.840.113549.1.12.10.1.2";

        public const string Pkcs12CertBag = "1.2.840.113549.1.12.10.1.3";

        public const string Md5Digest = "1.2.840.113549.2.5";

        public const string Rc2Cbc = "1.2.840.113549.3.2";

        public const string Rc4Cipher = "1.2.840.113549.3.4";

        public const string TripleDesCbc = "1.2.840.113549.3.7";

        public const string MicrosoftCsp = "1.3.6.1.4.1.311.17.1";

        public const string MicrosoftUpnName = "1.3.6.1.4.1.311.20.2.3";

        public const string MicrosoftSpcAttribute = "1.3.6.1.4.1.311.25.1";

        public const string DesCbc = "1.3.14.3.2.7";

        public const string Sha1Digest = "1.3.14.3.2.26";

        public const string Sha1WithRsaOiw = "1.3.14.3.2.29";

        public const string Sha256Digest = "2.16.840.1.101.3.4.2.1";

        public const string Sha384Digest = "2.16.840.1.101.3.4.2.2";

        public const string Sha512Digest = "2.16.840.1.101.3.4.2.3";

        public const string Sha224Digest = "2.16.840.1.101.3.4.2.4";

        public const string Aes128Ecb = "2.16.840.1.101.3.4.1";

        public const string Aes128Cbc = "2.16.840.1.101.3.4.1.2";

        public const string Aes192Cbc = "2.16.840.1.101.3.4.1.22";

        public const string Aes256Cbc = "2.16.840.1.101.3.4.1.42";

        public const string CommonName = "2.5.4.3";

        public const string Surname = "2.5.4.4";

        public const string SerialNumberAttribute = "2.5.4.5";

        public const string CountryName = "2.5.4.6";

        public const string LocalityName = "2.5.4.7";

        public const string StateOrProvinceName = "2.5.4.8";

        public const string StreetAddress = "2.5.4.9";

        public const string OrganizationName = "2.5.4.10";

        public const string OrganizationalUnitName = "2.5.4.11";

        public const string TitleAttribute = "2.5.4.12";

        public const string PostalCodeAttribute = "2.5.4.17";

        public const string GivenName = "2.5.4.42";

        public const string InitialsAttribute = "2.5.4.43";

        public const string UserIdAttribute = "0.9.2342.19200300.100.1.1";

        public const string DomainComponent = "0.9.2342.19200300.100.1.3";

        public const string EmailAddress = "1.2.840.113549.1.9.1";

        public const string UniqueIdentifierAttribute = "0.9.2342.19200300.100.1.2.25";

        public const string SubjectKeyIdentifier = "2.5.29.14";

        public const string KeyUsage = "2.5.29.15";

        public const string SubjectAlternativeName = "2.5.29.17";

        public const string BasicConstraints = "2.5.29.19";

        public const string AuthorityKeyIdentifier = "2.5.29.35";

        public const string ExtendedKeyUsage = "2.5.29.37";

        public const string ExtensionRequest = "1.2.840.113549.1.9.14";
    }
}
