/*
 * Packet buffer whose constructors emit or consume four leading header values and whose payloads
 * carry a one-byte length prefix; bek works as the read cursor that HasUnreadData and SkipBytes
 * check against bej.
 */
namespace Asn1Codec
{
	internal sealed class CimdBuffer : PacketBuffer
	{
		public const int FrameLimit = 1060;

		public const int HeaderSize = 30;

		public const int MaxFieldLength = 524;

		public const int StatusCodeLength = 526;

		public const int MaxPayloadLength = 527;

		public CimdBuffer()
		{
			this.yk(0);
			this.yk(0);
			this.yk(0);
			this.yk(0);
		}

		public CimdBuffer(byte[] a) : base(a)
		{
			BB();
			BB();
			BB();
			BB();
		}

		public override int GetPayloadLength()
		{
			int num = bej - 16;
			return num;
		}

		public bool HasUnreadData()
		{
			bool result = bek < bej;
			return result;
		}

		public override void WritePayload(byte[] a)
		{
			// Only the low eight bits of the length are written, matching the masked count that
			// ReadPayload reads back before taking that many bytes.
			ym(a.Length & 255);
			S(a, 0, a.Length);
		}

		public override byte[] ReadPayload()
		{
			byte[] result = yq(GetSequence() & 255);
			return result;
		}

		public void WriteTaggedBytes(int i, byte[] a)
		{
			yv(i);
			yv(a.Length);
			S(a, 0, a.Length);
		}

		public void SkipBytes(int i)
		{
			yi(i);
			bek += i;
		}
	}
}
