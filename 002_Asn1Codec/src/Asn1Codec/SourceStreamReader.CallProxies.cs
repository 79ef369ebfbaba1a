namespace Asn1Codec
{
    internal sealed partial class SourceStreamReader
    {
        internal static bool IsAssignable<T0, T1>(T0 type, T1 other, char key1, int key2) where T0 : System.Type where T1 : System.Type
        {
            return type.IsAssignableFrom(other);
        }
    }
}
