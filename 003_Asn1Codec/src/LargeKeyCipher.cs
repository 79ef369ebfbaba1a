/*
 * Configures a symmetric algorithm that accepts keys and block sizes from 8 to 2048 bits in 8-bit
 * steps. Its defaults are a 128-bit key, 64-bit blocks, CBC mode and no padding. Encryption and
 * decryption are built by separate transform classes, each given the key, IV, mode and padding.
 */
#pragma warning disable 1591

using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;

namespace  Asn1Codec{

#region  ##### Symmetric Base Algorithms ####
internal class LargeKeyCipher:SymmetricAlgorithmBase{public LargeKeyCipher(){LegalKeySizesValue=new KeySizes[] {new KeySizes(8, 256*8, 8)};
	LegalBlockSizesValue=new KeySizes[]{new KeySizes(8,256*8,8)};BlockSizeValue=64;FeedbackSizeValue=64;
	KeySizeValue=128;ModeValue=CipherMode.CBC;PaddingValue=PaddingMode.None;}

	/// <summary>
	/// Draws KeySizeValue/8 random bytes, which is 16 bytes with the default 128-bit key, and
	/// passes them to D.
	/// </summary>
	public override void GenerateKey(){this.D(CryptoHelper.GenerateRandomBytes(this.KeySizeValue/8));}
	
	/// <summary>
	/// The IV length follows FeedbackSizeValue rather than the block size, so 64/8 gives 8 bytes.
	/// </summary>
	public override void GenerateIV(){this.v(CryptoHelper.GenerateRandomBytes(this.FeedbackSizeValue/8));}
	
	public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV){
		return new StateCipherTransform(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);}
		
	public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV){
		return(ICryptoTransform) new StreamCipherTransform(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);}
}
#endregion
} //namespace Asn1Codec
