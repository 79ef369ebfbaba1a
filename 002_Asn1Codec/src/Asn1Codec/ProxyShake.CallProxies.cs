namespace Asn1Codec
{
    internal sealed partial class ProxyShake
    {
        internal static void ResolveProxy<T0>(T0 c, ref string d, ref int e, short f, char j)
            where T0 : class
        {
            // The proxy lookup runs only when f XOR j equals 117; otherwise d and e keep their
            // values.
            if ((f ^ j) == 117)
                nsoftware.Sys.Internal.Public.CFLib.GetMacProxy((string)(object)c, ref d, ref e);
        }
    }
}
