/*
 * Base for key factories. Q picks an RSA, DSA or EC subclass from the algorithm string and hands
 * on an optional name kept in i. Each subclass turns an Asn1Codec.IKeySpec into a public key
 * through Gh or a private key through GM.
 */
namespace kwo170n
{
	using System;

	internal abstract class RFE
	{
		public abstract RRZ Gh(Asn1Codec.IKeySpec algorithm);
		public abstract RFk GM(Asn1Codec.IKeySpec keySpec);
		protected string i = null;


		protected RFE(string name)
		{
			this.i = name;
		}

		public static RFE y(string algorithm)
		{
			return RFE.Q(algorithm, null);
		}

		public static RFE Q(string algorithm, string name)
		{
			bool n = StringEqualsProxy.Q<string, string>(algorithm, "RSA", 812, 790);
			if (n)
			{
				return new RFH(name);
			}

			n = StringEqualsProxy.Q<string, string>(algorithm, "DSA", 200, 242);
			if (n)
			{
				return new RFQ(name);
			}

			n = StringEqualsProxy.Q<string, string>(algorithm, "EC", 0x250, 618);
			if (n)
			{
				return new RgE(name);
			}

			// A string that matches none of the three checks throws here; Q never returns null.
			throw new System.Exception("Unknown private key algorithm: " + algorithm);
		}

	}

}
