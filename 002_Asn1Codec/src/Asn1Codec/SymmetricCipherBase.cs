/*
 * Extends SymmetricAlgorithm with virtual read/write pairs that each delegate to a static helper,
 * passing this instance. The key and IV setters run the bytes through EncryptingStream.CloneValue
 * before assigning the Key or IV property. The Mode setter ends by storing the value in ModeValue.
 * It also carries AssociatedData, which AeadCipher sets and reads when building transforms.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec {
    
    internal abstract class SymmetricCipherBase : SymmetricAlgorithm {
        /// <summary>
        /// AeadCipher's constructor sets this to an empty array and SetAssociatedData replaces it.
        /// </summary>
        internal byte[] AssociatedData;
        
        internal long ByteCount;
        
        public virtual int ReadCounter() {
            return CipherParametersCodec.GetKeySize<SymmetricAlgorithm>(this, 1021, 'ϵ');
        }
        
        public virtual void WriteCounter(int num) {
            MelmeTro.Formatters.patindex.SetKeySize<SymmetricAlgorithm>(this, num, 289, 'Ĺ');
        }
        
        public virtual int ReadOffset() {
            return IntSizeReader.ReadSize<SymmetricAlgorithm>(this, 922, 985);
        }
        
        public virtual void WriteOffset(int num) {
            OpmlException.ConfigureCipher<SymmetricAlgorithm>(this, num, 557, 'Ȑ');
        }
        
        public virtual int ReadPadding() {
            return FeedbackSizeCodec.GetFeedbackSize<SymmetricAlgorithm>(this, 893, 823);
        }
        
        public virtual void WritePadding(int num) {
            OpmlException.ConfigureCipher<SymmetricAlgorithm>(this, num, 205, 'ó');
        }
        
        public virtual byte[] GetIVBytes() {
            return (byte[])((object)(SymmetricKeyField.GetCipherParameter<SymmetricAlgorithm>(this, 296, 279)));
        }
        
        public virtual void SetIVBytes(byte[] array) {
            IV = ((byte[])EncryptingStream.CloneValue<Array>(array, 385, 454));
        }
        
        public virtual byte[] GetKeyBytes() {
            byte[] array;
            object key = SymmetricKeyField.GetCipherParameter<SymmetricAlgorithm>(this, 284, 348);
            array = (byte[])key;
            return array;
        }
        
        public virtual void SetKeyBytes(byte[] array) {
            Key = ((byte[])EncryptingStream.CloneValue<Array>(array, 854, 785));
        }
        
        public override CipherMode Mode {
            
            get {
                return base.Mode;
            }
            set {
                // With CBC=1 through CTS=5, every defined CipherMode skips base.Mode and goes
                // straight to ModeValue. Only a value outside that set passes through the base
                // setter first.
                if (!(value == CipherMode.CTS || (value >= CipherMode.CBC && value <= CipherMode.CFB))) {
                    base.Mode = value;
                }
                ModeValue = value;
            }
        }
        
        protected SymmetricCipherBase() {
        }
        
        internal sealed class StreamHolder {
            
            internal Stream Stream;
            
            internal StreamHolder() {
            }
        }
        
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct CipherState {
            
            internal int Count;
            
            internal TagInfo Tag;
        }
    }
}
