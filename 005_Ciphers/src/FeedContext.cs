using System;
using System.Collections;
using System.Web;
using MelmeTro;

namespace Ciphers
{
	/// <summary>
	/// The state of one request of the Ciphers runtime: the named items, the stacks of meta items,
	/// current rows, pending (output) rows and of the functions items are written to, the output
	/// options the @ switches choose, the input and response streams and the request's objects.
	/// Operations see it through MirorelCallContext.
	/// </summary>
	internal sealed class FeedContext
	{
		public const string InputItemName = "_input";
		public const string MetaItemName = "_meta";
		public const string OutputItemName = "_output";

		/// <summary>Output options: the format, the base URI, the proxy settings, ...</summary>
		public RequestSettings OutputOptions = new RequestSettings();

		/// <summary>The request's input stream.</summary>
		public StreamWrapper Content = null;

		/// <summary>The response stream the writers write to.</summary>
		public StreamWrapper BaseStream = null;

		/// <summary>The named items of the request.</summary>
		public ArgumentTable Items = new ArgumentTable();

		/// <summary>Item lists the cached feeds keep for the length of the request.</summary>
		public ArgumentTable ScratchItems = new ArgumentTable();

		/// <summary>The session's logger.</summary>
		public Logger Runtime = null;

		/// <summary>Base directories; relative paths are resolved against the top one.</summary>
		public OperandStack CurrentUser = new OperandStack();

		/// <summary>Credentials registered for the feeds the request calls, by feed URL without its query ("" for any).</summary>
		public ArgumentTable Handlers = new ArgumentTable();

		/// <summary>A flag the script's sources carry over to the contexts they clone.</summary>
		public bool IsReady = false;

		private readonly FeedSession host;
		private ExtensionLoader registry = new ExtensionLoader();
		private ContextListener listener = null;
		private int depth = 0;
		private Hashtable objects = new Hashtable();
		private Stack metas = new Stack();
		private Stack rows = new Stack();
		private Stack pending = new Stack();
		private Stack functions = new Stack();

		public FeedContext(FeedSession host, FeedProcessor processor, StreamWrapper input, StreamWrapper output)
		{
			this.host = host;
			Runtime = host.GetTransport();
			// Types are found through the imports of the request, then the session's library.
			OutputOptions.Proxy = new LibraryResolver(host.GetChannel());
			Content = input;
			BaseStream = output;
			// The base directory is the web application's folder, or the console's application folder.
			if (HttpContext.Current != null)
				CurrentUser.Push(HttpContext.Current.Server.MapPath("~"));
			else
				CurrentUser.Push(MIRORELEngine.GetAppRoot());
			AnnotationSource inputItem = GetOrCreateItem(InputItemName);
			AnnotationSource metaItem = GetOrCreateItem(MetaItemName);
			AnnotationSource outputItem = GetOrCreateItem(OutputItemName);
			PushPendingRow(outputItem);
			PushRow(inputItem);
			PushItem(metaItem);
			functions.Push(processor);
		}

		/// <summary>Resolves the type names of operations, formatters and compiled scripts.</summary>
		public ResolverBase GetRenderer()
		{
			return OutputOptions.Proxy;
		}

		public RequestSettings GetOutputOptions()
		{
			return OutputOptions;
		}

		public StreamWrapper GetBaseStream()
		{
			return BaseStream;
		}

		public void SetBaseStream(StreamWrapper stream)
		{
			BaseStream = stream;
		}

		/// <summary>The stream the request's output goes to.</summary>
		public object GetSourceStream()
		{
			return BaseStream;
		}

		public void SetListener(ContextListener value)
		{
			listener = value;
		}

		/// <summary>The kind of the node being run, for the listener.</summary>
		public void SetDepth(int kind)
		{
			depth = kind;
		}

		public int GetDepth()
		{
			return depth;
		}

		public void NotifyListener()
		{
			if (listener != null)
			{
				listener.WriteDebugInfo(this);
			}
		}

