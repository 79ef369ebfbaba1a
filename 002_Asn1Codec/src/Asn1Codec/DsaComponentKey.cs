/*
 * Builds a public-only DSA key from four length-prefixed numbers read in the order p, q, g, y; no
 * x is read, so ImportDsaKey sets only KeyParameters.
 */
using System;
namespace Asn1Codec
{
	internal sealed partial class DsaComponentKey : DsaKeyBase2
	{
		public DsaComponentKey(PacketBuffer ds, string pstring)
		{
			try
			{
				this.P2 = new BigNumber(1, ds.ReadLengthPrefixedBytes());
				this.Q = new BigNumber(1, ds.ReadLengthPrefixedBytes());
				this.G = new BigNumber(1, ds.ReadLengthPrefixedBytes());
				this.PublicY = new BigNumber(1, ds.ReadLengthPrefixedBytes());
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportDsaKey(pstring);
		}
	}
}
