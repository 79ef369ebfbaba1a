/*
 * Builds a DSA key pair from two length-prefixed buffers: the first holds p, q, g and y in that
 * order, and the second holds x; ImportDsaKey then builds both key objects.
 */
using System;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
	internal sealed class DsaComponentKeyPair : DsaKeyBase2
	{
		public DsaComponentKeyPair(PacketBuffer ds1, PacketBuffer ds2, string pstring)
		{
			try
			{
				this.P2 = new BigNumber(1, ds1.ReadLengthPrefixedBytes());
				this.Q = new BigNumber(1, ds1.ReadLengthPrefixedBytes());
				this.G = new BigNumber(1, ds1.ReadLengthPrefixedBytes());
				this.PublicY = new BigNumber(1, ds1.ReadLengthPrefixedBytes());
				this.PrivateX = new BigNumber(1, ds2.ReadLengthPrefixedBytes());
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportDsaKey(pstring);
		}
		internal static bool TryDecodeObject(int num, int num2, byte[] byte2, int num3, int num4, byte[] byte3, ref int num5, char ch, char ch2)
		{
			return WinSSL.CryptDecodeObject(num, num2, byte2, num3, num4, byte3, ref num5);
		}
	}
}
