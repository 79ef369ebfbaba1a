namespace Asn1Codec
{
	internal static partial class ConfigReader2
	{
		/// <summary>DelimitedStream's read cursor: r the read position in its buffer, k the source, I the boundary searched for.</summary>
		internal struct ReadCursor
		{
			internal int r;
			internal StreamAdapter k;
			internal byte[] I;
		}
	}
}
