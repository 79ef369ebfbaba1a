/*
 * Implements two feed operations. Get fetches one feed through a FeedCache that writes to the
 * mapped cache file. It copies the first cache entry onto the meta item as the feed header, pushes
 * every later entry as a row, then raises any error recorded on that header. Join fetches a master
 * and a detail feed, optionally in parallel, and builds JoinCondition objects from numbered
 * inputs. It pairs items in a nested loop, adds unmatched items for outer joins and pushes the
 * merged items. Get restores proxy settings in a finally block whether or not the fetch fails.
 */
using System;
using System.Security.Authentication;
using System.Security.Cryptography;
using MelmeTro;
using System.IO.Compression;
using System.Globalization;
using Ciphers;

namespace MelmeTro.FeedOps
{
	public class Get : MIRORELOperation
	{
		/// <summary>
		/// Returns a fixed metadata string listing the accepted inputs and their allowed values,
		/// most of which Exec reads under the same names.
		/// </summary>
		public string Info()
		{
			string info = "<mirorel:info desc='Gets a feed.'>" +
			"<ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>" +
			"<input name=user desc='The user requesting authentication.'/>" +
			"<input name=password desc='The password to use for authentication.'/>" +
			"<input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>" +
			"<input name=authtoken desc='The authentication token to use for authentication.'/>" +
			"<input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>" +
			"<input name=proxy_user desc='The proxy user requesting authentication.'/>" +
			"<input name=proxy_password desc='The proxy password to use for authentication.'/>" +
			"<input name=proxy_server desc='The proxy server to use.'/>" +
			"<input name=proxy_port desc='The proxy port to use.'/>" +
			"<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>" +
			"<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>" +
			"<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>" +
			"<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>" +
			"<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>" +
			"<input name=feed desc='The url of the feed to fetch. This may also be the name of an operation.' required=true/>" +
			"<input name=cachefile desc='The cache to be used for this feed, if specified the feed is fetched and cached.'/>" +
			"<input name=uselink desc='If new items are requested and GUID is not available link will be used to determine if the item is available in the cached feed.' default='true'/>" +
			"<input name=push desc='The desired output, options being all and new. The options new is applicable only if a cachefile is also specified.' default='all' values='all,new'/>" +
			"<output name='*:*' desc='Attributes from the feeds specified.'/>" +
			"</mirorel:info>";
			return info;
		}

		public void Exec(MIRORELContext ctx)
		{
			FeedContext context = ((MirorelCallContext)ctx).GetUnderlyingContext();
			if (StringUtil.ReturnFalse())
			{
				StringUtil.ValidateGaeSupport(ctx, new string[] { "cachefile" });
			}
			
			// Declared outside the try so the finally block can pass it on. It is still null if
			// anything before ProcessProxyParamInput throws, including parsing timeout.
			HttpProxySettings settings = null;

			try
			{
				string walkerPath = ctx.GetMetaItem().GetAttr("_path");
				int timeout = int.Parse(ctx.GetInput("timeout"), CultureInfo.InvariantCulture);
				string cacheFile = ctx.GetInput("cachefile");
				// CheckLocalAccess takes an array, so the single feed url is kept in a one-element
				// array alongside the plain string.
				string[] feeds = new String[1];
				string feed = feeds[0] = ctx.GetInput("feed");
				string push = ctx.GetInput("push");
					
				// determine the auth-scheme and identity to use for the request
				FeedOp.ProcessFeedAuthParamInput(ctx);
				settings = FeedOp.ProcessProxyParamInput(ctx);

				// check local access settings
				if (String.Equals("true", ctx.GetInput("nolocal"), StringComparison.OrdinalIgnoreCase))
				{
					FeedOp.CheckLocalAccess(feeds);
				}

				// push=new needs a cache to tell new items from cached ones, so it fails before
				// the FeedCache is created when cachefile is absent.
				if(String.Equals("new", push, StringComparison.OrdinalIgnoreCase) && cacheFile == null)
				{
					throw new MIRORELException("feed:get", "Please specify a cache-file. A feed has to be cached to get 'new' items.");
				}
					
				bool useLink = Boolean.Parse(ctx.GetInput("uselink"));

				// create the feed cache
				FeedCache reader = new FeedCache(walkerPath, feed);
				reader.CacheFileName = ctx.MapPath(cacheFile);
				reader.CacheMode = FeedCache.ModeWrite;

				// push=all selects ModeAppend and push=new selects ModeRebuild. Any other value
				// leaves Operation unassigned here.
				if (String.Equals("all", push, StringComparison.OrdinalIgnoreCase))
				{
					reader.Operation = FeedCache.ModeAppend;
				}
				else if (String.Equals("new", push, StringComparison.OrdinalIgnoreCase))
				{
					reader.Operation = FeedCache.ModeRebuild;
				}

				reader.Write(context);

				// Entry 0 is copied onto the meta item as the feed header, while entries from
				// index 1 on become rows. With a header and three items, EntryCount is 4 and three
				// rows are run.
				AnnotationSource headerInfo = ((ItemAccessor)ctx.GetMetaItem()).GetSource();
				headerInfo.SetAttr("*");
				AnnotationSource feedInfo = reader.GetEntry(0);
				headerInfo.CopyFrom(feedInfo, false);
				for (int i = 1; i < reader.EntryCount(); i++)
				{
					AnnotationSource info = context.GetPendingRow();
					info.CopyFrom(reader.GetEntry(i), false);
					context.RunCurrentFunction(info);
				}

				// The error attributes are read from the header only after every row has been
				// pushed, so rows can reach the caller before the exception. A missing code or
				// message is filled with a generic one, so either attribute alone is enough to
				// throw.
				string errorCode   = feedInfo.GetAttr("mirorel:ecode");
				string errorString = feedInfo.GetAttr("mirorel:emessage");
				if ((errorCode != null) || (errorString != null) )
				{
					errorCode = errorCode == null ? "feed:get" : errorCode;
					errorString = errorString == null ? "Error in retrieving feed " + feed : errorString;					
					throw new MIRORELException(errorCode, errorString);
				}

			}
			finally
			{
				// finally restore the proxy settings
				FeedOp.RestoreProxySettings(ctx, settings);
			}
		}
	}
	
