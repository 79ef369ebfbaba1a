using EvdeFen.Sql;

namespace Asn1Codec
{
	public sealed partial class SqlQueryRewriter
	{
		internal sealed class QueryState {
			internal bool HasOrder;
			internal bool HasGroup;
			internal bool IsOuter;
			internal bool IsCached;
			internal bool IsCompressed;
			internal bool IsReadOnly;
			internal bool IsValid;
			internal int Depth;
			internal int Offset;
			internal int Length;
			internal int Capacity;
			internal int Count;
			internal int Position;
			internal int Limit;
			internal string Label;
			internal string Title;
			internal string Alias;
			internal byte[] Payload;
			internal object Tag;
			internal SecurityContextHandle2 Rule;
			internal ApplicationSinkBase Formatter;

			internal QueryState() {
			}
		}
	}
}
