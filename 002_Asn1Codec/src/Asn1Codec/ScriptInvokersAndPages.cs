/*
 * Turns parsed mirorel nodes into keyword objects, and runs operations and script pages whose
 * emitted items flow back to the caller. SessionHelper.CreateKeyword maps a node's name to an
 * element class, stores it in the node's tag and lets a conditional parent take the node in.
 * OperationInvoker, ScriptInvoker and InlineScriptInvoker each pop the operation beneath them from
 * the context and keep it as the writer that receives their items; WriteEntry forwards each
 * emitted item to it. The script invokers also keep copies of emitted items for the root keyword's
 * cache while that cache is incomplete. ScriptInvoker picks a page kind from the location's
 * scheme, and a CompiledPage must be loaded before its root keyword or execution is used.
 */
using System;
using System.Collections;

namespace Asn1Codec 
{
    internal sealed partial class SessionHelper 
	{
		
		/// <summary>
		/// Returns null at once when the node already has a tag, so a repeated call, such as
		/// LastKeyword building its parent, never builds a second element. Otherwise the name from
		/// GetNamespaceValue is matched against the built-in keywords in the order below, then
		/// against the default store. If an element constructor throws, the tag stays unset.
		/// </summary>
		public static ElementBase CreateKeyword(PathNode2 rbxKeyWord) 
		{
			object op;
			string name = rbxKeyWord.GetNamespaceValue();

			if (rbxKeyWord.tag != null)
			{
				return null;
			}

			// The full label must carry the "mirorel:" prefix before the name is matched. An untagged
			// element with any other prefix is a syntax error here, not an unknown-keyword error.
			if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(rbxKeyWord.GetDotNetVersionLabel(), "mirorel:", 627, 603))
			{
				throw new SourceSyntaxException("mirorel:parse", "Could not recognize the keyword '" + rbxKeyWord.GetDotNetVersionLabel() + "'. Please verify the keyword name.", rbxKeyWord);
			}

