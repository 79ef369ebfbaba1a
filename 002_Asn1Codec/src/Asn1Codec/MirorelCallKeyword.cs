/*
 * Runs a named operation from a script as one keyword step and passes each of its result items
 * through the keyword's child blocks, with optional paging, feed formatting and feed caching. The
 * constructor that takes a parse node turns attributes into FormatParser expressions. The
 * constructor that takes strings accepts the same settings plus delegates, and it is the one the
 * code written by GenerateDefault calls. On each execution Run calls Initialize to render the
 * expressions, configure the connection settings and push the input, output and meta items onto
 * the request context. It then runs the operation, and each result comes back through EmitItem and
 * WriteItem. Run's finally block pops what Initialize pushed, restores replaced item-table entries
 * and the previous auth token, and rethrows any exception HandleException left pending.
 */
namespace Asn1Codec {

	using System;
	using System.Collections;
	using MelmeTro;

	/// <summary>
	/// mirorel:call implementation.
	/// Invokes a MIROREL operation within the script execution and does optional
	/// paging on it.
	/// </summary>
sealed internal partial class MirorelCallKeyword : ElementBase, IConditional, DateBound {
		/// <summary>
		/// Each WriteEntry call delivers one result item; EmitItem decides whether it is written,
		/// only saved, or skipped as outside the current page.
		/// </summary>
		void DateBound.WriteEntry(RequestContext j, FeedElement ac) { this.EmitItem(j, ac); }
		/// <summary>
		/// Compile forwards to GenerateCode, which picks an emitter by the builder's runtime type.
		/// </summary>
		void ElementBase.Compile(CodeBuilder j) { this.GenerateCode(j); }
		/// <summary>
		/// Child nodes are offered here; RegisterChild takes catch, else, first, last and finally
		/// blocks off the node and keeps them in fields.
		/// </summary>
		void IConditional.Apply(PathNode2 j) { this.RegisterChild(j); }

	protected internal const int DefaultPageSize = 10; // Default page size.
	private const String SeparatorKey = "_separator";

	/// <summary>
	/// Item-table names claimed in Initialize with NextFreeName; Run's finally removes both entries
	/// when they are non-null.
	/// </summary>
	protected internal String MetaVariableName;
	protected internal String OutputVariableName;

	protected internal FormatParser AuthTypeInput; // HTTP authentication sheme

	/// <summary>
	/// Catch blocks in the order RegisterChild met them; HandleException tries them in that order
	/// and stops at the first one that reports IsCaught.
	/// </summary>
	protected internal ObjectStack2 ExceptionHandlers;
	protected internal FinallyStatement FinallyScript;

	/// <summary>
	/// When non-null, EmitItem routes items to SaveFeed instead of writing them until Run has
	/// stored the saved-feed key under this name, set FeedWritten and emitted the output item once
	/// more.
	/// </summary>
	public String FeedVariable;
	protected internal bool FeedWritten;
	protected internal FormatParser ReturnItem;
	protected internal ElementBase ElseBlock; // else block

	// Attributes
	protected internal FormatParser PageInput; // page
	protected internal FormatParser PageSizeInput; // pagesize
	/// <summary>
	/// Set by every EmitItem call, including items outside the page; Run uses it to choose between
	/// the last block (items seen) and the else block (none).
	/// </summary>
	protected internal bool ItemEmitted; // Records were written.
	/// <summary>
	/// False until the first item is written; that item runs the first block and gets an empty
	/// separator.
	/// </summary>
	protected internal bool SeparatorWritten; // Needed to add a record separator.
	protected internal String FeedName; // Feed cache name.
	protected internal FirstTag FirstBlock; // first
	protected internal MelmeTro.MIRORELFeedFormatter FeedFormatter;
	protected internal FormatParser FormatInput; // format
	/// <summary>
	/// Set by ReplayCache when a cached feed is found; Run then skips the live operation, and with
	/// no feed name SaveFeed and the cache store skip their work too.
	/// </summary>
	protected internal bool ReplayingFromCache;
	protected internal FeedElement InputReference;
	protected internal FormatParser InputItem;
	/// <summary>
	/// Counts every emitted item starting from 1; EmitItem compares it with the page bounds and
	/// WriteItem publishes it as _index.
	/// </summary>
	protected internal int ItemCount;
	protected internal LastKeyword LastBlock; // last

	/// <summary>
	/// Depth passed to SetDepth on each Execute; the parsing constructor takes it from the node's
	/// flags, the other leaves it at 1.
	/// </summary>
	protected internal int ParentIndex;

	/// <summary>
	/// Holds the per-call magic values the run sets: _op, _index, _separator and the feed variable.
	/// </summary>
	protected internal FeedElement MagicAttributes;
	public String MetaKey;
	protected internal FeedElement MetaReference;
	protected internal FormatParser MetaItem;
	protected internal FormatParser HttpMethodInput; // method
	protected internal PathNode2 ParentNode;

	/// <summary>
	/// SavedMetaReference and ItemReference hold the items that were under the meta and out names
	/// before the call pointed those names at its own items; Run's finally puts them back.
	/// </summary>
	protected internal FeedElement SavedMetaReference; // Save the ref to reference _meta
	protected internal FeedElement ItemReference;
	protected internal FeedElement OutputReference;

	protected internal FormatParser OutputItem; // Used to refer to the output of the call with attribute 'output', 'out'
	/// <summary>
	/// Resolved on every run by Initialize from the rendered op name through
	/// Utilities2.OpenResource.
	/// </summary>
	public StoreBase Operation;

	protected internal String OperationName;

	public FormatParser OpInput; // op
	protected internal FormatParser HttpHeadersInput; // http_headers
	public String OutputKey;
	/// <summary>
	/// 1-based page; with PageSize, items (PageNumber-1)*PageSize+1 through PageNumber*PageSize are
	/// written.
	/// </summary>
	protected internal int PageNumber;
	protected internal int PageSize;
	protected internal bool PagingEnabled; // pagination
	protected internal FormatParser PasswordInput; // password
	/// <summary>
	/// Set by HandleException when no catch block took the exception; WriteItem and Run's finally
	/// rethrow it, and while it is set Run skips the last and else blocks and the cache store.
	/// </summary>
	protected internal MelmeTro.MIRORELException PendingException;

	/// <summary>
	/// FeedStarted, HasOutputStream, HasOutputRef and HasInputRef record which pushes Initialize
	/// completed, so Run's finally pops only those; Initialize clears all four before pushing.
	/// </summary>
	protected internal bool FeedStarted;

	protected internal bool HasOutputStream;
	protected internal bool HasInputRef;

	protected internal bool HasOutputRef;

	/// <summary>
	/// Obtained from GetInputBuffer in Initialize; StartFeed, FormatItem and EndFeed write only
	/// when both this and FeedFormatter are set.
	/// </summary>
	protected internal OutputStream TemplateWriter; // Where the feedFormatter wrote the output
	/// <summary>
	/// Entry 0 is a copy of the item on top of the item stack and later entries are copies of
	/// written output items; ReplayCache reads items from index 1 on for that reason.
	/// </summary>
	protected internal ObjectStack2 SavedFeed;
	/// <summary>
	/// Built in Initialize from the feed name, the op and the input query; ReplayCache,
	/// SaveFeedCache and the feed variable all use it.
	/// </summary>
	protected internal String SavedFeedKey;

	protected internal FormatParser UserInput; // User

	protected internal FormatParser AuthTokenInput; // AuthToken

