/*
 * Replays a saved feed into the current request. The URL is the prefix given to the constructor
 * joined with the URL set through Load. It must name the memory cache, whose entries come from the
 * request's scratch items, or the disk cache, whose entries come from a FeedCache opened for the
 * current user. The first saved entry is copied into the current item. Each later entry is copied
 * into the cleared pending row and run through the current function. Any other URL, or a name with
 * no saved entries, throws. GetInfo always throws.
 */
namespace Ciphers {
	using System.Web.UI;

	using MelmeTro;

	// <summary>
	// This class specifies cached calls.
	// </summary>
	internal sealed class CachedFeed : FunctionCall {

		string m_case;
		RssPushKeyword.AttributePair m_atts;
		
		public CachedFeed(string cp) {
			m_atts = new RssPushKeyword.AttributePair();
			m_case = "";
			m_atts.Key = cp;
		}

		public void SetFeedUrl(string url) {
			m_case = url;
		}
		
		public void WriteCachedFeed(FeedContext r, bool asynch) {
			m_atts.Value = m_atts.Key + m_case;
			FeedCache cache = null;
			ObjectList entries = null;
			string path = "";
			int mode = 0;

			// The memory prefix is tested before the disk prefix.
			if(CatchKeyword.CompareText(m_atts.Value, "rsbcache://local/mem/", 292, 272) != -1) {
				entries = (ObjectList)r.ScratchItems.Get(m_atts.Value);
			}
			else if(CatchKeyword.CompareText(m_atts.Value, "rsbcache://local/disk/", 850, 870) != -1) {
				// The rest of the URL after the disk prefix, unescaped, names the cache.
				path = m_atts.Value.Substring("rsbcache://local/disk/".Length);
				mode = FeedCache.ModeWrite;
				cache = new FeedCache((string)r.CurrentUser.Peek(), StringUtil.UnescapeValue(path));
				cache.CacheMode = mode;
				cache.Operation = FeedCache.ModeSync;
				cache.Write(r);
				entries = (ObjectList)cache.GetEntries();
			}
			else {
				throw new MIRORELException("mirorel:saved_feed", "The URL specified '" + m_atts.Value + "', is not a valid MelmeTro saved feed URL.");
			}

			if(entries == null) {
				throw new MIRORELException("mirorel:saved_feed", "The feed '" + m_atts.Value + "' is not one of the saved feeds.");
			}

			// An empty list leaves the current item as it was.
			if(entries.GetCount() > 0) {
				AnnotationSource current = r.GetCurrentItem();
				AnnotationSource pending = r.GetPendingRow();
				current.CopyFrom((AnnotationSource)entries.Get(0), true);
				// With three entries, entry 0 fills the current item and the function runs twice,
				// for entries 1 and 2.
				for(int i = 1; i < entries.GetCount(); i++) {
					AnnotationSource row = (AnnotationSource)entries.Get(i);
					// Clearing first keeps fields of the previous row from carrying over into this
					// one.
					pending.Remove("*");
					pending.CopyFrom(row, true);
					r.RunCurrentFunction(pending);
				}
			}
		}

		public OperationInfo GetInfo(FeedContext r) {
			throw new MIRORELException("info_not_available", "Info is not available for cached calls.");
		}

		internal static Page GetPage<T0>(T0 control, short key, short salt) where T0 : Control {
			return control.Page;
		}
		void FunctionCall.Load(string path)
		{
			SetFeedUrl(path);
		}

		void FunctionCall.Execute(FeedContext context, bool includeOutput)
		{
			WriteCachedFeed(context, includeOutput);
		}
	}
}
