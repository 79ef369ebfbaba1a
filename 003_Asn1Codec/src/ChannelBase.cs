/*
 * Declares the abstract base for a passphrase callback and a set of per-key fields. IPgpKey keeps
 * one instance as its key monitor and calls ApplyPreferences whenever it needs a passphrase.
 */
using System;
using System.Windows.Forms;
namespace Asn1Codec
{
    internal abstract class ChannelBase : BufferDefaults
    {
        
        /// <summary>
        /// IPgpKey passes a one-element array that holds the stored passphrase. After this returns,
        /// it reads element 0 back as the passphrase to use, so an override replaces the passphrase
        /// by writing into that slot.
        /// </summary>
        public abstract void ApplyPreferences(String keyId, String ownerInfo, string[] passphrase);

        internal NamespaceList UserIdList;

		internal NamespaceList SubkeyList;

		internal NamespaceList SignatureList;

		internal bool IsRevoked;

		internal ByteBuffer2 ownerNameBuffer;

		internal ByteBuffer2 commentBuffer;
        
		internal ByteBuffer2 emailBuffer;
		
		internal ByteBuffer2 fingerprintBuffer;

		internal bool IsPrimary;

		internal bool IsEncryptionKey;
		
		internal bool IsSigningKey;

		internal bool IsCertified;

		internal int ExpirationDays;
		
		internal int KeyLength;
		
		internal int AlgorithmCode;

		internal bool IsDisabled;

		internal ByteBuffer2 preferenceBuffer;

		internal long CreationTicks;

		internal long ExpirationTicks;

		internal int UsageFlags;
		
		internal bool IsDeleted;

		internal bool IsCompressed;

		internal bool IsAuthenticated;

		internal ByteBuffer2 keyIdBuffer;

		internal ByteBuffer2 trustBuffer;

		internal bool HasUserIdSignatures;

		internal bool IsValidated;

		internal bool IsDuplicate;

		internal bool IsExpired;

		internal ByteBuffer2 notesBuffer;

		public ChannelBase(object f) : base(f) {
		}
	}


}
