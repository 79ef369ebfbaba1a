/*
 * Holds the state of one script run: a table of named items, four stacks (output, current, meta
 * and callback) and an options object that input directives fill in. The constructor fills the
 * table with reserved items whose names start with '_' and pushes the first entry onto each stack,
 * so index 0 of each stack holds the root entries. Execute and ExecuteOperation push their
 * optional arguments before running and pop the same ones in finally, which keeps nested runs
 * balanced. CreateCleanContext builds a sibling context that shares the current meta and the
 * registrations and copies the object table.
 */
using System;
using System.IO;
using System.Reflection;

namespace kwo170n
{
	#pragma warning disable 109
	internal sealed class ScriptContext
	{
		public const string FeedsItemName = "_feeds";
		public const string HttpHeadersItemName = "_httpheaders";
		public const string InputItemName = "_input";
		public const string MetaItemName = "_meta";
		public const string OutputItemName = "_output";
		public const string DefaultItemName = "_";
		public const string ProfileItemName = "_profile";
		public const string ConnectionItemName = "_connection";
		public const string QueryItemName = "_query";
		public const string UpdateItemName = "_update";
		public const string WhereItemName = "_where";
		internal nk items;
		internal nEd runtime;
		internal nFX registry;
		/// <summary>
		/// The constructor adds null first and then a base path. Script loading and file rendering
		/// pass baseDirectories.Q() as the base for relative paths.
		/// </summary>
		internal nT baseDirectories;
		/// <summary>
		/// Q is the output stack, p the current stack, v the meta stack and f the callback stack.
		/// GetRootCallback and GetRootMeta read index 0, which the constructor fills.
		/// </summary>
		private EBH.A stacks;
		private nnp application = null;
		internal nk values = new nk();
		internal Ci listener = null;
		/// <summary>
		/// Replaced by "&lt;br/&gt;" when the constructor finds a web request.
		/// </summary>
		internal string lineBreak = "\n";
		public ik options = new ik();
		internal nk registrations = new nk();
		internal int resultCode = 0;
		internal bool primaryFlag = false;
		internal bool secondaryFlag = false;
		public Eg inputStream = null;
		public nEE configuration = null;
		internal string identifier = "";
		internal Eg outputStream = null;
		internal nRH executor = null;
		internal nk attributes = new nk();
		/// <summary>
		/// Keys are stored lower-cased by SetObject. CreateCleanContext copies the entries into the
		/// new context's own table.
		/// </summary>
		private nk objects = new nk();

		public ScriptContext(nnp owner, iu callback, Eg input, Eg output)
		{
			// The owner must be set before InitializeResolver runs at the end, because that method
			// calls application.B().
			application = owner;
			configuration = owner.L();
			runtime = owner.i();
			executor = owner.y();
			registry = new nFX();
			// The items table and the stack fields are created before any GetOrCreateItem or Push
			// call below uses them.
			SetOutputStream(output);
			inputStream = input;
			items = new nk();
			stacks.Q = new nT();
			stacks.p = new nT();
			stacks.v = new nT();
			stacks.f = new nT();
			baseDirectories = new nT();
			baseDirectories.y(null);
			// GetOrCreateItem already stores the new item, so the R call that follows stores the
			// same object again under the same key.
			var inputItem = GetOrCreateItem("_input");
			GetItems().R("_input", inputItem);
			var metaItem = GetOrCreateItem("_meta");
			var outputItem = GetOrCreateItem("_output");
			outputItem.RU(inputItem);
			GetItems().R("_output", outputItem);
			// The _output item becomes the root of both the output stack and the current stack,
			// and _meta becomes the root meta.
			PushOutput(outputItem);
			PushCurrent(outputItem);
			PushMeta(metaItem);
			stacks.f.y(callback);
			GetItems().R("_", (IFeedElement)new nET(this));
			// A non-null result selects the web branch, which adds HTTP-related items and uses the
			// request's "~" path as the base directory. Otherwise the owner's directory is used.
			var request = (nkC)nFg.y();
			if (request == null)
			{
				baseDirectories.y(owner.Q());
			}
			else
			{
				lineBreak = "<br/>";
				GetItems().R("_httpheaders", new Zu(this));
				GetItems().R("_request", new nkn());
				GetItems().R("_response", new nkE(this));
				GetItems().R("_cookies", new nkk(this));
				if (request.RI() != null)
				{
					GetItems().R("_session", new nkR());
				}

				baseDirectories.y(request.RG("~"));
			}

			GetItems().R(nkg.b, new nkg(this));
			GetItems().R("_about", new ZZ(this));
			GetItems().R("_context", new nkd(this));
			GetItems().R(nkF.H, new nkF(this));
			GetItems().R("_mirorel", new nkS(this));
			GetItems().R("_settings", new nRT(this));
			InitializeResolver();
		}