	/// <summary>
	/// Auth token the context held before Initialize; Run's finally restores it whether or not
	/// authtoken changed it.
	/// </summary>
	private String previousAuthToken;
	/// <summary>
	/// Rendered connection settings, registered with the context in Initialize and unregistered in
	/// Run's finally when its Password field is set.
	/// </summary>
	private ConnectionSettings7 connection; // HTTP interface

	private FormatParser separatorInput; // sep

	private FormatParser proxyPortInput; // proxyPort
	private FormatParser proxyAuthTypeInput; // proxyAuthType
	private FormatParser proxySslTypeInput; // proxySSLType

	/// <summary>
	/// Delegates from the string constructor; when non-null they replace the parsed first and last
	/// blocks and the catch-block loop.
	/// </summary>
	private ContextAction onFirst; // onFirst delegate
	private ContextAction onLast; // onLast delegate
	private ErrorHandler onError; // onError delagate

	/// <summary>
	/// Per-instance parse results. IsValid is the silent flag and Label the ignoreprefix list.
	/// Header is the working directory and Footer the file being parsed. The three blocks are proxy
	/// host, proxy user and proxy password. FirstSpan is the otherwise delegate and SecondSpan the
	/// children delegate.
	/// </summary>
	internal sealed class ParseState
	{
		internal bool IsValid;
		internal string Label;
		internal string Header;
		internal string Footer;
		internal FormatParser FirstBlock;
		internal FormatParser SecondBlock;
		internal FormatParser ThirdBlock;
		internal ContextAction FirstSpan;
		internal ContextAction SecondSpan;
	}

	private ParseState options;

