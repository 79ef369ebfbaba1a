/*
 * Replays a feed saved earlier, in memory or on disk, into the current request. LoadSavedFeed
 * joins baseUrl and suffix, so SetSuffix has to be called before it to take effect, and it picks
 * the source from the cache prefix found in the joined URL. The first saved item is copied into
 * the current input as feed-level data. Each later item is copied into the meta item and passed to
 * the current handler.
 */
using System;

namespace SqlFunctions
{
    internal sealed class SavedFeedCall : FeedCallBase
    {
        private string url;
        private string suffix = "";
        private string baseUrl = "";

        public SavedFeedCall(string feedUrl)
        {
            baseUrl = feedUrl;
        }

        public void SetSuffix(string value)
        {
            suffix = value;
        }

        public void LoadSavedFeed(RequestContext context, bool flag)
        {
            this.url = baseUrl + suffix;
            ObjectList items = null;
            // Memory-cached feeds are stored in context.globals under the full joined URL.
            if (this.url.IndexOf("rsbcache://local/mem/") != -1)
            {
                items = (ObjectList)context.globals.Get(this.url);
            }
            else if (this.url.IndexOf("rsbcache://local/disk/") != -1)
            {
                // For disk caches, the text after the prefix becomes the encoded cache name,
                // scoped by the top of context.scopeNames.
                string name = StringUtil.Substring(this.url, "rsbcache://local/disk/".Length);
                FeedCacheSource source = new FeedCacheSource((string)context.scopeNames.Peek(), StringHelpers2.EncodeComponent(name));
                source.CacheMode = FeedCacheSource.ModeCache;
                source.UpdateMode = FeedCacheSource.ModeUpdate;
                source.Process(context);
                items = source.GetItems();
            }
            else
            {
                throw new NamedException("mirorel:saved_feed", "The URL specified '" + this.url + "', is not a valid MelmeTro saved feed URL.");
            }
            // A null result means nothing is saved under that URL; an empty list is allowed and
            // produces no output.
            if (items == null)
            {
                throw new NamedException("mirorel:saved_feed", "The feed '" + this.url + "' is not one of the saved feeds.");
            }
            if (items.GetCount() > 0)
            {
                AttributeItem input = context.PeekInput();
                AttributeItem meta = context.PeekMeta();
                input.CopyFrom((AttributeItem)items.PeekAt(0), true);
                for (int i = 1; i < items.GetCount(); i++)
                {
                    AttributeItem entry = (AttributeItem)items.PeekAt(i);
                    // meta is cleared of all attributes before each copy, so nothing carries over
                    // from the previous entry.
                    meta.ClearAttr("*");
                    meta.CopyFrom(entry, true);
                    context.ProcessWithCurrentHandler(meta);
                }
            }
        }

        /// <summary>
        /// Cached calls carry no operation info, so this always throws.
        /// </summary>
        public ServiceOperation GetInfo(RequestContext context)
        {
            throw new NamedException("info_not_available", "Info is not available for cached calls.");
        }
    }
}
