/*
 * Collects one feed's items for a concatenating operation and republishes them in the caller's
 * context. Each item counts toward MaxItems, where -1 means no limit. Within the limit, the item
 * is handled while holding SyncLock: it is tagged with the channel fields and Feed, then pushed.
 */
using MirorelCallContext = Asn1Codec.OperationContext;
using AnnotationSource = Asn1Codec.FeedElement;
namespace Ciphers {
	internal sealed partial class FeedFetchState : MelmeTro.FeedOps.AsyncState
	{
		public object SyncLock;
		public long MaxItems = -1L;
		public int ItemCount = 0;

		public override void FireItem(MelmeTro.MIRORELItem item)
		{
			ItemCount++;
			// With MaxItems 2, the third item makes ItemCount 3 and is dropped, and the count
			// keeps rising for later items.
			if (!(this.MaxItems == -1L || ItemCount <= this.MaxItems)) {
				return;
			}
            object o;
			CodecBase.EnterLock<object>(o = this.SyncLock, 'Ʉ', 587);
			try {
				// The item is copied only when a context other than the original fetched it.
				if (!(this.OriginalContext == this.ContextUsed)) {
					this.OriginalContext.GetOutputItem().CopyFrom(item);
				}
				AnnotationSource current = (AnnotationSource)((MirorelCallContext)(object)this.ContextUsed).GetUnderlyingContext().GetCurrentItem();

				object value = current.GetValue("rss:title", false);
				string title = (null == value) ? "" : value as string;

				value = current.GetValue("rss:description", false);
				string description = (null == value) ? "" : value as string;

				value = current.GetValue("rss:link", false);
				object link = (null == value) ? "" : value;

				this.OriginalContext.SetOutput("feed:title", title);
				this.OriginalContext.SetOutput("feed:description", description);
				this.OriginalContext.SetOutput("feed:link", (string)link);
				this.OriginalContext.SetOutput("feed:source", Feed);
				this.OriginalContext.PushItem();
			} finally {
				DefaultCodeBuilder.ReleaseAndSignal<object>(o, 134, 154);
			}
		}
	}
}
