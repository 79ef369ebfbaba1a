namespace EvdeFen.Functions
{
	public partial class DATETIME2FROMPARTS
	{
		/// <summary>The Adler-32 checksum that ZlibFormatStream keeps over its input.</summary>
		internal struct ValueBox
		{
			internal Asn1Codec.Adler32Checksum2 Value;
		}
	}
}
