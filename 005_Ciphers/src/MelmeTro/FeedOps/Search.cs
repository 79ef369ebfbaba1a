using System;
using MelmeTro;
using Ciphers;

namespace MelmeTro.FeedOps
{
	/// <summary>
	/// <p>This operation allows you to search an item for a given string.</p>
	/// <p/>
	/// <p>Part of your query string can be added as inclusion criteria. You specify this with a special character as the first character of the keyword. 
	/// The character (-) excludes the items that match the keyword and the character (+) requires the items to match the keyword (In this case, it is not sufficient to have some other matching keyword).</p>
	///<p/>
	/// <p>An example to illustrate what behaviour can be expected from this operation:</p>
	/// <p/>
	/// <p>Consider an RSS feed that has 6 items with rss:title and rss:guid being as follows:</p>
	/// <p/>
	/// <table border="1" cellpadding="5">
	///		<tr><th>guid</th><th>title</th></tr>
	///		<tr><td>aaa</td><td>superman bond hero</td></tr>
	///		<tr><td>bbb</td><td>sinbad mission superman</td></tr>
	///		<tr><td>ccc</td><td>sinbad mission hero</td></tr>
	///		<tr><td>ddd</td><td>superman super ddd</td></tr>
	///		<tr><td>eee</td><td>hero mission hero</td></tr>
	///		<tr><td>fff</td><td>sinbad mission</td></tr>
	///	</table>
	/// <p/>
	///	<p>feedSearch( feed, "title", "superman" ) would yield guid=aaa,bbb,ddd that contains superman.</p>
	/// <p>feedSearch( feed, "title", "superman bond") yield guid=aaa since both those words are there in guid=aaa.</p>
	/// <p>feedSearch( feed, "title", "+superman -super" ) would return guid are aaa and bbb since we wanted only 
	///		superman and didn't want super.</p>
	/// <p>feedSearch( feed, "title,guid", "+superman -super" ) would return guid are aaa, bbb and ddd since we added
	///		guid value to be searched along with title.</p>
	///	<p/>
	///	<p>If we wanted exactly opposite of these operations where given a query string it returns all those items 
	///	that do not contain the given query, we can use the feedFilter operation. In that case for the example above,</p>
	///	<p/>
	///	<code>
	///		feedFilter( feed, "title", "superman" ) would give guid = ccc, eee and fff.
	///	</code>
	/// <p/>
	/// <p>The attributes for the record are the similar to the input items except for two optional additional fields namely
	/// <code>feed:matchcount</code> and <code>feed:match#</code>.</p>
	/// <p/>
	/// <p>The attribute <code>feed:matchcount</code> defines the number of times the query item matches the searched
	/// attributes.</p>
	/// <p/>
	/// <p>The attribute <code>feed:match#</code> is defined for each + and none symbol in front of the words.
	/// It defines the attribute that matched the search criteria.</p>
	/// <p/>
	/// <p>When using the search operation, these attributes are always output. When using the filter operation, only
	/// if a search word is included in the query ("+" or no symbol), will theses attributes be output.</p>
	/// </summary>
	public class Search : FeedOp, MIRORELOperation, MIRORELCallback 
	{
		private ItemList feeditems = new ItemList();
		private ObjectList attrList;
		private bool searchAll = false;
		private bool stripMarkUp = false;
		protected internal bool actAsFilter = false;
		private ItemList searchWords = new ItemList();

		private int searchScheme = SearchElement.CASE_INSENSITIVE;

