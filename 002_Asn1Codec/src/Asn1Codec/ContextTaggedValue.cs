namespace Asn1Codec
{
	/// <summary>
	/// An explicitly tagged value ([0] = tag 160 unless another is given): a tag and length around
	/// one inner element, whose decoder the caller picks with DecodeWith once it knows the type.
	/// </summary>
	internal sealed class ContextTaggedValue : BerReader
	{
		internal BerReader Inner = null;

		public ContextTaggedValue()
		{
			expectedTag = 160;
		}

		public ContextTaggedValue(int tag)
		{
			expectedTag = tag;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			Inner.WriteTo(encoder);
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		/// <summary>Reads the inner element as raw content when no decoder was given.</summary>
		public override int ReadFrom(byte[] data, int offset)
		{
			return DecodeWith(data, offset, new BerReader());
		}

		/// <summary>
		/// Reads the tag and length, then the inner element with the given decoder (kept from the
		/// first call, so a growing buffer can be read again).
		/// </summary>
		public int DecodeWith(byte[] data, int offset, BerReader inner)
		{
			if (complete)
			{
				return offset;
			}
			offset = base.ReadFrom(data, offset);
			if (!headerRead || complete)
			{
				return offset;
			}
			if (Inner == null)
			{
				Inner = inner;
			}
			offset = Inner.ReadFrom(data, offset);
			if (!Inner.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			return offset;
		}
	}
}
