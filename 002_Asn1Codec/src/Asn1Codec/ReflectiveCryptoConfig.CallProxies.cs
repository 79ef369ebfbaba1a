namespace Asn1Codec {
	internal sealed partial class ReflectiveCryptoConfig {
		internal static bool IsAlphaCharacter(char letter, char seed, int salt)
		{
			return char.IsLetter(letter);
		}
	}
}
