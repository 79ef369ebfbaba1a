/*
 * Runs a keyword search over the items of one feed. Exec reads the scheme, the attribute list and
 * the query, turns the query into SearchRule objects, then calls the feed with this object as the
 * callback, so each item arrives in FireItem. FireItem tests every rule against each chosen
 * attribute and keeps copies of passing items in results, along with their match count. When the
 * feed call returns, Exec sorts results on feed:matchcount and pushes them out. Filter runs the
 * same path with filterMode set, so keywords without a prefix exclude items instead of selecting
 * them.
 */
using System; 
using System.Net.Sockets;
using EvdeFen.Functions;

using Asn1Codec;


namespace MelmeTro.FeedOps {
   public class Search : FeedOperationBase, MIRORELOperation, MIRORELCallback {
     /// <summary>
     /// Holds the attribute names to search. Exec fills it from attrs, and when * was given,
     /// FireItem replaces it with the current item's own attribute list.
     /// </summary>
     private ObjectStack2 attributes = null;
      
      /// <summary>
      /// Copies of passing items, held until the feed call ends so they can be sorted before being
      /// pushed.
      /// </summary>
      private SortableList results = new SortableList();
      private bool searchAll = false, removeXml=false;
      /// <summary>
      /// Set only by Filter. It decides which mode AddRule gives a keyword that has no prefix
      /// character.
      /// </summary>
      protected internal bool filterMode = false;

      public virtual string Info() {
         return 
@"<mirorel:info desc='Searches the items in a feed for the specified search string. You can add directives (inclusion criteria) to a search a keyword by adding a special character as the first character of the keyword. The character (-) excludes the items that match the keyword and the character (+) requires the items to match the keyword (in this case it is not sufficient to have some other matching keyword).'><ns prefix='feed' name='http://www.feedhub.example/ns?BeldeVio/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed to be searched.' required='true'/><input name=attrs desc='A space separated list of attributes to search, use * to search all attributes.' default='*'/><input name=query desc='A space separated list of keywords. Use quotes to search for a multi-word phrase. Repeat a quote to escape it.' req='true'/><input name=scheme desc='The scheme used to match the keyword to the text.' default='CASE-INSENSITIVE' values='CASE-INSENSITIVE, CASE-SENSITIVE, GLOB, REGEX' req='true'/><input name=removexml desc='Strip the XML/HTML markup from attributes before searching.' default='false' values='false, true'/><output name=feed:match# desc='The attributes that matched the search criteria.'/><output name=feed:matchcount desc='The number of matches found in the item.'/><output name='*:*' desc='The attributes from the feeds specified.'/></mirorel:info>";
      }
      
      public virtual void Exec(MIRORELContext context) {
         this.Context = context;

         if (Utilities2.IsDisabled())
            Utilities2.CheckGaeUnsupported(context, null);

         RequestSettings _context = null;
         try {
            String[] feeds = {context.GetInput("feed")};
            IConvertible scheme = context.GetInput("scheme");
            removeXml = execmodel.SelectStatement.ParseBoolFlag(context.GetInput("removexml"), '\u009F', 171);
            // Scheme names map to the SearchRule constants. An unknown or missing scheme leaves
            // matchScheme at its current value, which starts at 0 (case-insensitive).
            if ("CASE-INSENSITIVE".Equals(scheme)) {
               matchScheme = 0;
            }
            else if ("CASE-SENSITIVE".Equals(scheme)) {
               matchScheme = 1;
            }
            else if ("GLOB".Equals(scheme)) {
               matchScheme = 3;
            }
            else if ("REGEX".Equals(scheme)) {
               matchScheme = 2;
            }

            if ("true".Equals(context.GetInput("nolocal")))
               FeedOperationBase.RequireRemoteFeeds(feeds);

            ApplyFeedAuth(context);
            // The previous proxy settings are kept in _context so the finally block can restore
            // them. It stays null if an earlier step throws.
            _context = SwapProxySettings(context);

            attributes = Utilities2.SplitWords(context.GetInput("attrs"), " ,");
            for (int i = 0; i < attributes.GetCount(); i++) {
               IComparable attr = (String) attributes.GetAt(i);
               {
                  // A single * anywhere in the list switches to searching every attribute of each
                  // item, so the loop stops at the first one.
                  if ("*".Equals(attr)) {
                     searchAll = true;
                     break;
                  }
               }
            }
            // Rules must exist before the feed call, because FireItem reads them for each item as
            // it arrives.
            ParseQuery(context.GetInput("query"));

            ((OperationContext) context).Call(context.GetInput("feed"), context.CreateItem(), this, context.CreateItem());

            ItemComparer query = new ItemComparer(new String[] {"feed:matchcount"}, new bool[] {false}, new int[] {4});
            // Only the items FireItem kept reach the output, and only after all of them have been
            // collected and sorted by match count.
            results.InsertionSort(query);
            for (int i = 0; i < results.CountItems(); i++) {
               MIRORELItem p = (MIRORELItem) results.GetItem(i);
               context.GetOutputItem().CopyFrom(p);
               context.PushItem();
            }
         }
         finally {
            // Runs even when the search throws, so the swapped proxy settings never outlive this
            // call.
            FeedOperationBase.RestoreProxySettings(context, _context);
         }
      }

