namespace Asn1Codec
{
    internal sealed partial class ReflectionResolver
    {
        internal static System.IFormatProvider GetCurrentCulture(int key1, char key2)
        {
            return System.Globalization.CultureInfo.CurrentCulture;
        }

        internal static System.IFormatProvider GetCurrentCulture()
        {
            return System.Globalization.CultureInfo.CurrentCulture;
        }
    }
}
