using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using MelmeTro;
using MelmeTro.Formatters;

namespace Asn1Codec
{
    public class CertificateStoreWrapper: ProgressListener3, IDisposable
	{
        void ProgressListener3.OnError(int code, string message) { this.OnLogMessage(code, message); }
        void ProgressListener3.OnProgress(long bytesProcessed, int percent) { this.OnLogProgress(bytesProcessed, percent); }
        public const int Unset = 0;
        public const int Pending = 1;
        public const int Active = 2;
        public const int Suspended = 3;
        public const int Closed = 4;
        public const int Faulted = 5;

        private MelmeTro.Formatters.isdate.ValidationState state;

        public CertificateStoreWrapper() : this((ILogSink2)null)
		{
        }
        
        public CertificateStoreWrapper(ILogSink2 listener)
		{
            state = new MelmeTro.Formatters.isdate.ValidationState();
            state.Parser = null;
            state.Validator = listener;
            try
			{
                state.Parser = new DsaSignatureProcessor(this, this);
                state.Parser.SetHashAlgorithm(2);
                state.Parser.SetSignature(new byte[0]);
                state.Parser.SetInput(new byte[0]);
                state.Parser.SetKeyName("");
                state.Parser.SetDataBuffer(new byte[0]);
                state.Parser.SetDetached(false);
            }
            catch (OpmlException)
			{
            }
		}
       
        public void Dispose()
        {
            if (state.Parser != null)
            {
                state.Parser.Dispose();
                state.Parser = null;
            }
        }
       
        public void SetListener(ILogSink2 listener)
        {
            state.Validator = listener;
        }
       
        public void ClearOptions()
        {
            try
            {
                state.Parser.SetCertificate(null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void ApplyDefaultOptions()
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder());
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void SetCertificate(bool flag)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void SetCertificate(string certificate)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(certificate));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
        
        public void SetCertificate(string certificate, bool flag)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(certificate, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
        
        public void SetCertificate(byte[] certificate)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder((certificate != null) ? (byte[])certificate.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
        
        public void SetCertificate(byte[] certificate, bool flag)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder((certificate != null) ? (byte[])certificate.Clone() : null, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetCertificate(int storeType, string store, string storePassword, string subject)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(storeType, store, storePassword, subject));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void SetCertificate(int storeType, string store, string storePassword, string subject, bool flag)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(storeType, store, storePassword, subject, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void SetCertificate(int storeType, string store, string storePassword, byte[] encoded)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(storeType, store, storePassword, (encoded != null) ? (byte[])encoded.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void SetCertificate(int storeType, string store, string storePassword, byte[] encoded, bool flag)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(storeType, store, storePassword, (encoded != null) ? (byte[])encoded.Clone() : null, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void SetCertificate(int storeType, byte[] store, string storePassword, string subject)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])store.Clone() : null, storePassword, subject));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void SetCertificate(int storeType, byte[] store, string storePassword, string subject, bool flag)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])store.Clone() : null, storePassword, subject, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
       
