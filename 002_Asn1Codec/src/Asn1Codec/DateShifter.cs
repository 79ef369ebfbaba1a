namespace Asn1Codec
{
	/// <summary>The PKCS#1 RSAPrivateKey SEQUENCE: version, then modulus, exponents, primes and coefficient as INTEGERs.</summary>
	internal sealed partial class DateShifter : BerReader
	{
		internal VersionCoder Version = new VersionCoder();
		internal CoderBase Modulus = new CoderBase();
		internal CoderBase PublicExponent = new CoderBase();
		internal CoderBase PrivateExponent = new CoderBase();
		internal CoderBase Prime1 = new CoderBase();
		internal CoderBase Prime2 = new CoderBase();
		internal CoderBase Exponent1 = new CoderBase();
		internal CoderBase Exponent2 = new CoderBase();
		internal CoderBase Coefficient = new CoderBase();

		public DateShifter()
		{
			expectedTag = 48;
		}

		private BerReader[] Fields()
		{
			return new BerReader[] { Version, Modulus, PublicExponent, PrivateExponent, Prime1, Prime2, Exponent1, Exponent2, Coefficient };
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			foreach (BerReader field in Fields()) field.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			foreach (BerReader field in Fields())
			{
				offset = field.ReadFrom(data, offset);
				if (!field.complete) return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}
}
