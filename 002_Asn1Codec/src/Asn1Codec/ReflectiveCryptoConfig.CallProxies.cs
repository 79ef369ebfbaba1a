namespace Asn1Codec {
	internal sealed partial class ReflectiveCryptoConfig {
		internal static bool IsAlphaCharacter(char letter, char seed, int salt)
		{
			bool isLetter = char.IsLetter(letter);
			return(isLetter);
		}
	}
}