        public void SetCertificate(int storeType, byte[] store, string storePassword, byte[] encoded)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])store.Clone() : null, storePassword, (encoded != null) ? (byte[])encoded.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }
        
        public void SetCertificate(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag)
        {
            try
            {
                state.Parser.SetCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])store.Clone() : null, storePassword, (encoded != null) ? (byte[])encoded.Clone() : null, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        // Methods
        public string ReadString()
        {
            return state.Parser.GetCertificate().GetEffectiveDate();
        }

        public byte[] ReadBytes()
        {
            return state.Parser.GetCertificate().GetEncoded();
        }

        public void SetCertificateEncoded(byte[] data)
        {
            try
            {
                state.Parser.GetCertificate().SetEncoded((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetCertificateEncoded(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetCertificate().SetEncoded(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetCertificateEncoded(string value)
        {
            try
            {
                state.Parser.GetCertificate().SetEncoded(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetCertificateExpirationDate()
        {
            object value = state.Parser.GetCertificate().GetExpirationDate();
            return (string) value;
        }

        public string GetCertificateExtendedKeyUsage()
        {
            return state.Parser.GetCertificate().GetExtendedKeyUsage();
        }

        public void SetCertificateExtendedKeyUsage(string value)
        {
            try
            {
                state.Parser.GetCertificate().SetExtendedKeyUsage(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetCertificateFingerprint()
        {
            return state.Parser.GetCertificate().GetFingerprint();
        }

        public string GetCertificateFingerprintSHA1()
        {
            return state.Parser.GetCertificate().GetFingerprintSha1();
        }

        public string GetCertificateIssuer()
        {
            return state.Parser.GetCertificate().GetIssuer();
        }

        public bool IsCertificatePrivateKeyAvailable()
        {
            return state.Parser.GetCertificate().HasPrivateKey();
        }

        public string GetCertificatePrivateKeyContainer()
        {
            return state.Parser.GetCertificate().GetPrivateKeyContainer();
        }

        public string GetCertificatePublicKey()
        {
            return state.Parser.GetCertificate().GetPublicKey();
        }

        public string GetCertificatePublicKeyAlgorithm()
        {
            return state.Parser.GetCertificate().GetPublicKeyAlgorithm();
        }

        public void SetCertificatePublicKeyAlgorithm(string value)
        {
            try
            {
                state.Parser.GetCertificate().SetPublicKeyAlgorithm(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public int GetCertificatePublicKeyLength()
        {
            return state.Parser.GetCertificate().GetPublicKeyLength();
        }

        public string GetCertificateSerialNumber()
        {
            return state.Parser.GetCertificate().GetSerialNumber();
        }

        public string GetCertificateSignatureAlgorithm()
        {
            return state.Parser.GetCertificate().GetSignatureAlgorithm();
        }

        public byte[] GetCertificateStore()
        {
            return state.Parser.GetCertificate().GetStore();
        }

        public void SetCertificateStore(byte[] data)
        {
            try
            {
                state.Parser.GetCertificate().SetStore((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetCertificateStore(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetCertificate().SetStore(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetCertificateStore(string value)
        {
            try
            {
                state.Parser.GetCertificate().SetStore(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetCertificateStorePassword()
        {
            return state.Parser.GetCertificate().GetStorePassword();
        }

        public void SetCertificateStorePassword(string value)
        {
            try
            {
                state.Parser.GetCertificate().SetStorePassword(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public int GetCertificateStoreType()
        {
            return state.Parser.GetCertificate().GetStoreType();
        }

        public string GetHashAlgorithmName()
        {
            try
            {
                int storeType = this.GetCertificateStoreType();
                switch (storeType)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", storeType, "' is invalid.", 'ʹ', 'ͽ'));
                }
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetCertificateStoreType(int storeType)
        {
            try
            {
                state.Parser.GetCertificate().SetStoreType(storeType);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetCertificateStoreType(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                object normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 13, 91);
                switch (normalized as string)
                {
                    case "USER":
                        SetCertificateStoreType(0);
                        break;
                    case "MACHINE":
                        SetCertificateStoreType(1);
                        break;
                    case "PFXFILE":
                        SetCertificateStoreType(2);
                        break;
                    case "PFXBLOB":
                        SetCertificateStoreType(3);
                        break;
                    case "JKSFILE":
                        SetCertificateStoreType(4);
                        break;
                    case "JKSBLOB":
                        SetCertificateStoreType(5);
                        break;
                    case "PEMKEY_FILE":
                        SetCertificateStoreType(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetCertificateStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetCertificateStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetCertificateStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetCertificateStoreType(10);
                        break;
                    case "P7BFILE":
                        SetCertificateStoreType(11);
                        break;
                    case "P7BBLOB":
                        SetCertificateStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetCertificateStoreType(13);
                        break;
                    case "PPKFILE":
                        SetCertificateStoreType(14);
                        break;
                    case "PPKBLOB":
                        SetCertificateStoreType(15);
                        break;
                    case "XMLFILE":
                        SetCertificateStoreType(16);
                        break;
                    case "XMLBLOB":
                        SetCertificateStoreType(17);
                        break;
                    default:
                        throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'ǧ', 459));
                }
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetCertificateSubject()
        {
            return state.Parser.GetCertificate().GetSubject();
        }

        public void SetCertificateSubject(string value)
        {
            try
            {
                state.Parser.GetCertificate().SetSubject(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetCertificateSubjectAltNames()
        {
            return state.Parser.GetCertificate().GetSubjectAltNames();
        }

        public string GetCertificateThumbprintMD5()
        {
            return state.Parser.GetCertificate().GetThumbprintMd5();
        }

        public string GetCertificateThumbprintSHA1()
        {
            return state.Parser.GetCertificate().GetThumbprintSha1();
        }

        public string GetCertificateThumbprintSHA256()
        {
            return state.Parser.GetCertificate().GetThumbprintSha256();
        }

        public string GetCertificateUsage()
        {
            return state.Parser.GetCertificate().GetUsage();
        }

        public void SetCertificateUsage(string value)
        {
            try
            {
                state.Parser.GetCertificate().SetUsage(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public int GetCertificateUsageFlags()
        {
            return state.Parser.GetCertificate().GetUsageFlags();
        }

        public void SetCertificateUsageFlags(int flags)
        {
            try
            {
                state.Parser.GetCertificate().SetUsageFlags(flags);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetCertificateVersion()
        {
            return state.Parser.GetCertificate().GetVersion();
        }

        public int GetHashAlgorithm()
        {
            return state.Parser.GetHashAlgorithm();
        }

        public string GetDigestName()
        {
            try
            {
                int algorithm = GetHashAlgorithm();
                switch (algorithm)
                {
                    case 0:
                        return "SHA1";
                    case 1:
                        return "SHA224";
                    case 2:
                        return "SHA256";
                    case 3:
                        return "SHA384";
                    case 4:
                        return "SHA512";
                    case 5:
                        return "RIPEMD160";
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", algorithm, "' is invalid.", 'ģ', 'Ī'));
                }
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetHashAlgorithm(int algorithm)
        {
            try
            {
                state.Parser.SetHashAlgorithm(algorithm);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetHashAlgorithm(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                object normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 534, 576);
                switch (normalized as string)
                {
                    case "SHA1":
                        SetHashAlgorithm(0);
                        break;
                    case "SHA224":
                        SetHashAlgorithm(1);
                        break;
                    case "SHA256":
                        SetHashAlgorithm(2);
                        break;
                    case "SHA384":
                        SetHashAlgorithm(3);
                        break;
                    case "SHA512":
                        SetHashAlgorithm(4);
                        break;
                    case "RIPEMD160":
                        SetHashAlgorithm(5);
                        break;
                    default:
                        throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ǭ', 448));
                }
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetSignature()
        {
            return state.Parser.GetTimeout2();
        }

        public void SetSignature(byte[] data)
        {
            try
            {
                state.Parser.SetSignature(data);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignature(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.SetSignature(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignature(string value)
        {
            try
            {
                state.Parser.SetSignature(TextBytes.GetBytes(value, state.Parser.GetCharset()));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetInputData()
        {
            return state.Parser.GetInputHash();
        }

        public void SetInputData(byte[] data)
        {
            try
            {
                state.Parser.SetInput(data);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetInputData(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.SetInput(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetInputData(string value)
        {
            try
            {
                state.Parser.SetInput(TextBytes.GetBytes(value, state.Parser.GetCharset()));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetKeyName()
        {
            return state.Parser.GetKeyName();
        }

        public void SetKeyName(string value)
        {
            try
            {
                state.Parser.SetKeyName(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetDataBuffer()
        {
            return state.Parser.GetDataBuffer();
        }

        public void SetDataBuffer(byte[] data)
        {
            try
            {
                state.Parser.SetDataBuffer(data);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetDataBuffer(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.SetDataBuffer(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetDataBuffer(string value)
        {
            try
            {
                state.Parser.SetDataBuffer(TextBytes.GetBytes(value, state.Parser.GetCharset()));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void ClearKeyBlobs()
        {
            try
            {
                state.Parser.SetKey(null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void ApplyKeyBlobs()
        {
            try
            {
                state.Parser.SetKey(new DsaKeyData());
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKey(byte[] prime, byte[] subprime, byte[] generator, byte[] publicValue)
        {
            try
            {
                state.Parser.SetKey(new DsaKeyData((prime != null) ? (byte[])prime.Clone() : null, (subprime != null) ? (byte[])subprime.Clone() : null, (generator != null) ? (byte[])generator.Clone() : null, (publicValue != null) ? (byte[])publicValue.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKey(byte[] prime, byte[] subprime, byte[] generator, byte[] publicValue, byte[] privateValue)
        {
            try
            {
                state.Parser.SetKey(new DsaKeyData((prime != null) ? (byte[])prime.Clone() : null, (subprime != null) ? (byte[])subprime.Clone() : null, (generator != null) ? (byte[])generator.Clone() : null, (publicValue != null) ? (byte[])publicValue.Clone() : null, (privateValue != null) ? (byte[])privateValue.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetKeyG()
        {
            return state.Parser.GetKey().GetG();
        }

        public void SetKeyG(byte[] data)
        {
            try
            {
                state.Parser.GetKey().SetG((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyG(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetKey().SetG(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyG(string value)
        {
            try
            {
                state.Parser.GetKey().SetG(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetKeyP()
        {
            return state.Parser.GetKey().ContributorUri();
        }

        public void SetKeyP(byte[] data)
        {
            try
            {
                state.Parser.GetKey().SetP((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyP(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetKey().SetP(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyP(string value)
        {
            try
            {
                state.Parser.GetKey().SetP(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetKeyPrivateKey()
        {
            return state.Parser.GetKey().ExportPrivateKey();
        }

        public void SetKeyPrivateKey(string value)
        {
            try
            {
                state.Parser.GetKey().ImportPrivateKey(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetKeyPublicKey()
        {
            return state.Parser.GetKey().ExportPublicKey();
        }

        public void SetKeyPublicKey(string value)
        {
            try
            {
                state.Parser.GetKey().ImportPublicKey(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetKeyQ()
        {
            return state.Parser.GetKey().GetPassword();
        }

        public void SetKeyQ(byte[] data)
        {
            try
            {
                state.Parser.GetKey().SetQ((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyQ(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetKey().SetQ(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyQ(string value)
        {
            try
            {
                state.Parser.GetKey().SetQ(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetKeyX()
        {
            return state.Parser.GetKey().GetX();
        }

        public void SetKeyX(byte[] data)
        {
            try
            {
                state.Parser.GetKey().SetX((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyX(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetKey().SetX(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyX(string value)
        {
            try
            {
                state.Parser.GetKey().SetX(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetKeyY()
        {
            return state.Parser.GetKey().GetY();
        }

        public void SetKeyY(byte[] data)
        {
            try
            {
                state.Parser.GetKey().SetY((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyY(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetKey().SetY(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyY(string value)
        {
            try
            {
                state.Parser.GetKey().SetY(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void ClearSignerCertificate()
        {
            try
            {
                state.Parser.SetSignerCertificate(null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate()
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder());
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(bool flag)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(string certificate)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(certificate));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(string certificate, bool flag)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(certificate, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(byte[] certificate)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder((certificate != null) ? (byte[])certificate.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(byte[] certificate, bool flag)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder((certificate != null) ? (byte[])certificate.Clone() : null, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(int storeType, string store, string storePassword, string subject)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(storeType, store, storePassword, subject));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(int storeType, string store, string storePassword, string subject, bool flag)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(storeType, store, storePassword, subject, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(int storeType, string store, string storePassword, byte[] encoded)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(storeType, store, storePassword, (encoded != null) ? (byte[])encoded.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(int storeType, string store, string storePassword, byte[] encoded, bool flag)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(storeType, store, storePassword, (encoded != null) ? (byte[])encoded.Clone() : null, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(int storeType, byte[] store, string storePassword, string subject)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])store.Clone() : null, storePassword, subject));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(int storeType, byte[] store, string storePassword, string subject, bool flag)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])store.Clone() : null, storePassword, subject, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(int storeType, byte[] store, string storePassword, byte[] encoded)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])store.Clone() : null, storePassword, (encoded != null) ? (byte[])encoded.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificate(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag)
        {
            try
            {
                state.Parser.SetSignerCertificate(new CertificateHolder(storeType, (store != null) ? (byte[])store.Clone() : null, storePassword, (encoded != null) ? (byte[])encoded.Clone() : null, flag));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerCertificateEffectiveDate()
        {
            return state.Parser.GetSyncRoot().GetEffectiveDate();
        }

        public byte[] GetSignerCertificateEncoded()
        {
            return state.Parser.GetSyncRoot().GetEncoded();
        }

        public void SetSignerCertificateEncoded(byte[] data)
        {
            try
            {
                state.Parser.GetSyncRoot().SetEncoded((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificateEncoded(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetSyncRoot().SetEncoded(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificateEncoded(string value)
        {
            try
            {
                state.Parser.GetSyncRoot().SetEncoded(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerCertificateExpirationDate()
        {
            object value = state.Parser.GetSyncRoot().GetExpirationDate();
            return ((string) value);
        }

        public string GetSignerCertificateExtendedKeyUsage()
        {
            return state.Parser.GetSyncRoot().GetExtendedKeyUsage();
        }

        public void SetSignerCertificateExtendedKeyUsage(string value)
        {
            try
            {
                state.Parser.GetSyncRoot().SetExtendedKeyUsage(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerCertificateFingerprint()
        {
            return state.Parser.GetSyncRoot().GetFingerprint();
        }

        public string GetSignerCertificateFingerprintSHA1()
        {
            return state.Parser.GetSyncRoot().GetFingerprintSha1();
        }

        public string GetSignerCertificateIssuer()
        {
            return state.Parser.GetSyncRoot().GetIssuer();
        }

        public bool IsSignerCertificatePrivateKeyAvailable()
        {
            return state.Parser.GetSyncRoot().HasPrivateKey();
        }

        public string GetSignerCertificatePrivateKeyContainer()
        {
            return state.Parser.GetSyncRoot().GetPrivateKeyContainer();
        }

        public string GetSignerCertificatePublicKey()
        {
            return state.Parser.GetSyncRoot().GetPublicKey();
        }

        public string GetSignerCertificatePublicKeyAlgorithm()
        {
            return state.Parser.GetSyncRoot().GetPublicKeyAlgorithm();
        }

        public void SetSignerCertificatePublicKeyAlgorithm(string value)
        {
            try
            {
                state.Parser.GetSyncRoot().SetPublicKeyAlgorithm(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public int GetSignerCertificatePublicKeyLength()
        {
            return state.Parser.GetSyncRoot().GetPublicKeyLength();
        }

        public string GetSignerCertificateSerialNumber()
        {
            return state.Parser.GetSyncRoot().GetSerialNumber();
        }

        public string GetSignerCertificateSignatureAlgorithm()
        {
            return state.Parser.GetSyncRoot().GetSignatureAlgorithm();
        }

        public byte[] GetSignerCertificateStore()
        {
            return state.Parser.GetSyncRoot().GetStore();
        }

        public void SetSignerCertificateStore(byte[] data)
        {
            try
            {
                state.Parser.GetSyncRoot().SetStore((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificateStore(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.GetSyncRoot().SetStore(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificateStore(string value)
        {
            try
            {
                state.Parser.GetSyncRoot().SetStore(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerCertificateStorePassword()
        {
            return state.Parser.GetSyncRoot().GetStorePassword();
        }

        public void SetSignerCertificateStorePassword(string value)
        {
            try
            {
                state.Parser.GetSyncRoot().SetStorePassword(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public int GetSignerCertificateStoreType()
        {
            return state.Parser.GetSyncRoot().GetStoreType();
        }

        public string GetKeyStoreName()
        {
            try
            {
                int storeType = GetSignerCertificateStoreType();
                switch (storeType)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    default:
                        throw new OpmlException(MessageFormatter2.Concat<object, object, object>("The Enum value '", storeType, "' is invalid.", 'ɍ', 'Ʉ'));
                }
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificateStoreType(int storeType)
        {
            try
            {
                state.Parser.GetSyncRoot().SetStoreType(storeType);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerCertificateStoreType(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                object normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 208, 134);
                switch (normalized as string)
                {
                    case "USER":
                        SetSignerCertificateStoreType(0);
                        break;
                    case "MACHINE":
                        SetSignerCertificateStoreType(1);
                        break;
                    case "PFXFILE":
                        SetSignerCertificateStoreType(2);
                        break;
                    case "PFXBLOB":
                        SetSignerCertificateStoreType(3);
                        break;
                    case "JKSFILE":
                        SetSignerCertificateStoreType(4);
                        break;
                    case "JKSBLOB":
                        SetSignerCertificateStoreType(5);
                        break;
                    case "PEMKEY_FILE":
                        SetSignerCertificateStoreType(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetSignerCertificateStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetSignerCertificateStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetSignerCertificateStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetSignerCertificateStoreType(10);
                        break;
                    case "P7BFILE":
                        SetSignerCertificateStoreType(11);
                        break;
                    case "P7BBLOB":
                        SetSignerCertificateStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetSignerCertificateStoreType(13);
                        break;
                    case "PPKFILE":
                        SetSignerCertificateStoreType(14);
                        break;
                    case "PPKBLOB":
                        SetSignerCertificateStoreType(15);
                        break;
                    case "XMLFILE":
                        SetSignerCertificateStoreType(16);
                        break;
                    case "XMLBLOB":
                        SetSignerCertificateStoreType(17);
                        break;
                    default:
                        throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", '\u0098', 180));
                }
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerCertificateSubject()
        {
            return state.Parser.GetSyncRoot().GetSubject();
        }

        public void SetSignerCertificateSubject(string value)
        {
            try
            {
                state.Parser.GetSyncRoot().SetSubject(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerCertificateSubjectAltNames()
        {
            return state.Parser.GetSyncRoot().GetSubjectAltNames();
        }

        public string GetSignerCertificateThumbprintMD5()
        {
            return state.Parser.GetSyncRoot().GetThumbprintMd5();
        }

        public string GetSignerCertificateThumbprintSHA1()
        {
            return state.Parser.GetSyncRoot().GetThumbprintSha1();
        }

        public string GetSignerCertificateThumbprintSHA256()
        {
            return state.Parser.GetSyncRoot().GetThumbprintSha256();
        }

        public string GetSignerCertificateUsage()
        {
            return state.Parser.GetSyncRoot().GetUsage();
        }

        public void SetSignerCertificateUsage(string value)
        {
            try
            {
                state.Parser.GetSyncRoot().SetUsage(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public int GetSignerCertificateUsageFlags()
        {
            return state.Parser.GetSyncRoot().GetUsageFlags();
        }

        public void SetSignerCertificateUsageFlags(int flags)
        {
            try
            {
                state.Parser.GetSyncRoot().SetUsageFlags(flags);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerCertificateVersion()
        {
            return state.Parser.GetSyncRoot().GetVersion();
        }

        public void ClearSignatureBlobs()
        {
            try
            {
                state.Parser.SetSignerKey(null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void ApplySignatureBlobs()
        {
            try
            {
                state.Parser.SetSignerKey(new DsaKeyData());
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKey(byte[] prime, byte[] subprime, byte[] generator, byte[] publicValue)
        {
            try
            {
                state.Parser.SetSignerKey(new DsaKeyData((prime != null) ? (byte[])prime.Clone() : null, (subprime != null) ? (byte[])subprime.Clone() : null, (generator != null) ? (byte[])generator.Clone() : null, (publicValue != null) ? (byte[])publicValue.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKey(byte[] prime, byte[] subprime, byte[] generator, byte[] publicValue, byte[] privateValue)
        {
            try
            {
                state.Parser.SetSignerKey(new DsaKeyData((prime != null) ? (byte[])prime.Clone() : null, (subprime != null) ? (byte[])subprime.Clone() : null, (generator != null) ? (byte[])generator.Clone() : null, (publicValue != null) ? (byte[])publicValue.Clone() : null, (privateValue != null) ? (byte[])privateValue.Clone() : null));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetSignerKeyG()
        {
            return state.Parser.IsSecurityBypassed().GetG();
        }

        public void SetSignerKeyG(byte[] data)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetG((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyG(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetG(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyG(string value)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetG(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetSignerKeyP()
        {
            return state.Parser.IsSecurityBypassed().ContributorUri();
        }

        public void SetSignerKeyP(byte[] data)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetP((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyP(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetP(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyP(string value)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetP(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerKeyPrivateKey()
        {
            return state.Parser.IsSecurityBypassed().ExportPrivateKey();
        }

        public void SetSignerKeyPrivateKey(string value)
        {
            try
            {
                state.Parser.IsSecurityBypassed().ImportPrivateKey(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetSignerKeyPublicKey()
        {
            return state.Parser.IsSecurityBypassed().ExportPublicKey();
        }

        public void SetSignerKeyPublicKey(string value)
        {
            try
            {
                state.Parser.IsSecurityBypassed().ImportPublicKey(value);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetSignerKeyQ()
        {
            return state.Parser.IsSecurityBypassed().GetPassword();
        }

        public void SetSignerKeyQ(byte[] data)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetQ((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyQ(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetQ(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyQ(string value)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetQ(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetSignerKeyX()
        {
            return state.Parser.IsSecurityBypassed().GetX();
        }

        public void SetSignerKeyX(byte[] data)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetX((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyX(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetX(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyX(string value)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetX(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetSignerKeyY()
        {
            return state.Parser.IsSecurityBypassed().GetY();
        }

        public void SetSignerKeyY(byte[] data)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetY((data != null) ? (byte[])data.Clone() : null);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyY(byte[] data, int offset, int length)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetY(BufferHelper.Slice(data, offset, length));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetSignerKeyY(string value)
        {
            try
            {
                state.Parser.IsSecurityBypassed().SetY(BufferHelper.Ux(value));
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public bool IsDetached()
        {
            return state.Parser.IsDetached();
        }

        public void SetDetached(bool detached)
        {
            try
            {
                state.Parser.SetDetached(detached);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public string QueryProperty(string name)
        {
            try
            {
                return state.Parser.QueryProperty(name);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void GenerateKeyPair()
        {
            try
            {
                state.Parser.GenerateKeyPair();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void Reinitialize()
        {
            try
            {
                state.Parser.Reinitialize();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetInputStream(System.IO.Stream stream)
        {
            try
            {
                state.Parser.SetInputSource((StreamAdapter)stream);
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public void Sign()
        {
            try
            {
                state.Parser.ComputeSignature();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public bool Verify()
        {
            try
            {
                return state.Parser.VerifySignature();
            }
            catch (OpmlException ex)
            {
                throw new CryptoWrapperException(ex);
            }
        }

        public virtual void OnLogMessage(int code, string message)
        {
            if (state.Validator != null)
            {
                state.Validator.NotifyStatus(code, message);
            }
        }

        public virtual void OnLogProgress(long bytesProcessed, int percent)
        {
            if (state.Validator != null)
            {
                state.Validator.NotifyTotal(bytesProcessed, percent);
            }
        }
    }
}
