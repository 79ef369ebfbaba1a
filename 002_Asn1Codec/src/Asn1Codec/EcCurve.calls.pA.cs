namespace Asn1Codec
{
    internal sealed partial class EcCurve
    {
        internal static bool IsValidCharacter(char c, int key1, int key2) {
            return char.IsWhiteSpace(c);
        }
    }
}
