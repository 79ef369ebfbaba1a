namespace Asn1Codec
{
	/// <summary>
	/// Cipher engine set up with algorithm 7.
	/// </summary>
	internal sealed class IntParameter : CipherEngine
	{
		/// <summary>
		/// Create or initialize a new instance of <see cref="T:Asn1Codec.IntParameter" />.
		/// </summary>
		/// <param name="sender">Sender information.</param>
		/// <param name="cert">Certificate information.</param>
		public IntParameter(object sender, object cert)
			: base(sender, cert, 7)
		{
		}

		/// <summary>
		/// Set the variant value.
		/// </summary>
		/// <param name="value">Variant value.</param>
		public void SetKeySize(int value)
		{
			// Passes the value straight through to the base engine with no range check here.
			SetTeaVariant(value);
		}

		/// <summary>
		/// Get the variant value.
		/// </summary>
		/// <returns>Variant value.</returns>
		public int GetStreamingFlag()
		{
			int variant = GetTeaVariant();
			return variant;
		}
	}
}
