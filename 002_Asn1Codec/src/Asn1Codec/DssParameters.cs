namespace Asn1Codec
{
	/// <summary>
	/// DSS domain parameters (Dss-Parms, RFC 3279): SEQUENCE of the INTEGERs p (Prime), q
	/// (SubPrime) and g (Generator); the parameters of a DSA key's algorithm identifier.
	/// </summary>
	internal sealed class DssParameters : BerReader
	{
		internal CoderBase Prime = new CoderBase();
		internal CoderBase SubPrime = new CoderBase();
		internal CoderBase Generator = new CoderBase();

		public DssParameters()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			Prime.WriteTo(content);
			SubPrime.WriteTo(content);
			Generator.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Prime.ReadFrom(data, offset);
			if (!Prime.complete)
			{
				return offset;
			}
			offset = SubPrime.ReadFrom(data, offset);
			if (!SubPrime.complete)
			{
				return offset;
			}
			offset = Generator.ReadFrom(data, offset);
			if (!Generator.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}
}