		/// <summary>
		/// Registrations are keyed by CO.bt of the handler's x value. Unregister computes the same
		/// key.
		/// </summary>
		public void Register(iL handler)
		{
			registrations.R(CO.bt(handler.x), handler);
		}

		public void Unregister(iL handler)
		{
			// Removal is attempted only when an entry exists under that key.
			if (registrations.K(CO.bt(handler.x)) != null)
			{
				registrations.H(CO.bt(handler.x));
			}
		}

		public nnS LoadScript(string path)
		{
			// A relative path is resolved against the base directory. The loaded script then
			// produces the nnS result from this context.
			var script = (uX)CO.K(this, (string)baseDirectories.Q(), path);
			return (nnS)script.IF(this);
		}

		public void ExecuteFile(string path, IFeedElement output, iu callback, IFeedElement current, IFeedElement meta)
		{
			var script = (uX)CO.K(this, (string)baseDirectories.Q(), path);
			Execute(script, output, callback, current, meta, path);
		}

		public void ExecuteScript(nRM script, IFeedElement output, iu callback, IFeedElement current, IFeedElement meta)
		{
			// The nnu wrapper lets a registered script take the same Execute path as a file
			// script. CO.P(script) provides its name.
			var runner = new nnu(script);
			Execute((uX)runner, output, callback, current, meta, CO.P(script));
		}

		private void Execute(uX script, IFeedElement output, iu callback, IFeedElement current, IFeedElement meta, string name)
		{
			try
			{
				// Only the non-null arguments are pushed. The finally block pops exactly those, so
				// each stack returns to its previous depth even when the script throws.
				if (output != null)
				{
					PushOutput(output);
				}

				if (current != null)
				{
					PushCurrent(current);
				}

				if (meta != null)
				{
					PushMeta(meta);
				}

				if (callback != null)
				{
					PushCallback(callback);
				}

				// Only the first executed name is kept. Nested runs leave options.f unchanged.
				if (options.f == null)
				{
					options.f = name;
				}

				script.lM(this, true);
			}
			finally
			{
				if (output != null)
				{
					PopOutput();
				}

				if (current != null)
				{
					PopCurrent();
				}

				if (meta != null)
				{
					PopMeta();
				}

				if (callback != null)
				{
					PopCallback();
				}
			}
		}

		public void ExecuteExternal(string name, IFeedElement output, IItemCallback callback, IFeedElement current, IFeedElement meta)
		{
			executor.E(name, output, callback, current, meta);
		}

		public IFeedElement NewItem()
		{
			var item = new IFeedElement();
			return item;
		}