			// Names are compared through ByteConverter.EqualsOrdinalIgnoreCase, and several
			// keywords accept more than one spelling: "exist", "exists" and "notnull", for
			// example, all give NotNullTag.
			if (ByteConverter.EqualsOrdinalIgnoreCase(name, "info"))
			{
				op = new InfoKeywordExecutor(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "set"))
			{
				op = new SetElement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "setc"))
			{
				op = new SetCopyElement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "setm"))
			{
				op = new SetCommandProcessor(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "call"))
			{
				op = new MirorelCallKeyword(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "check"))
			{
				op = new CheckStatement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "enum"))
			{
				op = new EnumKeyword(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "first"))
			{
				op = new FirstTag(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "last"))
			{
				op = new LastKeyword(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "unset"))
			{
				op = new UnsetElement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "restrict"))
			{
				op = new RestrictKeyword(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "include"))
			{
				op = new IncludeTag(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "includec"))
			{
				op = new IncludeCTag(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "map"))
			{
				op = new MapDirective(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "cache"))
			{
				op = new CacheKeyword(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "select") || ByteConverter.EqualsOrdinalIgnoreCase(name, "switch"))
			{
				// "select" and "switch" share SelectElement, while "default" further down gets
				// SelectElement2.
				op = new SelectElement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "case"))
			{
				op = new CaseKeyword(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "render"))
			{
				op = new RenderKeyWord(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "else"))
			{
				op = new ElseHandler(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "equal") || ByteConverter.EqualsOrdinalIgnoreCase(name, "equals"))
			{
				op = new EqualsTag(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "exist") || ByteConverter.EqualsOrdinalIgnoreCase(name, "exists") || ByteConverter.EqualsOrdinalIgnoreCase(name, "notnull"))
			{
				op = new NotNullTag(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "notexist") || ByteConverter.EqualsOrdinalIgnoreCase(name, "notexists") || ByteConverter.EqualsOrdinalIgnoreCase(name, "null"))
			{
				op = new NullTag(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "notequal") || ByteConverter.EqualsOrdinalIgnoreCase(name, "notequals"))
			{
				op = new NotEqualsTag(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "if"))
			{
				op = new IfStatement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "throw"))
			{
				op = new ThrowElement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "finally"))
			{
				op = new FinallyStatement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "try"))
			{
				op = new TryElement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "print"))
			{
				op = new PrintTagHandler(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "catch"))
			{
				op = new CatchStatement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "break"))
			{
				op = new BreakStatement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "push"))
			{
				// A push node is inspected before it is built. If any attribute key, after
				// GetPathPart, starts with "op", the node becomes a silent MirorelCallKeyword and
				// the scan stops at that key. With no such key it is a PushElement.
				object cursor = rbxKeyWord.conditions.CreateCursor();
				SettingEntry entry;
				object key;
				bool top = false;
				while ((cursor as ArrayListEnumerator).HasNext())
				{
					entry = (SettingEntry)(cursor as ArrayListEnumerator).Next();
					key = entry.GetKey();
					if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(key as string, 1018, 973), "op", 783, 807))
					{
						top = true;
						break;
					}
				}
				
				
				if (top)
				{
					MirorelCallKeyword call;
					call = new MirorelCallKeyword(rbxKeyWord);
					call.SetSilent(true);
					op = call;
				}
				else 
				{
					op = new PushElement(rbxKeyWord);
				}
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "match"))
			{
				op = new MatchDirective(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "continue"))
			{
				op = new ContinueStatement(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "default"))
			{
				op = new SelectElement2(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "script"))
			{
				op = new KeywordBase(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "import"))
			{
				op = new ImportTag(rbxKeyWord);
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "validate") || ByteConverter.EqualsOrdinalIgnoreCase(name, "assert"))
			{
				op = new ValidateElement(rbxKeyWord);
			}
			else if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(MirorelRequestHandler.GetDefaultStore(), name, 561, 526))
			{
				// This is reached only when no built-in name matched. An entry in the default
				// store under a built-in name such as "set" therefore never yields an
				// AliasKeyword.
				op = new AliasKeyword(rbxKeyWord);
			}
			else 
			{
				// The name has the right prefix but matches no keyword or alias. Both this error
				// and the prefix error above use the code "mirorel:parse".
				throw new SourceSyntaxException("mirorel:parse", "Could not recognize the keyword '" + name + "'. Please verify the keyword name.", rbxKeyWord);
			}


			// The tag is set before the parent is notified, and Apply is called only when the
			// parent's own tag is already an IConditional. A parent that has not been built yet is
			// not notified here.
			rbxKeyWord.tag = (ElementBase)op;
			if (rbxKeyWord.GetParent() != null && rbxKeyWord.GetParent().tag is IConditional)
			{
				(rbxKeyWord.GetParent().tag as IConditional).Apply(rbxKeyWord);
			}

			return op as ElementBase;
		}
    }

	/// <summary>
	/// Runs or compiles the elements of its child nodes in order. It is only accepted directly
	/// under a call or an enum and takes no attributes.
	/// </summary>
	internal sealed class LastKeyword : ElementBase
	{
		private PathNode2 node;
		public LastKeyword(PathNode2 s)
		{
			node = s;

			// Builds the parent's element first if it has none, so the type check below works even
			// when the child is created before its parent; a parent that is already tagged is left
			// unchanged.
			SessionHelper.CreateKeyword(node.GetParent());
			if (!(node.GetParent().tag is MirorelCallKeyword || node.GetParent().tag is EnumKeyword))
			{
				throw new SourceSyntaxException("mirorel:last", "mirorel:last can only be within mirorel:call or mirorel:enum.", node);
			}

			// A null attribute list and an empty one are both accepted.
			if (s.conditions != null && s.conditions.GetCount() != 0)
			{
				throw new SourceSyntaxException("mirorel:last", "mirorel:last should not have any attributes.", node);
			}
		}

		/// <summary>
		/// Notifies the context and sets its depth from the node's flags before running the
		/// children. Child nodes whose tag is not an ElementBase are skipped.
		/// </summary>
		public void Execute(RequestContext c)
		{
			c.NotifyExecutor();
			c.SetDepth(node.flags);
			ArrayList children = node.GetDescendants();

			for (object cursor = ((ObjectStack2)children).CreateCursor(); (cursor as ArrayListEnumerator).HasNext();)
			{
				PathNode2 child = (cursor as ArrayListEnumerator).Next() as PathNode2;
				ElementBase element = child.tag as ElementBase;

				if (element != null)
					element.Execute(c);
			}
		}

		/// <summary>
		/// Only a DefaultCodeBuilder can compile this keyword; any other builder gets
		/// ThrowUnsupported.
		/// </summary>
		public void Compile(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				CompileChildren((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowUnsupported("mirorel:last");
			}
		}

		/// <summary>
		/// Writes a marker comment, then compiles each child element in order, skipping untagged
		/// children as Execute does.
		/// </summary>
		private void CompileChildren(DefaultCodeBuilder u)
		{
			u.WriteComment("mirorel:last").NewLine();

			var children = node.GetDescendants();

			for (object cursor = children.CreateCursor(); (cursor as ArrayListEnumerator).HasNext();)
			{
				var child = (cursor as ArrayListEnumerator).Next() as PathNode2;
				var element = child.tag as ElementBase;

				if (element != null)
					element.Compile(u);
			}

		}
	}
	/// <summary>
	/// Runs one MIRORELOperation that is either given directly or named and then resolved from the
	/// context on first use. The StoreBase members forward to SetMethodName, Run and
	/// GetOperationInfo. info is built once and kept for the invoker's lifetime.
	/// </summary>
	internal sealed class OperationInvoker : StoreBase, DateBound
	{
		void StoreBase.Load(string c) { this.SetMethodName(c); }
		void StoreBase.Execute(RequestContext c, bool d) { this.Run(c, d); }
		OperationInfo StoreBase.GetInfo(RequestContext c) { return this.GetOperationInfo(c); }
		private class State
		{
			public System.String Name = null;
			public FeedElement Input = null;
		}
		private State state;
		/// <summary>
		/// The name OperationInfo is built under: the parsed bare name, or the fixed
		/// "MIRORELOperation".
		/// </summary>
		private String infoName;
		/// <summary>
		/// The full name with its arguments. It is re-parsed together with method on every Run, and
		/// it stays "" when the operation is given directly.
		/// </summary>
		private String path;
		private String method;
		private MelmeTro.MIRORELOperation operation;
		private OperationInfo info;
		/// <summary>
		/// Set by Invoke from the operation popped off the context. Until then WriteEntry drops
		/// every item.
		/// </summary>
		private DateBound parentWriter;

		/// <summary>
		/// Splits name into its arguments, written to state.Input, and the bare name in parts[0],
		/// which becomes both the lookup name and infoName. Run replaces state.Input, so these
		/// arguments reach the operation only because Run re-parses path.
		/// </summary>
		public OperationInvoker(String name)
		{
			state = new State();
			path = "";
			method = "";
			state.Input = new FeedElement();
			info = null;
			parentWriter = null;
			path = name;

			var parts = new System.String[1];
			Utilities2.ParseUrlArguments(name, state.Input, parts);
			state.Name = parts[0];
			infoName = state.Name;
		}

		public OperationInvoker(MelmeTro.MIRORELOperation exec)
		{
			state = new State();
			path = "";
			method = "";
			state.Input = new FeedElement();
			info = null;
			parentWriter = null;
			operation = exec;
			// The operation is already set, so this name is never used for a lookup; it only names
			// the service in wrapped exceptions.
			state.Name = Utilities2.GetMemberNames(exec);
			// Operations passed in directly are always described under the fixed name
			// "MIRORELOperation".
			infoName = "MIRORELOperation";
		}

		/// <summary>
		/// Resolves the operation by name on first need and builds info from its Info() once.
		/// Details that are not a string leave info with nothing loaded.
		/// </summary>
		public OperationInfo GetOperationInfo(RequestContext context)
		{
			if (operation == null)
				operation = context.GetOperation(state.Name);

			if (info == null)
			{
				info = new OperationInfo(infoName);
				
				Object details = operation.Info();

				if (details as System.String != null)
					info.LoadFromString(details.ToString());
			}

			return info;
		}

		/// <summary>
		/// Only stores the method. It takes effect at the next Run, and only when path is
		/// non-empty.
		/// </summary>
		public void SetMethodName(String s)
		{
			method = s;
		}

		public void Run(RequestContext context, Boolean keepSource)
		{
			// A fresh input object on each run keeps values set during an earlier run from
			// carrying over.
			Object obj = new FeedElement();
			state.Input = obj as FeedElement;
			
			// Path and method arguments are parsed on every run of an operation given by name. A
			// directly supplied operation gets no URL arguments.
			if (operation == null)
			{
				operation = context.GetOperation(state.Name);
			}
			if (!Utilities2.IsEmpty(path))
			{
				Utilities2.ParseUrlArguments(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(path, method, 546, (char)539), state.Input, null);
			}
			
			Invoke(operation, context);
		}

		/// <summary>
		/// When MirorelRequestHandler has an index for runop, the operation is not executed.
		/// Instead, a copy of the input item's node (CloneSelected("*", true)) is stored at that
		/// index, and each item held there is copied into the output item and pushed. With three
		/// items at the index, for example, CopyFrom and PushItem each run three times. Otherwise
		/// runop.Exec does the work.
		/// </summary>
		private void Dispatch(MelmeTro.MIRORELOperation runop, OperationContext operationContext)
        {
			int index = MirorelRequestHandler.FindOperationIndex(runop);
			if (index != -1)
			{
				MelmeTro.MIRORELItem inputItem = new AttributeItem((operationContext.GetInputItem() as AttributeItem).GetNode().CloneSelected("*", true));

				MirorelRequestHandler.SetItemAt(inputItem as AttributeItem, index);
				MelmeTro.MIRORELItem[] items = MirorelRequestHandler.GetItemsAt(index);
				for (int j = 0; j < items.Length; j++)
				{
					MelmeTro.MIRORELItem outputItem = operationContext.GetOutputItem();
					outputItem.CopyFrom(items[j]);
					operationContext.PushItem();
				}
			}
			else
            {
				runop.Exec(operationContext);
			}
		}

		/// <summary>
		/// Builds info if it is missing, answers an info-format request with the description alone,
		/// and otherwise assembles the attribute views and hands them to Dispatch. Here any
		/// non-null details are loaded through ToString, while GetOperationInfo loads only string
		/// details.
		/// </summary>
		public void Invoke(MelmeTro.MIRORELOperation runop, RequestContext c)
		{
			if (info == null)
			{
				info = new OperationInfo(infoName);

				object details = runop.Info();

				if (details != null)
					info.LoadFromString(details.ToString());
			}
			// An info request returns before PopOperation, so parentWriter keeps its earlier value
			// and the operation never runs.
			if (c.output.Format != null && MelmeTro.unauth_rst.StringsEqual<string, string>(c.output.Format, "info", 224, 157))
			{
				info.WriteResponse(c);

				return;
                
			}
			

			// The caller's result item becomes a child of the input, so names the input lacks are
			// read from it, before the info item is built from the input.
			state.Input.RemoveChild(c.PeekResultItem());

			FeedElement infoItem = info.BuildInfoItem(state.Input, c);

			// In strict mode only the attributes the info item itself produces reach the
			// operation. Otherwise the input becomes a child of the info item, so every input
			// attribute is read through it as well.
			if (!info.isStrict)
				infoItem.RemoveChild(state.Input);

			// The operation sees three views: the info item, the caller's source (optionally
			// prefixed) and the current top item. This invoker is passed along as the writer for
			// its output.
			AttributeItem infoAttributes = new AttributeItem(infoItem);
			AttributeItem sourceAttributes = new AttributeItem(c.PeekSource());
			AttributeItem currentAttributes = new AttributeItem(c.PeekItem());
			FeedElement current = c.PeekItem();
			Object prefix = info.GetCurrentPrefix();

			// The previous operation is kept as the writer that receives this operation's items.
			parentWriter = (DateBound)c.PopOperation();

			if (!Utilities2.IsEmpty(prefix as System.String))
				sourceAttributes.SetPrefix(prefix as System.String);

			try
			{
				// The top of resultStack is exposed to the operation as "_path" on the current
				// item for the length of the call. The finally block clears it even when the
				// operation throws.
				current.SetAttribute("_path", (string)c.resultStack.Peek());
				OperationContext operationContext = new OperationContext(c, infoAttributes, sourceAttributes, currentAttributes, this);
                Dispatch(runop, operationContext);
			}
			catch (System.Exception ex)
			{
				// SourceSyntaxException and ReadOnlyItemException pass through without being
				// wrapped.
				if (ex is SourceSyntaxException)
				{
					throw (ex as SourceSyntaxException);
				}
				else if (ex as ReadOnlyItemException != null)
				{
					throw (ex as ReadOnlyItemException);
				}
				else if (ex as MelmeTro.MIRORELException != null)
				{
					MelmeTro.MIRORELException error = ex as MelmeTro.MIRORELException;
					// An MIRORELException that already has a non-empty code is rethrown as is. Without
					// one, it is rebuilt under this operation's service name.
					if (QuotedPrintableDecoder.GetCode<MelmeTro.MIRORELException>(error, (char)301, 378) == null || QuotedPrintableDecoder.GetCode<MelmeTro.MIRORELException>(error, (char)110, 57).Length == 0)
					{
						throw new MelmeTro.MIRORELException(Utilities2.ToServiceName(state.Name), IdentifierFormatter.GetExceptionMessage<MelmeTro.MIRORELException>(error, (char)686, 680), error.GetDetails());
					}
					else
					{
						throw error;
					}
				}
				else
				{
					// Any other exception becomes an MIRORELException with the original message and
					// stack trace.
					throw new MelmeTro.MIRORELException(Utilities2.ToServiceName(state.Name), ex.Message, ex.StackTrace);
				}
			}
			finally
			{
				current.AssignAttributeValues("_path", (ObjectStack2)null);
			}
		}

		/// <summary>
		/// Forwards with the same context it was given. Items written before Invoke has set
		/// parentWriter are dropped.
		/// </summary>
		public void WriteEntry(RequestContext context, FeedElement item)
		{
			if (parentWriter != null)
			{
				FeedElement current = context.GetCurrentItem();
				FeedElement top = context.PeekItem();
				// If the current item differs from the top of the stack, the top item becomes a
				// child of it before forwarding.
				if (current != top)
					current.RemoveChild(top);

				parentWriter.WriteEntry(context, item);
			}
		}
	}
	/// <summary>
	/// Runs a script page as an operation in a cloned child context that shares the caller's
	/// output. Items the page emits come back through WriteEntry and go to the operation popped in
	/// Run. InlineScriptInvoker derives from it and uses page, input and cachedItems.
	/// </summary>
	internal class ScriptInvoker : StoreBase, DateBound
	{
		void StoreBase.Load(string c) { this.SetMethodName(c); }
		void StoreBase.Execute(RequestContext c, bool d) { this.Run(c, d); }
		OperationInfo StoreBase.GetInfo(RequestContext c) { return this.GetOperationInfo(c); }
		/// <summary>
		/// These fields are captured in Run and read by WriteEntry, so WriteEntry relies on Run
		/// having started first.
		/// </summary>
		private DateBound parentWriter;
		private RequestContext callerContext;
		private FeedElement resultItem;
		private FeedElement currentItem;
		private FeedElement sourceItem;
		private class State
		{
			/// <summary>
			/// True while an item that WriteEntry pushed onto the caller still needs popping.
			/// </summary>
			public Boolean Pushed = false;
			/// <summary>
			/// Parts[0] receives the script path without arguments. Parts[1], when set, becomes the
			/// child output's Extension.
			/// </summary>
			public System.String[] Parts = new System.String[2];
		}
		private State state;
		private System.String scriptPath;
		protected internal IMirorelPage page = null;
		protected internal ObjectStack2 cachedItems = new ObjectStack2();
		protected internal FeedElement input = new FeedElement();

		public ScriptInvoker(RequestContext context, System.String location, System.String directory)
		{
			parentWriter = null;
			callerContext = null;
			resultItem = null;
			currentItem = null;
			sourceItem = null;

			state = new State();
			state.Pushed = false;
			scriptPath = "";

			Boolean resource = false;
			Boolean jar = false;
			Boolean compiled = false;
			Boolean database = false;
			Boolean template = false;

			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(location, "resource://", 141, 165))
			{
				scriptPath = ByteConverter.SubstringFrom(location, "resource://".Length);
				resource = true;
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(location, "jar://", 628, 604))
			{
				scriptPath = ByteConverter.SubstringFrom(location, "jar://".Length);
				jar = true;
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(location, "compiled://", 723, 763))
			{
				scriptPath = ByteConverter.SubstringFrom(location, "compiled://".Length);
				compiled = true;
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(location, "database://", 933, 909))
			{
				scriptPath = ByteConverter.SubstringFrom(location, "database://".Length);
				database = true;
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(location, "template://", 733, 757))
			{
				scriptPath = ByteConverter.SubstringFrom(location, "template://".Length);
				template = true;
			}
			else
			{
				scriptPath = location;
			}

			Utilities2.ParseUrlArguments(scriptPath, input, state.Parts);

			if (!template && state.Parts[0] != null && AuthenticatedAesStream.CheckSuffix<string, string>(state.Parts[0], ".xlsx", 177, 142))
			{
				template = true;
			}

			if (compiled)
			{
				page = new CompiledPage(state.Parts[0], directory);
			}
			else if (database)
			{
				// The database page is parsed from RunScriptQuery over the whole scriptPath,
				// arguments included, and named by Parts[0].
				page = new ScriptDocument((string)null);
				(page as ScriptDocument).Parse(null, state.Parts[0], Utilities2.RunScriptQuery(scriptPath), null, null);
			}
			else if (template)
			{
				page = new TemplatePage(state.Parts[0], directory);
				(page as TemplatePage).Load();
			}
			else if (!resource)
			{
				Object content = context.ReadContent(state.Parts[0]);
				if (content as System.String != null)
				{
					page = new ScriptDocument((string)null);
					(page as ScriptDocument).Parse(directory, state.Parts[0], content as System.String, null, null);
				}
				else if (new FileItem(state.Parts[0]).IsAccessible())
				{
					page = Utilities2.IsEmpty(directory) ? new ScriptDocument(state.Parts[0]) : new ScriptDocument(state.Parts[0], directory);
					(page as ScriptDocument).OpenScript();
				}
				else
				{
					// With neither content nor an accessible file, a type named from the resolved
					// path's package and class name decides between a CompiledPage and a
					// ScriptDocument.
					Object resolved = Utilities2.ResolveFullPath(state.Parts[0]);

					if (context.GetWriter().ResolveType(CodeBuilder.GetPackageName(resolved as System.String) + "." + CodeBuilder.GetClassName(resolved as System.String), 5) != null)
					{
						page = new CompiledPage(resolved as System.String, directory);
					}
					else
					{
						page = Utilities2.IsEmpty(directory) ? new ScriptDocument(state.Parts[0]) : new ScriptDocument(state.Parts[0], directory);
						(page as ScriptDocument).OpenScript();
					}
				}
			}
		}

		public ScriptInvoker(RequestContext context, System.String location) : this(context, location, null)
		{
		}

		/// <summary>
		/// Replaces input entirely. scriptPath still carries the constructor's arguments, so those
		/// are parsed again together with method.
		/// </summary>
		public void SetMethodName(System.String method)
		{
			input = new FeedElement();
			Utilities2.ParseUrlArguments(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(scriptPath, method, 311, (char)270), input, null);
		}

		/// <summary>
		/// Captures the caller's source, result item and top item, pops the caller's operation as
		/// the writer, and runs the page in a cloned context. Everything pushed or swapped is
		/// restored in the finally block.
		/// </summary>
		public virtual void Run(RequestContext context, Boolean keepSource)
		{
			EnsureLoaded(context);

			Object source = null;
			Object buffer = null;

			sourceItem = context.PeekSource();
			resultItem = context.PeekResultItem();

			parentWriter = (DateBound)context.PopOperation();
			currentItem = context.PeekItem();

			callerContext = context;

			// The root keyword is pushed for the length of the run and popped in finally. If
			// EnsureLoaded throws, nothing has been pushed yet.
			callerContext.output.V.Push(page.GetRootKeyWord());


			// With keepSource the child writes into the caller's source and buffer, and the
			// finally block copies the child's values back.
			if (keepSource)
			{
				source = context.source;
				buffer = context.GetBuffer();
			}

			var childContext = callerContext.CloneContext(this, source as OutputStream, buffer as OutputStream);
			childContext.output = callerContext.output;

			// Only keys listed in Payload that have a non-null value in the caller's itemTable are
			// copied. With Payload "a","b" and only "a" set, for example, the child gets "a"
			// alone.
			for (int index = 0; index < childContext.output.Payload.GetCount(); index++)
			{
				var key = callerContext.output.Payload.ReadAt(index);
				if (callerContext.itemTable.Get(key as System.String) != null)
				{
					childContext.itemTable.Put((System.String)key, callerContext.itemTable.Get(key as System.String));
				}
			}

			if (state.Parts[1] != null)
			{
				childContext.output.Extension = state.Parts[1];
			}

			// _input gets the script arguments as its first child and the caller's result item as
			// its second, so names are read from the arguments first.
			Object inputItem = (childContext as RequestContext).GetOrAddItem("_input");
			(inputItem as FeedElement).RemoveChild(input);
			(inputItem as FeedElement).RemoveChild(resultItem);

			childContext.ApplyFormatOptions();
			childContext.isClosed = context.isClosed;

			// A fresh list for each run, filled by WriteEntry. It is stored in the cache only if
			// the page finishes without throwing and produced at least one entry.
			cachedItems = new ObjectStack2();


			try
			{
				page.ExecMIROREL(childContext);
				if (cachedItems != null && cachedItems.GetCount() > 0)
				{
					page.GetRootKeyWord().GetCache().Store(context, cachedItems);
				}
			}
			finally
			{
				if (state.Pushed)
				{
					callerContext.PopItem();
					state.Pushed = false;
				}
				callerContext.output.V.Pop();

				if (keepSource == true)
				{
					context.source = childContext.source;
					context.SetBuffer(childContext.GetBuffer());
				}

			}
		}
		public virtual void WriteEntry(RequestContext context, FeedElement item)
		{
			// The source item is cleared and refilled with each emitted item, then cleared again
			// after forwarding. The same object is reused for every item.
			sourceItem.RemoveAttribute(null);
			sourceItem.CopyFrom(item, false);

			Object current = context.GetCurrentItem();
			Object top = context.PeekItem();
			if (current != top)
				(current as FeedElement).RemoveChild((FeedElement)top);

			// Pushing the current item onto the caller sets Pushed, so Run pops it in its finally
			// block. The item pushed for an earlier entry is popped first.
			if (state.Pushed)
				callerContext.PopItem();
			callerContext.PushItem((FeedElement)current);
			state.Pushed = true;
			// Forwarded with callerContext rather than the child context passed in, so the parent
			// writer sees the caller's item stack, with the current item on top.
			parentWriter.WriteEntry(callerContext, sourceItem);
			sourceItem.RemoveAttribute(null);

			// Copies are kept only while the cache is incomplete and useMemoryCache is set. After
			// two emitted items, for example, cachedItems holds three copies: currentItem from
			// Run, then each item.
			if (page.GetRootKeyWord() != null && page.GetRootKeyWord().GetCache() != null)
			{
				
					ElementBase cache = page.GetRootKeyWord().GetCache();
					if (!(cache as CacheKeyword).HasCompleted() && (cache as CacheKeyword).useMemoryCache)
					{
						// The first cached entry is a copy of the current item. A copy of each emitted item
						// follows after it.
						if (cachedItems.GetCount() == 0)
						{
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(cachedItems, FeedElement.CloneItem(currentItem, false), 402, (char)388);
						}

						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(cachedItems, FeedElement.CloneItem(item, false), 355, (char)373);
					}
				
			}
		}

		/// <summary>
		/// Loads a compiled page if needed, then returns the description held by the root keyword.
		/// </summary>
		public OperationInfo GetOperationInfo(RequestContext context)
		{
			EnsureLoaded(context);

			return page.GetRootKeyWord().GetInfo();
		}

		/// <summary>
		/// Only a CompiledPage needs loading here; the other page kinds are built in the
		/// constructor.
		/// </summary>
		private void EnsureLoaded(RequestContext context)
		{
			if (page is CompiledPage)
			{
				var compiledPage = (CompiledPage)page;

				if (!compiledPage.IsLoaded())
					compiledPage.Load(context);
			}
		}
	}
	/// <summary>
	/// Wraps a page found by class name. The name is built from the path's package and class names,
	/// and the page itself is fetched from the context on Load. GetRootKeyWord and ExecMIROREL
	/// delegate to it, so Load must come first.
	/// </summary>
	internal sealed class CompiledPage : IMirorelPage
	{
		private class State
		{
			public IMirorelPage Page = null;
			public System.String Path = null;
			public System.String Directory = null;
		}
		private State state;
		private System.String className;
		public CompiledPage(System.String path, System.String directory)
		{
			state = new State();
			state.Page = null;

			state.Path = path;
			state.Directory = directory;

			className = CodeBuilder.GetPackageName(path) + "." + CodeBuilder.GetClassName(path);
		}

		public Boolean IsLoaded()
		{
			return state.Page != null;
		}

		public void Load(RequestContext context)
		{
			state.Page = context.GetWriterFor(className);
			SetLocation(context, state.Page, state.Directory, state.Path);
		}

		public KeywordBase GetRootKeyWord()
		{
			return state.Page.GetRootKeyWord();
		}

		public void ExecMIROREL(RequestContext context)
		{
			state.Page.ExecMIROREL(context);
		}

		/// <summary>
		/// Works out the page's full path and directory and writes both onto its root keyword. Any
		/// exception while resolving is swallowed, and whatever directory and path hold at that
		/// moment are written, such as the caller's values if combining fails.
		/// </summary>
		public static void SetLocation(RequestContext context, IMirorelPage page, System.String directory, System.String path)
		{
			System.Int32 separator = 0;

			try
			{
				// The page directory is everything before the last slash of the combined path. For
				// example "a/b/c.mirorel" gives "a/b", and "c.mirorel" or "/c.mirorel" gives "".
				// A page a web request runs with no directory is the request's own: it sits in the application's root.
				if (Utilities2.IsEmpty(directory) && ContextHolder.Current() is WebContext)
					directory = Utilities2.ResolveAppPath(context, "~");
				path = Utilities2.NormalizeSlashes(Utilities2.CombinePathWith(context, directory, path));
				separator = path.LastIndexOf('/');

				if (separator > 0)
					directory = path.Substring(0, separator);
				else
					directory = "";
			}
			catch (System.Exception)
			{
			}

			// This runs even when resolving failed.
			page.GetRootKeyWord().SetDirectory(directory);
			page.GetRootKeyWord().SetPath(path);
		}
	}
	/// <summary>
	/// Runs the page directly in the caller's context instead of a clone, pushing itself as the
	/// current operation so that emitted items reach its WriteEntry. keepSource is not used, and
	/// the caller's result item is not attached to _input.
	/// </summary>
	internal sealed class InlineScriptInvoker : ScriptInvoker
	{
		/// <summary>
		/// Counts every WriteEntry call.
		/// </summary>
		private System.Int32 itemCount = 0;
		/// <summary>
		/// A separate field from the base class's private writer, set when Run pops the previous
		/// operation.
		/// </summary>
		private DateBound parentWriter = null;

		public InlineScriptInvoker(RequestContext context, System.String location, System.String directory) : base(context, location, directory)
		{
		}

		public InlineScriptInvoker(RequestContext context, System.String location) : base(context, location)
		{
		}

		public override void Run(RequestContext context, Boolean keepSource)
		{
			// A compiled page is loaded on first use, as the base Run does.
			if (page is CompiledPage && !((CompiledPage)page).IsLoaded())
			{
				((CompiledPage)page).Load(context);
			}

			context.output.V.Push(page.GetRootKeyWord());
			Object inputItem = context.GetOrAddItem("_input");
			(inputItem as FeedElement).RemoveChild(input);
			cachedItems = new ObjectStack2();

			try
			{
				// The previous operation becomes this script's writer, and this invoker goes on top
				// of it so nested items arrive here.
				parentWriter = (DateBound)context.PopOperation();
				context.PushOperation(this);

				// A result item with an "@info" value switches the shared output to info format
				// for the page run, and nothing resets it afterwards.
				if (context.PeekResultItem() != null && context.PeekResultItem().GetValue("@info") != null)
				{
					context.output.Format = "info";
				}

				page.ExecMIROREL(context);
				if (cachedItems != null && cachedItems.GetCount() > 0)
				{
					page.GetRootKeyWord().GetCache().Store(context, cachedItems);
				}
			}
			finally
			{
				// Removes the invoker pushed above and pops the root keyword pushed at the start,
				// even when the page throws.
				context.PopOperationSafe();
				context.output.V.Pop();
			}
		}

		/// <summary>
		/// Forwards each item unchanged with the given context, without the source-item copy or
		/// caller push the base does. The first cached copy is of the context's top item at the
		/// moment of the first write.
		/// </summary>
		public override void WriteEntry(RequestContext context, FeedElement item)
		{
			itemCount++;

			if (parentWriter != null)
			{
				parentWriter.WriteEntry(context, item);
			}

			if (page.GetRootKeyWord() != null && page.GetRootKeyWord().GetCache() != null)
			{
				var cache = page.GetRootKeyWord().GetCache();
				if (!cache.HasCompleted() && cache.useMemoryCache)
				{
					if (cachedItems.GetCount() == 0)
					{
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(cachedItems, FeedElement.CloneItem(context.PeekItem(), false), 465, (char)455);
					}

					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(cachedItems, FeedElement.CloneItem(item, false), 25, (char)15);
				}
			}
		}
	}
	/// <summary>
	/// A rich (template:// or .xlsx) page. This edition does not run them: making, loading or
	/// running one raises mirorel:rich_template, as in the other runtime copies.
	/// </summary>
	internal sealed class TemplatePage : IMirorelPage
	{
		public TemplatePage(System.String path, System.String directory)
		{
			throw new MelmeTro.MIRORELException("mirorel:rich_template", "Not supported in this edition.");
		}

		public void Load()
		{
			throw new MelmeTro.MIRORELException("mirorel:rich_template", "Not supported in this edition.");
		}

		/// <summary>
		/// Returns null instead of throwing. Because the constructor already throws, ScriptInvoker
		/// never holds an instance of this page.
		/// </summary>
		public KeywordBase GetRootKeyWord()
		{
			return null;
		}

		public void ExecMIROREL(RequestContext context)
		{
			throw new MelmeTro.MIRORELException("mirorel:rich_template", "Not supported in this edition.");
		}
	}

}
