using System.Data.SqlClient;

namespace kwo170n
{
	internal sealed class RvF : RSu
	{
		/// <summary>
		/// Builds a key directly from a curve name, public point and private value without parsing.
		/// </summary>
		public RvF(string curveName, RFM publicPoint, Asn1Codec.BigNumber privateValue, string password)
		{
			e = RSu.g(curveName);
			F = publicPoint;
			o = privateValue;
			this.E(password);
		}
	}
}