		public p ExecuteOperation(nkY operation, IFeedElement output, IFeedElement input, IFeedElement result)
		{
			p results = new p();
			// W records whether an output item was pushed. Without input the operation runs
			// through a(this); with input it runs through E(this, input).
			operation.e = nkY.f;
			try
			{
				if (output != null)
				{
					operation.W = true;
					PushOutput(output);
				}
				else
				{
					operation.W = false;
				}

				if (input == null)
				{
					operation.a(this);
				}
				else
				{
					operation.E(this, input);
				}

				var rows = (p)operation.r();
				// Row 0 is copied into result only when there is no input and more than one row.
				// The rows from index 1 onward are returned. Example: 3 rows put row 0 into result
				// and return rows 1 and 2. A single row returns an empty list and copies nothing.
				if (rows != null && rows.R() > 1)
				{
					if (input == null && result != null)
					{
						result.xY((IFeedElement)rows.c(0), true);
					}

					for (int index = 1; index < rows.R(); index++)
					{
						results.Add(rows.e(index));
					}
				}
			}
			finally
			{
				if (output != null)
				{
					PopOutput();
				}
			}

			return results;
		}

		private void InitializeResolver()
		{
			// The resolver wraps a cache built from the runtime and the owner's B() value. It is
			// stored in options.T, which GetResolver returns.
			var cache = new nEv(runtime, application.B());
			var resolver = new nEL((nEg)cache, runtime);
			options.T = (nEg)resolver;
		}

		public string GetResourceText(string name)
		{
			string text = null;
			// The text is null when there is no owner or B() value, or when the resource is
			// missing. Byte arrays and streams go through StringTools, and any other object goes
			// through ToString.
			if (application != null && application.B() != null)
			{
				var resource = application.B().kA(name);
				if (resource is byte[])
				{
					text = StringTools.up((byte[])resource);
				}
				else if (resource is Eg)
				{
					text = StringTools.up(StringTools.w((Eg)resource));
				}
				else if (resource is Stream)
				{
					text = StringTools.up(StringTools.w(new Eg((Stream)resource)));
				}
				else if (resource != null)
				{
					text = resource.ToString();
				}
			}

			return text;
		}

		public void RemoveItem(string name)
		{
			try
			{
				string key = CO.bi(name);
				// Reserved names starting with '_' are skipped without an error. Failures of type
				// ua while normalizing are swallowed as well.
				if (key[0] == '_')
				{
					return;
				}

				var item = (IFeedElement)GetItems().K(key);
				if (item != null)
				{
					GetItems().H(key);
					// The removed item's b value is cleared to "".
					item.b = "";
				}
			}
			catch (ua)
			{
			}
		}

		public void NotifyListener()
		{
			if (listener != null)
			{
				listener.Ic(this);
			}
		}

		public string DumpItems()
		{
			string text = "";
			var keys = (a)GetItems().k();
			// For each item, a header and a rule line are written, then one "name = value" line
			// per attribute. An exception on one attribute is written into the text and the dump
			// continues.
			while (keys.l())
			{
				string name = (string)keys.A();
				text = text + "\nItem " + name + "\n";
				text = text + "--------------------------------------------------------\n";
				var item = GetItem(name);
				var attributeNames = (p)item.xp(null, false);
				for (int index = 0; index < attributeNames.R(); index++)
				{
					try
					{
						text = text + "\n" + (string)attributeNames.e(index) + " = ";
						text = text + item.S((string)attributeNames.e(index));
					}
					catch (Exception ex)
					{
						text = text + vk.L(ex);
					}
				}
			}

			return text;
		}

		public iu GetRootCallback()
		{
			// Index 0 holds the callback given to the constructor, or the one set by
			// SetRootCallback.
			return (iu)stacks.f.u(0);
		}

		public IFeedElement GetRootMeta()
		{
			return (IFeedElement)stacks.v.u(0);
		}

		public nk GetItems()
		{
			return items;
		}

		public iT GetHandler(string name)
		{
			var handler = registry.N(name, this);
			return (iT)handler;
		}

		public iw GetProvider(string name)
		{
			var provider = registry.Q(name, this);
			return (iw)provider;
		}

