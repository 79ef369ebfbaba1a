using EvdeFen.Sql;

namespace Asn1Codec
{
	internal sealed partial class MimePartWriter
	{
		internal sealed class ParseContext
		{
			internal bool Done;

			internal CacheExpiryTimer Reader;

			internal ParseContext()
			{
			}
		}

		internal sealed class WriteContext
		{
			internal int Offset;

			internal bool isNested;

			internal TypedHashtable<string, TypedList<string>> Headers;

			internal bool isRoot;

			internal string label;

			internal QueryConnection parser;

			internal bool isDirty;

			internal CachedRowCommands emitter;

			internal CacheConfig writer;

			internal SqlStatement statement;

			internal ApiServerConnectionBase mapper;

			internal WriteContext()
			{
			}
		}
	}
}
