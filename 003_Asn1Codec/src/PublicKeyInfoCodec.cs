/*
 * Decodes a SEQUENCE of an algorithm identifier and a BIT STRING key, then parses the key bytes
 * with a decoder chosen by the algorithm object identifier and keeps that decoder in KeyCodec.
 * Decoding returns early with the offset reached while a field is incomplete. Encoding writes back
 * only the two stored fields, not KeyCodec.
 */
using System;
using System.IO.Compression;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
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
	internal sealed class PublicKeyInfoCodec : Asn1Reader
	{
		/// <summary>
		/// Error code used when the key format is not recognized.
		/// </summary>
		public const int KeyFormatTag = 225;

		internal PrivateKeyInfo AlgorithmHeader = new PrivateKeyInfo();

		internal Asn1IPAddressReader PublicKeyField = new Asn1IPAddressReader();

		/// <summary>
		/// Stays null until a complete key field has been decoded and its identifier matched.
		/// </summary>
		internal Asn1Reader KeyCodec = null;

		public PublicKeyInfoCodec()
		{
			this.ExpectedTag = 48;
		}

		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			this.AlgorithmHeader.Encode(writer);
			this.PublicKeyField.Encode(writer);
			writer.SetTag(this.ExpectedTag);
			codec.WriteEncoded(writer.EncodeValue());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.AlgorithmHeader.Decode(data, offset);
			bool headerComplete = this.AlgorithmHeader.IsComplete;
			int result;
			if (headerComplete)
			{
				offset = this.PublicKeyField.Decode(data, offset);
				bool keyComplete = this.PublicKeyField.IsComplete;
				if (keyComplete)
				{
					byte[] keyBits = this.PublicKeyField.Data;
					// The first BIT STRING content byte counts the unused bits; only 0 is
					// accepted, so the key is whole octets.
					bool flag = keyBits[0] != 0;
					if (flag)
					{
						throw new OpmlException(KeyFormatTag, "Unrecognized public key format.");
					}
					// Drops the unused-bits byte, so a 71-byte field becomes a 70-byte key buffer.
					byte[] array = new byte[keyBits.Length - 1];
					ArrayCopier.Copy(keyBits, 1, array, 0, array.Length);
					// For the first two identifiers, the stripped bytes are parsed as a structure
					// starting at offset 0. The third keeps the raw bytes in a reader, and any
					// other identifier throws.
					flag = XmlName.AreEqual<string, string>(this.AlgorithmHeader.Algorithm.ObjectId, "1.2.840.113549.1.1.1", 802, 853);
					if (flag)
					{
						this.KeyCodec = new DigestPairCodec();
						this.KeyCodec.Decode(array, 0);
					}
					else
					{
						flag = XmlName.AreEqual<string, string>(this.AlgorithmHeader.Algorithm.ObjectId, "1.2.840.10040.4.1", 15, 120);
						if (flag)
						{
							this.KeyCodec = new Asn1StatusWriter();
							this.KeyCodec.Decode(array, 0);
						}
						else
						{
							flag = XmlName.AreEqual<string, string>(this.AlgorithmHeader.Algorithm.ObjectId, "1.2.840.10045.2.1", 621, 538);
							if (!flag)
							{
								throw new OpmlException(KeyFormatTag, "Unrecognized public key format.");
							}
							this.KeyCodec = new Asn1IPAddressReader(array);
						}
					}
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
			return result;
		}

		/// <summary>
		/// Returns the pinned address only when key2 XOR key1 equals 26; otherwise returns
		/// IntPtr.Zero.
		/// </summary>
		internal static IntPtr PinnedAddress(ref GCHandle handle, char key1, int key2)
		{
			IntPtr result = default(IntPtr);
			bool flag = ((key2 ^ key1) - 26) == 0;
			if (flag)
			{
				result = handle.AddrOfPinnedObject();
			}
			return result;
		}

		/// <summary>
		/// Plain field holder with no behavior.
		/// </summary>
		internal sealed class ProcessingContext
		{
			internal SignatureBuilder Owner;

			internal ByteBuffer2 Detail;

			internal int Index;

			internal EntryList Marker;
		}
	}
}