		public object InvokeFunction(string className, string functionName, string[] args)
		{
			object result = null;
			try
			{
				var method = registry.b(className, functionName, args, this) as MethodInfo;
				ParameterInfo[] parameters = method.GetParameters();
				var arguments = new object[parameters.Length];
				int offset = 0;
				// When the target's first parameter is an IOperationContext, a Zv wrapping this
				// context is placed first and the script arguments shift by one. Example:
				// (IOperationContext, string, string) with args ["a","b"] gives [Zv, "a", "b"].
				if (parameters.Length >= 1 && parameters[0].ParameterType == typeof(IOperationContext))
				{
					arguments[0] = new Zv(this);
					offset = 1;
				}

				E.T((Array)args, 0, (Array)arguments, offset, args.Length);
				// The null target means only static methods can be invoked.
				result = method.Invoke(null, arguments);
			}
			catch (Exception ex)
			{
				// Any failure, including a missing method, becomes a ua with code
				// "mirorel:invoke_function". The message names the class and function and adds the
				// inner exception when there is one.
				var parts = new string[6];
				parts[0] = "Execute '";
				parts[1] = className;
				parts[2] = ".";
				parts[3] = functionName;
				parts[4] = "' function failed: ";
				parts[5] = vk.L(ex);
				string message = string.Concat(parts);
				if (ex.InnerException != null)
				{
					message = message + " " + vk.L(ex.InnerException);
				}

				throw new ua("mirorel:invoke_function", message);
			}

			return result;
		}

		public IFeedElement LookupItem(string name)
		{
			var item = FindItem(name);
			return item;
		}

		public IFeedElement CreateUserItem(string name)
		{
			// An existing item is returned even if its name is reserved. Only creating a new name
			// that starts with '_' throws.
			string key = CO.bi(name);
			var item = (IFeedElement)GetItems().K(key);
			if (item == null)
			{
				if (key[0] == '_')
				{
					throw new ua("mirorel:create_item", "Item names starting with the character '_' are reserved for internal items.Such items cannot be created.  Item name \"" + key + "\".");
				}

				item = new IFeedElement();
				GetItems().R(key, item);
				item.b = key;
			}

			return item;
		}

		/// <summary>
		/// Unlike CreateUserItem, the name is not normalized and reserved names are allowed, so
		/// internal items are created here.
		/// </summary>
		public IFeedElement GetOrCreateItem(string name)
		{
			var item = (IFeedElement)GetItems().K(name);
			if (item == null)
			{
				item = new IFeedElement();
				GetItems().R(name, item);
				item.b = name;
			}

			return item;
		}

		public ia GetAdapter(string name)
		{
			var adapter = registry.C(name, this);
			return adapter as ia;
		}

		public IFeedElement FindItem(string name)
		{
			IFeedElement item;
			try
			{
				// A ua raised while normalizing makes the lookup return null. GetItem below uses
				// the raw name with no normalization.
				string key = CO.bi(name);
				item = (IFeedElement)GetItems().K(key);
			}
			catch (ua)
			{
				item = null;
			}

			return item;
		}

		public IFeedElement GetItem(string name)
		{
			var item = (IFeedElement)GetItems().K(name);
			return item;
		}

		public int GetResultCode()
		{
			return resultCode;
		}

		public nFX GetRegistry()
		{
			return registry;
		}

		public nEg GetResolver()
		{
			return options.T;
		}

		public nEd GetRuntime()
		{
			return runtime;
		}

		public nRM GetScript(string name)
		{
			var script = registry.w(name, this);
			return script as nRM;
		}

		public nkQ GetConnector(string name)
		{
			var connector = registry.u(name, this);
			return (nkQ)connector;
		}

		public Eg GetResponseStream()
		{
			return GetOutputStream();
		}

		public string GetIdentifier()
		{
			return identifier;
		}

		public string CreateUniqueItemName(string prefix)
		{
			if (prefix == null || prefix == "")
			{
				prefix = "_default";
			}

			// Counters start at 1 and go up until the name is free. Example: prefix "row" with
			// row1 taken returns "row2". A null or empty prefix becomes "_default".
			lock (this)
			{
				int counter = 1;
				string name;
				do
				{
					name = string.Concat(prefix, counter++);
				}
				while (GetItem(name) != null);
				return name;
			}
		}

