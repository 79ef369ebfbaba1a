namespace Asn1Codec
{
	internal sealed partial class SysTablesQuery
	{
		/// <summary>The values a string stack keeps beside its strings, one for each entry.</summary>
		internal sealed class IndexHolder
		{
			internal int[] Indexes;
		}
	}
}
