using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// The class encapsulates an inherited class of the symmetric algorithm.
	/// It provides the basic services of all the settings to encrypt and decrypt.
	/// </summary>
	///<remarks>
	/// The cipher mode specifies the way in which data that are larger than one block are 
	/// encrypted.Four ciphermodes are supported by the underlying encryption providers; they are  
	/// ECB,CBC,OFB,and CFB.
	/// The padding mode is used to fill an integral number of cipher blocks; some data provieded for 
	/// encryption may not be an integer multiple of the block size.
	/// </remarks>
	///<seealso cref="SymmetricAlgorithm"/>
	internal abstract class SymmetricCipherBase:SymmetricAlgorithm
	{
		/// <summary>
		/// Gets the size,in bits,of the secret key.
		/// </summary>
		/// <returns>Returns the key size,in bits,that is used in the encryption algorithm.</returns>
		public virtual int GetKeySize()
		{
            int result = KeySize;
            return result;
		}
		
		/// <summary>
		/// Sets the size,in bits,of the secret key.
		/// </summary>
		/// <param name="c">
		/// Specifies the key size,in bits,that is used in the encryption algorithm.
		/// </param>
		public virtual void SetKeySize(int c)
		{
			KeySize=c;
		}

		/// <summary>
		/// Gets the block size of the cipher operation,in bits, of the cipher operation.
		/// </summary>
		/// <returns>The block size.</returns>
		public virtual int GetBlockSize()
		{
            int result = BlockSize;
            return result;
		}

		/// <summary>
		/// Sets the the block size,in bits,of the cryptographic operation.
		/// </summary>
		/// <param name="c">The block size.</param>
		public virtual void SetBlockSize(int c)
		{	
			BlockSize=c;
		}

		/// <summary>
		/// Gets the feedback size,in bits,of the cryptographic operation for cipher feedback(CFB) mode.
		/// </summary>
		/// <returns>The feedback size.</returns>
		public virtual int GetFeedbackSize()
		{
            int result = FeedbackSize;
            return result;
		}

		/// <summary>
		/// Sets the feedback size,in bits,of the cryptographic operation for the cipher feedback(CFB) mode.
		/// </summary>
		/// <param name="c">The feedback size.</param>
		public virtual void SetFeedbackSize(int c)
		{
			FeedbackSize=c;
		}
		
		/// <summary>
		/// Gets the initialization vector(IV) for the symmetric algorithm.
		/// </summary>
		/// <returns>The initialization vector,also called the seed.</returns>
		public virtual byte[] GetIV()
		{
            byte[] result = IV;
            return result;
		}

		/// <summary>
		/// Sets the initialization vector(IV) for the symmetric algorithm.
		/// </summary>
		/// <param name="c">Initialization vector,also called the seed.</param>
		public virtual void SetIV(byte[] c)
		{	
			// The caller's array is cloned, so later changes to it do not alter the IV.
			IV=(byte[])c.Clone();
		}

		/// <summary>
		/// Gets the secret key for the symmetric algorithm.
		/// </summary>
		/// <returns>
		/// The secret key to use for the symmetric algorithm.
		/// </returns>
		public virtual byte[] GetKey()
		{
            byte[] result = Key;
            return result;
		}

		/// <summary>
		/// Sets the secret key for the symmetric algorithm.
		/// </summary>
		/// <param name="c">Sets the secret key for the symmetric algorithm.</param>
		public virtual void SetKey(byte[] c)
		{
			// Cloned like the IV; assigning Key also runs the base class size check against
			// LegalKeySizes.
			Key=(byte[])c.Clone();
		}

		/// <summary>
		///Gets the cipher mode to operate on.
		/// </summary>
		///<returns>
		/// Returns the CipherMode to use in the SymmetricAlgorithm class.
		/// </returns>
		/// <remarks>
		/// The cipher mode specifies the way in which data that are larger than 
		/// one block are encrypted.Four ciphermodes are supported by the underlying 
		/// encryption providers;they are ECB,CBC,OFB,and CFB.
		/// </remarks>
		public override CipherMode Mode
		{
			get
			{
                CipherMode result = base.Mode;
                return result;
			}

			set
			{
				// CTS and the CBC..CFB range are stored only in ModeValue, skipping the base
				// setter and its checks; other modes go through base.Mode first.
				if (!((value == CipherMode.CTS) || ((CipherMode.CBC <= value) && (value <= CipherMode.CFB))))
				{
					base.Mode=value;
				}
				// ModeValue is always updated last, so the getter reflects the latest value either
				// way.
				ModeValue=value;
			}
		}
	}
}
