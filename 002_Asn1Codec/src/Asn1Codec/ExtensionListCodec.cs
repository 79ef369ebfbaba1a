/*
 * Codes a SEQUENCE (tag 48) of Header, an optional Flags element with tag number 1, and Body.
 * Flags' IsEmptyAllowed flag marks it present: ReadFlagsTag sets it from one peeked byte, and
 * WriteTo writes Flags only when it is set. flagsState.IsEnabled records that the peek has
 * happened, so it runs once per instance.
 */
using System;
using static execmodel.Debug;

namespace Asn1Codec
{
	internal sealed class ExtensionListCodec : BerReader
	{
		internal AsnSequenceBase Header;
		internal BerReader Flags;
		internal AsnPrimitive Body;
		private AssertState flagsState;
		public ExtensionListCodec()
		{
			flagsState = new AssertState();
			this.Header = new AsnSequenceBase();
			Flags = new BerReader();
			Body = new AsnPrimitive();
			bool read = false;
			flagsState.IsEnabled = read;
			expectedTag = 48;
			Flags.SetTagNumber(1);
		}

		public override void WriteTo(BerCodec writer)
		{
			var content = new BerCodec();
			this.Header.WriteTo(content);
			if (Flags.IsEmptyAllowed() == true)
			{
				Flags.WriteTo(content);
			}
			Body.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = this.Header.ReadFrom(data, offset);
			if (this.Header.complete == false)
			{
				return offset;
			}
			if (flagsState.IsEnabled == false)
			{
				// At the end of data the peek flag stays false, so a later call peeks again.
				if (offset >= data.Length)
				{
					return offset;
				}
				ReadFlagsTag(data, offset);
			}
			if (Flags.IsEmptyAllowed() == true)
			{
				offset = Flags.ReadFrom(data, offset);
			}
			offset = Body.ReadFrom(data, offset);
			if (Body.complete == false)
			{
				return offset;
			}
			offset = ReadEndOfContents(data, offset);
			return offset;
		}

		private void ReadFlagsTag(byte[] data, int offset)
		{
			// Compares the whole byte, so only a byte equal to 1 marks Flags present; the offset
			// does not move.
			if (this.ReadByte(data, offset) == 1)
			{
				Flags.SetEmptyAllowed(true);
			}
			else
			{
				Flags.SetEmptyAllowed(false);
			}
			ExtensionListCodec codec = this;
			bool read = true;
			codec.flagsState.IsEnabled = read;
		}

		internal static void ApplyDecompression<T0>(T0 request, System.Net.DecompressionMethods methods, short key1, char key2) where T0 : System.Net.HttpWebRequest
		{
			request.AutomaticDecompression = methods;
		}
	}
}
