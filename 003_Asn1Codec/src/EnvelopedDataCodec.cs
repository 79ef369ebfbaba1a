/*
 * Encodes and decodes a SEQUENCE of a leading field, the three-part EncryptedContentCodec
 * structure and a trailing deferred field. Each field is decoded only after the previous one is
 * complete. While any field is incomplete, the offset reached is returned so decoding can resume
 * on more data. A nested class only groups reader state fields.
 */
using System;
using System.IO.Compression;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using nsoftware.Sys;
using nsoftware.Sys.EvdeFen;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class EnvelopedDataCodec : Asn1Reader
	{
		internal EmptyField Version = new EmptyField();

		internal EncryptedContentCodec Recipients = new EncryptedContentCodec();

		internal Asn1DeferredReader Extras = new Asn1DeferredReader();

		public EnvelopedDataCodec()
		{
			this.ExpectedTag = 48;
		}

		/// <summary>
		/// Fields are written in decoding order, and the collected bytes are tagged as a SEQUENCE.
		/// </summary>
		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			this.Version.Encode(writer);
			this.Recipients.Encode(writer);
			this.Extras.Encode(writer);
			writer.SetTag(this.ExpectedTag);
			codec.WriteEncoded(writer.EncodeValue());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.Version.Decode(data, offset);
			bool versionComplete = this.Version.IsComplete;
			int result;
			if (versionComplete)
			{
				offset = this.Recipients.Decode(data, offset);
				bool recipientsComplete = this.Recipients.IsComplete;
				if (recipientsComplete)
				{
					offset = this.Extras.Decode(data, offset);
					bool extrasComplete = this.Extras.IsComplete;
					if (extrasComplete)
					{
						// Runs only once all three fields are complete.
						offset = this.SkipEndOfContents(data, offset);
						result = offset;
					}
					else
					{
						result = offset;
					}
				}
				else
				{
					result = offset;
				}
			}
			else
			{
				result = offset;
			}
			return result;
		}

		/// <summary>
		/// Groups reader state fields; it has no logic.
		/// </summary>
		internal sealed class ReaderState
		{
			internal Http2Connection Reader;

			internal bool IsEnd;

			internal int Depth;

			internal int Mode;

			internal int Position;

			internal ByteBuffer3 Source;
		}
	}
}