		public virtual string Info() 
		{
			return 
			"<mirorel:info desc='"+
			"Searches the items in a feed for the specified search string. You can add directives (inclusion "+
			"criteria) to a search a keyword by adding a special character as the first character of the keyword. "+
			"The character (-) excludes the items that match the keyword and the character (+) requires the items "+
			"to match the keyword (in this case it is not sufficient to have some other matching keyword).'>"+
			"<ns prefix='feed' name='http://www.feeds.example/ns?BeldeVio/v2/'/>"+
			"<input name=user desc='The user requesting authentication.'/>"+
			"<input name=password desc='The password to use for authentication.'/>"+
			"<input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>"+
			"<input name=authtoken desc='The authentication token to use for authentication.'/>"+
			"<input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>"+
			"<input name=proxy_user desc='The proxy user requesting authentication.'/>"+
			"<input name=proxy_password desc='The proxy password to use for authentication.'/>"+
			"<input name=proxy_server desc='The proxy server to use.'/>"+
			"<input name=proxy_port desc='The proxy port to use.'/>"+
			"<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>"+
			"<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>"+
			"<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>"+
			"<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>"+
			"<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>"+
			"<input name=feed desc='The url of the feed to be searched.' required='true'/>"+
			"<input name=attrs desc='A space separated list of attributes to search, use * to search all attributes.' default='*'/>"+
			"<input name=query desc='A space separated list of keywords. Use quotes to search for a multi-word phrase. Repeat a quote to escape it.' req='true'/>"+
			"<input name=scheme desc='The scheme used to match the keyword to the text.' default='CASE-INSENSITIVE' values='CASE-INSENSITIVE, CASE-SENSITIVE, GLOB, REGEX' req='true'/>"+
			"<input name=removexml desc='Strip the XML/HTML markup from attributes before searching.' default='false' values='false, true'/>"+
			"<output name=feed:match# desc='The attributes that matched the search criteria.'/>"+
			"<output name=feed:matchcount desc='The number of matches found in the item.'/>"+
			"<output name='*:*' desc='The attributes from the feeds specified.'/>"+
			"</mirorel:info>";
		}

		public virtual void Exec(MIRORELContext ctx) 
		{
			this.ctx = ctx;

			if( StringUtil.ReturnFalse() )
				StringUtil.ValidateGaeSupport(ctx, null);

			HttpProxySettings settings = null;
			try 
			{
				string[] feeds = new string[1];

				feeds[0] = ctx.GetInput("feed");
				string strScheme = ctx.GetInput("scheme");

				// Markup is stripped per value before values are joined, so tags cannot produce
				// false matches.
				stripMarkUp = LegacyBlockCipher.ParseBooleanArg( ctx.GetInput("removexml"), 28, '+' );

				// An unrecognised or missing scheme leaves the case-insensitive default in place.
				if( ObjectStack.AreStringsEqual( strScheme, "CASE-INSENSITIVE", 59, 69 ) )
					searchScheme = SearchElement.CASE_INSENSITIVE;
				else if( ObjectStack.AreStringsEqual( strScheme, "CASE-SENSITIVE", 328, 310 ) )
					searchScheme = SearchElement.CASE_SENSITIVE;
				else if( ObjectStack.AreStringsEqual( strScheme, "GLOB", 1018, 900 ) )
					searchScheme = SearchElement.GLOB_MATCH;
				else if( ObjectStack.AreStringsEqual( strScheme, "REGEX", 1008, 910 ) )
					searchScheme = SearchElement.REGEX;

				if( ObjectStack.AreStringsEqual( "true", ctx.GetInput("nolocal"), 138, 244 ) )
					CheckLocalAccess(feeds);

				FeedOp.ProcessFeedAuthParamInput(ctx); 

				settings = FeedOp.ProcessProxyParamInput(ctx);

				attrList = StringUtil.SplitTokens(ctx.GetInput("attrs"), " ,");

				// A "*" anywhere in the list switches to searching every attribute of each item,
				// ignoring the other names.
				for(int i = 0; i < attrList.GetCount(); i++)  
				{
					String attr = (String)attrList.ItemAt(i);
					if(attr.Equals("*")) 
					{
						searchAll = true;
						break;
					}
				}

				// The query must be parsed before the feed call, since FireItem tests every item
				// against searchWords as it arrives.
				ReadQuery(ctx.GetInput("query"));

				((MirorelCallContext)ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(),this,ctx.CreateItem());

				// Results are ordered by feed:matchcount, so items matching more attributes come
				// first.
				MIRORELItemSorter S = new MIRORELItemSorter( 
					new string[]{"feed:matchcount"}, 
					new bool[]{false},
					new int[]{4} );

				feeditems.Sort( S );

				for (int i = 0; i < feeditems.Size(); i++) 
				{
					MIRORELItem o = (MIRORELItem)feeditems.Get(i);

					ctx.GetOutputItem().CopyFrom(o);
					ctx.PushItem();
				}
			}
			finally 
			{
				// Runs even if parsing or the feed call throws, so the proxy settings altered
				// above are always put back.
				FeedOp.RestoreProxySettings(ctx,settings);
			}
		}

