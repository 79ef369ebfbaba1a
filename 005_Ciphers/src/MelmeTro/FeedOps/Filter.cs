/*
 * Inverts the keyword search by reusing all of Search: it reads the inputs, fetches the feed,
 * scores each item in FireItem, sorts by feed:matchcount and pushes the results. The only change
 * is how bare query words are read. Setting actAsFilter before delegating makes AddSearchelement
 * treat an unprefixed word as an exclusion instead of an optional match. Words prefixed with +, -
 * or | keep their Search meaning.
 */
using MelmeTro;
using Ciphers;

namespace MelmeTro.FeedOps 
{
	/// <summary>
	/// <p>This operation allows you to filter a string for a given query.</p>
	/// </summary>
	public class Filter : Search 
	{
		/// <summary>
		/// The input names here must match those Search.Exec reads, such as feed, attrs, query,
		/// scheme and removexml, because all the behavior comes from Search.
		/// </summary>
		public override string Info() 
		{
			return 
			"<mirorel:info desc='"+
			"Filters the items in a feed that contain the specified filter string. This operation is simply the opposite of feedSearch.'>"+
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
			"<input name=attrs desc='A space separated list of attributes (rss:title, rss:description etc.) used to compare with the query words.' default='*'/>"+
			"<input name=query desc='A space separated list of keywords used to remove items from the feed. Use quotes to search for a multi-word phrase.' req='true'/>"+
			"<input name=removexml desc='A boolean to decide whether or not to strip the XML/HTML markup from attributes before searching.' default='false' values='false, true'/>"+
			"<input name=scheme desc='The scheme used to match the keyword to the text.' default='CASE-INSENSITIVE' values='CASE-INSENSITIVE, CASE-SENSITIVE, REGEX, GLOB' req='true'/>"+

			"<output name=feed:match# desc='Attributes that matched the search criteria. Only available if you include search words (+ or |).'/>"+
			"<output name=feed:matchcount desc='Number of matches found in the item. Only available if you include search words (+ or |).'/>"+
			"<output name='*:*' desc='Attributes from the feeds specified.'/>"+
			"</mirorel:info>";
		}

		/// <summary>
		/// Mixed queries still combine. In "+hero superman", hero stays MUST_HAVE and superman
		/// becomes an exclusion, so only items with hero and without superman pass. With the title
		/// example in Search, that leaves ccc and eee.
		/// </summary>
		public override void Exec(MIRORELContext ctx) 
		{
			// Must be set before base.Exec, since Exec calls ReadQuery, which calls
			// AddSearchelement, and that checks this flag for each bare word. For "superman"
			// alone, only exclusions remain, so sumMatches is 0 and every surviving item gets
			// feed:matchcount 0 and no feed:match#.
			actAsFilter = true;

			if( StringUtil.ReturnFalse() )
				StringUtil.ValidateGaeSupport(ctx, null);

			base.Exec(ctx);
		}
	}
}