	public class Join : FeedOp, MIRORELOperation
	{
		/// <summary>
		/// Input descriptors for per-feed credentials, using the same master: and detail: prefixes
		/// that the two FeedFetchState2 readers are created with.
		/// </summary>
		private const string HTTP_INFOS =
		   "<input name='master:user' desc='The user requesting authentication to use for get the master feed.'/>" +
		   "<input name='master:password' desc='The password to use for authentication.'/>" +
		   "<input name='master:auth' desc='The authentication scheme to use.' values='basic,digest'/>" +
		   "<input name='master:http_headers' desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>" +
		   "<input name='detail:user' desc='The user requesting authentication to use for get the detail feed.'/>" +
		   "<input name='detail:password' desc='The password to use for authentication.'/>" +
		   "<input name='detail:auth' desc='The authentication scheme to use.' values='basic,digest'/>" +
		   "<input name='detail:http_headers' desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>";

		private const string CROSS_JOIN = "cross join";
		private const string INNER_JOIN = "inner join";
		private const string LEFT_OUTER_JOIN = "left outer join";
		private const string RIGHT_OUTER_JOIN = "right outer join";
		private const string FULL_OUTER_JOIN = "full outer join";

		/// <summary>
		/// Filled by GetJoinConditions during Exec and read through ProcessJoin and IsJoin.
		/// </summary>
		private ObjectList joinConditions = new ObjectList();
		private string joinType = CROSS_JOIN;

		public string Info()
		{
			string info = "<mirorel:info desc='Joins the items of the feeds.'>" +
			  "<ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>" +
			  HTTP_INFOS +
			  "<input name=proxy_user desc='The proxy user requesting authentication.'/>" +
			  "<input name=proxy_password desc='The proxy password to use for authentication.'/>" +
			  "<input name=proxy_server desc='The proxy server to use.'/>" +
			  "<input name=proxy_port desc='The proxy port to use.'/>" +
			  "<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>" +
			  "<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>" +
			  "<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>" +
			  "<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>" +
			  "<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>" +
			  "<input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/>" +
			  "<input name='master' desc='The url of the master feed to use for join.' required='true'/>" +
			  "<input name='detail' desc='The url of the detail feed to use for join.' required='true'/>" +
			  "<input name='jointype' desc='The join type to use for join.' values='Cross Join, Inner Join, Left Outer Join, Right Outer Join, Full Outer Join' default='Cross Join' required='true' />" +
			  "<input name='master:attr#' desc='The attribute name of the master feed used in the join condition.'/>" +
			  "<input name='conditionop#' desc='The operator to use for the join condition.' values='=,<>,>,<,>=,<=' default='=' />" +
			  "<input name='detail:attr#' desc='The attribute name of the detail feed used in the join condition.' />" +
			  "<output name='*:*' desc='Attributes from the feeds specified. If an attribute exists in both the master and the detail feed, the attribue from the detail feed will use appear with _detail suffix appended to the attribute name.'/>" +
			"</mirorel:info>";
			return info;
		}

