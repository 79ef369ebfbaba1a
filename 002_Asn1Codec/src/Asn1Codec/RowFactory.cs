using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Makes the writable rows the metadata and cache classes fill (006's twin is ReaderFactory):
	/// a new empty row, or a copy of a row that shares nothing with it. Its callers use several
	/// names for each.
	/// </summary>
	internal static class RowFactory
	{
		internal static MIRORELItem Create()
		{
			AttributeItem row = new AttributeItem(new FeedElement());
			row.SetWritable(true);
			return row;
		}

		internal static MIRORELItem i() { return Create(); }

		internal static MIRORELItem CreateItem() { return Create(); }

		internal static MIRORELItem CreateRow() { return Create(); }

		internal static MIRORELItem Copy(MIRORELItem original)
		{
			MIRORELItem row = Create();
			row.CopyFrom(original);
			return row;
		}

		internal static MIRORELItem P(MIRORELItem template) { return Copy(template); }
	}
}
