/*
 * For each feed item, counts the call and stops once MaxCalls is passed. Under a lock, it forwards
 * the item when Output and Input are distinct objects. It then copies the input feed header's
 * title, description and link onto Output as feed: attributes, with each set to empty when
 * missing, adds Source, and pushes Output.
 */
namespace APIServer
{
    // Writes the title, description and link of the input feed to the output
    internal sealed class FeedInfoOp : FeedOp
    {
        public object SyncRoot;
        public long MaxCalls = -1L;
        public int Calls = 0;

        public FeedInfoOp()
        {
        }

        public override void Execute(FeedItem item)
        {
            Calls++;

            // -1 means unlimited; with MaxCalls 2 the third call returns early, though Calls still
            // grows.
            if (MaxCalls != -1L && Calls > MaxCalls)
                return;

            lock (SyncRoot)
            {
                if ((object)Output != (object)Input)
                    Output.GetWriter().Write(item);

                FeedHeader header = (FeedHeader)((FeedSource)(object)Input).GetFeed().GetHeader();

                string title = header.GetAttribute("rss:title", false) == null ? "" : header.GetAttribute("rss:title", false);
                string description = header.GetAttribute("rss:description", false) == null ? "" : header.GetAttribute("rss:description", false);
                string link = header.GetAttribute("rss:link", false) == null ? "" : header.GetAttribute("rss:link", false);

                Output.SetAttribute("feed:title", title);
                Output.SetAttribute("feed:description", description);
                Output.SetAttribute("feed:link", link);
                Output.SetAttribute("feed:source", Source);
                Output.Push();
            }
        }
    }
}
