/*
 * Encodes and decodes a SEQUENCE that pairs a content-type object identifier with optional
 * explicit [0] content. The identifier decides which decoder reads that content. Decoding is
 * resumable: whenever a field is still incomplete, the method returns the offset reached, and a
 * later call with more data continues while each field keeps its progress. The optional block
 * handler is passed on to the content decoders that accept one.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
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
	internal sealed class ContentInfoCodec : Asn1Reader
	{
		/// <summary>
		/// Error code carried by the exception thrown for an unknown content type.
		/// </summary>
		public const int ContentInfoTag = 224;

		internal ComparableValue ContentField = new ComparableValue();

		/// <summary>
		/// Context-specific constructed [0] wrapper (160 = 0xA0); its child decoder is chosen
		/// during decoding.
		/// </summary>
		internal OptionalChild AttributesField = new OptionalChild(160);

		public ContentInfoCodec()
		{
			this.ExpectedTag = 48;
		}

		/// <summary>
		/// handler is handed to the content decoders created in DecodeContent that take one.
		/// </summary>
		public ContentInfoCodec(IBlockHandler handler)
		{
			this.Handler = handler;
			this.ExpectedTag = 48;
		}

		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			this.ContentField.Encode(writer);
			bool flag = this.AttributesField.ReadIsValid();
			if (flag)
			{
				this.AttributesField.Encode(writer);
			}
			// Re-tags the writer so the collected fields are emitted as one SEQUENCE.
			writer.SetTag(this.ExpectedTag);
			codec.WriteEncoded(writer.EncodeValue());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.ContentField.Decode(data, offset);
			bool flag = !this.ContentField.IsComplete;
			int result;
			if (flag)
			{
				result = offset;
			}
			else
			{
				// Bytes used by the content-type field, header included; compared below with this
				// SEQUENCE's length to tell whether [0] content follows.
				int num = this.ContentField.HeaderSize + this.ContentField.Length;
				flag = this.IsIndefinite;
				if (flag)
				{
					// Two bytes are needed to test for an end-of-contents marker; with fewer,
					// returns and waits for more data.
					flag = offset + 1 >= data.Length;
					if (flag)
					{
						result = offset;
						return result;
					}
					// A 00 00 pair right after the content type is the end-of-contents marker, so
					// this indefinite SEQUENCE has no [0] content.
					flag = this.ReadByte(data, offset) == 0 && this.ReadByte(data, offset + 1) == 0;
					if (flag)
					{
						this.AttributesField.SetIsValid(false);
					}
				}
				else
				{
					// For a definite length, when the content type fills the whole SEQUENCE there
					// is no [0] content. Example: header 2 plus length 9 against a Length of 11.
					flag = num >= this.Length;
					if (flag)
					{
						this.AttributesField.SetIsValid(false);
					}
				}
				flag = this.AttributesField.ReadIsValid();
				if (flag)
				{
					// Each known content-type identifier selects the child decoder placed in the
					// [0] wrapper; an identifier matching none of them throws.
					flag = XmlName.AreEqual<string, string>(this.ContentField.ObjectId, "1.2.840.113549.1.7.3", 536, 623);
					if (flag)
					{
						offset = this.AttributesField.DecodeWithChild(data, offset, new CertificateBody(this.Handler));
					}
					else
					{
						flag = XmlName.AreEqual<string, string>(this.ContentField.ObjectId, "1.2.840.113549.1.7.2", 40, 95);
						if (flag)
						{
							offset = this.AttributesField.DecodeWithChild(data, offset, new SignedData(this.Handler));
						}
						else
						{
							flag = XmlName.AreEqual<string, string>(this.ContentField.ObjectId, "1.2.840.113549.1.7.1", 510, 393);
							if (flag)
							{
								offset = this.AttributesField.DecodeWithChild(data, offset, new DataContentCodec(this.Handler));
							}
							else
							{
								flag = XmlName.AreEqual<string, string>(this.ContentField.ObjectId, "1.2.840.113549.1.9.16.1.9", 532, 611);
								if (flag)
								{
									offset = this.AttributesField.DecodeWithChild(data, offset, new CompositeExtension(this.Handler));
								}
								else
								{
									flag = XmlName.AreEqual<string, string>(this.ContentField.ObjectId, "1.2.840.113549.1.7.6", 829, 842);
									if (!flag)
									{
										throw new OpmlException(ContentInfoTag, AtomFeed.ConcatValues<string, string>("Unrecognized Content-Type object identifier ", this.ContentField.ObjectId, 239, 214));
									}
									offset = this.AttributesField.DecodeWithChild(data, offset, new SubjectNameExtension());
								}
							}
						}
					}
				}
				// The end-of-contents step runs only once the content is absent or fully decoded;
				// otherwise the current offset is returned for a resumed call.
				flag = !this.AttributesField.ReadIsValid() || this.AttributesField.IsComplete;
				if (flag)
				{
					offset = this.SkipEndOfContents(data, offset);
					result = offset;
				}
				else
				{
					result = offset;
				}
			}
			return result;
		}
	}
}
