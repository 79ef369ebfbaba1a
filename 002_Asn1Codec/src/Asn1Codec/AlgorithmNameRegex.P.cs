using System.Data;

namespace Asn1Codec
{
	internal sealed partial class AlgorithmNameRegex
	{
		/// <summary>What ColumnMapper.ColumnInfo2 keeps of a column: name, type code, size, display name and DbType.</summary>
		internal sealed class P
		{
			internal string y;
			internal int f;
			internal int J;
			internal string D;
			internal DbType W;
		}
	}
}
