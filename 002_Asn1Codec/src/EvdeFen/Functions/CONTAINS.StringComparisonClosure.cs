using Asn1Codec;

namespace EvdeFen.Functions
{
	public partial class CONTAINS
	{
		/// <summary>
		/// Holds the variable table of a statement (Asn1Codec.BaseDataStatement.SetVariable/GetVariable).
		/// </summary>
		internal sealed class StringComparisonClosure
		{
			internal TypedHashtable<string, object> Comparer;
		}
	}
}
