/*
 * Container of public fields that carries curve points, the private scalar and curve data between
 * import and export.
 */
namespace Asn1Codec
{
	internal sealed class EccParameters
	{
		public EccParameters()
		{
		}

		public int CurveType;

		public byte[] PointX = null;

		public byte[] PointY = null;

		public byte[] PrivateScalar = null;

		public EcCurve3 CurveData = null;

		public byte[] Hash = null;

		public byte[] Cofactor = null;
	}
}
