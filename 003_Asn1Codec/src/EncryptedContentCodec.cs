/*
 * Encodes and decodes a SEQUENCE of three parts in fixed order, reading each part only after the
 * one before it is complete. When a part is incomplete, the offset reached is returned so decoding
 * can resume with more data. A static helper reads a symmetric algorithm's padding behind a key
 * check, and a nested class only groups fields for a cipher run.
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
	internal sealed class EncryptedContentCodec : Asn1Reader
	{
		internal ContentBodyEncoder Header = new ContentBodyEncoder();

		internal PrivateKeyInfo Body = new PrivateKeyInfo();

		internal Asn1IPAddressReader Footer = new Asn1IPAddressReader();

		public EncryptedContentCodec()
		{
			this.ExpectedTag = 48;
		}

		/// <summary>
		/// Parts are written in the order they are decoded, then wrapped as one SEQUENCE.
		/// </summary>
		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			this.Header.Encode(writer);
			this.Body.Encode(writer);
			this.Footer.Encode(writer);
			writer.SetTag(this.ExpectedTag);
			codec.WriteEncoded(writer.EncodeValue());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.Header.Decode(data, offset);
			bool headerComplete = this.Header.IsComplete;
			int result;
			if (headerComplete)
			{
				offset = this.Body.Decode(data, offset);
				bool bodyComplete = this.Body.IsComplete;
				if (bodyComplete)
				{
					offset = this.Footer.Decode(data, offset);
					bool footerComplete = this.Footer.IsComplete;
					if (footerComplete)
					{
						// Reached only after all three parts have completed.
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
		/// Returns algorithm.Padding only when key2 XOR key1 equals 46; otherwise returns
		/// default(PaddingMode), the value 0.
		/// </summary>
		internal static PaddingMode GetPadding<T>(T algorithm, char key1, char key2) where T : SymmetricAlgorithm
		{
			PaddingMode result = default(PaddingMode);
			bool flag = ((key2 ^ key1) - 46) == 0;
			if (flag)
			{
				result = algorithm.Padding;
			}
			return result;
		}

		/// <summary>
		/// Plain field holder with no behavior of its own.
		/// </summary>
		internal sealed class CipherContext
		{
			internal int Offset;

			internal EcCurve3 Transform;

			internal int BlockSize;

			internal int FeedbackSize;

			internal PaddingMode PaddingMode;

			internal bool IsFinalBlock;

			internal HmacAlgorithmBase KeyMaterial;

			internal byte[] InitVector;

			internal byte[] Buffer;

			internal bool Done;
		}
	}
}
