/*
 * Streams an Atom feed to the response in pieces, and also holds a break statement and a
 * cached-feed replay call. The feed header is written lazily by whichever of WriteEntry,
 * CompleteWriting or WriteError runs first; the shared state flag keeps it from being written
 * twice. Each of those calls appends XML to a text buffer, and FlushOutput then encodes the
 * buffer, writes it out and starts a fresh one. The namespace table is filled while the header is
 * built and is handed to every entry builder, so each prefix is declared once on the feed tag.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using MelmeTro;
using MelmeTro.Formatters;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec {
	public partial class SymmetricCipherWrapper2 {
		/// <summary>
		/// flag is set once the feed header has been emitted; handle is the item whose attributes
		/// and entry shape that header.
		/// </summary>
		internal sealed class CipherState {
			internal bool flag;
			internal FeedElement handle;
			internal CipherState(){
			}
		}
	}
	internal sealed class AtomFeedWriter3 : FeedStage, DateBound {
		public const string AtomMimeType="application/atom+xml";
		public const int StatusCode=501;
		public const string GeneratorName="MelmeTro - http://www.melmetro.com";
		/// <summary>
		/// Holds only the text not yet flushed, because FlushOutput replaces it after each write.
		/// </summary>
		private TextBuilder output=new TextBuilder();
		private SymmetricCipherWrapper2.CipherState state=new SymmetricCipherWrapper2.CipherState();
		public OutputStream ResponseStream=null;
		public bool Buffered=true;
		private XmlNamespaceDeclaration declaration=null;
		/// <summary>
		/// Maps each prefix to its full declaration text, so a prefix is never appended twice to
		/// the feed start tag.
		/// </summary>
		private ObjectHashtable namespaces=new ObjectHashtable();
		private OperationInfo operation=null;
		private void WriteHeader(RequestContext c, FeedElement d){
			// The flag is set before any output, so calls made while the header is being built
			// cannot start a second header.
			state.flag = true;
			output.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			output.Append("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			output.Append("");
			output.Append("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
			namespaces.Put("mirorel",@"xmlns:mirorel=""http://www.melmetro.com/ns?BeldeVio/v2/""");
			output.Append(@"xmlns:x=""http://www.melmetro.com/ns?BeldeVio/v2/anonymous/"" ");
			namespaces.Put("x",@"xmlns:x=""http://www.melmetro.com/ns?BeldeVio/v2/anonymous/""");
			namespaces.Put("dc",@"xmlns:dc=""http://purl.org/dc/elements/1.1/""");
			// The current item is fetched only when none is stored, so an item already set by
			// SetResponseHeaders or WriteError is kept.
			if(c != null && state.handle == null)
				state.handle = c.GetCurrentItem();
			if(state.handle != null){
				state.handle.SetAttribute("rss:generator", Utilities2.XmlEscape(GeneratorName));
				object p = state.handle.GetAttributeTable();
				object keys = Utilities2.GetBridge((ObjectHashtable)p);
				// Each attribute of the item becomes a namespace declaration, but only prefixes
				// not yet in the table are written, so the defaults declared above take
				// precedence.
				while(((ArrayListEnumerator)keys).HasNext()){
					string op = (string)((ArrayListEnumerator)keys).Next();
					string vl = (string)((ObjectHashtable)p).Get(op);
					declaration.BuildDeclaration(op, vl);
					if(namespaces.Get(op) == null){
						namespaces.Put(op, declaration.Declaration);
						output.Append(" " + declaration.Declaration);
					}
				}
				AddNamespaces(state.handle);
			}
			if(d != null){
				AddNamespaces(d);
			}
			output.Append(">");
			// Operation info chosen by SetResponseHeaders goes right after the start tag, before
			// the generator or entry.
			if( operation != null)
				output.Append(operation.BuildInfoXml());
			if(state.handle != null){
				// With an item present, its entry XML, built in header mode with no generated ids,
				// takes the place of the generator element.
				object builder = new AtomEntryBuilder(namespaces, true, state.handle);
				((AtomEntryBuilder)builder).UseRssItem = true;
				((AtomEntryBuilder)builder).GenerateIds = false;
				output.Append( ((AtomEntryBuilder)builder).GetEntryXml());
			}else{
				output.Append("<generator uri=\"http://www.melmetro.com\" version=\"v2\">" + Utilities2.XmlEscape(GeneratorName) + "</generator>");
			}
		}
		/// <summary>
		/// Declares every prefix used by the element's names. For a prefixed name whose prefix is
		/// not rss and not yet declared, it uses the URI the element resolves for that prefix or
		/// else the fixed anonymous namespace; a name like "geo:lat" with no resolvable prefix
		/// therefore declares geo with that namespace. A name without a colon only makes sure x is
		/// declared.
		/// </summary>
		private void AddNamespaces(FeedElement c){
			System.Collections.ArrayList nsp = c.SelectItems(null, false);
			for(int i = 0;i < ( (ObjectStack2)nsp ).GetCount() ; i++){
				string ns = (string)((ObjectStack2)nsp).GetAt(i);
				int colon = 0;
				if( (colon = (ns.IndexOf(':'))) != -1){
					string p = ByteConverter.Substring(ns, 0, colon);
					if(!p.Equals("rss") && this.namespaces.Get(p) == null){
						string uri = c.LookupAttribute(p);
						if(uri != null){
							declaration.BuildDeclaration(p, uri);
							this.namespaces.Put(p, declaration.Declaration);
							output.Append(" " + declaration.Declaration);
						}else{
							this.namespaces.Put( p, "xmlns:" + p + "=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
							output.Append(" xmlns:" + p + "=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
						}
					}
				}else{
					if(this.namespaces.Get("x") == null){
						this.namespaces.Put("x", "xmlns:x=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
						output.Append(" xmlns:x=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
					}
				}
			}
		}
		public void WriteEntry(RequestContext c, FeedElement d){
			// Passing the entry to the header lets its prefixes be declared on the feed tag before
			// the entry is written.
			if(!state.flag){
				WriteHeader(c, d);
				state.flag = true;
			}
			object nm = new AtomEntryBuilder(namespaces, false, d);
			((AtomEntryBuilder)nm).UseRssItem = true;
			output.Append(((AtomEntryBuilder)nm).GetEntryXml());
			// Each entry is flushed right away, so the response grows one entry at a time.
			FlushOutput(c);
		}
		public void CompleteWriting(RequestContext c){
			// If nothing was written yet, the header is emitted here, so an empty feed still has a
			// start tag before the closing one.
			if(!state.flag){
				WriteHeader(c, null);
				state.flag = true;
			}
			output.Append("</feed>\n");
			FlushOutput(c);
		}
		private void FlushOutput(RequestContext c){
			try{
				byte[] data = null;
				// ResponseStream wins; the context's source is read only when ResponseStream is
				// not set.
				object p = ResponseStream;
				data = PemEncodingHelper.EncodeWithSpecialCharset(output.ToString()); 
				if(!(p is OutputStream) && c.source != null){
					p = c.source;
				}
				if(p != null){
					((OutputStream)p).Write(data);
					((OutputStream)p).Flush();
				}
				// The buffer is reset even when there was no stream to write to, so that text is
				// dropped.
				output = new TextBuilder();
			}catch(Exception vl){
				// Any failure in encoding or writing is rewrapped as a MIRORELException that
				// carries the cause's text.
				throw new MIRORELException("mirorel:atom_repsonse", "Unable to write an ATOM feed to the response stream." + 
					"The write failed because of the following error." + MimeCodecException.GetExceptionText(vl));
			}
		}
		public void WriteError(RequestContext c, MIRORELException e){
			string an = "";
			an = an + IdentifierFormatter.GetExceptionMessage(e, 'ɰ', 630);
			// Before the header is written, the item's title and description are set to the error,
			// so the header entry shows it.
			if(!state.flag){
				if(c != null && state.handle == null)
					state.handle = c.GetCurrentItem();
				if(state.handle != null){
					state.handle.SetAttribute("rss:title", "Error code: " + IdentifierFormatter.GetExceptionMessage(e, '̉', 783));
					state.handle.SetAttribute("rss:description", "Error : " + IdentifierFormatter.GetExceptionMessage(e, '˴', 754));
				}
				WriteHeader(c, null);
				state.flag = true;
			}
			// The code and message elements are appended after the header and are not wrapped in
			// an entry.
			output.Append("<mirorel:ecode>" + Utilities2.XmlEscape(QuotedPrintableDecoder.e(e, '͓', 772)) + "</mirorel:ecode>");
			output.Append("<mirorel:emessage>" + Utilities2.XmlEscape(an) + "</mirorel:emessage>");
			FlushOutput(c);
		}
		/// <summary>
		/// Picks the operation info for the header: from the first output format when there is one,
		/// otherwise by looking up the item's "_opname" value among the output's operations.
		/// </summary>
		public void SetResponseHeaders(RequestContext c){
			if(state.handle == null)
				state.handle = c.GetCurrentItem();
			if(c.output.Formats.GetCount() > 0){
				object keyword = (KeywordBase)(c.output.Formats.ReadAt(0));
				if((KeywordBase)keyword != null){
					this.operation = ((KeywordBase)keyword).x();
				}
			}else{
				object opName = state.handle.ResolveValue("_opname", false);
				if(opName as string != null){
					this.operation = (OperationInfo)c.output.Operations.Get((string)opName);
				}
			}			
		}
		public AtomFeedWriter3(){
			declaration = new XmlNamespaceDeclaration();
		}
	}
	/// <summary>
	/// Parse returns null for every request.
	/// </summary>
	internal sealed class NullFeedProvider : ResponseWriter3 {
		public FeedElement Parse(RequestContext c, HttpRequestWrapper d){
			return null;
		}
	}
	internal sealed partial class BreakOutsideLoopException : SourceSyntaxException {
		public BreakOutsideLoopException(PathNode2 c) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", c){
		}
		internal static bool TryGetFrequency(ref long c, int unused1, char unused2){
			bool result = default(bool);
			{
				// The counter frequency is written into c, and the call's success value is
				// returned.
				result = NSSystem.QueryPerformanceFrequency(ref c);
			}
			return result;
		}
	}
	internal sealed class BreakStatement : ElementBase {
		void ElementBase.Compile(CodeBuilder c) { this.Visit(c); }
		private PathNode2 node;
		public BreakStatement(PathNode2 c){
			node = c;
			// Any conditions on the node are rejected at construction.
			if(c.conditions != null && c.conditions.GetCount() > 0){
				throw new SourceSyntaxException("mirorel:break","mirorel:break should not have any attributes.", node);
			}
		}
		/// <summary>
		/// Notifies the executor, sets the depth from the node's flags and then unwinds by
		/// throwing, so no code after a break runs.
		/// </summary>
		public void Execute(RequestContext c){
			c.NotifyExecutor();
			c.SetDepth(node.flags);
			throw new BreakOutsideLoopException(node);
		}
		public void Visit(CodeBuilder c){
			// Only DefaultCodeBuilder can emit a break; other builders get ThrowUnsupported.
			if(c is DefaultCodeBuilder){
				WriteBreak((DefaultCodeBuilder)c);
			}else{
				c.ThrowUnsupported("mirorel:break");
			}
		}
		private void WriteBreak(DefaultCodeBuilder c){
			if(node != null){
				c.WriteCommentFor(node).NewLine();
			}
			c.Write("throw new MIRORELBreakException(null)").EndStatement();
		}
	}
	/// <summary>
	/// Replays a saved feed into the current request from its base URL plus the cache key set
	/// through Load.
	/// </summary>
	internal sealed class CachedFeedCall : StoreBase {
		void StoreBase.Load(string c) { this.SetCacheKey(c); }
		void StoreBase.Execute(RequestContext c, bool d) { this.Replay(c, d); }
		private string cacheKey="";
		private string baseUrl="";
		private FtpSession.ScratchHolder scratch=new FtpSession.ScratchHolder();
		public CachedFeedCall(string c){
			baseUrl = c;
		}
		public void SetCacheKey(string c){
			cacheKey = c;
		}
		public void Replay(RequestContext c, bool d){
			scratch.Payload=baseUrl + cacheKey;
			DateBound feed=null;
			ArrayList saved = null;
			string fs="";
			int type=0;
			// The memory prefix reads the saved list from the request globals, keyed by the full
			// URL.
			if(scratch.Payload.IndexOf("rsbcache://local/mem/")!=-1){
				saved = (ObjectStack2)(c.globals.Get(scratch.Payload));
			}else if(scratch.Payload.IndexOf("rsbcache://local/disk/")!=-1){
				// For the disk prefix, the text after it is the file name; the cache opens in file
				// mode with append state, merges the context and then returns its items.
				fs = ByteConverter.SubstringFrom(scratch.Payload, "rsbcache://local/disk/".Length);
				type = FeedCache.ModeFile;
				feed = new FeedCache((string)(c.resultStack.Peek()), Utilities2.ToStringOrEmpty(fs));
				((FeedCache)feed).CacheMode = type;
				((FeedCache)feed).State = FeedCache.StateAppend;
				((FeedCache)feed).Merge(c);
				saved = ((FeedCache)feed).GetItems();
			}else{
				throw new MIRORELException("mirorel:saved_feed", "The URL specified '" + scratch.Payload + "', is not a valid MelmeTro saved feed URL.");
			}
			// A missing feed throws, while an empty one does nothing. For three saved items, the
			// first is merged into the current item; the other two are each merged into the source
			// after all its attributes are cleared, and each raises one operation notification.
			if((ObjectStack2)saved!=null){
				if(((ObjectStack2)saved).GetCount() > 0){
					object first = c.PeekItem();
					object ro = c.PeekSource();
					((FeedElement)first).MergeChildren((FeedElement)(((ObjectStack2)saved).ReadAt(0)), true);
					for(int i=1;i<((ObjectStack2)saved).GetCount();i++){
						object ed = (FeedElement)(((ObjectStack2)saved).ReadAt(i));
						((FeedElement)ro).RemoveAttribute("*");
						((FeedElement)ro).MergeChildren((FeedElement)ed, true);
						c.NotifyOperation((FeedElement)ro);
					}
				}
			}else{
				throw new MIRORELException("mirorel:saved_feed","The feed '" + scratch.Payload + "' is not one of the saved feeds.");
			}
		}
		/// <summary>
		/// Cached calls have no operation info, so this always throws.
		/// </summary>
		public OperationInfo GetInfo(RequestContext c){
			throw new MIRORELException("info_not_available", "Info is not available for cached calls.");
		}
		internal static decimal ParseDecimal<T0, T1>(T0 value, T1 provider, short unused1, char unused2) where T0 : class where T1 : System.IFormatProvider{
			decimal result = default(decimal);
			{
				// value must be a string at run time, or the cast throws InvalidCastException;
				// text that is not a valid number makes decimal.Parse throw.
				result= decimal.Parse((string)(object)value, provider);
			}
			return (result);
		}
	}
}
