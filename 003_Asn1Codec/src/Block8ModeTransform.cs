#pragma warning disable 1591

namespace Asn1Codec
{
	using System.Security.Cryptography;

	/// <summary>
	/// Chaining-mode transform for a cipher with an 8 byte block.
	/// </summary>
	internal sealed class Block8ModeTransform : PaddedCipherTransform
	{
		private uint[] expandedEncryptionKey;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="rgbKey"></param>
		/// <param name="rgbIV"></param>
		/// <param name="mode"></param>
		/// <param name="padding"></param>
		internal Block8ModeTransform(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding) : base(rgbIV, 8, 8, mode, padding)
		{
			this.expandedEncryptionKey	= new uint[32];
			Block8Engine.B(rgbKey,0,this.expandedEncryptionKey);
			ato						= true;
			atp						= true;
		}

		/// <summary>
		/// Transforms one block.
		/// </summary>
		protected override void C()
		{
			// Feedback modes only use R; block modes use L.
			if(atu == CipherMode.CFB || atu == CipherMode.OFB)
			{
				Block8Engine.R(ats, this.expandedEncryptionKey);
            }
			else
			{
				Block8Engine.L(ats, this.expandedEncryptionKey);
			}
		}
	}
}

#pragma warning restore 1591
