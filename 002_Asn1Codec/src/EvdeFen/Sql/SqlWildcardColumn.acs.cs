namespace EvdeFen.Sql
{
	public partial class SqlWildcardColumn
	{
		/// <summary>The state of Asn1Codec.Poly1305Stream: its MAC engine, key, tag, expected-tag mode and input length.</summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct acs
		{
			internal Asn1Codec.BlockMacComputer G;
			internal Asn1Codec.ByteBuffer3 n;
			internal Asn1Codec.ByteBuffer4 A;
			internal bool y;
			internal bool u;
			internal long j;
		}
	}
}
