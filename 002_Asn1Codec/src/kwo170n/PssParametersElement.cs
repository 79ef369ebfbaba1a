namespace kwo170n
{
	/// <summary>
	/// RSASSA-PSS parameters (1.2.840.113549.1.1.10): hash [0], mask generation [1], salt length
	/// [2] (G) and trailer field [3], each optional with the SHA-1, MGF1, 20 and 1 defaults. Written
	/// from its callers (the algorithm identifier AlgorithmIdentifierElement reads it, the signed-data check FdS takes the
	/// salt length), as the twin 005 Ciphers.OaepParameters.
	/// </summary>
	internal sealed class PssParametersElement : BerElement
	{
		internal AlgorithmIdentifierElement Hash = new AlgorithmIdentifierElement();

		internal MaskGenerationAlgorithmIdentifier MaskGeneration = new MaskGenerationAlgorithmIdentifier();

		internal IntegerElement G = new IntegerElement();

		internal IntegerElement TrailerField = new IntegerElement();

		public PssParametersElement()
		{
			Hash.x.R = "1.3.14.3.2.26";
			Hash.iha.L(false);
			G.H = 20;
			TrailerField.H = 1;
			x = 48;
		}

		protected internal override int Yc(byte[] data, int offset)
		{
			BerElement wrapper;
			if (B(data, offset) == 160)
			{
				wrapper = new BerElement();
				wrapper.T(160);
				offset = wrapper.Ye(data, offset);
				Hash.u(wrapper.t);
			}
			if (B(data, offset) == 161)
			{
				wrapper = new BerElement();
				wrapper.T(161);
				offset = wrapper.Ye(data, offset);
				MaskGeneration.u(wrapper.t);
			}
			if (B(data, offset) == 162)
			{
				wrapper = new BerElement();
				wrapper.T(162);
				offset = wrapper.Ye(data, offset);
				G.u(wrapper.t);
			}
			if (B(data, offset) == 163)
			{
				wrapper = new BerElement();
				wrapper.T(163);
				offset = wrapper.Ye(data, offset);
				TrailerField.u(wrapper.t);
			}
			P = true;
			return offset;
		}

		public override void GF(BerEncodingBuffer output)
		{
			BerEncodingBuffer content = new BerEncodingBuffer();
			BerEncodingBuffer field = new BerEncodingBuffer();
			Hash.GF(field);
			field.Hc(160);
			content.HY(field.Jt());
			field = new BerEncodingBuffer();
			MaskGeneration.GF(field);
			field.Hc(161);
			content.HY(field.Jt());
			field = new BerEncodingBuffer();
			G.GF(field);
			field.Hc(162);
			content.HY(field.Jt());
			field = new BerEncodingBuffer();
			TrailerField.GF(field);
			field.Hc(163);
			content.HY(field.Jt());
			content.Hc(x);
			output.HY(content.Jt());
		}
	}
}
