namespace Asn1Codec
{
	/// <summary>
	/// OCTET STRING (tag 4) read in segments: primitive, constructed or indefinite. With a sink
	/// the bytes go to it as they arrive (a definite value may come in pieces); without one they
	/// are gathered in content.
	/// </summary>
	internal sealed class StreamingOctetString : BerReader
	{
		internal IRawSink Sink = null;
		internal int ChunkedCount = 0;

		public StreamingOctetString()
		{
			expectedTag = 4;
		}

		public StreamingOctetString(IRawSink sink)
		{
			expectedTag = 4;
			Sink = sink;
			ChunkedCount = 0;
		}

		/// <summary>Empty content is written as an open (indefinite, constructed) string.</summary>
		public override void WriteTo(BerCodec output)
		{
			if (content.Length == 0)
			{
				BerCodec encoder = new BerCodec();
				encoder.SetLenient(false);
				encoder.SetIdentifier(expectedTag | 32);
				output.WriteContentPart(encoder.BuildContentPart());
			}
			else
			{
				output.WriteTaggedRaw(content, expectedTag);
			}
		}

		private void Take(byte[] data, int offset, int count)
		{
			if (Sink != null)
			{
				Sink.WriteRawBytes(data, offset, count);
			}
			else
			{
				byte[] old = content;
				content = new byte[old.Length + count];
				System.Array.Copy(old, 0, content, 0, old.Length);
				System.Array.Copy(data, offset, content, old.Length, count);
			}
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			int start;
			if (indefinite)
			{
				// Segments up to the end-of-contents pair, which ReadHeader reports as complete.
				while (!complete)
				{
					headerRead = false;
					start = ReadHeader(data, offset);
					indefinite = true;
					if (complete)
					{
						break;
					}
					if (!headerRead)
					{
						headerRead = true;
						return offset;
					}
					if (tag <= 0 || !(start + length < data.Length))
					{
						return offset;
					}
					Take(data, start, length);
					offset = start + length;
				}
			}
			else if (headerRead && offset + length <= data.Length)
			{
				if ((tag & 32) == 32)
				{
					// Constructed, definite: the segments inside the outer length.
					int end = offset + length;
					while (!complete && offset < end)
					{
						headerRead = false;
						start = ReadHeader(data, offset);
						if (complete || start > end)
						{
							break;
						}
						if (!headerRead)
						{
							headerRead = true;
							break;
						}
						if (tag <= 0 || start + length > data.Length)
						{
							break;
						}
						Take(data, start, length);
						offset = start + length;
					}
					complete = true;
					return end;
				}
				if (Sink != null)
				{
					Sink.WriteRawBytes(data, offset, length);
				}
				else
				{
					content = new byte[length];
					System.Array.Copy(data, offset, content, 0, length);
				}
				offset += length;
			}
			else
			{
				// A definite value not all here yet goes to the sink piece by piece.
				if (!headerRead || Sink == null)
				{
					return offset;
				}
				int count = System.Math.Min(length - ChunkedCount, data.Length - offset);
				Sink.WriteRawBytes(data, offset, count);
				offset += count;
				ChunkedCount += count;
				if (ChunkedCount < length)
				{
					return offset;
				}
			}
			return ReadEndOfContents(data, offset);
		}
	}
}
