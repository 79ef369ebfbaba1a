/*
 * Codes one alternative-name entry whose tag's low four bits pick its form: 1, 2 and 6 decode with
 * an OctetStringCodec, 7 as four bytes shown in dotted decimal, and 0 with a
 * CertificatePolicyCodec. ReadFrom keeps the result in Value and the form number in ValueTag.
 * WriteTo rebuilds content from Value by the low bits of expectedTag and accepts only 1, 2, 6 and
 * 7.
 */
using System;

namespace Asn1Codec
{
	internal sealed partial class SubjectAltNameCodec : BerReader
	{
		internal string Value = "";
		internal int ValueTag = 0;
		public SubjectAltNameCodec()
		{
			expectedTag = 0xa0;
		}

		public override void WriteTo(BerCodec writer)
		{
			var content = new BerCodec();
			content.SetIdentifier(expectedTag);
			this.ValueTag = expectedTag & 15;
			switch (expectedTag & 15)
			{
				case 1:
				case 2:
				case 6:
					content.WriteRaw(BufferHelper.Ux(Value));
					break;
				case 7:
					var parts = BufferHelper.hh(Value, ".");
					if (((System.Array)parts).Length != 4)
					{
						throw new OpmlException(Value + " not supported");
					}
					var address = new byte[4];
					// Each parsed part keeps only its low byte, so a parsed 300 becomes 300 & 255
					// = 44.
					address[0] = (byte)(IntParser.A<string>(parts[0], '\u0083', 188) & 255);
					address[1] = (byte)(IntParser.A<string>(parts[1], '\u0115', 298) & 255);
					address[2] = (byte)(IntParser.A<string>(parts[2], '*', 21) & 255);
					address[3] = (byte)(IntParser.A<string>(parts[3], '\u03F1', 974) & 255);
					content.WriteRaw(address);
					break;
				default:
					throw new OpmlException("SubjectAltName:" + expectedTag + " not supported.");
			}
			writer.WriteContentPart(content.BuildContentPart());
		}

		public override int ReadFrom(byte[] data, int offset)
		{
			if (offset >= data.Length)
			{
				return offset;
			}
			var start = offset;
			var inner = (BerReader)null;
			// An unknown type is rejected with an error.
			int tag = this.ReadByte(data, offset) & 15;
			this.ValueTag = tag;
			switch (tag)
			{
				case 0:
					inner = new CertificatePolicyCodec();
					break;
				case 1:
					inner = new OctetStringCodec();
					break;
				case 2:
					inner = new OctetStringCodec();
					break;
				case 6:
					inner = new OctetStringCodec();
					break;
				case 7:
					inner = new AsnPrimitive();
					break;
				default:
					throw new OpmlException("SubjectAltName:" + tag + " not supported.");
			}
			// For example, a first byte of 0x87 gives tag 7 and expectedTag 0x87, while 0xA0 gives
			// tag 0 and expectedTag 0x80.
			expectedTag = tag | 0x80;
			inner.SetTagNumber(this.ReadByte(data, offset));
			offset = (inner as BerReader).ReadFrom(data, offset);
			if (inner.complete == false)
			{
				// Returning start rather than the offset reached leaves the whole entry to be read
				// again.
				return start;
			}
			if (tag == 0 && (inner as CertificatePolicyCodec).Header.Value == "1.3.6.1.4.1.311.20.2.3")
			{
				var bytes = (inner as CertificatePolicyCodec).Body.Inner.content;
				var end = 0;
				// Stops at the first zero byte, or at the end when there is none; for bytes 0x41
				// 0x42 0x00 0x43, end is 2.
				while (end < bytes.Length && bytes[end] != 0)
				{
					end++;
				}
				Value = BufferHelper.z(bytes, 0, end);
			}
			else if (tag == 7)
			{
				if (inner.content.Length != 4)
				{
					throw new OpmlException(446, "Error decoding.");
				}
				Value = inner.content[0] + "." + inner.content[1] + "." + inner.content[2] + "." + inner.content[3];
			}
			else
			{
				Value = BufferHelper.Us(inner.content);
			}
			headerLength = inner.headerLength;
			length = inner.length;
			offset = ReadEndOfContents(data, offset);
			return offset;
		}

		/// <summary>
		/// Convert.ToInt32 throws OverflowException outside the int range; key1 and key2 are
		/// unused.
		/// </summary>
		internal static int ConvertToInt(long value, int key1, int key2)
		{
			return System.Convert.ToInt32(value);
		}
	}
}
