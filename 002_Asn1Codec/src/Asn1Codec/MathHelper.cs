namespace Asn1Codec
{
    /// <summary>
    /// Call proxies of the inverse sine and cosine functions: the double argument is ASIN's, the
    /// float argument ACOS's (as kwo170n's twin InverseTrigProxy reads them).
    /// </summary>
    internal static class MathHelper
    {
        internal static double ComputeInverse(double value, char key1, int key2)
        {
            return System.Math.Asin(value);
        }

        internal static double ComputeInverse(float value, char key1, int key2)
        {
            return System.Math.Acos(value);
        }
    }
}
