namespace MelmeTro
{
  /// <summary>A feed formatter: the text a whole feed is written as (@format=name), its start, each item and its end.</summary>
  public interface MIRORELFeedFormatter
  {
    string Info();
    string FeedStart(MIRORELItem item, string[] parameters);
    string FormatItem(MIRORELItem item);
    string FeedEnd();
  }
}