		public ScriptContext CreateCleanContext(iu callback, Eg input, Eg output)
		{
			if (callback == null)
			{
				throw new ua("newCleanContext", "Callback can't be null.");
			}

			// The new context builds its own _meta. It is then replaced by this context's current
			// meta, both in the table and as the root of the meta stack, by popping and pushing.
			var context = new ScriptContext(application, callback, input, output);
			var meta = PeekMeta();
			context.items.R("_meta", meta);
			context.PopMeta();
			context.PushMeta(meta);
			// The registrations table is shared by reference. The objects table gets its own
			// entries, so keys added later in one context do not appear in the other.
			context.registrations = registrations;
			var keys = (a)objects.k();
			while (keys.l())
			{
				string key = (string)keys.A();
				context.objects.R(key, objects.K(key));
			}

			return context;
		}

		public object CreateService(string name)
		{
			object service;
			// Only the four known names create a service, and each call creates a new instance. A
			// null or unknown name returns null.
			if (name == null)
			{
				service = null;
			}
			else if (name == "file.service")
			{
				service = new id(this);
			}
			else if (name == "language.service")
			{
				service = new iO(this);
			}
			else if (name == "http.service")
			{
				service = new ip();
			}
			else if (name == "log.service")
			{
				service = new iC(this);
			}
			else
			{
				service = null;
			}

			return service;
		}

		public iu PeekCallback()
		{
			return (iu)stacks.f.Q();
		}

		public IFeedElement PeekOutput()
		{
			return (IFeedElement)stacks.Q.Q();
		}

		public IFeedElement PeekMeta()
		{
			return (IFeedElement)stacks.v.Q();
		}

		public IFeedElement PeekCurrent()
		{
			return (IFeedElement)stacks.p.Q();
		}

