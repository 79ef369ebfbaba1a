namespace kwo170n
{
	/// <summary>
	/// A key of the kind FD and Rvg are: its two parts and its encoded bytes.
	/// </summary>
	internal interface IEcPublicKey
	{
		Asn1Codec.EcPoint jb();

		Asn1Codec.EcDomainParameters jj();

		byte[] jx();
	}
}