		// items

		public AnnotationSource NewItem()
		{
			return new AnnotationSource();
		}

		public AnnotationSource GetItemByName(string name)
		{
			return name == null ? null : (AnnotationSource)Items.Get(name.ToLower());
		}

		public object LookupItem(string name)
		{
			return TryGetItem(name);
		}

		/// <summary>The item of that name, or null where there is none or the name is no item name.</summary>
		public AnnotationSource TryGetItem(string name)
		{
			try
			{
				return GetItemByName(StringUtil.ToItemName(name));
			}
			catch (MIRORELException)
			{
				return null;
			}
		}

		public AnnotationSource GetOrCreateItem(string name)
		{
			AnnotationSource item = GetItemByName(name);
			if (item == null)
			{
				item = new AnnotationSource(name);
				Items.Put(name.ToLower(), item);
			}
			return item;
		}

		/// <summary>A user item: names starting with '_' belong to the runtime's own items.</summary>
		public AnnotationSource CreateNamedItem(string name)
		{
			string key = StringUtil.ToItemName(name);
			AnnotationSource item = GetItemByName(key);
			if (item == null)
			{
				if (key[0] == '_')
				{
					throw new MIRORELException("mirorel:create_item", "Item names starting with the character '_' are reserved for internal items.Such items cannot be created.  Item name \"" + key + "\".");
				}
				item = new AnnotationSource(key);
				Items.Put(key.ToLower(), item);
			}
			return item;
		}

		public void RemoveItem(string name)
		{
			try
			{
				string key = StringUtil.ToItemName(name);
				if (key[0] == '_')
				{
					return;
				}
				Items.RemoveKey(key.ToLower());
			}
			catch (MIRORELException)
			{
			}
		}

		// stacks

		public void PushItem(AnnotationSource item) { metas.Push(item); }

		/// <summary>A new meta item on top, a copy of the one under it.</summary>
		public void PushItem()
		{
			AnnotationSource top = PeekItem();
			metas.Push(top == null ? new AnnotationSource() : AnnotationSource.Duplicate(top, false));
		}

		public AnnotationSource PeekItem() { return metas.Count == 0 ? null : (AnnotationSource)metas.Peek(); }

		public AnnotationSource PopItem() { return metas.Count == 0 ? null : (AnnotationSource)metas.Pop(); }

		/// <summary>The request's own meta item, under the ones of the functions it calls.</summary>
		public AnnotationSource GetCurrentItem()
		{
			object[] stack = metas.ToArray();
			return stack.Length == 0 ? null : (AnnotationSource)stack[stack.Length - 1];
		}

		public void PushRow(AnnotationSource item) { rows.Push(item); }

		public AnnotationSource GetCurrentRow() { return rows.Count == 0 ? null : (AnnotationSource)rows.Peek(); }

		public AnnotationSource PopRow() { return rows.Count == 0 ? null : (AnnotationSource)rows.Pop(); }

		public void PushPendingRow(AnnotationSource item) { pending.Push(item); }

		public AnnotationSource GetPendingRow() { return pending.Count == 0 ? null : (AnnotationSource)pending.Peek(); }

		public AnnotationSource PopPending() { return pending.Count == 0 ? null : (AnnotationSource)pending.Pop(); }

		public void PushFunction(object function) { functions.Push(function); }

		public object PopFunction() { return functions.Count == 0 ? null : functions.Pop(); }

		public object GetCurrentFunction() { return functions.Count == 0 ? null : functions.Peek(); }

		/// <summary>Writes the item to the function on top of the stack.</summary>
		public void RunCurrentFunction(AnnotationSource item)
		{
			((IMetadataHandler)GetCurrentFunction()).WriteEntry(this, item);
		}

		/// <summary>Writes the item to the request's own function, under all the ones called since.</summary>
		public void RunTopFunction(AnnotationSource item)
		{
			object[] stack = functions.ToArray();
			((IMetadataHandler)stack[stack.Length - 1]).WriteEntry(this, item);
		}

