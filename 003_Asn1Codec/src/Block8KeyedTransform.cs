#pragma warning disable 1591

namespace Asn1Codec
{
	using System.Security.Cryptography;

	/// <summary>
	/// Transform for a cipher with an 8 byte block.
	/// </summary>
	internal sealed partial class Block8KeyedTransform : EncryptModeBase
	{
		private EncryptedContentInfo.KeyWordBuffer desCng;

		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="rgbKey"></param>
        /// <param name="rgbIV"></param>
        /// <param name="mode"></param>
        /// <param name="padding"></param>
        internal Block8KeyedTransform(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding) : base(rgbIV, 8, 8, mode, padding)
		{
			this.desCng					= new EncryptedContentInfo.KeyWordBuffer();
			// The 32-word schedule is built from the key starting at offset 0.
			this.desCng.Words			= new uint[32];
			Block8Engine.B(rgbKey,0,this.desCng.Words);
			ato						= true;
			atp						= true;
		}

		/// <summary>
		/// Encrypt.
		/// </summary>
		protected override void I()
		{
			// Only R is used, whatever the mode.
			Block8Engine.R(ats, this.desCng.Words);
		}
	}
}

#pragma warning restore 1591