		protected internal void AddSearchelement(string searchWord) 
		{
			SearchElement se = new SearchElement();

			// An empty word would throw here; ReadQuery only passes words with at least one
			// character.
			char start = searchWord[0];
			switch(start) 
			{ 
				case '+': //inclusion.
				{
					se.searchType = SearchElement.MUST_HAVE;
					// A bare "+" becomes an empty query, which IndexOf matches in every attribute.
					searchWord = searchWord.Substring(1);
					break;
				}

				case '-': //exclusion
				{
					se.searchType = SearchElement.MUST_NOT_HAVE;
					searchWord = searchWord.Substring(1);
					break;
				}

				case '|': //is fine if it appears
				{
					se.searchType = SearchElement.GOOD_TO_HAVE;
					searchWord = searchWord.Substring(1);
					break;
				}

				default: 
				{ 
					// An unmarked word is optional in a search but an exclusion in a filter, which
					// is what makes Filter the opposite of Search.
					if(!this.actAsFilter)  
						se.searchType = SearchElement.GOOD_TO_HAVE; 
					else 
						se.searchType = SearchElement.MUST_NOT_HAVE; 
					break;
				}
			}

			se.matchType = searchScheme;
			se.query = searchWord;
			searchWords.Add(se);
		}

		protected internal void ReadQuery(string query) 
		{
			string st="";
			bool inQuote = false;

			for(int i = 0; i < query.Length; i++) 
			{
				char ch = query[i];
				switch(ch) 
				{
					case ' ': 
					{
						// Leading and repeated spaces outside quotes are skipped rather than
						// kept, so " a" yields the word "a".
						if(inQuote)
							st = st+ch;
						else if(st.Length > 0)
						{
							AddSearchelement(st);
							st="";
						}
						break;
					}
					case '"':
					case '\'':
					{
						// Both kinds of quote toggle the same flag, so 'x" also closes a phrase;
						// the quote characters are dropped from the word.
						inQuote = !inQuote;
						break;
					}

					default: st=st+ch; break;
				}
			}

			// Flushes the last word, which has no trailing space to end it.
			if(st.Length > 0) AddSearchelement(st);
		}