		// calls

		public MIRORELOperation GetOperation(string name)
		{
			return registry.LoadOperation(name, this);
		}

		public MIRORELFormatter GetFormatter(string name)
		{
			return registry.LoadFormatter(name, this);
		}

		public MIRORELItemFormatter GetItemFormatter(string name)
		{
			return registry.LoadItemFormatter(name, this);
		}

		public MIRORELFeedFormatter GetFeedFormatter(string name)
		{
			return registry.LoadFeedFormatter(name, this);
		}

		/// <summary>A new instance of the compiled script of that type name.</summary>
		public object GetTransformer(string name)
		{
			return registry.LoadCompiledScript(name, this);
		}

		/// <summary>The session's library of operations, formatters and compiled scripts.</summary>
		public Library GetEngine()
		{
			return host.GetChannel();
		}

		/// <summary>
		/// Calls a static function of a library class with the arguments as strings; a function
		/// that takes the script's context first gets it.
		/// </summary>
		public object InvokeFunction(string className, string functionName, string[] args)
		{
			try
			{
				System.Reflection.MethodInfo method = registry.LoadFunction(className, functionName, args, this);
				System.Reflection.ParameterInfo[] parameters = method.GetParameters();
				int count = args == null ? 0 : args.Length;
				object[] arguments = new object[parameters.Length];
				int offset = 0;
				if (parameters.Length == count + 1)
				{
					arguments[0] = new MirorelCallContext(this);
					offset = 1;
				}
				if (count > 0)
					Array.Copy(args, 0, arguments, offset, count);
				return method.Invoke(null, arguments);
			}
			catch (Exception ex)
			{
				string message = "Execute '" + className + "." + functionName + "' function failed: " + ex.Message;
				if (ex.InnerException != null)
					message = message + " " + ex.InnerException.Message;
				throw new MIRORELException("mirorel:invoke_function", message);
			}
		}

		/// <summary>Runs an operation found by its name (with an optional query string).</summary>
		public void CallFunction(string name, AnnotationSource input, IMetadataHandler handler, AnnotationSource output, AnnotationSource meta)
		{
			Execute(new FeedOperation(name), input, handler, output, meta);
		}

		public void CallOperation(MIRORELOperation operation, AnnotationSource input, IMetadataHandler handler, AnnotationSource output, AnnotationSource meta)
		{
			Execute(new FeedOperation(operation), input, handler, output, meta);
		}

		/// <summary>
		/// Runs a function with the given items on top of the stacks; with no handler the items go
		/// to the current function.
		/// </summary>
		private void Execute(FunctionCall call, AnnotationSource input, IMetadataHandler handler, AnnotationSource output, AnnotationSource meta)
		{
			if (output != null)
				PushPendingRow(output);
			if (input != null)
				PushRow(input);
			if (meta != null)
				PushItem(meta);
			int count = functions.Count;
			if (handler != null)
				PushFunction(handler);
			try
			{
				call.Execute(this, false);
			}
			finally
			{
				while (functions.Count > count)
					functions.Pop();
				if (output != null)
					PopPending();
				if (input != null)
					PopRow();
				if (meta != null)
					PopItem();
			}
		}

		/// <summary>A new request on the same session, sharing this one's meta item and objects.</summary>
		public FeedContext CloneContext(object function, StreamWrapper input, StreamWrapper output)
		{
			if (function == null)
				throw new MIRORELException("newCleanContext", "Callback can't be null.");
			FeedContext copy = new FeedContext(host, null, input, output);
			copy.functions.Clear();
			copy.functions.Push(function);
			AnnotationSource meta = PeekItem();
			copy.Items.Put(MetaItemName, meta);
			copy.PopItem();
			copy.PushItem(meta);
			copy.OutputOptions = RequestSettings.Duplicate(OutputOptions);
			copy.Handlers = Handlers;
			foreach (DictionaryEntry entry in objects)
				copy.objects[entry.Key] = entry.Value;
			return copy;
		}

