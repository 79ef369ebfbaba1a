namespace Asn1Codec
{
	/// <summary>
	/// Symmetric encryption class.
	/// </summary>
	internal sealed class SymmetricParameter : CipherEngine
	{
		/// <summary>
		/// Create or initialize a new instance of <see cref="T:Asn1Codec.SymmetricParameter" />.
		/// </summary>
		/// <param name="sender">Sender information.</param>
		/// <param name="cert">Certificate information.</param>
		public SymmetricParameter(object sender, object cert)
			: base(sender, cert, 8)
		{
			// Every instance starts with a key size of 192, which callers can change afterwards.
			SetKeySize(192);
		}
	}
}