      /// <summary>
      /// Turns one query word into a rule. A leading +, - or | sets require, exclude or either mode
      /// and is removed from the keyword. Any other first character stays in the keyword, and the
      /// mode then comes from filterMode. For example, -spam gives an exclude rule for spam, while
      /// spam alone gives either mode in Search and exclude mode in Filter. The word must be
      /// non-empty because t[0] is read first, and ParseQuery only passes non-empty words.
      /// </summary>
      protected internal void AddRule(String t) {
         SearchRule r = new SearchRule();
         char first = t[0];
         switch ((int) first) {
            case 43://+
               r.mode = 0;
               t = ByteConverter.SubstringFrom(t, 1);
               break;
            case 45://-
               r.mode = 1;
               t = ByteConverter.SubstringFrom(t, 1);
               break;
            case 124://|
               r.mode = 2;
               t = ByteConverter.SubstringFrom(t, 1);
               break;
            default:
               if (filterMode)
                  r.mode = 1;
               else
                  r.mode = 2;
               break;
         }
         // Every rule takes the scheme chosen in Exec, so one query cannot mix schemes.
         r.scheme = matchScheme;
         r.keyword = t;

         rules.Add(r);
      }

      /// <summary>
      /// Splits the query on spaces outside quotes and passes each word to AddRule. A double or
      /// single quote toggles quoted mode, in which spaces stay in the word. Quotes do not separate
      /// words, so -"big deal" yields the word -big deal and therefore an exclude rule for big
      /// deal. A run of spaces outside quotes never produces an empty word.
      /// </summary>
      protected internal void ParseQuery(String message) {
         String word = "";
         bool inQuote = false;
         for (int i = 0; i < message.Length; i++) {
            char letter = message[i];
            switch ((int) letter) {
               case 32:
                  if (!inQuote && word.Length > 0) {
                     AddRule(word);
                     word = "";
                  }
                  else if (inQuote) {
                     word = word + letter;
                  }
                  break;
               case 34:
               case 39:
                  // A quote doubled with the same character adds one literal quote without
                  // toggling, so it""s gives it"s. Both quote characters toggle the same flag, so
                  // an apostrophe inside a double-quoted phrase ends the phrase.
                  if (i + 1 < message.Length && message[i + 1] == letter) {
                     word = word + letter;
                     i++;
                  }
                  else
                     inQuote = !inQuote;
                  break;
               default:
                  word = word + letter;
                  break;
            }
         }
         // The last word has no trailing space, so it is added here.
         if (word.Length > 0)
            AddRule(word);
      }

      private SortableList rules = new SortableList();
      private int matchScheme = 0;
      
      /// <summary>
      /// Holds one keyword with its scheme and mode, plus per-item state. matchedAttributes lists
      /// each attribute the keyword hit in the current item, and matched records the outcome of the
      /// selection pass. FireItem resets both before each item.
      /// </summary>
      internal sealed class SearchRule {
         public const int SchemeCaseInsensitive=0;
         public const int SchemeCaseSensitive=1;
         public const int SchemeRegex=2;
         public const int SchemeGlob=3;

         public const int ModeRequire=0;
         public const int ModeExclude=1;
         public const int ModeEither=2;

         public SearchRule() {}
         
         public String keyword = null;
         /// <summary>
         /// AddRule always overwrites scheme and mode, so these defaults matter only for rules
         /// built some other way.
         /// </summary>
         public int scheme = SchemeCaseSensitive;
         public int mode = ModeRequire;
         public bool matched = false;
         
