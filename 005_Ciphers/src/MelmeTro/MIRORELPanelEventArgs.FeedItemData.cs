namespace MelmeTro
{
	public partial class MIRORELPanelEventArgs
	{
		/// <summary>The fields of Asn1Codec.CalendarEvent: its event type (Count), enabled flag and text fields.</summary>
		internal sealed class FeedItemData
		{
			internal string Name, Url, Text, Author, Description, Date, Category;
			internal int Count;
			internal bool Enabled;
		}
	}
}
