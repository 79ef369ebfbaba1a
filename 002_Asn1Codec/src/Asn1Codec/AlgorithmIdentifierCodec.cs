/*
 * Reuses the coding inherited from SubjectPublicKeyCoder unchanged, and nests EncodingContext, a
 * plain holder of fields that no code in this file reads or writes.
 */
using SqlTable = EvdeFen.Sql.SqlTable;

namespace Asn1Codec
{
		internal sealed class AlgorithmIdentifierCodec : SubjectPublicKeyCoder
		{
				public AlgorithmIdentifierCodec()
				{
				}

				internal sealed class EncodingContext
				{
						internal bool IsIndefinite;
						internal TypedHashtable<SqlTable, execmodel.PushedCriteria> Criteria;
						internal TypedHashtable<string, EvdeFen.Sql.QueryParameterCollection> ParameterMap;
						internal int Depth;
						internal execmodel.PushOptimizationContext OptimizationContext;
				}
		}
}