		public void Exec(MIRORELContext ctx)
		{
			bool parallel = Boolean.Parse(ctx.GetInput("parallel"));

			if (StringUtil.ReturnFalse())
			{
				StringUtil.ValidateGaeSupport(ctx, null);
			}

			string masterUrl = ctx.GetInput("master");
			string detailUrl = ctx.GetInput("detail");

			FeedFetchState2 masterReader = new FeedFetchState2(ctx, masterUrl, "master:");
			FeedFetchState2 detailReader = new FeedFetchState2(ctx, detailUrl, "detail:");

			// Every later comparison against the join constants is case-insensitive, so "Inner
			// Join" from the value list in Info matches INNER_JOIN.
			joinType = ctx.GetInput("jointype").ToLowerInvariant();
			GetJoinConditions(joinType, joinConditions, ctx);

			// check local access settings
			if (Boolean.Parse(ctx.GetInput("nolocal")))
			{
				CheckLocalAccess(new String[] { masterUrl, detailUrl });
			}

			// In parallel mode the detail feed is fetched on another thread while the master feed
			// is fetched here. The wait on DoneEvent must come before detailReader.Results is
			// used. A failure on that thread is seen only through LastException, which is rethrown
			// wrapped.
			if(parallel)
			{
				FeedOp.CallAsync(detailReader);
			}
			else
			{
				detailReader.Invoke();
			}
			
			masterReader.Invoke();
			
			if(parallel)
			{
				detailReader.DoneEvent.WaitOne();
				if(detailReader.LastException != null)
				{
					throw FeedHelpers.WrapException(detailReader.LastException);
				}
			}
			
			
			// Output order follows ProcessJoin: matched pairs first, then unmatched master items,
			// then unmatched detail items.
			ObjectList joinResults = ProcessJoin(masterReader.Results, detailReader.Results, joinType, joinConditions, ctx);
				foreach (MIRORELItem result in joinResults)
				{
					ctx.GetOutputItem().CopyFrom(result);
					ctx.PushItem();
				}
		}