		public void FireItem(MIRORELItem outputItem) 
		{
			MIRORELItem o = ctx.CreateItem();
			XmlInputHandler F = new XmlInputHandler();

			if( searchAll )
				attrList = ((ItemAccessor)outputItem).GetAttributes().GetNames("*");

			o.CopyFrom(outputItem);
			
			for(int i = 0; i < searchWords.Size(); i++) 
			{
				SearchElement current = (SearchElement)searchWords.Get(i);
				// Match state is kept on the shared SearchElement objects and must be reset for
				// each item.
				current.conditionSatisfied = false;
				current.matchingAttrs = new ItemList();
			}

			//we need to go to all those attributes that we want to search.
			for(int i = 0; i < attrList.GetCount(); i++)  
			{
				//lets start with an empty string.
				String allThings = "";

				string attrName = (string)attrList.ItemAt(i);

				//now lets concatenate all that is available in those attributes and make it one big string.
				for(int j = 0; j < o.GetAttrCount(attrName); j++) 
				{
					string attrVal = o.GetAttr(attrName,j);
					if(stripMarkUp)
						attrVal = F.ParseXmlInput(attrVal);

					// Values of a repeated attribute are joined with no separator, so a keyword
					// can match across two values.
					allThings = allThings + attrVal;
				}

				//for all those search rules..
				for(int j = 0; j < searchWords.Size(); j++)  
				{
					SearchElement current = (SearchElement)searchWords.Get(j);

					switch(current.matchType) 
					{

					case SearchElement.REGEX: 	
					{
							if(StringUtil.MatchesPattern( current.query, allThings ))
								current.matchingAttrs.Add(attrName);
							break;
					}

					case SearchElement.CASE_SENSITIVE:
						{
							if(allThings.IndexOf( current.query) >= 0)
								current.matchingAttrs.Add(attrName);
						break;
						}

					case SearchElement.GLOB_MATCH:
						{
							// GLOB compares the whole joined text against the pattern, unlike the
							// substring schemes.
							if(StringUtil.AreEqual(allThings, current.query))
								current.matchingAttrs.Add(attrName);
						break;
						}

						//its case insensitive by default
					default:
						{
							if(allThings.ToLower().IndexOf(current.query.ToLower()) >= 0)
								current.matchingAttrs.Add(attrName);
						break;
						}
					}
				}
			}

			// compute a sum of the matches of all search words that are not exclusions.
			int sumMatches = 0;

			for(int j = 0; j < searchWords.Size(); j++)  
			{
				SearchElement current = (SearchElement)searchWords.Get(j);
				
				// Exclusions never add to the score; a word matching in three attributes adds 3.
				if(current.searchType != SearchElement.MUST_NOT_HAVE)
					sumMatches += current.matchingAttrs.Size();
			}

			//at this point we know which attributes in the output items match which conditions

			bool conditionSatisfied = true;

			for(int j = 0; j < searchWords.Size(); j++)  
			{
				SearchElement current = (SearchElement)searchWords.Get(j);

				if(current.searchType == SearchElement.MUST_NOT_HAVE) 
				{ 
					if( current.matchingAttrs.Size() == 0 )  
						current.conditionSatisfied = true;
					else
						conditionSatisfied = false;
				}

				if(current.searchType == SearchElement.GOOD_TO_HAVE) 
				{ 
					// Optional words are judged together: any match by any non-excluded word
					// satisfies every optional word, and none fails them all.
					if( sumMatches > 0) 
						current.conditionSatisfied = true;
					else
						conditionSatisfied = false;
				}

				if(current.searchType == SearchElement.MUST_HAVE) 
				{ 
					if( current.matchingAttrs.Size() > 0 ) 
						current.conditionSatisfied = true; 
					else
						conditionSatisfied = false;
				}
			}

			// search conditions have been satisfied, record the attributes the 
			// search word matched, sum of all the matches so that people could use that info for 
			// sorting the output. and add it to the queue of items we want to output.
			if(conditionSatisfied) 
			{ 
				// Only kept items get the count, which is why a filter with only exclusions
				// outputs no match attributes.
				o.SetAttr("feed:matchcount", ""+sumMatches);

				for(int j = 0; j < searchWords.Size(); j++) 
				{
					SearchElement current = (SearchElement)searchWords.Get(j);

					if(current.searchType == SearchElement.MUST_NOT_HAVE)
						continue;

					for(int k = 0; k < current.matchingAttrs.Size(); k++) 
					{
						string matchingAttr = (string)current.matchingAttrs.Get(k);
						// Each call stores one more match attribute; a word matching in title and
						// guid adds both.
						o.SetAttr("feed:match#", matchingAttr);
					}
				}
				feeditems.Add(o);
			}
		}

		internal sealed class SearchElement 
		{
			public const int CASE_INSENSITIVE = 0;
			public const int CASE_SENSITIVE = 1;
			public const int REGEX = 2;
			public const int GLOB_MATCH = 3;

			public const int MUST_HAVE = 0;
			public const int MUST_NOT_HAVE = 1;
			public const int GOOD_TO_HAVE = 2;

			public string query;
			public int matchType = CASE_SENSITIVE;
			public int searchType = MUST_HAVE;
			public bool conditionSatisfied = false;
			public ItemList matchingAttrs = new ItemList();
		}
	}
}
