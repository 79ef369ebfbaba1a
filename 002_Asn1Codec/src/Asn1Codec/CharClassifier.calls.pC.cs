namespace Asn1Codec
{
	internal static partial class CharClassifier
	{
		/// <summary>Whether the character is a decimal digit.</summary>
		internal static bool P(char c, char key1, int key2)
		{
			return char.IsDigit(c);
		}

		/// <summary>Whether the character is white space.</summary>
		internal static bool j(char c, char key1, int key2) { return char.IsWhiteSpace(c); }
	}
}
