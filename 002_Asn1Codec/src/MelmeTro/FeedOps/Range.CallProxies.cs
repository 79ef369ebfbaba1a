using nsoftware.Sys.Internal.Public;

namespace MelmeTro.FeedOps
{
public partial class Range
{
    /// <summary>Call proxy: the macOS trust result of a certificate chain checked as a client checks it.</summary>
    internal static int ValidateClientTrust(byte[][] chain, char key1, int key2)
    {
        return CFLib.ClientTrustEvaluate(chain);
    }
}
}