	/// <summary>
	/// Builds the keyword from a parsed script node: each non-empty attribute becomes an
	/// expression, most names are matched with EqualsOrdinalIgnoreCase, and an unrecognised name
	/// throws a SourceSyntaxException. Fixed auth and SSL type values are checked here; runtime
	/// expressions skip the check and Initialize validates them once rendered.
	/// </summary>
	public MirorelCallKeyword(PathNode2 j) {
		options = new ParseState();

		MetaVariableName = null;
		OutputVariableName = null;
		AuthTypeInput = null;

		FinallyScript = null;
		object cursor;
		SettingEntry setting;
		String name;
		String value;
		object feed;
		options.IsValid = false;
		FeedVariable = null;
		FeedWritten = false;
		ElseBlock = null;
		SeparatorWritten = false;
		FeedName = null;
		FirstBlock = null;
		FeedFormatter = null;
		FormatInput = null;
		ReplayingFromCache = false;
		ItemCount = 0;
		LastBlock = null;
		ParentIndex = 1;
		MagicAttributes = new FeedElement("mirorel:call magicattrs");
		MetaKey = "_meta";
		Operation = null;
		OperationName = null;
		OutputKey = "_out";
		PageNumber = 1;
		PageSize = -1;
		PagingEnabled = false;
		PendingException = null;
		TemplateWriter = null;
		SavedFeed = null;
		SavedFeedKey = null;
		previousAuthToken = null;
		connection = new ConnectionSettings7();
		separatorInput = null;
		options.Header = null;
		options.Footer = null;
		options.FirstBlock = null;
		proxyPortInput = null;
		options.SecondBlock = null;
		options.ThirdBlock = null;
		proxyAuthTypeInput = null;
		proxySslTypeInput = null;
		onFirst = null;
		onLast = null;
		options.FirstSpan = null;
		options.SecondSpan = null;
		onError = null;
		ItemEmitted = false;

		ParentNode = j;
		ParentIndex = ParentNode.flags;

		// Header and Footer come from the owning document; Initialize passes Header to
		// OpenResource and WriteCachedItems passes Footer to TryLoadSource, the same slots the
		// string constructor fills from workingDirectory and fileBeingParsed.
		options.Header = (String) (object) ParentNode.owner.emptyText;
		options.Footer = (String) (object) ParentNode.owner.xmlDeclaration;

		ExceptionHandlers = new ObjectStack2();
		// A meta attribute replaces this default, so this constructor always leaves a meta name
		// for Initialize to bind.
		MetaItem = new FormatParser("_meta", ParentNode); // Fail Safe

		cursor = j.conditions.CreateCursor();
		while (((ArrayListEnumerator) cursor).HasNext()) {
			setting = (SettingEntry) ((ArrayListEnumerator) cursor).Next();
			name = (String) (object) setting.GetKey();
			value = (String) (object) setting.GetValue();

			// Parameters without a value are ignored
			if (Utilities2.IsEmpty(value)) {
				continue;
			}

			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(MelmeTro.includes.infoModal_rst.GetPathPart<String>(name, 455, 496), "op", 79, 103)) {
				OpInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "in") || ByteConverter.EqualsOrdinalIgnoreCase(name, "input")) {
				InputItem = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "out") || ByteConverter.EqualsOrdinalIgnoreCase(name, "output")) {
				OutputItem = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "meta")) {
				MetaItem = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "return") || ByteConverter.EqualsOrdinalIgnoreCase(name, "diff")) {
				ReturnItem = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "format")) {
				FormatInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "cache") || ByteConverter.EqualsOrdinalIgnoreCase(name, "save")) {
				feed = Utilities2.ParseEndpoint(value);
				// The value must parse to the namespace-level ParseState, not the nested one, and
				// that result must be neither required nor read-only; its Label becomes the feed
				// name.
				if (!(feed is Asn1Codec.ParseState && !(feed as Asn1Codec.ParseState).IsRequired && !((Asn1Codec.ParseState) feed).IsReadOnly)) {
					throw new SourceSyntaxException("mirorel:call", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<String, String>("Invalid attribute name in feed parameter of mirorel:call. Name used :", value, 297, 'Đ'), ParentNode);
				}
				FeedName = (feed as Asn1Codec.ParseState).Label;
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "page")) {
				PageInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "ignoreprefix")) {
				options.Label = value;
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "user")) {
				UserInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "authtoken")) {
				AuthTokenInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "httpMethod")) {
				HttpMethodInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "password")) {
				PasswordInput = new FormatParser(value, ParentNode);
			} else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(name, "sep", 906, 930)) {
				separatorInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "http_headers")) {
				HttpHeadersInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "authtype")) {
				AuthTypeInput = new FormatParser(value, ParentNode);
				// A runtime expression bypasses this check; Initialize repeats it against the
				// rendered value.
				if (!(AuthTypeInput.IsRuntime() || ByteConverter.EqualsOrdinalIgnoreCase(value, "basic") || ByteConverter.EqualsOrdinalIgnoreCase(value, "digest"))) {
					throw new SourceSyntaxException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ParentNode);
				}
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "pagesize")) {
				PageSizeInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "item")) {
				// item sets in and out to the same expression; it conflicts only with in or out
				// attributes processed before it.
				if (!(InputItem == null && OutputItem == null)) {
					throw new SourceSyntaxException("mirorel:call", "Either parameters in & out or parameter item can be specified, not both.", ParentNode);
				}
				InputItem = new FormatParser(value, ParentNode);
				OutputItem = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "proxyHost")) {
				options.FirstBlock = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "proxyPort")) {
				proxyPortInput = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "proxyuser")) {
				options.SecondBlock = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "proxyPassword")) {
				options.ThirdBlock = new FormatParser(value, ParentNode);
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "proxyAuthType")) {
				proxyAuthTypeInput = new FormatParser(value, ParentNode);
				if (!(proxyAuthTypeInput.IsRuntime() || ByteConverter.EqualsOrdinalIgnoreCase(value, "basic") || ByteConverter.EqualsOrdinalIgnoreCase(value, "digest"))) {
					throw new SourceSyntaxException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ParentNode);
				}
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "proxySSLType")) {
				proxySslTypeInput = new FormatParser(value, ParentNode);
				value = MelmeTro.includes.infoModal_rst.GetPathPart<String>(value, 793, 814);
				if (!(proxySslTypeInput.IsRuntime() || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(value, "auto", 890, 850) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(value, "always", 254, 214) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(value, "never", 573, 533) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(value, "tunnel", 439, 415))) {
					throw new SourceSyntaxException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", ParentNode);
				}
			} else {
				throw new SourceSyntaxException("mirorel:call", MessageFormatter.y<String, String, String>("Unknown keyword parameter ", name, ".", 'ʓ', 703), ParentNode);
			}
		}

		// Operation is still null at this point, so this requires the op attribute.
		if (!(Operation != null || OpInput != null)) {
			throw new SourceSyntaxException("mirorel:call", "The parameter op must be specified.", ParentNode);
		}
		// An HTTP method needs an input item, because Initialize builds the request input from the
		// in items.
		if (!(HttpMethodInput == null || InputItem != null)) {
			throw new SourceSyntaxException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", ParentNode);
		}
		// Credentials are all or nothing: user, password and authtype must all be present or all
		// be absent; the proxy check below applies the same rule.
		if (!(UserInput == null && PasswordInput == null && AuthTypeInput == null || UserInput != null && PasswordInput != null && AuthTypeInput != null)) {
			throw new SourceSyntaxException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", ParentNode);
		}
		if (!(options.SecondBlock == null && options.ThirdBlock == null && proxyAuthTypeInput == null || options.SecondBlock != null && options.ThirdBlock != null && proxyAuthTypeInput != null)) {
			throw new SourceSyntaxException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", ParentNode);
		}
	}
	
	/// <summary>
	/// Saves the output of the call in a feed cache.
	/// </summary>
	protected internal void SaveFeed(RequestContext j){
		object entry;

		// Skipped once the feed variable has been written, and also when there is no feed name,
		// unless paging is on and the feed is not a replay. The first entry is a copy of the
		// current item, so readers take result items from index 1.
		bool skip = FeedName == null && (!PagingEnabled || ReplayingFromCache) || FeedWritten;
		if (!skip) {
			if (SavedFeed.GetCount() == 0) {
				entry = new FeedElement("mirorel:call saved feed - meta");
				((FeedElement) entry).MergeChildren(j.PeekItem(), false);
				SavedFeed.InsertAt(0, (FeedElement) entry);
			}
			try {
				// Each later entry copies the current source, which WriteItem has pushed as the
				// item being written.
				entry = new FeedElement("mirorel:call saved_feed");
				((FeedElement) entry).MergeChildren(j.PeekSource(), false);
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(SavedFeed, entry as FeedElement, 1012, 'Ϣ');
			}
			catch (System.Exception) {
			}
		}
	}
	
	/// <summary>
	/// The silent flag lives in options.IsValid; when set, ExecuteChildren also reports the current
	/// source with NotifyTopOperation.
	/// </summary>
	public void SetSilent(bool j) {
		options.IsValid = j;
	}

	public bool GetSilent() {
		return options.IsValid;
	}

	/** {@inheritDoc} */
	public void Forward(PathNode2 j) {
		// Appends the node to this keyword's own parse node, whose descendants ExecuteChildren
		// runs.
		ParentNode.AppendChild(j);
	}

	protected internal void StartFeed(RequestContext j){
		object item;
		String text;

		// Writes the formatter's feed header. The op name is set as the current item's operation
		// attribute only for the FeedStart call, and the finally clears it even when writing
		// fails. IO errors become a MIRORELException.
		bool skip = (object) FeedFormatter == null || TemplateWriter == null;
		if (!skip) {
			item = j.PeekItem();
			(item as FeedElement).SetAttributeValue("operation", MagicAttributes.ResolveValue("_op", true));

			try {
				try {
					text = FeedFormatter.FeedStart((MelmeTro.MIRORELItem) new AttributeItem(j.PeekItem()), (String[]) null);
					if (!Utilities2.IsEmpty(text)) {
						TemplateWriter.u(PemEncodingHelper.EncodeDefault(text));
					}
				} catch (System.IO.IOException ex) {
					throw new MelmeTro.MIRORELException("mirorel:call", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<String, String>("Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. ", MimeCodecException.GetExceptionText(ex), 62, '\u0007'));
				}
			}
			finally {
				(item as FeedElement).AssignAttributeValues("operation", (ObjectStack2) null);
			}
		}
	}
	
	/// <summary>
	/// Writes the formatter's closing text; Run calls it once the operation has finished or its
	/// MIRORELException has been handled, but not after other exceptions, which Run rethrows
	/// wrapped.
	/// </summary>
	protected internal void EndFeed() {
		String text;

		bool skip = (object) FeedFormatter == null || TemplateWriter == null;
		if (!skip) {
			try {
				text = FeedFormatter.FeedEnd();
				if (!Utilities2.IsEmpty(text)) {
					TemplateWriter.u(PemEncodingHelper.EncodeDefault(text));
				}
			} catch (System.IO.IOException) {
				throw new MIRORELException("mirorel:call", "Unable to write feed formatter output to template stream.");
			}
		}
	}
	
	/** {@inheritDoc} */
	public void Execute(RequestContext j) {
		j.NotifyExecutor();
		j.SetDepth(ParentIndex);
		Run(this, j);
	}
	
	/// <summary>
	/// Runs the call, its child blocks and the error handling.
	/// </summary>
	public static void Run(MirorelCallKeyword j, RequestContext ac){
		object opName;
		String itemName;

		try {
			// Initialize must come first: it resolves Operation, pushes the items and fetches the
			// writer that StartFeed uses.
			j.Initialize(ac);
			j.StartFeed(ac);

			try {
				// A return or diff attribute replays items from a file cache instead of calling
				// the operation. Otherwise a paged call first tries the in-memory replay and runs
				// the live operation only if nothing was replayed.
				if (j.ReturnItem != null) {
					j.WriteCachedItems(ac);
				} else {
					if (j.PagingEnabled) {
						j.ReplayCache(ac);
					}
					if (!j.ReplayingFromCache) {
						j.Operation.Execute(ac, false);
					}
				}
			} catch (BreakOutsideLoopException) {
			} catch (MIRORELException ex) {
				// A break ends the call quietly; other script exceptions go to the catch blocks,
				// which may leave PendingException set.
				if (!((object) ex is BreakOutsideLoopException)) {
					j.HandleException(ex, ac);
				}
			} catch (System.Exception ex) {
				// Any other exception becomes a syntax exception naming the op; with _op =
				// getUsers the message starts "Operation getUsers failed with the error: ". With
				// no _op value the name part is empty.
				opName = j.MagicAttributes.ResolveValue("_op", true);
				if (opName as String == null) {
					opName = "";
				} else {
					opName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<String, String>((String) opName, " ", 234, 'Ó');
				}
				throw new SourceSyntaxException("mirorel:call", ParameterHandlerBase.ConcatStrings<String, String, String, String>("Operation ", opName as String, "failed with the error: ", MimeCodecException.GetExceptionText(ex), 'ϫ', 962), j.ParentNode);
			}
			j.EndFeed();
			try {
				// With no error pending, the last block runs when any item was emitted and the
				// else block when none was.
				if ((object) j.PendingException == null) {
					if (j.ItemEmitted) {
						j.ExecuteLast(ac);
					}
					if (!j.ItemEmitted) {
						j.ExecuteCatch(ac);
					}
				}
			} catch (MIRORELException ex) {
				j.HandleException(ex, ac);
			}
			// Same condition as in SaveFeed: store the cache unless there is no feed name and
			// paging is off or replayed, and never while an error is pending.
			if (!(j.FeedName == null && (!j.PagingEnabled || j.ReplayingFromCache) || (object) j.PendingException != null)) {
				j.SaveFeedCache(ac);
			}
			// With a feed variable set, items were only saved so far; the cache key is published
			// in the variable, and the output item is emitted once more, now written because
			// FeedWritten is true.
			if (j.FeedVariable != null) {
				j.MagicAttributes.SetAttribute(j.FeedVariable, j.SavedFeedKey);
				j.FeedWritten = true;
				j.EmitItem(ac, j.OutputReference);
			}
		}
		finally {
			// Undo Initialize's pushes according to its flags, pairing PushOperation with
			// PopOperationSafe, PushInput with PopResultItem, PushSource with PopSource and
			// PushItem with PopItem.
			if (j.FeedStarted) {
				ac.PopOperationSafe();
			}
			if (j.HasOutputStream) {
				ac.PopResultItem();
			}
			if (j.HasOutputRef) {
				ac.PopSource();
			}

			// Release the temporary output and meta names claimed with NextFreeName.
			if (j.OutputVariableName != null) {
				ac.GetItemTable().RemoveAndReturn(j.OutputVariableName);
			}

			if (j.MetaVariableName != null) {
				ac.GetItemTable().RemoveAndReturn(j.MetaVariableName);
			}

			if (j.HasInputRef) {
				ac.PopItem();
			}

			// Restored on every exit, so a token set by authtoken lasts only for this call.
			ac.output.AuthToken = j.previousAuthToken;
			// Initialize assigns Password from the rendered op before it registers the connection.
			if (j.connection.Password != null) {
				ac.UnregisterHandler(j.connection);
			}

			// Put back the items that were under the out and meta names before the call; with
			// out="res", an existing res item displaced by the call's output item is restored
			// here.
			if (!(j.OutputItem == null || j.ItemReference == null)) {
				itemName = Utilities2.ToItemName(j.OutputItem.Render(ac));
				ac.GetItemTable().Put(itemName, j.ItemReference);
			}

			if (!(j.MetaItem == null || j.SavedMetaReference == null)) {
				itemName = Utilities2.ToItemName(j.MetaItem.Render(ac));
				ac.GetItemTable().Put(itemName, j.SavedMetaReference);
			}

			// The pending exception is rethrown only after all cleanup above, so the context is
			// restored even when the call fails.
			if ((object) j.PendingException != null) {
				throw j.PendingException;
			}
		}
	}
	
	/// <summary>
	/// In ExecuteFirst, ExecuteLast and ExecuteCatch, a delegate from compiled code takes
	/// precedence over the parsed block.
	/// </summary>
	protected internal void ExecuteFirst(RequestContext j){
		if (onFirst != null) {
			onFirst.Invoke(j);
		} else if (FirstBlock != null) {
			FirstBlock.EmitChildren(j);
		}
	}
	
	protected internal void ExecuteLast(RequestContext j){
		if (onLast != null) {
			onLast.Invoke(j);
		} else if (LastBlock != null) {
			LastBlock.Execute(j);
		}
	}
	
	/// <summary>
	/// Run calls this when no item was emitted; the otherwise delegate wins over the parsed else
	/// block.
	/// </summary>
	protected internal void ExecuteCatch(RequestContext j){
		if (options.FirstSpan != null) {
			options.FirstSpan.Invoke(j);
		} else if (ElseBlock != null) {
			ElseBlock.Execute(j);
		}
	}
	
	/// <summary>
	/// Runs the keyword body once per written item, either through the compiled children delegate
	/// or by executing each descendant node's element in order, skipping nodes without one.
	/// </summary>
	protected internal void ExecuteChildren(RequestContext j){
		System.Collections.ArrayList children;
		object cursor;
		ElementBase child;

		if (options.SecondSpan != null) {
			options.SecondSpan.Invoke(j);
		} else {
			if (ParentNode != null) {
				children = ParentNode.GetDescendants();
				cursor = ((object) children as ObjectStack2).CreateCursor();
				while (((ArrayListEnumerator) cursor).HasNext()) {
					child = (ElementBase) ((PathNode2) ((ArrayListEnumerator) cursor).Next()).tag;
					if (child != null) {
						child.Execute(j);
					}
				}
			}
			// Only this interpreted branch reports the current source when the call is silent.
			if (options.IsValid) {
				j.NotifyTopOperation(j.PeekSource());
			}
		}
	}
	
	/** {@inheritDoc} */
	public void EmitItem(RequestContext j, FeedElement ac){
		// ItemCount includes every item, written or not, so page bounds follow the operation's
		// output order. With PageNumber 2 and PageSize 10, items 11 through 20 are written: item
		// 10 fails ItemCount > 10 and item 21 fails ItemCount <= 20. With paging off every item is
		// in range.
		ItemCount++;
		ItemEmitted = true;
		bool inPage = !PagingEnabled || ItemCount > (PageNumber - 1) * PageSize && !(ItemCount > PageNumber * PageSize);
		// A null item still counts toward the page but is not written. Until the feed variable has
		// been published, in-range items are only saved.
		if (inPage && ac != null) {
			if (FeedVariable == null || FeedWritten) {
				WriteItem(j, ac);
			} else {
				SaveFeed(j);
			}
		}
	}
	
	/// <summary>
	/// Writes an output item.
	/// </summary>
	protected internal void WriteItem(RequestContext j, FeedElement ac){
		// _index is this item's 1-based ItemCount.
		MagicAttributes.SetAttribute("_index", ColumnVisitor.ConcatToString<object, object>("", (object) ItemCount, 307, 383));
		String separator;
		MIRORELException pending;

		try {
			// The separator defaults to a comma, may be rendered from sep, and is forced empty for
			// the first item. Children that output _separator before each item therefore produce
			// a,b,c with no leading comma.
			separator = ",";
			if (separatorInput != null) {
				separator = separatorInput.Render(j);
			}

			// The item is pushed both as input and as source for the children; the finally pops
			// both, with the same PopResultItem and PopSource pairing that Run uses.
			j.PushInput(ac);
			j.PushSource(ac);
			if (!SeparatorWritten) {
				ExecuteFirst(j);
				separator = "";
			}
			SeparatorWritten = true;
			MagicAttributes.SetAttributeValue("_separator", separator);
			ExecuteChildren(j);

			if (!((object) FeedFormatter == null || TemplateWriter == null)) {
				FormatItem(ac);
			}
			// SaveFeed copies the current source, which is still this item until the finally pops
			// it.
			SaveFeed(j);
		}
		catch (BreakException) {
		}
		catch (MIRORELException ex) {
			// A break inside the children ends only this item; script exceptions go to the catch
			// blocks.
			HandleException(ex, j);
		} finally {
			try {
				// The finally script runs for every item, even when the children failed.
				if (FinallyScript != null) {
					FinallyScript.ExecuteChildren(j);
				}
			}
			finally {
				// All attributes are removed from the item after each pass, before the pops.
				ac.RemoveAttribute("*");
				j.PopResultItem();
				j.PopSource();

				// The field is cleared before the rethrow, so this exception is not kept for a
				// later item or run.
				if ((object) PendingException != null) {
					pending = PendingException;
					PendingException = null;
					throw pending;
				}
			}
		}
	}
	
	/// <summary>
	/// Takes the input item, formats it with the feed formatter and writes it to the template output.
	/// </summary>
	protected internal void FormatItem(FeedElement j){
		String text;

		// Formats the result of CloneItem rather than the item itself and writes any non-empty
		// text; IO errors become a MIRORELException.
		bool skip = (object) FeedFormatter == null || TemplateWriter == null;
		if (!skip) {
			try {
				text = FeedFormatter.FormatItem((MelmeTro.MIRORELItem) new AttributeItem(FeedElement.CloneItem(j, false)));
				if (!Utilities2.IsEmpty(text)) {
					TemplateWriter.u(PemEncodingHelper.EncodeDefault(text));
				}
			} catch (System.IO.IOException ex) {
				throw new MelmeTro.MIRORELException("mirorel:call", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<String, String>("Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. ", MimeCodecException.GetExceptionText(ex), 899, 'κ'));
			}
		}
	}
	
	/// <summary>
	/// Does error handling logic depending on the policy and fails on exception if necessary.
	/// </summary>
	protected internal bool HandleException(MIRORELException j, RequestContext ac){
		bool caught;
		CatchStatement handler;
		bool result;

		// The onError delegate, when present, decides alone and its result is returned. Otherwise
		// each catch block, in registration order, gets the exception and runs, and the first one
		// reporting IsCaught ends the search. If none does, the exception is left pending for the
		// caller to rethrow after cleanup. This branch always returns true.
		if (onError != null) {
			result = onError.Invoke(j, ac);
		} else {
			caught = false;
			try {
				for (int index = 0; index < ExceptionHandlers.GetCount(); index++) {
					handler = (CatchStatement) ExceptionHandlers.GetAt(index);
					handler.SetException(j);
					handler.Execute(ac);

					if (caught = handler.IsCaught()) {
						break;
					}
				}
			} catch (MIRORELException ex) {
				PendingException = ex;
			}

			if (!caught) {
				PendingException = j;
			}

			result = true;
		}

		return result;
	}
	
	/// <summary>
	/// Resets the per-run counters and push flags first, so Run's finally never acts on flags left
	/// by an earlier run of this instance.
	/// </summary>
	protected internal void Initialize(RequestContext j){
		SeparatorWritten = false;
		ReplayingFromCache = false;
		ItemEmitted = false;
		PendingException = null;
		ItemCount = 0;

		HasOutputRef = false;

		HasOutputStream = false;
		HasInputRef = false;
		FeedStarted = false;

		// The op is rendered and recorded as _op before the operation is loaded; a load failure
		// becomes a syntax exception naming the op.
		String opName = OpInput.Render(j);
		try {
			MagicAttributes.SetAttributeValue("_op", opName);
			Operation = Utilities2.OpenResource(j, options.Header, opName);
		} catch (MIRORELException ex) {
			throw new SourceSyntaxException("mirorel:call", ParameterHandlerBase.ConcatStrings<String, String, String, String>("Unable to load the operation ", opName, ".", IdentifierFormatter.GetExceptionMessage<MIRORELException>(ex, 'Á', 199), '\u0379', 848), ParentNode);
		}

		String authType;
		String sslType;
		String page;
		int size;
		System.Collections.ArrayList prefixes, inputNames;
		object inputItem, attributeNames;
		String attributeName;
		object attributeValues;
		String itemName;
		String query;
		int queryIndex;

		// A feed variable with no cache name falls back to the feed name "feed".
		if (!(FeedVariable == null || FeedName != null)) {
			FeedName = "feed";
		}

		// Connection fields are filled from the rendered expressions: op into Password, user into
		// Domain, password into ContentType, authtoken into ProxyServer, method into Host, headers
		// into UserName, proxy host into CustomHeader, proxy port into RetryCount, proxy user into
		// Url and proxy password into Referer.
		connection.Password = OpInput.Render(j);
		// Saved before authtoken can overwrite it, so Run's finally can restore it.
		previousAuthToken = j.output.AuthToken;

		if (UserInput != null) {
			connection.Domain = UserInput.Render(j);
		}

		if (PasswordInput != null) {
			connection.ContentType = PasswordInput.Render(j);
		}

		if (AuthTokenInput != null) {
			connection.ProxyServer = AuthTokenInput.Render(j);
			j.output.AuthToken = connection.ProxyServer;
		}

		if (HttpMethodInput != null) {
			connection.Host = HttpMethodInput.Render(j);
		}

		// Checked again here because runtime expressions passed the constructor unchecked; basic
		// maps to 0 and digest to 1. The proxy auth type below uses the same codes.
		if (AuthTypeInput != null) {
			authType = AuthTypeInput.Render(j);
			if (ByteConverter.EqualsOrdinalIgnoreCase(authType, "basic")) {
				connection.SocketHandle = 0;
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(authType, "digest")) {
				connection.SocketHandle = 1;
			} else {
				throw new SourceSyntaxException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ParentNode);
			}
		}

		if (HttpHeadersInput != null) {
			connection.UserName = HttpHeadersInput.Render(j);
		}

		// Proxy configurations
		if (options.FirstBlock != null) {
			connection.CustomHeader = options.FirstBlock.Render(j);
		}

		if (proxyPortInput != null) {
			connection.RetryCount = Utilities2.ParseIntOrZero(proxyPortInput.Render(j));
		}

		if (options.SecondBlock != null) {
			connection.Url = options.SecondBlock.Render(j);
		}

		if (options.ThirdBlock != null) {
			connection.Referer = options.ThirdBlock.Render(j);
		}

		if (proxyAuthTypeInput != null) {
			authType = proxyAuthTypeInput.Render(j);
			if (ByteConverter.EqualsOrdinalIgnoreCase(authType, "basic")) {
				connection.ProxyPort = 0;
			} else if (ByteConverter.EqualsOrdinalIgnoreCase(authType, "digest")) {
				connection.ProxyPort = 1;
			} else {
				throw new SourceSyntaxException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ParentNode);
			}
		}

		// The SSL type maps auto, always, never and tunnel to 0 through 3 in LocalPort; any other
		// rendered value throws.
		if (proxySslTypeInput != null) {
			sslType = proxySslTypeInput.Render(j);
			sslType = MelmeTro.includes.infoModal_rst.GetPathPart<String>(sslType, 778, 829);
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(sslType, "auto", 940, 900)) {
				connection.LocalPort = 0;
			} else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(sslType, "always", 658, 698)) {
				connection.LocalPort = 1;
			} else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(sslType, "never", 496, 472)) {
				connection.LocalPort = 2;
			} else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<String, String>(sslType, "tunnel", 745, 705)) {
				connection.LocalPort = 3;
			} else {
				throw new SourceSyntaxException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", ParentNode);
			}
		}

		// Registered before the paging and item setup, so a failure below still reaches Run's
		// finally, which unregisters it.
		j.RegisterHandler(connection);
		// A numeric page turns paging on; a positive page gets size 10 unless pagesize gives a
		// positive size. With page=3 and pagesize=25, PageNumber is 3 and PageSize 25, so items 51
		// to 75 are written.
		if (PageInput != null) {
			page = PageInput.Render(j);
			if (Utilities2.TryParseInt(page)) {
				PageNumber = Utilities2.ParseIntOrZero(page);
				if (PageNumber > 0) {
					PageSize = 10;
					if (PageSizeInput != null) {
						size = Utilities2.ParseIntOrZero(PageSizeInput.Render(j));
						if (size > 0) {
							PageSize = size;
						}
					}
				}
				PagingEnabled = true;
			}
		}
		// pagesize on its own also turns paging on: a missing or non-numeric page means page 1,
		// and a non-positive size means 10. pagesize=5 with no page writes items 1 to 5.
		if (PageSizeInput != null) {
			page = PageInput != null ? PageInput.Render(j) : "1";
			if (Utilities2.TryParseInt(page)) {
				PageNumber = Utilities2.ParseIntOrZero(page);
			} else {
				PageNumber = 1;
			}

			size = Utilities2.ParseIntOrZero(PageSizeInput.Render(j));
			if (size > 0) {
				PageSize = size;
			} else {
				PageSize = 10;
			}
			PagingEnabled = true;
		}

		if (FormatInput != null) {
			FeedFormatter = j.GetFeedFormatter(FormatInput.Render(j));
		}

		// FeedStarted is set right after the push, so Run's finally pops the operation even if a
		// later step throws.
		j.PushOperation(this);
		FeedStarted = true;
		TemplateWriter = j.GetInputBuffer();
		// Output and meta item names are derived from OutputKey and MetaKey through NextFreeName,
		// and Run's finally removes them.
		OutputVariableName = j.NextFreeName(OutputKey);
		OutputReference = j.GetOrAddItem(OutputVariableName);

		// Support an ignoreprefix attribute
		if (options.Label != null) {
			prefixes = Utilities2.SplitWords(options.Label, ",");
			if (((ObjectStack2) (object) prefixes).GetCount() > 0) {
				OutputReference.SetValues((ObjectStack2) (object) prefixes);
			}
		}
		OutputReference.ValidateChildren();
		OutputReference.RemoveChild(MagicAttributes);
		MetaVariableName = j.NextFreeName(MetaKey);
		MetaReference = j.GetOrAddItem(MetaVariableName);

		// The rendered in value is split into item names, and each must exist. Working from the
		// last name back to the first, all attributes of every named item are assigned onto a new
		// input item.
		if (InputItem != null) {
			inputNames = Utilities2.SplitWords(MelmeTro.includes.infoModal_rst.GetPathPart<String>(InputItem.Render(j), 83, 100), null);

			InputReference = new FeedElement("mirorel:call input_reference");
			for (int index = ((ObjectStack2) (object) inputNames).GetCount() - 1; index >= 0; index--) {
				inputItem = j.TryFindItem((String) ((ObjectStack2) (object) inputNames).GetAt(index));
				if ((FeedElement) inputItem == null) {
					throw new SourceSyntaxException("mirorel:call", MessageFormatter.y<String, String, String>("Item ", InputItem.Render(j), " used as an input item does not exist.", 'ģ', 271), ParentNode);
				}

				attributeNames = (inputItem as FeedElement).SelectItems("*", true);
				for (int attr = 0; attr < ((ObjectStack2) attributeNames).GetCount(); attr++) {
					attributeName = (String) ((ObjectStack2) attributeNames).GetAt(attr);
					attributeValues = (inputItem as FeedElement).FindValues(attributeName, true);
					InputReference.AssignAttributeValues(attributeName, attributeValues as ObjectStack2);
				}
			}
		}

		// The out name points at this call's output item for the duration of the call, and the
		// item previously under it is kept in ItemReference for Run to restore; the meta name
		// below is handled the same way.
		if (OutputItem != null) {
			itemName = Utilities2.ToItemName(OutputItem.Render(j));
			ItemReference = j.GetOrAddItem(itemName);
			OutputReference.RemoveChild(ItemReference);
			j.GetItemTable().Put(itemName, OutputReference);
		}

		if (MetaItem != null) {
			itemName = Utilities2.ToItemName(MetaItem.Render(j));
			SavedMetaReference = j.GetOrAddItem(itemName);
			MetaReference.RemoveChild(SavedMetaReference);
			j.GetItemTable().Put(itemName, MetaReference);
		}

		// A cache key is needed for a named feed or for paging. Feed name feed, op users and query
		// a=1 give feed/users?a=1, or feed/users&a=1 when the op already holds a ?. That key is
		// then encoded and given a fixed cache prefix.
		if (!(FeedName == null && !PagingEnabled)) {
			SavedFeed = new ObjectStack2();
			// The saved feed key is the cache end point for the op
			SavedFeedKey = MessageFormatter.y<String, String, String>(FeedName, "/", OpInput.Render(j), 'Ơ', 396);
			// The query comes from the input item when in was given and otherwise from the current
			// result item, so different inputs get different cache keys.
			query = InputItem != null ? Utilities2.BuildQueryString(InputReference) : Utilities2.BuildQueryString(j.PeekResultItem());
			if (!MelmeTro.unauth_rst.StringsEqual<String, String>(query, "", 521, 628)) {
				queryIndex = ResponseState.FindCharIndex<String>(SavedFeedKey, '?', 'τ', 'ϸ');
				SavedFeedKey = MessageFormatter.y<String, String, String>(SavedFeedKey, queryIndex == -1 ? "?" : "&", query, '»', 151);
			}
			SavedFeedKey = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<String, String>("rsbcache://local/mem/", Utilities2.EncodeText(SavedFeedKey), 347, 'Ţ');
		}

		// Each push sets its flag at once, so Run's finally pops exactly the pushes that happened.
		if (InputReference != null) {
			j.PushInput(InputReference);
			HasOutputStream = true;
		}

		if (OutputReference != null) {
			j.PushSource(OutputReference);
			HasOutputRef = true;
		}

		if (MetaReference != null) {
			j.PushItem(MetaReference);
			HasInputRef = true;
		}

		OutputReference.RemoveChild(j.PeekResultItem());
	}
	
	/// <summary>
	/// Replays the saved feed for the current page from the HTTP cache when it is available.
	/// </summary>
	protected internal void ReplayCache(RequestContext j){
		ObjectStack2 cached;
		object meta;

		// Works only inside an HTTP context. The entry under SavedFeedKey must hold the meta entry
		// plus at least one item, so the count must be above 1.
		if (CertificateSequence.GetHttpContext('˯', 710) != null) {
			cached = (ObjectStack2) EvdeFen.Functions.SIN.h<String, System.Web.Caching.Cache>(RecordMapper.y<System.Web.HttpContext>(CertificateSequence.GetHttpContext('β', 923), 182, 183), SavedFeedKey, 747, 766);
			if (!(cached == null || !(cached.GetCount() > 1))) {
				ReplayingFromCache = true;
				try {
					meta = new FeedElement();
					(meta as FeedElement).RemoveChild((FeedElement) cached.GetAt(0));
					j.PushItem(meta as FeedElement);
					// Each cached item is placed at the front of the output item's children for
					// one NotifyOperation and removed in a finally, leaving the output item's
					// children as they were.
					for (int index = 1; index < cached.GetCount(); index++) {
						OutputReference.GetChildren().InsertItem((FeedElement) cached.GetAt(index), 0);
						try {
							j.NotifyOperation(OutputReference);
						}
						finally {
							OutputReference.GetChildren().DeleteAt(0);
						}
					}
				}
				finally {
					j.PopItem();
				}
			}
		}
	}
	
	protected internal void WriteCachedItems(RequestContext j){

		// Reads a keyed file cache whose file name is the rendered return value resolved against
		// the application path, and replays each entry through the output item; entry 0 is
		// skipped, as in ReplayCache.
		FeedCache cache = new FeedCache(Utilities2.TryLoadSource(options.Footer), OpInput.Render(j));
		cache.State = FeedCache.StateIdle;
		cache.CacheMode = FeedCache.ModeFile;
		cache.FileName = Utilities2.ResolveAppPath(j, ReturnItem.Render(j));
		cache.isKeyed = true;
		cache.Merge(j);

		for (int index = 1; index < cache.GetCount(); index++) {
			OutputReference.MergeChildren(cache.GetItem(index), false);
			j.NotifyOperation(OutputReference);
			// Attributes are cleared after each entry so the next merge starts from an empty
			// output item.
			OutputReference.RemoveAttribute("*");
		}
	}
	
	/** {@inheritDoc} */
	public void RegisterChild(PathNode2 j){

		// Special blocks are detached from the node and kept in fields, and catch blocks
		// accumulate in order. A later else, first or last block replaces an earlier one, a second
		// finally block is an error, and other children stay on the node for ExecuteChildren.
		if (j.tag is CatchStatement) {
			ParentNode.RemoveChild(j);
			ExceptionHandlers.Push(j.tag);
		} else if (j.tag is ElseHandler) {
			ParentNode.RemoveChild(j);
			ElseBlock = (ElseHandler) j.tag;
		} else if (j.tag is FirstTag) {
			ParentNode.RemoveChild(j);
			FirstBlock = (FirstTag) j.tag;
		} else if (j.tag is LastKeyword) {
			ParentNode.RemoveChild(j);
			LastBlock = (LastKeyword) j.tag;
		} else if (j.tag is FinallyStatement) {
			if (FinallyScript == null) {
				FinallyScript = (FinallyStatement) j.tag;
			} else {
				throw new SourceSyntaxException("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", ParentNode);
			}
			ParentNode.RemoveChild(j);
		}
	}
	
	/// <summary>
	/// Registers the saved feed under its name and stores it with the request.
	/// </summary>
	protected internal void SaveFeedCache(RequestContext j){
		object feed, feeds;

		// Only a named feed is stored. The endpoint's Source names an attribute on the shared
		// _feeds item that receives the key, and the saved list goes into the context globals
		// under that key. A call with paging but no feed name reaches here yet stores nothing.
		if (FeedName != null) {
			feed = Utilities2.ParseEndpoint(FeedName);
			feeds = j.GetOrAddItem("_feeds");
			(feeds as FeedElement).SetAttribute((feed as Asn1Codec.ParseState).Source, SavedFeedKey);

			j.globals.Put(SavedFeedKey, SavedFeed);
		}
	}
	
	/// <summary>
	/// Constructor used when the call made to mirorel:call is made from a dynamic class itself.
	/// </summary>
	public MirorelCallKeyword(String op, String input, String output, String meta, String returnItem, String format, String feed, String page, String ignorePrefix, String user, String authToken, String httpMethod, String password, String separator, String httpHeaders, String authType, String pageSize, String workingDirectory, String fileBeingParsed, String proxyHost, String proxyPort, String proxyUser, String proxyPassword, String proxyAuthType, String proxySslType, bool silent, ContextAction first, ContextAction children, ContextAction last, ContextAction otherwise, ErrorHandler error) {
		// Counterpart of the parsing constructor for compiled code. Strings become expressions
		// with no parse node, and null means the attribute was absent. The delegates stand in for
		// the parsed child blocks. No attribute checks run here; Initialize still checks auth and
		// SSL types.
		options = new ParseState();

		MetaVariableName = null;
		OutputVariableName = null;
		AuthTypeInput = null;
		FinallyScript = null;
		options.IsValid = false;
		FeedVariable = null;
		FeedWritten = false;
		ElseBlock = null;
		SeparatorWritten = false;
		FeedName = null;
		FirstBlock = null;
		FeedFormatter = null;
		FormatInput = null;
		ReplayingFromCache = false;
		ItemCount = 0;
		LastBlock = null;
		ParentIndex = 1;
		MagicAttributes = new FeedElement("mirorel:call magicattrs");
		MetaKey = "_meta";
		Operation = null;
		OperationName = null;
		OutputKey = "_out";
		PageNumber = 1;
		PageSize = -1;
		PagingEnabled = false;
		PendingException = null;
		TemplateWriter = null;
		SavedFeed = null;
		SavedFeedKey = null;
		previousAuthToken = null;
		connection = new ConnectionSettings7();
		separatorInput = null;
		options.Header = null;
		options.Footer = null;
		options.FirstBlock = null;
		proxyPortInput = null;
		options.SecondBlock = null;
		options.ThirdBlock = null;
		proxyAuthTypeInput = null;
		proxySslTypeInput = null;
		onFirst = null;
		onLast = null;
		options.FirstSpan = null;
		options.SecondSpan = null;
		onError = null;

		// children goes to SecondSpan and otherwise to FirstSpan, which ExecuteChildren and
		// ExecuteCatch invoke.
		onFirst = first;
		options.SecondSpan = children;
		onLast = last;
		options.FirstSpan = otherwise;
		onError = error;
		ItemEmitted = false;
		ExceptionHandlers = new ObjectStack2();
		// ParentNode is still null in this constructor, so the default meta expression has no
		// node.
		MetaItem = new FormatParser("_meta", ParentNode); // fail safe
		options.Header = workingDirectory;
		options.Footer = fileBeingParsed;
		// The feed name is taken as given, without the endpoint check the parsing constructor
		// applies.
		FeedName = feed;
		options.IsValid = silent;

		if (op != null) {
			OpInput = new FormatParser(op, (PathNode2) null);
		}
		if (input != null) {
			InputItem = new FormatParser(input, (PathNode2) null);
		}
		if (output != null) {
			OutputItem = new FormatParser(output, (PathNode2) null);
		}
		if (meta != null) {
			MetaItem = new FormatParser(meta, (PathNode2) null);
		}
		if (returnItem != null) {
			ReturnItem = new FormatParser(returnItem, (PathNode2) null);
		}
		if (format != null) {
			FormatInput = new FormatParser(format, (PathNode2) null);
		}
		if (page != null) {
			PageInput = new FormatParser(page, (PathNode2) null);
		}
		if (ignorePrefix != null) {
			options.Label = ignorePrefix;
		}
		if (user != null) {
			UserInput = new FormatParser(user, (PathNode2) null);
		}
		if (authToken != null) {
			AuthTokenInput = new FormatParser(authToken, (PathNode2) null);
		}
		if (httpMethod != null) {
			HttpMethodInput = new FormatParser(httpMethod, (PathNode2) null);
		}
		if (password != null) {
			PasswordInput = new FormatParser(password, (PathNode2) null);
		}
		if (separator != null) {
			separatorInput = new FormatParser(separator, (PathNode2) null);
		}
		if (httpHeaders != null) {
			HttpHeadersInput = new FormatParser(httpHeaders, (PathNode2) null);
		}
		if (pageSize != null) {
			PageSizeInput = new FormatParser(pageSize, (PathNode2) null);
		}
		if (authType != null) {
			AuthTypeInput = new FormatParser(authType, (PathNode2) null);
		}
		if (proxyHost != null) {
			options.FirstBlock = new FormatParser(proxyHost, (PathNode2) null);
		}
		if (proxyPort != null) {
			proxyPortInput = new FormatParser(proxyPort, (PathNode2) null);
		}
		if (proxyUser != null) {
			options.SecondBlock = new FormatParser(proxyUser, (PathNode2) null);
		}
		if (proxyPassword != null) {
			options.ThirdBlock = new FormatParser(proxyPassword, (PathNode2) null);
		}
		if (proxyAuthType != null) {
			proxyAuthTypeInput = new FormatParser(proxyAuthType, (PathNode2) null);
		}
		if (proxySslType != null) {
			proxySslTypeInput = new FormatParser(proxySslType, (PathNode2) null);
		}
	}
	
	/** {@inheritDoc} */
	public void GenerateCode(CodeBuilder j) {
		// Dispatches on the builder's runtime type; any other builder gets ThrowUnsupported.
		if ((object) j is DefaultCodeBuilder) {
			GenerateDefault((DefaultCodeBuilder) (object) j);
		} else if ((object) j is AspxCodeBuilder) {
			GenerateAspx((AspxCodeBuilder) (object) j);
		} else if ((object) j is JspCodeBuilder) {
			GenerateJsp((JspCodeBuilder) (object) j);
		} else {
			j.ThrowUnsupported("mirorel:call");
		}
	}
	
	private void GenerateDefault(DefaultCodeBuilder j){
		System.Collections.ArrayList children;
		object cursor;
		ElementBase child;

		if (ParentNode != null) {
			j.WriteCommentFor(ParentNode).NewLine();
		}

		// Emits an Exec call around a constructor call carrying this keyword's settings, followed
		// by the context variable.
		j.Write("MIRORELCallKeyWord.Exec(");
		// The 26 arguments follow the string constructor's parameters up to silent; the
		// working-directory and file slots are passed as the strings getWorkingDirectory() and
		// getFileBeingParsed().
		object[] args = new object[26];
		args[0] = OpInput;
		args[1] = InputItem;
		args[2] = OutputItem;
		args[3] = MetaItem;
		args[4] = ReturnItem;
		args[5] = FormatInput;
		args[6] = FeedName;
		args[7] = PageInput;
		args[8] = options.Label;
		args[9] = UserInput;
		args[10] = AuthTokenInput;
		args[11] = HttpMethodInput;
		args[12] = PasswordInput;
		args[13] = separatorInput;
		args[14] = HttpHeadersInput;
		args[15] = AuthTypeInput;
		args[16] = PageSizeInput;
		args[17] = "getWorkingDirectory()";
		args[18] = "getFileBeingParsed()";
		args[19] = options.FirstBlock;
		args[20] = proxyPortInput;
		args[21] = options.SecondBlock;
		args[22] = options.ThirdBlock;
		args[23] = proxyAuthTypeInput;
		args[24] = proxySslTypeInput;
		args[25] = options.IsValid;
		j.WriteConstructorCall("MIRORELCallKeyword", args);

		children = ParentNode.GetDescendants();

		// With no first, children, last, else or catch blocks, the five delegate slots get null
		// markers instead of a body.
		bool empty = FirstBlock == null && ((ObjectStack2) (object) children).GetCount() <= 0 && LastBlock == null && ElseBlock == null && !(ExceptionHandlers.GetCount() > 0);
		if (!empty) {
			// Backs over the last character written by WriteConstructorCall and opens a body. Each
			// slot below becomes either a method or a null marker, in the order first, children,
			// last, else, error that the string constructor expects.
			j.Backspace(1).Write("/*@*/) {/*@*/").NewLine().Indent();

			// execFirst
			if (FirstBlock != null) {
				j.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(j.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
				FirstBlock.CompileNode(j);
				j.Outdent().Write("}").NewLine();
				j.ReleaseContextVariable();
			} else {
				j.Write("/*#, null#*/");
			}

			// execChildren
			if (((ObjectStack2) (object) children).GetCount() > 0) {
				j.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(j.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();

				cursor = ((ObjectStack2) (object) children).CreateCursor();
				while (((ArrayListEnumerator) cursor).HasNext()) {
					child = (ElementBase) ((PathNode2) ((ArrayListEnumerator) cursor).Next()).tag;
					if (child != null) {
						child.Compile(j);
					}
				}

				j.Outdent().Write("}").NewLine();
				j.ReleaseContextVariable();
			} else {
				j.Write("/*#, null#*/");
			}

			// execLast
			if (LastBlock != null) {
				j.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(j.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
				((ElementBase)LastBlock).Compile(j);
				j.Outdent().Write("}").NewLine();
				j.ReleaseContextVariable();
			} else {
				j.Write("/*#, null#*/");
			}

			// execElse
			if (ElseBlock != null) {
				j.Write("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").Write(j.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
				ElseBlock.Compile(j);
				j.Outdent().Write("}").NewLine();
				j.ReleaseContextVariable();
			} else {
				j.Write("/*#, null#*/");
			}

			// processException
			if (ExceptionHandlers.GetCount() > 0) {
				// The emitted handler mirrors HandleException: compiled catch blocks set caughtEx,
				// an uncaught exception is rethrown, and otherwise true is returned.
				j.Write(MessageFormatter.y<String, String, String>("/*@*/protected boolean processException/*@*//*#, delegate#*/(MIRORELException ", j.DeclareVariable("exr"), ", MIRORELIntContext ", '¢', 142)).Write(j.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();

				j.Write("boolean ").Write(j.DeclareVariable("caughtEx")).Write(" = false").EndStatement();

				j.Write("/*##if !OFFICE365#*/").NewLine();
				for (int index = 0; index < ExceptionHandlers.GetCount(); index++) {
					((CatchStatement) ExceptionHandlers.GetAt(index)).Compile(j);
				}
				j.Write("/*##endif#*/").NewLine();

				j.Write("if(!").Write(j.GetVariable("caughtEx")).Write(") throw ").Write(j.GetVariable("exr")).EndStatement();
				j.Write("return true").EndStatement();

				j.Outdent().Write("}").NewLine().NewLine();
				j.ReleaseVariable("caughtEx");
				j.ReleaseVariable("exr");
				j.ReleaseContextVariable();
			} else {
				j.Write("/*#, null#*/");
			}

			j.Outdent().Write("/*@*/}/*@*//*#)#*/");
		} else {
			j.Backspace(1).Write("/*#, null, null, null, null, null#*/)");
		}

		// Parameters
		j.Write(", ").Write(j.GetContextVariable()).Write(")").EndStatement();
	}
	
	private void GenerateAspx(AspxCodeBuilder j){
		// If datasource is a reference to a variable
		bool runtime = OpInput.IsRuntime();

		// A literal op is written quoted into a Call on the context variable, followed by the
		// silent flag. A runtime op is wrapped in the context's Eval, and its flag text is
		// lower-cased, so False becomes false.
		if (!runtime) {
			j.Write(j.GetContextVariable()).Write(".Call(\"").Write(OpInput.Render(null)).Write(MelmeTro.includes.infoModal_rst.GetPathPart<String>(ColumnVisitor.ConcatToString<object, object>("\", ", (object) options.IsValid, 138, 198), 356, 339)).Write(")").EndStatement();
		} else {
			j.Write(j.GetContextVariable()).Write(".Call(").Write(j.GetContextVariable()).Write("Eval(").Write(ValueHelper2.ConvertToString<object>(OpInput, '-', 14)).Write(string.Concat((object) "), ", (object) options.IsValid).ToLower()).Write(")").EndStatement();
		}
	}
	
	private void GenerateJsp(JspCodeBuilder j){
		// If datasource is a reference to a variable
		bool runtime = OpInput.IsRuntime();
		// Same shapes as GenerateAspx, with the lower-case call and eval method names.
		if (!runtime) {
			j.Write(j.GetContextVariable()).Write(".call(\"").Write(OpInput.Render(null)).Write(MelmeTro.includes.infoModal_rst.GetPathPart<String>(ColumnVisitor.ConcatToString<object, object>("\", ", (object) options.IsValid, 376, 308), 847, 888)).Write(")").EndStatement();
		} else {
			j.Write(j.GetContextVariable()).Write(".call(").Write(j.GetContextVariable()).Write("eval(").Write(ValueHelper2.ConvertToString<object>(OpInput, 'Ï', 236)).Write(string.Concat((object) "), ", (object) options.IsValid).ToLower()).Write(")").EndStatement();
		}
	}


}
}