		/// <summary>
		/// Any exception, such as one from an empty stack, is turned into a null return. The other
		/// Pop methods do the same.
		/// </summary>
		public iu PopCallback()
		{
			try
			{
				return (iu)stacks.f.C();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public IFeedElement PopOutput()
		{
			try
			{
				return (IFeedElement)stacks.Q.C();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public IFeedElement PopMeta()
		{
			try
			{
				return (IFeedElement)stacks.v.C();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public IFeedElement PopCurrent()
		{
			try
			{
				return (IFeedElement)stacks.p.C();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public void ApplyInputDirectives()
		{
			var input = GetOrCreateItem("_input");
			var meta = PeekMeta();
			// Only names starting with '@' are acted on, and only the first value of each name is
			// used.
			var names = (p)input.m("*");
			bool formatSet = false;
			for (int index = 0; index < names.R(); index++)
			{
				string name = (string)names.e(index);
				string value = (string)input.xU(name, true).e(0);
				if (!name.StartsWith("@"))
				{
					continue;
				}

				// "@format" is rewritten to "@" plus its value, so "@format=json" is handled like
				// "@json". A value that matches no branch is caught by the formatSet branch
				// further down.
				if (name == "@format")
				{
					formatSet = true;
					name = "@" + value;
				}

				if (name == "@html")
				{
					options.cns = "html";
				}
				else if (name == "@html-x")
				{
					options.cns = "html";
					CO.P("ex_non_rss", options);
				}
				else if (name == "@info")
				{
					options.E = "info";
				}
				else if (name == "@info-j")
				{
					options.cns = "info-j";
					options.E = "info";
				}
				else if (name == "@x-http-method")
				{
					string method = meta.xW("", false);
					// The method is overridden only when the meta's current value is null or Ek.p
					// matches it with "post" or "get".
					if (method == null || Ek.p(method, "post") || Ek.p(method, "get"))
					{
						meta.xq("data:httpmethod", new p(value));
					}
				}
				else if (name == "@odata")
				{
					options.cns = "odata";
				}
				else if (name == "@odataj")
				{
					options.cns = "odata_json";
				}
				else if (name == "@infoxml")
				{
					options.cns = "infoxml";
					options.E = "info";
				}
				else if (name == "@json")
				{
					options.cns = "json";
				}
				else if (name == "@json-x")
				{
					options.cns = "json";
					CO.P("ex_non_rss", options);
				}
				else if (name == "@jsonp" || name == "@callback")
				{
					options.cns = "jsonp";
					// The callback name comes from, in order: the directive's own value, the first
					// "callback" input, the first "jsonp" input, and finally "jsonpResponse". Each
					// step applies while CO.m(value) holds.
					if (CO.m(value))
					{
						var callbackValues = input.xU("callback", true) as p;
						if (callbackValues != null)
						{
							value = (string)callbackValues.e(0);
						}
					}

					if (CO.m(value))
					{
						var jsonpValues = input.xU("jsonp", true) as p;
						if (jsonpValues != null)
						{
							value = (string)jsonpValues.e(0);
						}
					}

					if (CO.m(value))
					{
						value = "jsonpResponse";
					}

					options.cnw = value;
				}
				else if (name == "@rss")
				{
					options.cns = "rss";
				}
				else if (name == "@csv")
				{
					options.cns = "csv";
				}
				else if (name == "@console")
				{
					options.cns = "console";
				}
				else if (name == "@csv-x")
				{
					options.cns = "csv";
					CO.P("ex_non_rss", options);
				}
				else if (name == "@tsv")
				{
					options.cns = "tsv";
				}
				else if (name == "@tsv-x")
				{
					options.cns = "tsv";
					CO.P("ex_non_rss", options);
				}
				else if (name == "@ctable")
				{
					options.cnt = true;
				}
				else if (name == "@infocon")
				{
					options.E = "info";
					options.cns = "infocon";
				}
				else if (name == "@igoogle")
				{
					if (value == "info")
					{
						options.E = "info";
						options.cns = "googlegadgetinfo";
					}
					else
					{
						options.a = true;
					}
				}
				else if (name == "@xls")
				{
					options.cns = "iqy";
					options.E = "info";
				}
				else if (name == "@xls-x")
				{
					options.cns = "iqy";
					options.E = "info";
					CO.P("ex_non_rss", options);
				}
				else if (name == "@atom")
				{
					options.cns = "atom";
				}
				else if (name == "@csize")
				{
					options.R = value;
				}
				else if (name == "@soap")
				{
					options.cns = "soap";
				}
				else if (name == "@fmtoptions")
				{
					CO.P(value, options);
				}
				else if (name == "@wsdl")
				{
					options.E = "info";
					options.cns = "wsdl";
				}
				else if (name.StartsWith("@odata"))
				{
					options.cns = "odata";
				}
				else if (name.StartsWith("@dsdefault"))
				{
					options.cns = "dsdefault";
				}
				else if (name == "@phone")
				{
					options.cns = "phone";
				}
				else if (name == "@phoneinfo")
				{
					options.cns = "phoneinfo";
					options.E = "info";
				}
				else if (name == "@" + CQ.s)
				{
					options.cnx = value;
				}
				else if (formatSet)
				{
					options.cns = value;
				}
				else if (name.StartsWith("@ns:"))
				{
					var ns = new CX();
					ns.y("xml" + Ek.n(name, 1) + "=" + value);
					if (ns.e != null)
					{
						input.xG(ns.e, ns.j);
					}
				}
				else if (name.StartsWith("@xmlns:"))
				{
					var ns = new CX();
					ns.y(Ek.n(name, 1) + "=" + value);
					if (ns.e != null)
					{
						input.xG(ns.e, ns.j);
					}
				}
				else
				{
					// Any other '@' name has its values set to null on the input.
					input.xq(name, (p)null);
				}
			}
		}

		public void PushCallback(iu callback)
		{
			stacks.f.y(callback);
		}

		public void PushOutput(IFeedElement item)
		{
			stacks.Q.y(item);
		}

		/// <summary>
		/// The callback on top of the stack receives the item. InvokeRootCallback uses index 0
		/// instead.
		/// </summary>
		public void InvokeCallback(IFeedElement item)
		{
			var callback = PeekCallback();
			callback.lq(this, item);
		}

		public void InvokeRootCallback(IFeedElement item)
		{
			var callback = (iu)stacks.f.u(0);
			callback.lq(this, item);
		}

		public void PushMeta(IFeedElement item)
		{
			stacks.v.y(item);
		}

		public void PushCurrent(IFeedElement item)
		{
			stacks.p.y(item);
		}

		public void SetRootCallback(iu callback)
		{
			// The entry at index 0 is replaced in place, so the root callback changes without
			// changing the stack depth.
			stacks.f.r(callback, 0);
		}

		public void SetListener(Ci value)
		{
			listener = value;
		}

		public void SetResultCode(int value)
		{
			resultCode = value;
		}

		public void ChangeOutputStream(Eg stream)
		{
			SetOutputStream(stream);
		}

		public void SetIdentifier(string value)
		{
			identifier = value;
		}

		public void SetOutputStream(Eg stream)
		{
			outputStream = stream;
		}

		public Eg GetOutputStream()
		{
			return outputStream;
		}

		public ik GetOptions()
		{
			return options;
		}

		public void ReplaceItem(IFeedElement original, IFeedElement replacement)
		{
			// Every key that refers to the same object as original is pointed at the replacement.
			// The current stack is updated the same way, while the output and meta stacks are left
			// unchanged.
			var keys = (a)items.k();
			while (keys.l())
			{
				string key = (string)keys.A();
				var item = (IFeedElement)items.K(key);
				// The casts to object force a reference comparison, so any equality operator
				// defined on IFeedElement plays no part.
				if ((object)item == (object)original)
				{
					items.R(key, replacement);
				}
			}

			for (int index = 0; index < stacks.p.x(); index++)
			{
				var item = (IFeedElement)stacks.p.u(index);
				if ((object)item == (object)original)
				{
					stacks.p.r(replacement, index);
				}
			}
		}

		public void AddItem(string name, IFeedElement item)
		{
			// The name is also recorded in options.K besides being stored in the table.
			options.K.Add(name);
			items.R(name, item);
		}

		public object GetObject(string name)
		{
			if (name != null)
			{
				// Lookups are case-insensitive because keys are lower-cased here and in SetObject.
				// A null name returns null.
				string key = name.ToLower();
				if (objects.ContainsKey(key))
				{
					return objects.K(key);
				}
			}

			return null;
		}

		public void SetObject(string name, object value)
		{
			if (name != null)
			{
				string key = name.ToLower();
				// A null value removes the key instead of storing null. A null name throws.
				if (value != null)
				{
					objects.R(key, value);
				}
				else
				{
					if (objects.ContainsKey(key))
					{
						objects.H(key);
					}
				}
			}
			else
			{
				throw new ua("mirorel:setObject", "The 'objName' can not be null.");
			}
		}

		public string RenderFile(string path, string templateName, string content)
		{
			return RenderFile(path, templateName, content, (IScriptItem)null);
		}

		public string RenderFile(string path, string templateName, string content, IScriptItem settings)
		{
			// The path is resolved against the base directory. The writer is set up with the
			// template name before the template built from the content and settings is written,
			// and the template's text is returned.
			string fullPath = CO.bW(CO.E(this, (string)baseDirectories.Q(), path));
			var writer = new nkB(fullPath);
			writer.X(true);
			writer.L(templateName);
			writer.a();
			var template = Cp.SS(content);
			template.u(settings);
			writer.J(template, fullPath);
			return template.ToString();
		}

		public string RenderText(string first, string second, string third, string templateName, string content, IScriptItem settings)
		{
			// No file path is given here. The second argument is passed as the target name when
			// writing.
			var writer = new nkB((string)null);
			writer.X(true);
			writer.L(templateName);
			writer.j(first, second, third, null, null);
			var template = Cp.SS(content);
			template.u(settings);
			writer.J(template, second);
			return template.ToString();
		}
	}

	#pragma warning restore 109
}
