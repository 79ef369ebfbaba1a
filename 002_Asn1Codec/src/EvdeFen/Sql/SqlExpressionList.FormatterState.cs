namespace EvdeFen.Sql
{
	public partial class SqlExpressionList
	{
		/// <summary>What the mobile HTML formatter holds while it writes: the current item and the text it writes to.</summary>
		internal sealed class J
		{
			internal Asn1Codec.FeedElement I;
			internal Asn1Codec.TextBuilder R;
		}
	}
}
