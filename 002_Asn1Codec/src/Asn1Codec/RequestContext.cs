using System;
using System.Collections;
using System.Threading;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// The state of one request: the stacks of output (source), input (result) and meta items and of
	/// the writers items are pushed to, the output settings the @ switches choose, the response
	/// stream, the base directories and the request's objects. Operations see it through
	/// OperationContext.
	/// </summary>
	internal sealed partial class RequestContext
	{
		public const string InputItemName = "_input";
		public const string MetaItemName = "_meta";
		public const string OutputItemName = "_output";

		/// <summary>Output settings: the format (o), table mode, column width, ...</summary>
		public SessionOptions output = new SessionOptions();

		/// <summary>The response stream the writers write to.</summary>
		public OutputStream source = null;

		/// <summary>The request's input stream.</summary>
		public OutputStream inputBuffer = null;

		/// <summary>Base directories; relative paths are resolved against the top one.</summary>
		public Stack resultStack = new Stack();

		public DiagnosticLogger config = null;

		private readonly MirorelRequestHandler host;
		private FormatterLoader registry = new FormatterLoader();
		/// <summary>The request's named items, by lower-cased name.</summary>
		public ObjectHashtable itemTable = new ObjectHashtable();
		private Hashtable objects = new Hashtable();
		private Stack sources = new Stack();
		private Stack inputs = new Stack();
		private Stack metas = new Stack();
		private Stack operations = new Stack();

		/// <summary>Copied from the calling request when a script runs in a request of its own.</summary>
		public bool isClosed = false;

		public RequestContext(MirorelRequestHandler host, DateBound callback, OutputStream input, OutputStream output)
		{
			this.host = host;
			config = host.GetRequestSink();
			source = input;
			inputBuffer = output;
			resultStack.Push(host.GetConfigPath());
			// Types are found through the imports of the request, then the host's assemblies.
			ProxySettings types = new ReflectionResolver(host.GetRequestHandle(), host.GetErrorContext());
			this.output.T = new ImportResolver(types, host.GetRequestHandle());

			FeedElement inputItem = new FeedElement(InputItemName);
			FeedElement metaItem = new FeedElement(MetaItemName);
			FeedElement outputItem = new FeedElement(OutputItemName);
			itemTable[InputItemName] = inputItem;
			itemTable[MetaItemName] = metaItem;
			itemTable[OutputItemName] = outputItem;
			itemTable[ServerInfoObject.AboutName] = new ServerInfoObject(this);
			itemTable[SettingsContext.ContextName] = new SettingsContext(this);
			itemTable[SettingsConnection.SettingsKey] = new SettingsConnection(this);
			itemTable[ProfileObject.ProfileName] = new ProfileObject(this);
			// The output item reads through to the input, and is the default item of both stacks.
			outputItem.RemoveChild(inputItem);
			PushSource(outputItem);
			PushInput(outputItem);
			PushItem(metaItem);
			operations.Push(callback);
		}

		/// <summary>The assemblies of the library folder, where the operations and formatters are found.</summary>
		public CatalogPath GetRouteTable()
		{
			return host.GetRequestHandle();
		}

		/// <summary>Resolves the type names of operations, formatters and compiled scripts.</summary>
		public ProxySettings GetWriter()
		{
			return output.T;
		}

		public SessionOptions GetOutputSettings()
		{
			return output;
		}

		public MIRORELFormatter GetFormatter(string name)
		{
			return registry.GetFormatter(name, this);
		}

		public MIRORELItemFormatter GetItemFormatter(string name)
		{
			return registry.GetItemFormatter(name, this);
		}

		public MIRORELFeedFormatter GetFeedFormatter(string name)
		{
			return registry.GetFeedFormatter(name, this);
		}

		public FeedElement FindItem(string name)
		{
			return name == null ? null : (FeedElement)itemTable[name.ToLower()];
		}

		public FeedElement GetOrAddItem(string name)
		{
			FeedElement item = FindItem(name);
			if (item == null)
			{
				item = new FeedElement(name);
				itemTable[name.ToLower()] = item;
			}
			return item;
		}

		public ObjectHashtable GetItemTable()
		{
			return itemTable;
		}

		/// <summary>Drops the named item from the request.</summary>
		public void DeleteItem(string name)
		{
			if (name != null)
				itemTable.Remove(name.ToLower());
		}

		/// <summary>The first of name1, name2, ... that no item of the request has yet.</summary>
		public string NextFreeName(string name)
		{
			string free;
			for (int i = 1; FindItem(free = name + i) != null; i++) ;
			return free;
		}

		/// <summary>The stream the script writes its output to (mirorel:print writes to it through GetInputBuffer).</summary>
		public OutputStream GetBuffer()
		{
			return inputBuffer;
		}

		/// <summary>Sends the script's output to another stream from now on (a cache tee, a capture buffer).</summary>
		public void SetBuffer(OutputStream buffer)
		{
			inputBuffer = buffer;
		}

		public OutputStream GetInputBuffer()
		{
			return inputBuffer;
		}

		public FeedElement CreateItem()
		{
			return new FeedElement();
		}

		public void PushSource(FeedElement item) { sources.Push(item); }

		public FeedElement PeekSource() { return sources.Count == 0 ? null : (FeedElement)sources.Peek(); }

		public FeedElement PopSource() { return sources.Count == 0 ? null : (FeedElement)sources.Pop(); }

		public void PushInput(FeedElement item) { inputs.Push(item); }

		public FeedElement PeekResultItem() { return inputs.Count == 0 ? null : (FeedElement)inputs.Peek(); }

		public FeedElement PopResultItem() { return inputs.Count == 0 ? null : (FeedElement)inputs.Pop(); }

		public void PushItem(FeedElement item) { metas.Push(item); }

		public FeedElement PeekItem() { return metas.Count == 0 ? null : (FeedElement)metas.Peek(); }

		public FeedElement PopItem() { return metas.Count == 0 ? null : (FeedElement)metas.Pop(); }

		/// <summary>The request's own meta item, under the ones of the operations it calls.</summary>
		public FeedElement GetCurrentItem()
		{
			object[] stack = metas.ToArray();
			return stack.Length == 0 ? null : (FeedElement)stack[stack.Length - 1];
		}

		public void PushOperation(object writer) { operations.Push(writer); }

		/// <summary>The writer on top, left on the stack: whoever pushed it takes it off (PopOperationSafe).</summary>
		public object PopOperation() { return operations.Peek(); }

		public object PopOperationSafe()
		{
			try
			{
				return operations.Pop();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>A compiled script page found by its class name in the request's types.</summary>
		public IMirorelPage GetWriterFor(string className)
		{
			return registry.GetCompiledScript(className, this);
		}

		/// <summary>
		/// The text the host's settings hold under the name (bytes and streams read as UTF-8), or
		/// null where they hold nothing under it.
		/// </summary>
		public object ReadContent(string name)
		{
			string value = null;
			ErrorInfo settings = host.GetErrorContext();
			if (settings != null)
			{
				object o = settings.GetDefaultValue(name);
				if (o is byte[])
					value = StringUtil.cH((byte[])o);
				else if (o is OutputStream)
					value = StringUtil.cH(StringUtil.B((OutputStream)o));
				else if (o is System.IO.Stream)
					value = StringUtil.cH(StringUtil.B(new OutputStream((System.IO.Stream)o)));
				else if (o != null)
					value = o.ToString();
			}
			return value;
		}

		/// <summary>The host's services, one new instance a call.</summary>
		public object GetService(string name)
		{
			if (name == "file.service")
				return new FileServiceRouter(this);
			if (name == "language.service")
				return new LanguageBridge(this);
			if (name == "http.service")
				return new HttpContextService();
			if (name == "log.service")
				return new ServiceLogger(this);
			return null;
		}

		public object GetObject(string name)
		{
			if (name == null)
				return null;
			return objects[name.ToLower()];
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

		/// <summary>
		/// The operation of that name: first as the engine names them (fileListDir, mirorelGetInfo) in
		/// this assembly and the library folder, then through the request's types.
		/// </summary>
		public MIRORELOperation GetOperation(string name)
		{
			MIRORELOperation operation = MIRORELEngine.CreateOperation(name, host.GetServiceName());
			return operation != null ? operation : registry.GetOperation(name, this);
		}

		/// <summary>
		/// Runs what the name names, as mirorel:call opens it: an operation (fileListDir), a script
		/// or template (.rsb, .mirorel, ...), a feed URL.
		/// </summary>
		public void RunOperation(string name, FeedElement input, DateBound callback, FeedElement output, FeedElement meta)
		{
			Execute(Utilities2.OpenResource(this, null, name), input, callback, output, meta);
		}

		public void ExecuteOperation(MIRORELOperation operation, FeedElement input, DateBound callback, FeedElement output, FeedElement meta)
		{
			Execute(new OperationInvoker(operation), input, callback, output, meta);
		}

		/// <summary>
		/// Runs an operation with the given items on top of the stacks. The invoker writes to the writer
		/// on top of the operation stack; with no callback the current writer is pushed again for it.
		/// </summary>
		private void Execute(StoreBase invoker, FeedElement input, DateBound callback, FeedElement output, FeedElement meta)
		{
			if (output != null)
				PushSource(output);
			if (input != null)
				PushInput(input);
			// A run given its own output item and no meta item writes its channel (_opname, title) to a
			// copy of the caller's, as a feed read by ExecuteQuery does.
			if (meta == null && output != null && PeekItem() != null)
				meta = FeedElement.CloneItem(PeekItem(), false);
			if (meta != null)
				PushItem(meta);
			int writers = operations.Count;
			PushOperation(callback != null ? callback : operations.Peek());
			try
			{
				invoker.Execute(this, true);
			}
			finally
			{
				// The writer pushed for the invoker comes off again, as do any a failed call left behind.
				while (operations.Count > writers)
					operations.Pop();
				if (output != null)
					PopSource();
				if (input != null)
					PopResultItem();
				if (meta != null)
					PopItem();
			}
		}

		/// <summary>Runs an operation on its own thread, on a copy of this request.</summary>
		public void InvokeCallback(string name, FeedElement input, MIRORELCallback callback, FeedElement output, FeedElement meta)
		{
			RequestContext copy = CloneContext(new CacheItemSink(callback), source, inputBuffer);
			Thread thread = new Thread(delegate() { copy.RunOperation(name, input, null, output, meta); });
			thread.Start();
		}

		/// <summary>Reads the feed of an operation into a list of items.</summary>
		public ObjectStack2 ExecuteQuery(FeedCache feed, FeedElement input, FeedElement output, FeedElement meta)
		{
			if (input != null)
			{
				PushInput(input);
				feed.isKeyed = true;
			}
			try
			{
				// The feed's channel starts as a copy of the caller's meta item, so what the called operation
				// writes to its channel (its _opname, title) stays off the caller's own item.
				feed.Merge(this, meta != null ? FeedElement.CloneItem(meta, false) : new FeedElement());
			}
			finally
			{
				if (input != null)
					PopResultItem();
			}
			// The feed's first record is its channel (the meta item it was merged under); the items follow it.
			ObjectStack2 records = feed.GetItems();
			ObjectStack2 items = new ObjectStack2();
			for (int index = 1; index < records.GetCount(); index++)
				items.Add(records.ReadAt(index));
			return items;
		}

		/// <summary>A new request on the same base directory, sharing this one's meta item and objects.</summary>
		public RequestContext CloneContext(DateBound callback, OutputStream input, OutputStream output)
		{
			if (callback == null)
				throw new MIRORELException("newCleanContext", "Callback can't be null.");
			RequestContext copy = new RequestContext(host, callback, input, output);
			copy.output.ConfigPath = this.output.ConfigPath;
			FeedElement meta = PeekItem();
			copy.itemTable[MetaItemName] = meta;
			copy.PopItem();
			copy.PushItem(meta);
			foreach (DictionaryEntry entry in objects)
				copy.objects[entry.Key] = entry.Value;
			return copy;
		}

		/// <summary>
		/// Reads the @ switches of the input item into the output settings; a switch the settings do
		/// not know is taken off the input.
		/// </summary>
		public void ApplyFormatOptions()
		{
			FeedElement input = FindItem(InputItemName);
			FeedElement meta = PeekItem();
			ObjectStack2 names = input.SelectItems(null, false);
			bool formatSet = false;
			for (int index = 0; index < names.GetCount(); index++)
			{
				string name = (string)names.GetAt(index);
				if (!name.StartsWith("@"))
					continue;
				string value = (string)input.FindValues(name, true).GetAt(0);

				if (name == "@format")
				{
					formatSet = true;
					name = "@" + value;
				}

				if (name == "@html")
					output.o = "html";
				else if (name == "@json")
					output.o = "json";
				else if (name == "@rss")
					output.o = "rss";
				else if (name == "@atom")
					output.o = "atom";
				else if (name == "@jsonp" || name == "@callback")
				{
					output.o = "jsonp";
					if (String.IsNullOrEmpty(value))
						value = input.GetValue("callback");
					if (String.IsNullOrEmpty(value))
						value = input.GetValue("jsonp");
					if (String.IsNullOrEmpty(value))
						value = "jsonpResponse";
					output.c = value;
				}
				else if (name == "@csv")
					output.o = "csv";
				else if (name == "@tsv")
					output.o = "tsv";
				else if (name == "@console")
				{
					// The console's own marker: its format applies unless a format switch chose another.
					if (output.o == null)
						output.o = "console";
				}
				else if (name == "@info")
					// The info as items, in the format chosen (a data access reads a script's columns so).
					output.Format = "info";
				else if (name == "@infocon")
				{
					output.Format = "info";
					output.o = "infocon";
				}
				else if (name == "@ctable")
					output.TableFormat = true;
				else if (name == "@csize")
					output.ColumnWidth = value;
				else if (name == "@x-http-method")
				{
					string method = meta.GetValue("data:httpmethod");
					if (method == null || String.Equals(method, "post", StringComparison.OrdinalIgnoreCase) || String.Equals(method, "get", StringComparison.OrdinalIgnoreCase))
						meta.SetAttribute("data:httpmethod", value);
				}
				else if (formatSet)
					output.o = value;
				else
					input.RemoveAttribute(name);
			}
		}

		/// <summary>The item of that name, or null where there is none or the name is no item name.</summary>
		public FeedElement TryFindItem(string name)
		{
			try
			{
				return FindItem(Utilities2.ToItemName(name));
			}
			catch (MIRORELException)
			{
				return null;
			}
		}

		/// <summary>A user item: names starting with '_' belong to the runtime's own items.</summary>
		public FeedElement CreateNamedItem(string name)
		{
			string key = Utilities2.ToItemName(name);
			FeedElement item = FindItem(key);
			if (item == null)
			{
				if (key[0] == '_')
				{
					throw new MIRORELException("mirorel:create_item", "Item names starting with the character '_' are reserved for internal items.Such items cannot be created.  Item name \"" + key + "\".");
				}
				item = new FeedElement(key);
				itemTable[key.ToLower()] = item;
			}
			return item;
		}

		/// <summary>
		/// Calls a static function of the request's types with text arguments; a function whose first
		/// parameter is a MIRORELContext gets the request's context there.
		/// </summary>
		public object InvokeFunction(string className, string functionName, string[] args)
		{
			object result = null;
			try
			{
				System.Reflection.MethodInfo method = registry.GetFunction(className, functionName, args, this);
				System.Reflection.ParameterInfo[] parameters = method.GetParameters();
				object[] arguments = new object[parameters.Length];
				int offset = 0;
				if (parameters.Length >= 1 && parameters[0].ParameterType == typeof(MIRORELContext))
				{
					arguments[0] = new OperationContext(this);
					offset = 1;
				}
				Array.Copy(args, 0, arguments, offset, args.Length);
				result = method.Invoke(null, arguments);
			}
			catch (Exception ex)
			{
				string message = "Execute '" + className + "." + functionName + "' function failed: " + MimeCodecException.GetExceptionText(ex);
				if (ex.InnerException != null)
				{
					message = message + " " + MimeCodecException.GetExceptionText(ex.InnerException);
				}
				throw new MIRORELException("mirorel:invoke_function", message);
			}
			return result;
		}

		/// <summary>Writes the item to the writer on top of the operation stack.</summary>
		public void NotifyOperation(FeedElement item)
		{
			((DateBound)operations.Peek()).WriteEntry(this, item);
		}

		/// <summary>Writes the item to the request's own writer, under all the ones called since.</summary>
		public void NotifyTopOperation(FeedElement item)
		{
			object[] stack = operations.ToArray();
			((DateBound)stack[stack.Length - 1]).WriteEntry(this, item);
		}
	}
}