		/// <summary>Registers credentials for the feed URL they name (Domain), in place of earlier ones.</summary>
		public void RegisterHandler(ServerOptions options)
		{
			string url = options.Domain == null ? "" : options.Domain;
			int query = url.IndexOf('?');
			if (query >= 0)
				url = url.Substring(0, query);
			Handlers.Put(url, options);
		}

		/// <summary>
		/// Reads the @ switches of the input item into the output options; a switch the options do
		/// not know is taken off the input.
		/// </summary>
		public void ApplyFormatDirectives()
		{
			AnnotationSource input = GetOrCreateItem(InputItemName);
			AnnotationSource meta = PeekItem();
			ObjectList names = input.FindMatching(null, false);
			bool formatSet = false;
			for (int index = 0; index < names.GetCount(); index++)
			{
				string name = (string)names.Get(index);
				if (!name.StartsWith("@"))
					continue;
				string value = input.ResolveFirstValue(name, true);

				if (name == "@format")
				{
					formatSet = true;
					name = "@" + value;
				}

				if (name == "@html")
					OutputOptions.OutputFormat = "html";
				else if (name == "@json")
					OutputOptions.OutputFormat = "json";
				else if (name == "@rss")
					OutputOptions.OutputFormat = "rss";
				else if (name == "@atom")
					OutputOptions.OutputFormat = "atom";
				else if (name == "@jsonp" || name == "@callback")
				{
					OutputOptions.OutputFormat = "jsonp";
					if (String.IsNullOrEmpty(value))
						value = input.GetAttributeValue("callback");
					if (String.IsNullOrEmpty(value))
						value = input.GetAttributeValue("jsonp");
					if (String.IsNullOrEmpty(value))
						value = "jsonpResponse";
					OutputOptions.Callback = value;
				}
				else if (name == "@csv")
					OutputOptions.OutputFormat = "csv";
				else if (name == "@tsv")
					OutputOptions.OutputFormat = "tsv";
				else if (name == "@console")
				{
					// The console's own marker: its format applies unless a format switch chose another.
					if (OutputOptions.OutputFormat == null)
						OutputOptions.OutputFormat = "console";
				}
				else if (name == "@infocon")
				{
					OutputOptions.Mode = "info";
					OutputOptions.OutputFormat = "infocon";
				}
				else if (name == "@ctable")
					OutputOptions.TableFormat = true;
				else if (name == "@csize")
					OutputOptions.ColumnWidth = value;
				else if (name == "@x-http-method")
				{
					string method = meta.GetAttributeValue("data:httpmethod");
					if (method == null || String.Equals(method, "post", StringComparison.OrdinalIgnoreCase) || String.Equals(method, "get", StringComparison.OrdinalIgnoreCase))
						meta.SetAttribute("data:httpmethod", value);
				}
				else if (formatSet)
					OutputOptions.OutputFormat = value;
				else
					input.RemoveAttribute(name);
			}
		}

		// services and objects

		/// <summary>The host's services, one new instance a call.</summary>
		public object CreateService(string name)
		{
			if (name == "file.service")
				return new FileServiceRouter(this);
			if (name == "language.service")
				return new LanguageServiceAdapter(this);
			return null;
		}

		public object GetObject(string name)
		{
			return name == null ? null : objects[name.ToLower()];
		}

		public void SetObject(string name, object value)
		{
			if (name == null)
				throw new MIRORELException("mirorel:setObject", "The 'objName' can not be null.");
			if (value != null)
				objects[name.ToLower()] = value;
			else
				objects.Remove(name.ToLower());
		}

		/// <summary>The web request being served; null on the console.</summary>
		public HttpRequest Request
		{
			get { return HttpContext.Current == null ? null : HttpContext.Current.Request; }
		}

		public HttpResponse Response
		{
			get { return HttpContext.Current == null ? null : HttpContext.Current.Response; }
		}
	}
}
