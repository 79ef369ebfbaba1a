namespace Asn1Codec
{
    internal partial class RsaPublicKeySpec
    {
        internal static double ComputeAngle(double y, double x, int key1, int key2)
        {
            return System.Math.Atan2(y, x);
        }
    }
}