         public SortableList matchedAttributes = new SortableList();
      }

      
      /// <summary>
      /// For each attribute, FireItem joins all its values into s and records the attribute name in
      /// every rule whose keyword matches s. The item is kept only if no exclude rule matched,
      /// every require rule matched something, and, when either-mode rules exist, at least one
      /// non-exclude rule matched something.
      /// </summary>
      public void FireItem(MIRORELItem item) {
         MIRORELItem i= Context.CreateItem();
         
         XmlProcessor rssUtil = new XmlProcessor();
         
         int j;

         // With *, the attribute list comes from the current item's node, so each item is searched
         // over its own attributes.
         if (searchAll)
            attributes = ((AttributeItem) item).GetNode().SelectItems("*", false);
         
         i.CopyFrom(item);

         // Rules are shared across items, so their per-item state must be cleared before a new
         // item is tested.
         for (j = 0; j < rules.CountItems(); j++) {
            ((SearchRule) rules.GetItem(j)).matched = false;
            ((SearchRule) rules.GetItem(j)).matchedAttributes = new SortableList();
         }

         for (j = 0; j < attributes.GetCount(); j++) {
            String s = "";
            String name = (String) attributes.GetAt(j);

            for (int n = 0; n < i.GetAttrCount(name); n++) {
               String t = i.GetAttr(name, n);
               if (removeXml == true)
                  t = rssUtil.ProcessXml(t);
               // The values of one attribute are joined with no separator, optionally after markup
               // is stripped, so a keyword can match across the boundary between two values.
               s += t;
            }
            
            for (int k = 0; k < rules.CountItems(); k++) {
               SearchRule dy = (SearchRule) rules.GetItem(k);
               // Regex and glob matching go through Utilities2 helpers, and the glob helper takes
               // the text first and the keyword second. The default branch lowercases both sides.
               switch (dy.scheme) {
                  case 2:
                     if (Utilities2.IsRegexMatch(dy.keyword, s))
                        dy.matchedAttributes.Add(name);
                     break;
                  case 1:
                     if (s.IndexOf(dy.keyword) != -1)
                        dy.matchedAttributes.Add(name);
                     break;
                  case 3:
                     if (Utilities2.PathsMatch(s, dy.keyword))
                        dy.matchedAttributes.Add(name);
                     break;
                  default:
                     if (s.ToLower().IndexOf(dy.keyword.ToLower()) != -1)
                        dy.matchedAttributes.Add(name);
                     break;
               }
            }
         }
         
         // c counts matched attribute entries over all require and either rules. For example, foo
         // matching title and description plus +bar matching title gives 3. Exclude matches never
         // add to c.
         int c = 0;
         for (int j2 = 0; j2 < rules.CountItems(); j2++) {
            SearchRule r = (SearchRule) rules.GetItem(j2);
            if (r.mode != 1)
               c += r.matchedAttributes.CountItems();
         }

         bool selFlag = true;
         for (int m = 0; m < rules.CountItems(); m++) {
            SearchRule xr = (SearchRule) rules.GetItem(m);
            
            if (xr.mode == 1) {
               if (xr.matchedAttributes.CountItems() == 0)
                  xr.matched = true;
               else
                  selFlag = false;
            }
            
            // Either-mode rules test the shared total c, not their own matches, so an either
            // keyword passes whenever any non-exclude keyword hit the item.
            if (xr.mode == 2) {
               if (c > 0)
                  xr.matched = true;
               else
                  selFlag = false;
            }
            
            if (xr.mode == 0) {
               if (xr.matchedAttributes.CountItems() > 0)
                  xr.matched = true;
               else
                  selFlag = false;
            }
         }
         
         if (selFlag) {
            // The count and match list are written only on kept items. SetAttr is called with
            // feed:match# once per matched entry, so an attribute hit by two rules is written
            // twice.
            i.SetAttr("feed:matchcount", c + "");
         
            for (j = 0; j < rules.CountItems(); j++) {
               SearchRule xr = (SearchRule) rules.GetItem(j);
               if (xr.mode != 1) {
                  for (int k = 0; k < xr.matchedAttributes.CountItems(); k++) {
                     IConvertible attr = (String) xr.matchedAttributes.GetItem(k);
                     i.SetAttr("feed:match#", (String) attr);
                  }
               }
            }

            results.Add(i);
         }
      }

      public Search() {}
   }
   
   public partial class Filter : Search {
      public override string Info() {
         IComparable r = 
@"<mirorel:info desc='Filters the items in a feed that contain the specified filter string. This operation is simply the opposite of feedSearch.'><ns prefix='feed' name='http://www.feedhub.example/ns?BeldeVio/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed to be searched.' required='true'/><input name=attrs desc='A space separated list of attributes (rss:title, rss:description etc.) used to compare with the query words.' default='*'/><input name=query desc='A space separated list of keywords used to remove items from the feed. Use quotes to search for a multi-word phrase.' req='true'/><input name=removexml desc='A boolean to decide whether or not to strip the XML/HTML markup from attributes before searching.' default='false' values='false, true'/><input name=scheme desc='The scheme used to match the keyword to the text.' default='CASE-INSENSITIVE' values='CASE-INSENSITIVE, CASE-SENSITIVE, REGEX, GLOB' req='true'/><output name=feed:match# desc='Attributes that matched the search criteria. Only available if you include search words (+ or |).'/><output name=feed:matchcount desc='Number of matches found in the item. Only available if you include search words (+ or |).'/><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>";
         return (String) r;
      }
      
      public override void Exec(MIRORELContext context) {
         // Must be set before base.Exec, because the query is parsed there.
         filterMode = true;

         if (Utilities2.IsDisabled())
            Utilities2.CheckGaeUnsupported(context, null);

         base.Exec(context);
      }

      public Filter() {}
   }
}
