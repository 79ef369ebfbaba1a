/*
 * Holds the state shared by the authenticated ciphers: the associated data, the tag bytes and the
 * tag length in bits. It also maps names and ids to concrete subclasses. Subclasses supply the
 * legal tag sizes and the two Core factory methods. The public CreateEncryptor and CreateDecryptor
 * overloads pass the stored key, IV, associated data and tag into those factories. Decryptors read
 * Tag, so SetTag runs before a decryptor is created, and SetTagSize works only after a subclass
 * has filled LegalTagSizes.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    //Abstract base class for the AES-GCM and ChaCha20-Poly1305 algorithms
    internal abstract partial class AeadAlgorithm : CipherAlgorithmBase
    {
        public const int ErrorCode = 2001;
        /// <summary>
        /// The ids 0 and 1 match the literals tested in CreateById, GetAlgorithmId and
        /// GetAlgorithmName; CreateById throws for InvalidId.
        /// </summary>
        public const int AesGcmId = 0;
        public const int ChaCha20Poly1305Id = 1;
        public const int InvalidId = 2;
        public const string AesGcmName = "AES-GCM";
        public const string ChaCha20Poly1305Name = "CHACHA20-POLY1305";
        public const string InvalidName = "Invalid";
        /// <summary>
        /// Tag bytes handed to decryptors; empty after construction and replaced by SetTag, which
        /// also derives the tag length from them.
        /// </summary>
        protected byte[] Tag;
        /// <summary>The associated data the transforms authenticate.</summary>
        protected byte[] atm;
        /// <summary>The tag length in bits.</summary>
        protected int E;
        /// <summary>
        /// Ranges of tag lengths in bits; null in this base class, so a subclass must assign it
        /// before SetTagSize or SetTag is called, or IsLegalTagSize fails on the null array.
        /// </summary>
        protected System.Security.Cryptography.KeySizes[] LegalTagSizes;
        public abstract IBlockTransform CreateEncryptorCore(byte[] key, byte[] iv, byte[] associatedData);
        public abstract IBlockTransform CreateDecryptorCore(byte[] key, byte[] iv, byte[] associatedData, byte[] tag);

        /// <summary>
        /// Encryptors and decryptors built by the overloads below read this field as their
        /// associated data.
        /// </summary>
        public virtual void SetAssociatedData(byte[] data)
        {
            //Setting Associated Authentication Data
            atm = (byte[])EncryptingStream.CloneValue<System.Array>(data, 251, 188);
        }

        public virtual byte[] GetAssociatedData()
        {
            //Retrieving Associated Authentication Data
            var tmp = atm;
            return tmp;
        }

        public virtual void SetTag(byte[] tag)
        {
            Tag = tag;
            // The length is counted in bits: a 16-byte tag becomes 128, which must fall in
            // LegalTagSizes or a CryptographicException is thrown after Tag has already been
            // replaced.
            SetTagSize(Tag.Length * 8);
        }

        public virtual byte[] GetTag()
        {
            return Tag;
        }

        public virtual int GetTagSize()
        {
            return E;
        }

        public virtual void SetTagSize(int size)
        {
            bool flag = IsLegalTagSize(size);
            if (!flag)
                throw new CryptographicException("Tag length is not valid.");
            // E changes only after the size passed the check, so a rejected size keeps the
            // previous length.
            E = size;
        }

        public override void SetIV(byte[] iv)
        {
            //Setting the Initialization Vector
            IVValue = (byte[])EncryptingStream.CloneValue<System.Array>(iv, 141, 202);
        }

        /// <summary>
        /// When no key is set, one is generated before the stored key, IV and associated data go to
        /// the encryptor; the IV is passed as it stands.
        /// </summary>
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor()
        {
            //Generating a key if none is set
            if (KeyValue == null)
                MelmeTro.help.odata.pg_op_filemove_rst.GenerateCipherKey<SymmetricAlgorithm>(this, 36, '5');

            //Creating Encryptor
            object tmp = CreateEncryptorInternal(KeyValue, IVValue, atm);
            return tmp as ICryptoTransform;
        }

        /// <summary>
        /// Uses the stored Tag through CreateDecryptorInternal, so a tag must be set first; unlike
        /// CreateEncryptor, no key is generated here.
        /// </summary>
        public override ICryptoTransform CreateDecryptor()
        {
            //Creating Decryptor
            object tmp = CreateDecryptorInternal(KeyValue, IVValue, atm);
            return (ICryptoTransform) tmp;
        }

        /// <summary>
        /// The supplied key and IV apply to this call only, while the stored associated data still
        /// applies.
        /// </summary>
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            //Creating Encryptor
            object tmp = CreateEncryptorCore(key, iv, atm);
            return (ICryptoTransform) tmp;
        }

        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            //Creating Decryptor
            IDisposable tmp = CreateDecryptorCore(key, iv, atm, Tag);
            return tmp as ICryptoTransform;
        }

        public IBlockTransform CreateEncryptorInternal(byte[] key, byte[] iv, byte[] associatedData)
        {
            //Creating encryptor
            IDisposable tmp = CreateEncryptorCore(key, iv, associatedData);
            return tmp as IBlockTransform;
        }

        public IBlockTransform CreateDecryptorInternal(byte[] key, byte[] iv, byte[] associatedData)
        {
            //Creating Decryptor
            IDisposable tmp = CreateDecryptorCore(key, iv, associatedData, Tag);
            return tmp as IBlockTransform;
        }

        public static AeadAlgorithm CreateAesGcm()
        {
            //Creating Aead algorithm
            object tmp = CreateByName("AES-GCM");
            return (AeadAlgorithm) tmp;
        }

        public static AeadAlgorithm CreateByName(string name)
        {
            //Creating Aead algorithm of a particular type 
            CipherAlgorithmBase tmp = CreateById(GetAlgorithmId(name));
            return (AeadAlgorithm) tmp;
        }

        public static AeadAlgorithm CreateById(int id)
        {
            // Id 0 builds a GaloisCounterMode and id 1 an AeadProcessor; the result is converted
            // with as.
            CipherAlgorithmBase crypto;
            if (id == 0)
                crypto = new GaloisCounterMode();
            //ChaCha20-Poly1305
            else if (id == 1)
                crypto = new AeadProcessor();
            //Any other id is not supported
            else
                throw new CryptographicException($"Cryptographic algorithmId {id} is not supported.");

            return crypto as AeadAlgorithm;
        }

        /// <summary>
        /// Walks each range from MinSize to MaxSize in SkipSize steps looking for an exact match;
        /// with the AES-GCM range 96..128 step 8, the sizes 96, 104, 112, 120 and 128 pass while
        /// 100 does not.
        /// </summary>
        private bool IsLegalTagSize(int size)
        {
            //Validating Tag length
            for (var i = 0; i < LegalTagSizes.Length; i++)
            {
                var keySizes = LegalTagSizes[i];
                for (var num = keySizes.MinSize; num <= keySizes.MaxSize; num += keySizes.SkipSize)
                    if (num == size)
                        return true;
            }

            return false;
        }

        /// <summary>
        /// The name is normalized before both comparisons, and the exception message shows the
        /// normalized form.
        /// </summary>
        public static int GetAlgorithmId(string name)
        {
            //Mapping algorithm names to their ids
            name = MelmeTro.unauth_rst.NormalizeName(name, 610, 564);
            return MelmeTro.unauth_rst.StringsEqual("AES-GCM", name, 704, 701) ? 0 : MelmeTro.unauth_rst.StringsEqual(ChaCha20Poly1305Name, name, 665, 740) ? 1 : throw new CryptographicException("Cryptographic algorithm " + name + " is not supported.");
        }

        /// <summary>
        /// Unlike GetAlgorithmId this never throws: any id other than 0 or 1 yields InvalidName.
        /// </summary>
        public static string GetAlgorithmName(int id)
        {
            //An unknown id yields the Invalid name
            return id == 0 ? "AES-GCM" : id == 1 ? ChaCha20Poly1305Name : InvalidName;
        }

        protected AeadAlgorithm()
        {
            // Both arrays start empty rather than null, so GetTag and GetAssociatedData return an
            // empty array before anything is set.
            Tag = new byte[0];
            atm = new byte[0];
            LegalTagSizes = null;
        }
    }
}
