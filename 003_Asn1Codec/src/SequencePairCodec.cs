/*
 * Encodes and decodes a SEQUENCE of two UTC time fields, reading the second only after the first
 * is complete. A nested class only groups handshake fields.
 */
using System;
using System.Runtime.CompilerServices;
using nsoftware.Sys;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class SequencePairCodec : Asn1Reader
	{
		internal Asn1UtcTimeReader FirstField = new Asn1UtcTimeReader();

		internal Asn1UtcTimeReader SecondField = new Asn1UtcTimeReader();

		public SequencePairCodec()
		{
			this.ExpectedTag = 48;
		}

		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			this.FirstField.Encode(writer);
			this.SecondField.Encode(writer);
			writer.SetTag(this.ExpectedTag);
			codec.WriteEncoded(writer.EncodeValue());
		}

		/// <summary>
		/// Returns the offset reached while either field is incomplete so a later call can resume;
		/// the end-of-contents step runs only after both fields complete.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.FirstField.Decode(data, offset);
			bool flag = !this.FirstField.IsComplete;
			int result;
			if (flag)
			{
				result = offset;
			}
			else
			{
				offset = this.SecondField.Decode(data, offset);
				flag = !this.SecondField.IsComplete;
				if (flag)
				{
					result = offset;
				}
				else
				{
					offset = this.SkipEndOfContents(data, offset);
					result = offset;
				}
			}
			return result;
		}

		/// <summary>
		/// Plain field holder with no behavior.
		/// </summary>
		internal sealed class HandshakeState
		{
			internal SecHandle Context;

			internal bool IsComplete;

			internal int Flags;

			internal bool HasCredentials;

			internal bool IsFinal;

			internal int Length;

			internal string Target;
		}
	}
}
