using MelmeTro.ApiOps;
namespace kwo170n
{
	/// <summary>
	/// Keyed hash built on MD5, used for the first key half in RRR.C.
	/// </summary>
	internal sealed class RRF : Asn1Codec.HmacBase
	{
		internal sealed class ahw
		{
			internal int W;
			internal int[] P;
			internal int k;
		}
		public RRF(byte[] key) : base("MD5", key)
		{
		}
		protected override System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(string name)
		{
			return (System.Security.Cryptography.HashAlgorithm)EZd.ya(name);
		}
	}
}
