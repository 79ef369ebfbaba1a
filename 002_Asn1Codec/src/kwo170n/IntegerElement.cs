namespace kwo170n
{
	/// <summary>
	/// INTEGER element (tag 2) holding an int value H, of at most four content bytes. Written from
	/// its callers (the RC2 parameters Rc2ParametersElement, MacDataElement, PbeParametersElement, the certificate version), as the twin
	/// 006 SqlFunctions.Asn1Integer does it on its own element base.
	/// </summary>
	internal class IntegerElement : BerElement
	{
		internal int H;

		public IntegerElement()
		{
			x = 2;
		}

		public override void GF(BerEncodingBuffer output)
		{
			output.WriteUnsignedValue(H, x);
		}

		/// <summary>
		/// The value is sign-extended from the high bit of the first byte, so a single byte 0xFF
		/// decodes as -1.
		/// </summary>
		protected internal override void jM()
		{
			if (m > 4)
			{
				throw new CodedException(446, "Error decoding.");
			}
			H = ((t[0] & 0x80) != 0) ? -1 : 0;
			for (int index = 0; index < m; index++)
			{
				H = (H << 8) | (t[index] & 0xFF);
			}
		}
	}
}
