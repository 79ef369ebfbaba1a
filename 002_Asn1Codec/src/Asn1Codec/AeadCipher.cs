/*
 * Provides the shared layer for authenticated ciphers. It holds the nonce, associated data, legal
 * tag sizes and tag length, and routes the SymmetricAlgorithm CreateEncryptor/CreateDecryptor
 * calls to the abstract CreateAeadEncryptor/CreateAeadDecryptor that subclasses implement. The
 * static factory maps a name to an id with GetAlgorithmId, then maps the id to an instance with
 * CreateById, so CreateByName and CreateAesGcm both pass through that pair. A subclass must fill
 * TagSizes before any SetTagLength call, because the constructor leaves it null and
 * IsValidTagLength reads its Length.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec {
    
    internal abstract class AeadCipher : SymmetricCipherBase {
        
        public const int MagicCode = 2001;
        
        public const int AesGcmId = 0;
        
        public const int ChaCha20Id = 1;
        
        /// <summary>
        /// CreateById has no branch for this id, so passing 2 throws CryptographicException, and
        /// GetAlgorithmName maps 2 to InvalidName.
        /// </summary>
        public const int SpareId = 2;
        
        /// <summary>
        /// Starts as an empty array. CreateDecryptor(key, iv) and NewDecryptor pass it as the
        /// fourth argument of CreateAeadDecryptor, which AeadTransforms receives as its tag
        /// parameter.
        /// </summary>
        protected byte[] Nonce;
        
        protected KeySizes[] TagSizes;
        
        private ProviderLimits.ValueHolder tagLength;
        
        internal long Counter;
        
        public abstract IBlockTransform CreateAeadEncryptor(byte[] array, byte[] array2, byte[] array3);
        
        public abstract IBlockTransform CreateAeadDecryptor(byte[] array, byte[] array2, byte[] array3, byte[] array4);
        
        public virtual void SetAssociatedData(byte[] array) {
            this.AssociatedData = ((byte[])EncryptingStream.CloneValue<Array>(array, 674, 741));
        }
        
        public virtual byte[] GetAssociatedData() {
            return this.AssociatedData;
        }
        
        /// <summary>
        /// Stores the caller's array reference itself, so later changes the caller makes to that
        /// array show up here. TrySetNonce writes IVValue, not this field.
        /// </summary>
        public virtual void SetNonce(byte[] array) {
            this.Nonce = array;
        }
        
        public virtual byte[] GetNonce() {
            return Nonce;
        }
        
        public virtual int GetTagLength() {
            return (this.tagLength.Value);
        }
        
        public virtual void SetTagLength(int num) {
            bool flag = this.IsValidTagLength(num);
            if ((false == flag)) {
                throw new CryptographicException("Tag length is not valid.");
            }
            this.tagLength.Value = num;
        }
        
        public override void SetIVBytes(byte[] array) {
            IVValue = ((byte[])EncryptingStream.CloneValue<Array>(array, 210, 149));
        }
        
        /// <summary>
        /// The byte length is turned into bits for the check, e.g. 12 bytes gives 96. The base
        /// IsValidNonceBits accepts every length, so only a subclass override can make this return
        /// false. A null array throws at array.Length.
        /// </summary>
        public virtual bool TrySetNonce(byte[] array) {
            bool flag;
            if ((this.IsValidNonceBits((array.Length * 8)) == true)) {
                IVValue = ((byte[])EncryptingStream.CloneValue<Array>(array, 409, 478));
                flag = true;
            }
            else {
                flag = false;
            }
            return (flag);
        }
        
        public override ICryptoTransform CreateEncryptor() {
            IDisposable disposable;
            bool flag = (KeyValue != null);
            if ((false == flag)) {
                MelmeTro.help.odata.pg_op_filemove_rst.GenerateCipherKey<SymmetricAlgorithm>(this, 1018, 'ϫ');
            }
            disposable = NewEncryptor(KeyValue, IVValue, this.AssociatedData);
            return ((ICryptoTransform)disposable);
        }
        
        public override ICryptoTransform CreateDecryptor() {
            object obj = this.NewDecryptor(KeyValue, IVValue, this.AssociatedData);
            return ((ICryptoTransform)obj);
        }
        
        /// <summary>
        /// The key and IV come from the arguments, but the associated data is read from the
        /// instance. SetAssociatedData must therefore run before this call for its data to be used.
        /// </summary>
        public override ICryptoTransform CreateEncryptor(byte[] array, byte[] array2) {
            object obj = CreateAeadEncryptor(array, array2, this.AssociatedData);
            return ((obj as ICryptoTransform));
        }
        
        public override ICryptoTransform CreateDecryptor(byte[] array, byte[] array2) {
            object obj = CreateAeadDecryptor(array, array2, this.AssociatedData, Nonce);
            return ((ICryptoTransform)obj);
        }
        
        public IBlockTransform NewEncryptor(byte[] array, byte[] array2, byte[] array3) {
            return CreateAeadEncryptor(array, array2, array3);
        }
        
        public IBlockTransform NewDecryptor(byte[] array, byte[] array2, byte[] array3) {
            return CreateAeadDecryptor(array, array2, array3, Nonce);
        }
        
        public static AeadCipher CreateAesGcm() {
            return CreateByName("AES-GCM");
        }
        
        public static AeadCipher CreateByName(string text) {
            SymmetricCipherBase cipher = CreateById(GetAlgorithmId(text));
            return ((AeadCipher)(IDisposable)cipher);
        }
        
        public static AeadCipher CreateById(int num) {
            IDisposable disposable;
            // Id 0 gives GcmEngine, 1 gives AeadWrappers and any other id throws. The result is
            // cast with as, so it would be null if the created object were not an AeadCipher.
            bool flag = (0 == num);
            if ((true == flag)) {
                disposable = new GcmEngine();
            }
            else {
                flag = (1 == num);
                if ((true == flag)) {
                    disposable = new AeadWrappers();
                }
                else {
                    throw new CryptographicException(("Cryptographic algorithmId " + ((num + " is not supported."))));
                }
            }
            return ((disposable as AeadCipher));
        }
        
        /// <summary>
        /// Returns true as soon as num equals a value visited by the inner loop of any TagSizes
        /// entry, and false if none matches. The start, limit and increment of that inner loop are
        /// each computed from the current KeySizes entry.
        /// </summary>
        private bool IsValidTagLength(int num) {
            int num2 = 0;
            
            for (; num2 < TagSizes.Length; num2++) {
                KeySizes sizes = TagSizes[num2];
                
                int num3 = HuffmanNode2.U<KeySizes>(sizes, 287, 'ğ');
                
                for (; num3 <= execmodel.StatementCompiler.ReadMaxSize<KeySizes>(sizes, 'ϸ', 'Ͻ'); num3 += JweWriter.s<KeySizes>(sizes, 158, 164)) {
                    if ((num3 == num)) {
                        return true;
                    }
                }
            }
            
            return false;
        }
        
        protected virtual bool IsValidNonceBits(int bits) {
            bool flag = true;
            return (flag);
        }
        
        /// <summary>
        /// The normalized name is compared with AesGcmName first and then ChaChaName, and the first
        /// match returns 0 or 1. On no match the exception message carries the normalized name,
        /// because the parameter is reassigned.
        /// </summary>
        public static int GetAlgorithmId(string name) {
            name = MelmeTro.unauth_rst.NormalizeName<string>(name, 772, 850);
            bool flag = MelmeTro.unauth_rst.StringsEqual<string, string>(AesGcmName, name, 822, 843);
            if ((true == flag)) {
                return 0;
            }
            flag = MelmeTro.unauth_rst.StringsEqual<string, string>(ChaChaName, name, 530, 623);
            if ((true == flag)) {
                return 1;
            }
            throw new CryptographicException(("Cryptographic algorithm " + ((name + " is not supported."))));
        }
        
        public static string GetAlgorithmName(int algoId) {
            object obj;
            bool flag = (0 == algoId);
            if ((true == flag)) {
                obj = AesGcmName;
            }
            else {
                flag = (1 == algoId);
                if ((true == flag)) {
                    obj = ChaChaName;
                }
                else {
                    obj = InvalidName;
                }
            }
            return ((obj as string));
        }
        
        /// <summary>
        /// Nonce and AssociatedData start as empty arrays rather than null, so Create* calls made
        /// before any setter pass zero-length data.
        /// </summary>
        protected AeadCipher() {
            tagLength = new ProviderLimits.ValueHolder();
            Nonce = (new byte[0]);
            this.AssociatedData = (new byte[0]);
            TagSizes = null;
        }
        
        public static string AesGcmName = "AES-GCM";
        
        public static string ChaChaName = "CHACHA20-POLY1305";
        
        public static string InvalidName = "Invalid";
    }
}
