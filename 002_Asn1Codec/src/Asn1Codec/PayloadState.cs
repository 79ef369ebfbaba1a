/*
 * Wraps a raw header block as a frame of type 9, with the block written as the whole payload.
 * Deserialize keeps the payload bytes and also decodes them through HeadersFrame2.DecodeHeaders,
 * using the context given to the constructor. It stores the decoded list as the pair's Source,
 * which GetFrameType returns.
 */
using System;
namespace Asn1Codec
{
	internal sealed class PayloadState : Frame
	{
		public const int FlagMask = 4;
		private byte[] headerBlock;
		private MelmeTro.src.getOAuthAccessToken_mirorel.FormatPairHolder pair;
		public void SetPayload2(byte[] value)
		{
			headerBlock = value;
		}
		public byte[] GetPayloadLength()
		{
			object data = headerBlock;
			return data as byte[];
		}
		public ObjectStack2 GetFrameType()
		{
			System.Collections.ArrayList source = this.pair.Source;
			return (ObjectStack2)(object)source;
		}
		public bool GetFlags()
		{
			// Tests bit 4 (FlagMask) of the base flags. For example, flags 0x0C give true and
			// flags 0x08 give false.
			bool isSet = (base.GetFlags() & 4) == 4;
			return isSet;
		}
		public PayloadState(FormatContext context)
		{
			this.pair = new MelmeTro.src.getOAuthAccessToken_mirorel.FormatPairHolder();
			headerBlock = null;
			object stack = new ObjectStack2();
			this.pair.Source = stack as ObjectStack2;
			object empty = null;
			this.pair.Target = (FormatContext)empty;
			object target = context;
			this.pair.Target = target as FormatContext;
		}
		public override byte[] Serialize()
		{
			object writer = new PacketBuffer();
			(writer as PacketBuffer).WriteBytes(headerBlock);
			this.SetFrameType(9);
			SetPayload((writer as PacketBuffer).ToArray());
			System.Array result = base.Serialize();
			return (byte[])(object)result;
		}
		public override void Deserialize(byte[] data)
		{
			base.Deserialize(data);
			object reader = new PacketBuffer(this.GetPayload());
			headerBlock = ((PacketBuffer)reader).ReadRemaining();
			PayloadState self = this;
			// This dereferences pair.Target, so the object must have been built with a non-null
			// context before Deserialize is called.
			System.Collections.ArrayList headers = HeadersFrame2.DecodeHeaders(headerBlock, 0, base.GetPayloadLength(), this.pair.Target.H);
			self.pair.Source = (object)headers as ObjectStack2;
		}
	}
}
