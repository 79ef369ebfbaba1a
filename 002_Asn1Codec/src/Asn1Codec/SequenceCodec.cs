/*
 * Reads and writes two nested BER sequences, each tagged 48 and made of two required parts
 * followed by an optional third. SequenceCodec holds a VersionCoder, a ContentTypeChoice and an
 * optional ContentSequenceCodec. ContentSequenceCodec holds attributes, a primitive and an
 * optional integer. While reading, each codec peeks once at the byte after its second part to
 * decide whether the optional part is there and records that with SetEmptyAllowed. WriteTo later
 * emits the optional part only when that flag is set.
 */
using System;
using System.Net.Sockets;

namespace Asn1Codec
{
	internal sealed partial class SequenceCodec : BerReader
	{
		internal VersionCoder Header = new VersionCoder();

		internal ContentTypeChoice Body = new ContentTypeChoice();

		internal ContentSequenceCodec Footer = new ContentSequenceCodec();

		private Boolean footerChecked = false;

		public SequenceCodec()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec chew)
		{
			var Yumm = new BerCodec();

			Header.WriteTo(Yumm);
			Body.WriteTo(Yumm);

			if (Footer.IsEmptyAllowed())
			{
				Footer.WriteTo(Yumm);
			}

			Yumm.SetIdentifier(expectedTag);

			chew.WriteContentPart(Yumm.BuildContentPart());

		}

		/// <summary>
		/// Returns the index where an incomplete part stopped, so reading can resume with more
		/// bytes; end-of-contents is consumed only after every present part is complete.
		/// </summary>
		protected internal override int ReadContent(byte[] buffer, int idx)
		{
			idx = Header.ReadFrom(buffer, idx);
			int TheOne;
			if (!Header.complete)
			{
				TheOne = idx;
			}
			else
			{
				idx = Body.ReadFrom(buffer, idx);
				if (!Body.complete)
				{
					TheOne = idx;
				}
				else
				{
					if (!footerChecked)
					{
						// When the body ends exactly at the end of the buffer there is no byte to
						// peek at, so footerChecked stays false and the decision waits for a later
						// call.
						if (idx >= buffer.Length)
						{
							return idx;
						}
						coooool(buffer, idx);
					}
					if (Footer.IsEmptyAllowed())
					{
						// Only attempt to decode if data is present
						idx = Footer.ReadFrom(buffer, idx);
					}


					idx = base.ReadEndOfContents(buffer, idx);
					TheOne = idx;
				}
			}
			return TheOne;
		}

		/// <summary>
		/// Marks the footer present when the next byte is 48, the BER SEQUENCE tag; any other byte
		/// leaves the flag as it was.
		/// </summary>
		private void coooool(Byte[] buffer, Int32 idx)
		{
			if (ReadByte(buffer, idx) == 48)
			{
				Footer.SetEmptyAllowed(true);
			}
			footerChecked = true;
		}

		internal static void ApplySocketOption<T0, T1>(T0 socket, SocketOptionLevel level, SocketOptionName name, T1 value, Int32 seed, Int32 check) where T0 : Socket
		{
			socket.SetSocketOption(level, name, (object)value);
		}
	}
	internal sealed class ContentSequenceCodec : BerReader
	{
		internal CertificateAttributesCodec Header = new CertificateAttributesCodec();
		internal AsnPrimitive Body = new AsnPrimitive();
		internal AsnIntegerEncoder Footer = new AsnIntegerEncoder();
		private Boolean footerChecked = false;
		public ContentSequenceCodec()
		{
			expectedTag = 48;
		}
		public override void WriteTo(BerCodec chew)
		{
			var Yumm = new BerCodec();

			Header.WriteTo(Yumm);
			Body.WriteTo(Yumm);
			if (Footer.IsEmptyAllowed())
			{
				Footer.WriteTo(Yumm);
			}

			Yumm.SetIdentifier(expectedTag);

			chew.WriteContentPart(Yumm.BuildContentPart());

		}

		protected internal override int ReadContent(byte[] buffer, int idx)
		{
			// Decode the attributes
			idx = Header.ReadFrom(buffer, idx);
			int TheOne;
			if (!Header.complete)
			{
				TheOne = idx;
			}
			else
			{
				idx = Body.ReadFrom(buffer, idx);
				if (!Body.complete)
				{
					TheOne = idx;
				}
				else
				{
					if (!footerChecked)
					{
						if (idx >= buffer.Length)
						{
							return idx;
						}
						CheckFooter(buffer, idx);
					}
					if (Footer.IsEmptyAllowed())
					{
						// Only attempt to decode if data is present
						idx = Footer.ReadFrom(buffer, idx);
					}
					idx = ReadEndOfContents(buffer, idx);
					TheOne = idx;
				}
			}
			return TheOne;
		}

		/// <summary>
		/// Unlike the outer check, this sets the flag both ways: true only when the next byte is 2,
		/// the BER INTEGER tag, and false otherwise.
		/// </summary>
		private void CheckFooter(Byte[] buffer, Int32 idx)
		{
			Footer.SetEmptyAllowed((ReadByte(buffer, idx) == 2));
			footerChecked = true;
		}
	}
}
