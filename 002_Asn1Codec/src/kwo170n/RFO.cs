namespace kwo170n
{
	/// <summary>
	/// A key of the kind FD and Rvg are: its two parts and its encoded bytes.
	/// </summary>
	internal interface RFO
	{
		RFM jb();

		RFC jj();

		byte[] jx();
	}
}
