namespace Asn1Codec
{
    internal sealed partial class EcCurve
    {
        /// <summary>Whether the character is white space.</summary>
        internal static bool IsValidCharacter(char c, int key1, char key2)
        {
            return char.IsWhiteSpace(c);
        }
    }
}
