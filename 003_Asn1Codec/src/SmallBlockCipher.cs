/*
 * Sets up a cipher with a fixed 64-bit block that accepts keys from 8 to 128 bits in 8-bit steps.
 * Its defaults are a 64-bit key, CBC mode and no padding. Encryption and decryption use different
 * transform classes, each given the same key, IV, mode and padding.
 */
#pragma warning disable 1591

using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;

namespace  Asn1Codec{
internal class SmallBlockCipher:SymmetricAlgorithmBase{public SmallBlockCipher(){LegalKeySizesValue=new KeySizes[] {new KeySizes(8, 64*2, 8) };
	LegalBlockSizesValue = new KeySizes[] {new KeySizes(64, 64, 0) };BlockSizeValue=64;
	FeedbackSizeValue=64;KeySizeValue=64;ModeValue=CipherMode.CBC;PaddingValue=PaddingMode.None;}
	
	public override void GenerateKey(){
		// KeySizeValue/8 gives 8 random bytes for the default 64-bit key, and these are passed to
		// D.
		this.D(CryptoHelper.GenerateRandomBytes(this.KeySizeValue/8));}
	
	public override void GenerateIV(){
		// The IV is sized from the 64-bit feedback size, giving 8 bytes, which matches the fixed
		// block.
		this.v(CryptoHelper.GenerateRandomBytes(this.FeedbackSizeValue/8));}
	
	public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV){
		return new KeyedCipherTransform(rgbKey, rgbIV, ModeValue, PaddingValue);}
	
	public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV){
		return new IntKeyTransform(rgbKey, rgbIV, ModeValue, PaddingValue);}
}
} // namespace Asn1Codec
