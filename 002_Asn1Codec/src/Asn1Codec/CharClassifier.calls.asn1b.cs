namespace Asn1Codec
{
	internal static partial class CharClassifier
	{
		/// <summary>Whether the character is a decimal digit.</summary>
		internal static bool IsDigit(char c, char key1, int key2)
		{
			return char.IsDigit(c);
		}
	}
}
