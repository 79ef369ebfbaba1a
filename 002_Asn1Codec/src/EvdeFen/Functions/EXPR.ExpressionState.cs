namespace EvdeFen.Functions
{
	public partial class EXPR
	{
		/// <summary>
		/// What Asn1Codec.SignedMimeStream keeps of its output: the current chunk and its length, the
		/// boundary line, the binary and signed-attributes flags, the two certificates and whether
		/// the digest is wrapped in DigestInfo.
		/// </summary>
		internal struct ExpressionState
		{
			internal byte[] Buffer;
			internal int Index;
			internal string Token;
			internal bool IsNull;
			internal bool IsBoolean;
			internal Asn1Codec.CertificateHolder LeftOperand;
			internal Asn1Codec.CertificateHolder RightOperand;
			internal bool HasOperator;
		}
	}
}
