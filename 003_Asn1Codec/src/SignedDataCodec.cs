/*
 * Encodes and decodes a SEQUENCE with an optional explicit [0] version, six required fields in
 * fixed order, and optional explicit [1], [2] and [3] fields. Each required field must complete
 * before the next is read. For each optional tag, whether it is present is decided once, stored in
 * a flag and kept across resumed calls. Encoding writes the fields in the same order and omits any
 * optional part not marked valid.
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
	internal sealed class SignedDataCodec : Asn1Reader
	{
		/// <summary>
		/// Explicit [0] wrapper around the version; marked invalid when the first content byte is
		/// not 160.
		/// </summary>
		internal OptionalChild Version;

		internal TimeField Serial;

		internal PrivateKeyInfo Issuer;

		internal ExplicitTagged Signer;

		internal SequencePairCodec DigestField;

		internal ExplicitTagged InfoField;

		internal PublicKeyInfoCodec CertificateField;

		internal Asn1DeferredReader OptionalFirst;

		internal Asn1DeferredReader OptionalSecond;

		internal Asn1DeferredReader OptionalThird;

		/// <summary>
		/// Set once the byte at the [2] position has been examined, so a resumed decode does not
		/// test it again.
		/// </summary>
		private bool optionalSecondChecked;

		/// <summary>
		/// Its IsSet records that the [1] position has been examined.
		/// </summary>
		private ProxySettings.ProxyHolder optionalFirstState;

		public SignedDataCodec()
		{
			this.optionalFirstState = new ProxySettings.ProxyHolder();
			this.optionalFirstState.IsSet = false;
			this.optionalSecondChecked = false;
			// In this class, IsEndOfContents serves as the marker that the [3] position has been
			// examined.
			this.IsEndOfContents = false;
			this.Version = new OptionalChild(160);
			this.Serial = new TimeField();
			this.Issuer = new PrivateKeyInfo();
			this.Signer = new ExplicitTagged();
			this.DigestField = new SequencePairCodec();
			this.InfoField = new ExplicitTagged();
			this.CertificateField = new PublicKeyInfoCodec();
			this.OptionalFirst = new Asn1DeferredReader();
			this.OptionalSecond = new Asn1DeferredReader();
			this.OptionalThird = new Asn1DeferredReader();
			this.ExpectedTag = 48;
			// 161, 162 and 163 are context-specific constructed tags [1], [2] and [3]; each field
			// starts invalid until a matching byte is seen.
			this.OptionalFirst.SetTag(161);
			this.OptionalSecond.SetTag(162);
			this.OptionalThird.SetTag(163);
			this.OptionalFirst.SetIsValid(false);
			this.OptionalSecond.SetIsValid(false);
			this.OptionalThird.SetIsValid(false);
			this.Version.Child = new EmptyField();
		}

		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			// The version is written only when valid; the six required fields follow
			// unconditionally.
			bool flag = this.Version.IsValid;
			if (flag)
			{
				this.Version.Encode(writer);
			}
			this.Serial.Encode(writer);
			this.Issuer.Encode(writer);
			this.Signer.Encode(writer);
			this.DigestField.Encode(writer);
			this.InfoField.Encode(writer);
			this.CertificateField.Encode(writer);
			// The SEQUENCE tag is set before the optional fields, which are still appended as
			// content.
			writer.SetTag(this.ExpectedTag);
			flag = this.OptionalFirst.ReadIsValid();
			if (flag)
			{
				// The tag is set again before encoding in case it was changed after construction.
				this.OptionalFirst.SetTag(161);
				this.OptionalFirst.Encode(writer);
			}
			flag = this.OptionalSecond.ReadIsValid();
			if (flag)
			{
				this.OptionalSecond.SetTag(162);
				this.OptionalSecond.Encode(writer);
			}
			flag = this.OptionalThird.ReadIsValid();
			if (flag)
			{
				this.OptionalThird.SetTag(163);
				this.OptionalThird.Encode(writer);
			}
			codec.WriteEncoded(writer.EncodeValue());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// With no byte left to peek at, returns at once and waits for more data.
			bool flag = offset >= data.Length;
			int result;
			if (flag)
			{
				result = offset;
			}
			else
			{
				// Version presence is decided by peeking at the next byte: 160 means [0] follows.
				flag = this.ReadByte(data, offset) == 160;
				if (flag)
				{
					offset = this.Version.Decode(data, offset);
				}
				else
				{
					this.Version.SetIsValid(false);
				}
				offset = this.Serial.Decode(data, offset);
				flag = !this.Serial.IsComplete;
				if (flag)
				{
					result = offset;
				}
				else
				{
					offset = this.Issuer.Decode(data, offset);
					flag = !this.Issuer.IsComplete;
					if (flag)
					{
						result = offset;
					}
					else
					{
						offset = this.Signer.Decode(data, offset);
						flag = !this.Signer.IsComplete;
						if (flag)
						{
							result = offset;
						}
						else
						{
							offset = this.DigestField.Decode(data, offset);
							flag = !this.DigestField.IsComplete;
							if (flag)
							{
								result = offset;
							}
							else
							{
								offset = this.InfoField.Decode(data, offset);
								flag = !this.InfoField.IsComplete;
								if (flag)
								{
									result = offset;
								}
								else
								{
									offset = this.CertificateField.Decode(data, offset);
									flag = !this.CertificateField.IsComplete;
									if (flag)
									{
										result = offset;
									}
									else
									{
										flag = !this.optionalFirstState.IsSet;
										if (flag)
										{
											// A byte is needed to decide whether [1] is present.
											// If the buffer ends here, the method returns without
											// recording a decision, so the next call tests again.
											flag = offset >= data.Length;
											if (flag)
											{
												result = offset;
												return result;
											}
											// Records the decision; the field is then decoded only
											// if the peeked byte was 161.
											this.CheckOptionalFirst(data, offset);
										}
										flag = this.OptionalFirst.ReadIsValid();
										if (flag)
										{
											offset = this.OptionalFirst.Decode(data, offset);
										}
										flag = !this.optionalSecondChecked;
										if (flag)
										{
											flag = offset >= data.Length;
											if (flag)
											{
												result = offset;
												return result;
											}
											this.CheckOptionalSecond(data, offset);
										}
										flag = this.OptionalSecond.ReadIsValid();
										if (flag)
										{
											offset = this.OptionalSecond.Decode(data, offset);
										}
										flag = !this.IsEndOfContents;
										if (flag)
										{
											flag = offset >= data.Length;
											if (flag)
											{
												result = offset;
												return result;
											}
											this.CheckOptionalThird(data, offset);
										}
										flag = this.OptionalThird.ReadIsValid();
										if (flag)
										{
											offset = this.OptionalThird.Decode(data, offset);
										}
										// Reached once each optional position has been decided and
										// decoded where present.
										offset = this.SkipEndOfContents(data, offset);
										result = offset;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Marks [1] valid when the byte at offset is 161, and either way records that the position
		/// has been checked.
		/// </summary>
		private void CheckOptionalFirst(byte[] data, int offset)
		{
			bool flag = this.ReadByte(data, offset) == 161;
			if (flag)
			{
				this.OptionalFirst.SetIsValid(true);
			}
			this.optionalFirstState.IsSet = true;
		}

		private void CheckOptionalSecond(byte[] data, int offset)
		{
			bool flag = this.ReadByte(data, offset) == 162;
			if (flag)
			{
				this.OptionalSecond.SetIsValid(true);
			}
			this.optionalSecondChecked = true;
		}

		/// <summary>
		/// Works like the other checks for tag 163, but stores the checked state in
		/// IsEndOfContents.
		/// </summary>
		private void CheckOptionalThird(byte[] data, int offset)
		{
			bool flag = this.ReadByte(data, offset) == 163;
			if (flag)
			{
				this.OptionalThird.SetIsValid(true);
			}
			this.IsEndOfContents = true;
		}

		/// <summary>
		/// Creates an instance only when key2 XOR key1 equals 122; otherwise returns null.
		/// </summary>
		internal static object CreateInstanceOf<T>(T type, short key1, char key2) where T : Type
		{
			object result = null;
			bool flag = ((key2 ^ key1) - 122) == 0;
			if (flag)
			{
				result = Activator.CreateInstance(type);
			}
			return result;
		}
	}
}
