namespace Asn1Codec
{
	/// <summary>
	/// Symmetric encryption class.
	/// </summary>
	internal sealed class PayloadParameter : CryptoStreamProcessor
	{
		/// <summary>
		/// Create or initialize a new instance of <see cref="T:Asn1Codec.PayloadParameter" />.
		/// </summary>
		/// <param name="sender">Sender information.</param>
		/// <param name="cert">Certificate information.</param>
		public PayloadParameter(object sender, object cert)
			: base(sender, cert, 9)
		{
		}
	}
}
