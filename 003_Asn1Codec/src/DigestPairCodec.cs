/*
 * Encodes and decodes a SEQUENCE of two fields of the same type, in order. Decoding stops and
 * returns the current offset as soon as a field is incomplete, so a later call with more data
 * continues from there. A static helper sets an IP address scope id behind a key check.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys;
using nsoftware.Sys.EvdeFen;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class DigestPairCodec : Asn1Reader
	{
		internal Asn1StatusWriter LeftItem = new Asn1StatusWriter();

		internal Asn1StatusWriter RightItem = new Asn1StatusWriter();

		public DigestPairCodec()
		{
			this.ExpectedTag = 48;
		}

		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			this.LeftItem.Encode(writer);
			this.RightItem.Encode(writer);
			writer.SetTag(this.ExpectedTag);
			codec.WriteEncoded(writer.EncodeValue());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// The second field is tried only after the first completes, and the end-of-contents
			// step runs only after both.
			offset = this.LeftItem.Decode(data, offset);
			bool flag = !this.LeftItem.IsComplete;
			int result;
			if (flag)
			{
				result = offset;
			}
			else
			{
				offset = this.RightItem.Decode(data, offset);
				flag = !this.RightItem.IsComplete;
				if (flag)
				{
					result = offset;
				}
				else
				{
					offset = this.SkipEndOfContents(data, offset);
					result = offset;
				}
			}
			return result;
		}

		/// <summary>
		/// Sets ScopeId only when key1 XOR key2 equals 92; otherwise address is left unchanged.
		/// </summary>
		internal static void ApplyScopeId<T>(T address, long scopeId, char key1, char key2) where T : IPAddress
		{
			bool flag = ((key1 ^ key2) - 92) == 0;
			if (flag)
			{
				address.ScopeId = scopeId;
			}
		}
	}
}