		/// <summary>
		/// Compares every master item with every detail item, so m masters and d details cost m*d
		/// IsJoin calls. Each matched item is recorded once, which lets the counts be compared with
		/// the input counts. Example: a left outer join of masters A, B, C with details X, Y, where
		/// only A-X and C-Y match, yields A+X, C+Y, then B merged with a null detail.
		/// </summary>
		private static ObjectList ProcessJoin(ObjectList masterItems, ObjectList detailItems, string joinType, ObjectList joinConditions, MIRORELContext ctx)
		{
			    
			ObjectList result = new ObjectList();
			ObjectList masterJoinItems = new ObjectList();
			ObjectList detailJoinItems = new ObjectList();
			// Handed through IsJoin to every JoinCondition.Matches call during this join.
			ArgumentTable cache = new ArgumentTable();
			// a temp cache to save time from the match of atrribute names
			ArgumentTable nameMaps = new ArgumentTable();

			foreach (MIRORELItem master in masterItems)
			{
				foreach (MIRORELItem detail in detailItems)
				{
					if (IsJoin(master, detail, joinType, joinConditions, cache))
					{
						result.Add(MergeItem(master, detail, ctx, nameMaps));
						if (!masterJoinItems.Contains(master))
							masterJoinItems.Add(master);
						if (!detailJoinItems.Contains(detail))
							detailJoinItems.Add(detail);
					}
				}
			}

			// Each list holds no duplicates, so a count below the input count means at least one
			// item never matched. For inner and cross joins both flags stay false.
			bool isLeftOutJoin = masterJoinItems.Count < masterItems.Count && (String.Equals(LEFT_OUTER_JOIN, joinType, StringComparison.OrdinalIgnoreCase) || String.Equals(FULL_OUTER_JOIN, joinType, StringComparison.OrdinalIgnoreCase));
			bool isRightOutJoin = detailJoinItems.Count < detailItems.Count && (String.Equals(RIGHT_OUTER_JOIN, joinType, StringComparison.OrdinalIgnoreCase) || String.Equals(FULL_OUTER_JOIN, joinType, StringComparison.OrdinalIgnoreCase));


			// process left outer join
			if (isLeftOutJoin)
			{
				foreach (MIRORELItem master in masterItems)
				{
					if (!masterJoinItems.Contains(master))
					{
						result.Add(MergeItem(master, null, ctx, nameMaps));
					}
				}
			}

			// process right outer join
			if (isRightOutJoin)
			{
				foreach (MIRORELItem detail in detailItems)
				{
					if (!detailJoinItems.Contains(detail))
					{
						result.Add(MergeItem(null, detail, ctx, nameMaps));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Builds one output row. Master attributes keep their names, then each detail attribute
		/// gets "_detail" appended until its name is free. Example: master has title, detail has
		/// title and title_detail. The detail title becomes title_detail, then the detail
		/// title_detail, now taken, becomes title_detail_detail. Either argument may be null, which
		/// gives a row with only the other side's attributes.
		/// </summary>
		private static MIRORELItem MergeItem(MIRORELItem masterItem, MIRORELItem detailItem, MIRORELContext ctx, ArgumentTable nameMaps)
		{
			MIRORELItem item = ctx.CreateItem();
			// copy from master item firstly
			if (masterItem != null)
			{
				item.CopyFrom(masterItem);
			}

			// append all attributes to item from detail item
			if (detailItem != null)
			{
				string[] attrNames = detailItem.ListAttrs();
				for (int i = 0; i < attrNames.Length; i++)
				{
					string attrName = attrNames[i];
					// nameMaps is shared across every merge in one join. A detail attribute
					// therefore gets the same output name on all rows, even on rows where its base
					// name would not clash, unless that name is already taken on the row.
					if (nameMaps.Contains(attrName))
					{
							attrName = (string)nameMaps[attrName];
							while(item.GetAttrCount(attrName) > 0)
								attrName = String.Concat(attrName, "_detail");
					}
					else
					{
						while(item.GetAttrCount(attrName) > 0)
							attrName = String.Concat(attrName, "_detail");
						nameMaps.Add(attrNames[i], attrName);
					}
					
					// Every value of a multi-valued detail attribute is copied by index under the
					// chosen output name.
					for (int j = 0; j < detailItem.GetAttrCount(attrNames[i]); j++)
					{
							item.SetAttr(attrName, detailItem.GetAttr(attrNames[i], j), j);
					}
				}
			}

			return item;
		}

		/// <summary>
		/// A cross join pairs everything and ignores conditions. Otherwise all conditions must
		/// hold, and the first failing one returns false. For non-cross joins the list is never
		/// empty here, since GetJoinConditions rejects that case.
		/// </summary>
		private static bool IsJoin(MIRORELItem masterItem, MIRORELItem detailItem, string joinType, ObjectList joinConditions, ArgumentTable cache)
		{
			if (String.Equals(CROSS_JOIN, joinType, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			int i;
			for (i = 0; i < joinConditions.Count; i++)
			{
				if (!((JoinCondition)joinConditions[i]).Matches(masterItem, detailItem, cache))
				{
					return false;
				}
			}


			return true;
		}

		/// <summary>
		/// Builds one JoinCondition per index, so the i-th master attribute is compared with the
		/// i-th detail attribute. conditionop is optional per index: with two pairs and a single
		/// conditionop of "&gt;", condition 0 uses "&gt;" and condition 1 falls back to "=". A
		/// cross join may have zero pairs, and any pairs it does get are still checked by the
		/// JoinCondition constructor.
		/// </summary>
		private static void GetJoinConditions(string joinType, ObjectList conditions, MIRORELContext ctx)
		{
			int masterAttrCount = ctx.GetInputCount("master:attr");
			int detailAttrCount = ctx.GetInputCount("detail:attr");
			if (masterAttrCount != detailAttrCount)
			{
				throw FeedHelpers.CreateException("The numbers of master:attr and detail:attr do not match.");
			}

			if (!String.Equals(CROSS_JOIN, joinType, StringComparison.OrdinalIgnoreCase) && masterAttrCount <= 0)
			{
				throw FeedHelpers.CreateException("The " + joinType + " needs one valid join condition at least.");
			}

			int opAttrCount = ctx.GetInputCount("conditionop");
			for (int i = 0; i < masterAttrCount; i++)
			{
				string op = null;
				if (opAttrCount > i)
				{
					op = ctx.GetInput("conditionop", i);
				}

				conditions.Add(new JoinCondition(ctx.GetInput("master:attr", i), ctx.GetInput("detail:attr", i), FeedHelpers.IsNullOrEmptyNumber(op) ? "=" : op));
			}
		}

		internal sealed class JoinState
		{
			internal int attempts;
			internal bool isActive;
			internal bool isCompleted;
			internal string label;
			internal string target;
			internal IntPtr handle;
		}
	}
}
