/*
 * Defines the request-processing core of the SQL function engine: a response writer that copies a
 * finished payload or an error text to the output stream, an Info keyword that turns its element's
 * attributes and literal child tags into a metadata XML string loaded into a ServiceOperation, a
 * per-request context, and an engine host. The host builds each RequestContext and wraps it in a
 * ScriptOperation, then ApplyInputParameters copies caller parameters into the "_input" item and
 * ProcessParameters maps "@" options onto fields of the shared response FeedItem. The context
 * keeps four parallel scope stacks (handlers, outputs, inputs, metas) that Invoke and
 * CollectResults push and pop in matched pairs, plus a keyed item map holding the reserved "_"
 * items created at construction.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using SqlFunctions;
namespace SqlFunctions
{
	internal sealed class ResponseWriter : FeedWriterBase, ISchemaApplier
	{		
		public void ApplySchema(RequestContext c, AttributeItem e)
		{ /* NOTHING TO DO */
		}

		/// <summary>
		/// Writes the whole payload in one call and flushes it; nothing is written when the stream
		/// or the payload is null. Only IOException is wrapped in a NamedException with the
		/// formatted cause, and other exception types pass through unchanged.
		/// </summary>
		public void WriteResponse(RequestContext c)
		{
			byte[] bytes = c.response.Payload;
			try
			{
				if(c.outputStream != null && bytes != null)
				{
					c.outputStream.Write(bytes);
					c.outputStream.Flush();
				}
			}
			catch(IOException e)
			{
				throw new NamedException("mirorel:write_response", "The MelmeTro Engine failed to write to the response because of the following error. "+ErrorFormatter.Format(e));
			}
		}

		/// <summary>
		/// The error goes out as plain bytes prefixed with "ERROR:", followed by the formatted
		/// exception text. Nothing is written when the stream or the exception is null, and an
		/// IOException during the write is wrapped the same way WriteResponse wraps it.
		/// </summary>
		public void WriteError(RequestContext c, NamedException e)
		{
			try
			{
				if(c.outputStream != null && e != null)
				{
					c.outputStream.Write(ByteConverter.GetBytes("ERROR:"+ErrorFormatter.Format(e)));
					c.outputStream.Flush();
				}
			}
			catch(IOException exc)
			{
				throw new NamedException("mirorel:write_response", "The MelmeTro Engine failed to write to the response because of the following error. "+ErrorFormatter.Format(exc));
			}
		}

		public void Finish(RequestContext c)
		{ /* NOTHING TO DO */
		} 

	}
	/// <summary>
	/// Compiles an Info element at construction time, so a malformed element fails when the keyword
	/// is built rather than when it runs; GetResult hands back the ServiceOperation produced then.
	/// </summary>
	internal sealed class InfoKeyword : KeywordBase
	{
		private XmlElementNode element;
		private ServiceOperation operation=null;

		public InfoKeyword(XmlElementNode connection)
		{
			this.element=connection;
			
			//Malformed Info instruction must result in a thrown error
			
			String description="";
			String keywords="";
			String title="";
			String treatas="list";
			String url="";
			String proper="";
			// Three states: -1 means the attribute was absent and no validate attribute is
			// emitted, 1 means the value was "true" in any letter case, and 0 means any other
			// value.
			int validate=-1;
			String compile="";
			String conn="";
			String rsu="";
			String rsr="";
			// Holds attributes in the "other" prefix under the key "other:" plus the local name;
			// Replace keeps only the last value when a name repeats.
			TypedHashtable<string, string> others = new TypedHashtable<string, string>();
			
			SqlFunctions.KeywordFactory.Create(element.GetParent());
			
			SqlFunctions.ListEnumerator eait = element.Attributes.CreateReader();
			while(eait.HasMore())
			{
				SqlFunctions.XmlAttributeNode pa1= ((SqlFunctions.XmlAttributeNode)eait.NextItem());
				String attr = pa1.GetLocalName();
				String val =pa1.GetValue();
			
				// The checks run in order and test the local name before the prefix, so the first
				// match wins. "desc", "title" and "url" are case-sensitive prefix tests, so
				// "description" or "desc2" both set the description, while the remaining names are
				// compared in lower case. An attribute such as other:title is taken as the title,
				// because the local-name checks come before the "other" prefix test.
				if(attr.StartsWith("desc"))
					description=val;
				else if(attr.StartsWith("title"))
					title=val;
				else if(attr.StartsWith("url"))
					url=val;
				else if(attr.ToLower().Equals("treatas"))
					treatas=val;
				else if(attr.ToLower().Equals("keywords"))
					keywords=val;
				else if(attr.ToLower().StartsWith("prop"))
					proper=val;
				else if(attr.ToLower().Equals("validate"))
					validate=val.ToLower().Equals("true")?1:0;
				else if(attr.ToLower().Equals("compileoptions"))
					compile=val;
                else if(attr.ToLower().Equals("connection"))
					conn=val;                
                else if(attr.ToLower().Equals("restrictuser"))
					rsu=val;
				else if(attr.ToLower().Equals("restrictrole"))
					rsr=val;
				else if(pa1.GetPrefix().Equals("other"))
					others.Replace("other:"+attr,val);
				else
					throw new LocatedMirorelException("mirorel:info","Attribute "+attr+" is not recognized by Info keyword.",element);	
			}

			try
			{
				SqlFunctions.TextBuilder  cResponse = new SqlFunctions.TextBuilder();
				// Every fixed attribute is written, even when it is empty, with its value
				// XML-escaped so quotes and angle brackets in user text cannot break the generated
				// tag.
				cResponse.Append("<mirorel:info description=\"").Append(Utilities.EscapeXml(description));
				cResponse.Append("\" keywords=\"").Append(Utilities.EscapeXml(keywords));
				cResponse.Append("\" title=\"").Append(Utilities.EscapeXml(title));
				cResponse.Append("\" treatas=\"").Append(Utilities.EscapeXml(treatas));
				cResponse.Append("\" url=\"").Append(Utilities.EscapeXml(url));
				cResponse.Append("\" properties=\"").Append(Utilities.EscapeXml(proper));
				cResponse.Append("\" compileoptions=\"").Append(Utilities.EscapeXml(compile));
				cResponse.Append("\" connection=\"").Append(Utilities.EscapeXml(conn));
				cResponse.Append("\" restrictuser=\"").Append(Utilities.EscapeXml(rsu));
				cResponse.Append("\" restrictrole=\"").Append(Utilities.EscapeXml(rsr));
				SqlFunctions.ListEnumerator index = others.GetKeyList();
				while(index.HasMore())
				{
					String key=(String)index.NextItem();
					// Only the values of "other" attributes are escaped; the key is appended as
					// stored, for example other:owner="...".
					cResponse.Append("\" ").Append(key).Append("=\"").Append(Utilities.EscapeXml(others.Get(key)));
				}
				// The closing quote of the last attribute is written here, so the validate
				// attribute, when present, starts after a separating space.
				cResponse.Append("\" ");

				if(validate!=-1)
					cResponse.Append("validate=\"").Append((validate==1 ? "true":"false")).Append("\" ");
                cResponse.Append(">");
				SqlFunctions.ObjectList k=element.GetChildren();
				
				eait = k.CreateReader();
				while(eait.HasMore())
				{
					SqlFunctions.XmlElementNode myc = ((SqlFunctions.XmlElementNode)eait.NextItem());
					// Only children carrying a PrintTag contribute content, and each is marked
					// literal before rendering so its text is copied into the metadata as it
					// stands. Other child elements are skipped.
					if(myc.UserData is SqlFunctions.PrintTag)
					{					
						SqlFunctions.PrintTag test = ((SqlFunctions.PrintTag)myc.UserData);
                        test.IsLiteral = true;
						cResponse.Append(SqlFunctions.PrintTag.RenderText(test,null));
					}
				}
				cResponse.Append("</mirorel:info>");
				// The operation is named from the file name of the element's owning document, and
				// LoadMetadata parses the XML assembled above.
				operation=new SqlFunctions.ServiceOperation(SqlFunctions.StringHelpers2.GetFileName(element.Document.FileName));
				operation.LoadMetadata(cResponse.ToString());	
			}
			catch(SqlFunctions.NamedException e)
			{
				// Failures from building or loading the metadata are rethrown with the Info
				// element attached, keeping the original message.
				throw new SqlFunctions.LocatedMirorelException("mirorel:info",e.GetMessage(),element);
			}
		}

		public void Execute(RequestContext c)
		{ 
			c.FlushSettings();
			
			c.SetStatusCode(element.Depth);
		}

		public SqlFunctions.ServiceOperation GetResult()
		{
			return operation;
		}
		/// <summary>
		/// Only DefaultCodeBuilder can generate code for this keyword; any other builder is asked
		/// to raise its not-supported error.
		/// </summary>
		public void Execute(SqlFunctions.CodeBuilderBase c)
		{
			if(c is DefaultCodeBuilder)
				WriteCode((SqlFunctions.DefaultCodeBuilder)c);
			else
				c.ThrowNotSupported("mirorel:info");
		}
		private void WriteCode(SqlFunctions.DefaultCodeBuilder c)
		{
			if(this.element != null)
			{
				c.WriteDescription(this.element).NewLine();
			}
			c.WriteComment("There is nothing to be done when Info Executes").NewLine();
		}
	}
	
	/// <summary>
	/// Carries all state for one request: the item map, the scope stacks, the response FeedItem and
	/// the streams. Most calls made during processing go through this object.
	/// </summary>
	internal sealed class RequestContext
	{
		private ScopeStack handlers;
		private ScopeStack outputs;
		internal ExtraInfoMap items;
		internal EngineSettings settings;
		private ScopeStack inputs;
		private ScopeStack metas;
		private EngineHost host=null;

		/// <summary>
		/// These maps belong to this context alone, except cache, which CreateCleanContext hands to
		/// child contexts as the same map reference.
		/// </summary>
		internal ExtraInfoMap globals = new ExtraInfoMap();
		internal DataSourceBuilder pipeline=null;

		internal String newLine="\n";			// defaults to UNIX newline
		public FeedItem response = new FeedItem();
		internal ExtraInfoMap cache = new ExtraInfoMap();
		internal int statusCode=0;

		internal ServiceFactory serviceFactory;

		internal bool flushed=false;
		internal bool isClosed=false;
		public StreamWrapper outputStream=null;
		public ErrorLogger outputSettings=null;
		internal String itemName="";
		internal ScopeStack scopeNames;
		internal StreamWrapper inputStream=null;
		internal EventQueue serviceRegistry=null;
		internal ExtraInfoMap properties=new ExtraInfoMap();
		/// <summary>
		/// Keys are always stored in upper case by SetObject, so GetObject lookups are
		/// case-insensitive.
		/// </summary>
		private ExtraInfoMap objects=new ExtraInfoMap();
	
		/// <summary>
		/// The order matters. Host-derived settings are read first, the stacks are created before
		/// anything is pushed, and the reserved items exist before they are pushed, so the
		/// constructor depends on a non-null host. At the top level the output stack and the meta
		/// stack both start with "_output", the input stack starts with "_meta", and the base
		/// handler is the callback passed in.
		/// </summary>
		public RequestContext(EngineHost o, ISchemaApplier sMirorelResourceOperation, StreamWrapper e, StreamWrapper d)
		{
			host=o;
			outputSettings = host.GetOutputSettings();
			settings=host.GetSettings();
			serviceRegistry = host.GetEventQueue();
			serviceFactory = new ServiceFactory();

			this.SetInputStream(d);
			outputStream=e;
			items = new ExtraInfoMap();
				
			outputs=new ScopeStack();
			metas=new ScopeStack();
			inputs=new ScopeStack();
			handlers=new ScopeStack();
			scopeNames = new ScopeStack();
			// Pushing null first means scopeNames.Peek() in RunNamedFunction yields null for calls
			// made at the top level.
			scopeNames.Push(null);
			AttributeItem input = GetOrAddItem("_input");
			this.GetItems().Put("_input",input);
			AttributeItem meta = GetOrAddItem("_meta");
			AttributeItem output= GetOrAddItem("_output");
			// Links "_output" to "_input" as its parent.
			output.AddParent(input);
			
			this.GetItems().Put("_output",output);
			PushOutput(output);
			PushMeta(output);
			PushInput(meta);

			handlers.Push(sMirorelResourceOperation);

			// The remaining "_" items are provider objects bound to this context. Their names are
			// reserved, because GetOrCreateItem refuses to create '_' names and RemoveItem ignores
			// them.
			AttributeItem puniqueItem=new ContextWriterProxy(this);
			GetItems().Put("_",puniqueItem);
			
			LogProvider puniqueItemMirorelApplicationClass=new LogProvider(this);
			GetItems().Put(LogProvider.LogKey,puniqueItemMirorelApplicationClass);
			AboutItem pinfo=new AboutItem(this);
			GetItems().Put("_about",pinfo);
			ContextProvider pcontext=new ContextProvider(this);
			GetItems().Put("_context",pcontext);
			ProfileProvider preg=new ProfileProvider(this);
			GetItems().Put(ProfileProvider.ProfileKey,preg);
			MirorelProvider prsb=new MirorelProvider(this);
			GetItems().Put("_mirorel",prsb);
			
			// Installs the resolver chain on the response; LibraryResolver wraps
			// ReflectionResolver, so the outer resolver is tried first.
			InitFilterChain();
		}
		/// <summary>
		/// Connections are keyed by the result of StripQuery on the Password property, and
		/// RemoveConnection must derive the key the same way to find the entry.
		/// </summary>
		public void AddConnection(ConnectionSettings2 c)
		{
			cache.Put(StringHelpers2.StripQuery(c.Password), c);
		}
		public void RemoveConnection(ConnectionSettings2 c)
		{
			string d=StringHelpers2.StripQuery(c.Password);
			if(cache.Get(d)!=null)
			{
				cache.Remove(d);
			}
		}
		/// <summary>
		/// Resolves the engine from the method name relative to the current scope name, then runs
		/// it through Invoke with the method name as the output alias.
		/// </summary>
		public void RunNamedFunction(string method,AttributeItem meta,ISchemaApplier sMirorelResourceOperation,AttributeItem input,AttributeItem output)
		{
			FeedCallBase engine = StringHelpers2.CreateResourceFromUrl(this,(string)scopeNames.Peek(),method);

			Invoke(engine,meta,sMirorelResourceOperation,input,output,method);
		}
		public void RunFunction(Definition test, AttributeItem meta, ISchemaApplier sMirorelResourceOperation, AttributeItem input, AttributeItem output)
		{
			FeedCallBase engine = new OperationTag(test);
				
			Invoke(engine,meta,sMirorelResourceOperation,input,output,StringHelpers2.GetTypeName(test));
		}
		/// <summary>
		/// Each non-null argument is pushed onto the stack paired with it here: meta onto outputs,
		/// input onto metas and output onto inputs, with the handler pushed onto handlers. The
		/// finally block pops exactly the stacks that were pushed, so the stack depths after the
		/// call equal those before it, even when Process throws.
		/// </summary>
		private void Invoke(FeedCallBase engine, AttributeItem meta, ISchemaApplier sMirorelResourceOperation,AttributeItem input, AttributeItem output, String outputAlias)
		{
			try
			{
				if(meta!=null)
				{
					this.PushOutput(meta);
				}
				if(input!=null)
				{
					this.PushMeta(input);
				}
				if(output!=null)
				{
					this.PushInput(output);
				}
				if(sMirorelResourceOperation!=null)
				{
					this.PushHandler(sMirorelResourceOperation);
				}
				// The response Id is set only by the first invocation to reach this point; nested
				// calls keep the outer alias.
				if(response.Id == null)
				{
					response.Id = outputAlias;
				}
				engine.Process(this,true);
			}
			finally
			{
				if(meta!=null)
				{
					PopOutput();
				}
				if(input!=null)
				{
					PopMeta();
				}
				if(output!=null)
				{
					PopInput();
				}
				if(sMirorelResourceOperation!=null)
				{
					PopHandler();
				}
			}
		}

		public void Forward(String operation, AttributeItem meta, EventSender op, AttributeItem input, AttributeItem output)
		{
			serviceRegistry.Enqueue(operation, meta, op, input, output);
		}

		public AttributeItem NewItem()
		{
			AttributeItem d=new AttributeItem();
			return d;
		}

		/// <summary>
		/// Runs a cache source with update mode off and returns its rows after the first. When
		/// input is non-null, the engine is marked cached and input sits on the output stack for
		/// the duration, then is popped in finally. With data the engine processes those items;
		/// without data it processes the context.
		/// </summary>
		public ObjectList CollectResults(FeedCacheSource engine, AttributeItem input, AttributeItem data, AttributeItem meta)
		{ 
			ObjectList resultSetList = new ObjectList();

			engine.UpdateMode=FeedCacheSource.ModeNone;
			try
			{
				if(input != null)
				{
					engine.IsCached = true;
					this.PushOutput(input);
				}
				else
				{
					engine.IsCached=false;
				}
				
				if(data == null)
				{
				engine.Process(this);
				}
				else
				{
					engine.ProcessItems(this, data);
				}

				ObjectList resultSet=engine.GetItems();
				
				// Item 0 of the result set is treated as a header. With four items, item 0 is
				// copied into meta (only when data is null and meta is non-null) and items 1 to 3
				// are returned. A set of zero or one item yields an empty list.
				if(resultSet != null && resultSet.GetCount() > 1)
				{	
					if(data == null && meta != null)
					{
						meta.CopyFrom((AttributeItem)resultSet.PeekAt(0), true);
					}
					for(int i=1; i<resultSet.GetCount(); i++)
					{
						resultSetList.Add(resultSet.GetAt(i));
					}
				} 
			}
			finally
			{
				if(input!=null)
				{
					this.PopOutput();
				}
			}
			
			return resultSetList;
		}

		private void InitFilterChain()
		{
			FilterChain reqDel2=new ReflectionResolver(settings,host.GetConfiguration());
			FilterChain reqDel=new LibraryResolver(reqDel2,settings);

			response.SourceInfo=reqDel;
		}
		/// <summary>
		/// Reads a named configuration value as text. A byte array is decoded as UTF-8, a
		/// StreamWrapper or a raw Stream is read fully and then decoded, and any other non-null
		/// object uses ToString. The result is null when the host, the configuration or the value
		/// is missing.
		/// </summary>
		public String GetItemText(String name) 
		{
			String value =null;
			if(host != null && host.GetConfiguration() != null)
			{
				Object o = host.GetConfiguration().GetValue(name);

				if(o is byte[])
				{
					value = Utilities.BytesToUtf8((byte[])o);
				}
				else 
					if(o is StreamWrapper)
				{
					value = Utilities.BytesToUtf8(Utilities.ReadStreamBytes((StreamWrapper)o));
				}
				else 
					if(o is Stream)
				{
					value = Utilities.BytesToUtf8(Utilities.ReadStreamBytes(new StreamWrapper((Stream)o)));
				}
				else 
					if(o != null)
				{
					value = o.ToString();
				}
			}
			
			return value;
		}

		/// <summary>
		/// Normalized names beginning with '_' are left untouched, so reserved items cannot be
		/// removed. The removed item's Name is cleared, and a NamedException from normalization is
		/// swallowed, making the call a no-op.
		/// </summary>
		public void RemoveItem(String name)
		{
			try
			{
				String sName = StringHelpers2.NormalizeItemName(name);
				if(sName[0]=='_')
				{
					return;
				}
				AttributeItem  item=(SqlFunctions.AttributeItem) this.GetItems().Get(sName);

				if(item != null)
				{
					this.GetItems().Remove(sName);
					item.Name="";
				}
			}
			catch(NamedException)
			{ }
		}

		public void FlushSettings()
		{
			if(pipeline != null)
			{
				pipeline.Apply(this);
			}
		}

		/// <summary>
		/// Reads index 0 of the handler stack, the same slot InsertHandler writes and
		/// ProcessWithBaseHandler uses, rather than the top.
		/// </summary>
		public ISchemaApplier GetHandlerAt()
		{
			return  (ISchemaApplier)handlers.GetAt(0);
		}
		public AttributeItem GetInputAt()
		{
			return (AttributeItem)inputs.GetAt(0);
		}

		public ExtraInfoMap GetItems()
		{
			return items;
		}
		public ContentProvider GetWriter(String name)
		{
			return serviceFactory.CreateWriter(name,this);
		}

		public RssFormatterBase FindItem(String name)
		{
			return serviceFactory.CreateFormatter(name,this);
		}
		/// <summary>
		/// Finds a method by class name, method name and string arguments, then invokes it
		/// statically. When the first parameter is an ElementFactory, a ScriptOperation for this
		/// context is injected and the strings shift right by one. For f(ElementFactory, string,
		/// string) with ["x","y"], the argument list becomes [ScriptOperation, "x", "y"].
		/// </summary>
		public Object InvokeMethod(string fl, string m, string[] pl)
		{
			Object getResult=null;
			try
			{
					System.Reflection.MethodInfo mi = serviceFactory.FindMethod(fl, m, pl, this);
					System.Reflection.ParameterInfo[] pil = mi.GetParameters();
					Object[] plist = new Object[pil.Length];

					int   extraParams = 0;
					if ( pil.Length >= 1 &&
						pil[0].ParameterType == typeof(ElementFactory)) {
						plist[0] = new ScriptOperation(this);
						extraParams = 1;
					}

					SystemHelper.CopyArray(pl, 0, plist, extraParams, pl.Length);
					getResult = mi.Invoke(null, plist);
			}
			catch (System.Exception e)
			{
				String msg = "Execute '" + fl + "." + m + "' function failed: " + ErrorFormatter.Format(e) ;
				if (e.InnerException != null) 
					msg += " "+ErrorFormatter.Format(e.InnerException);
				
				throw new NamedException("mirorel:invoke_function",msg);
			}
			return getResult;
		}

		public AttributeItem GetItem(String name)
		{
			return TryGetItem(name);
		}

		/// <summary>
		/// Unlike GetOrAddItem, this normalizes the name and refuses to create names starting with
		/// '_', although it still returns a reserved item that already exists. A new item is
		/// registered under the normalized key and given that key as its Name.
		/// </summary>
		public AttributeItem GetOrCreateItem(String name)
		{
			String key=StringHelpers2.NormalizeItemName(name);
			AttributeItem item=(AttributeItem)this.GetItems().Get(key);
			
			if(item == null)
			{
				if(key[0]=='_')
				{
					throw new NamedException("mirorel:create_item","Item names starting with the character '_' are reserved for "+ 
						"internal items.Such items cannot be created.  Item name \""+key+"\".");
				}
				item=new AttributeItem();
				this.GetItems().Put(key, item);
				item.Name=key;
			}
			return item;
		}

		/// <summary>
		/// Uses the name exactly as given, with no normalization or reservation check; the
		/// constructor relies on this to create the "_input", "_meta" and "_output" items.
		/// </summary>
		public AttributeItem GetOrAddItem(String name)
		{
			AttributeItem item=(AttributeItem)this.GetItems().Get(name);
			
			if(item == null)
			{
				item=new AttributeItem();
				this.GetItems().Put(name, item);
				item.Name=name;
			}
			
			return item;
		}

		public IOutputHandler ResolveDocument(String name)
		{
			return serviceFactory.CreateOutputHandler(name,this);
		}

		/// <summary>
		/// Differs from LookupItem in normalizing the name first and returning null when
		/// normalization throws a NamedException.
		/// </summary>
		public AttributeItem TryGetItem(String name)
		{
			try
			{
				string x=StringHelpers2.NormalizeItemName(name);
				return (AttributeItem) this.GetItems().Get(x);
			}
			catch(NamedException)
			{
				return null;
			}
		}
		public AttributeItem LookupItem(String name)
		{
			return (AttributeItem) this.GetItems().Get(name);
		}
		public FilterChain GetFilterChain()
		{
			return response.SourceInfo;
		}
		public Definition CreateProvider(String name) 
		{
			return serviceFactory.CreateDefinition(name,this);
		}

		public Handler GetComponent(String name)
		{
			return serviceFactory.CreateHandler(name,this);
		}

		public StreamWrapper GetInputStream()
		{
			return GetStreamField();
		}	
		/// <summary>
		/// Appends 1, 2, 3 and so on to the prefix until LookupItem finds no item. With prefix
		/// "tmp" and items tmp1 and tmp2 present, it returns "tmp3"; a null or empty prefix starts
		/// from "_default1". The lock keeps concurrent callers on the same context from
		/// interleaving the search.
		/// </summary>
		public String GenerateUniqueName(String prefix)
		{
			if(prefix == null || prefix.Equals(""))
			{
				prefix = "_default";
			}
			String returnValue;
			int i=1;
			lock(this)
			{
				do
				{
					returnValue=prefix+i++;
				}while(this.LookupItem(returnValue) != null);
			}
			return returnValue;
		}

		/// <summary>
		/// Builds a fresh context on the same host with a new callback and new streams. This
		/// context's current input-stack top becomes the child's "_meta" and replaces the top of
		/// the child's input stack. The child shares this context's connection cache map and
		/// receives a copy of the object entries, with the same value references.
		/// </summary>
		public RequestContext CreateCleanContext(ISchemaApplier sMirorelResourceOperation, StreamWrapper output, StreamWrapper input)
		{ 
			if(sMirorelResourceOperation == null)
			{
				throw new NamedException("newCleanContext","Callback can't be null.");
			}
			
			RequestContext newc=new RequestContext(host,sMirorelResourceOperation,output,input);
			AttributeItem meta=PeekInput();
			newc.GetItems().Put("_meta",meta);
			
			newc.PopInput();
			newc.PushInput(meta);
			newc.cache=this.cache;

			ListEnumerator iter=objects.GetKeys();
			while(iter.HasMore())
			{
				Object o=iter.NextItem();
				newc.objects.Put(o,this.objects.Get(o));
			}
			return newc;
		}

		/// <summary>
		/// Only the three exact names shown produce a service, and each is bound to this context;
		/// any other name, or null, gives null.
		/// </summary>
		public Object CreateService(String name)
		{
			if(name == null)
			{
				return null;
			}
			if(name.Equals("file.service"))
			{
				return new FileServiceRouter(this);
			}
			
			if(name.Equals("language.service"))
			{
				return new LanguageServiceBridge(this);
			}
			if(name.Equals("log.service"))
			{
				return new ErrorLogger2(this);
			}
			return null;
		}

		public ISchemaApplier PeekHandler() 
		{
			return  (ISchemaApplier)handlers.Peek();
		}

		public AttributeItem PeekOutput() 
		{
			return  (AttributeItem)outputs.Peek();
		}

		public AttributeItem PeekInput() 
		{
			return (AttributeItem)inputs.Peek();
		}

		public AttributeItem PeekMeta() 
		{
			return  (AttributeItem)metas.Peek();
		}

		/// <summary>
		/// The Pop methods swallow every exception, for example from an empty stack, and return
		/// null instead, so callers see null rather than an error.
		/// </summary>
		public ISchemaApplier PopHandler() 
		{ 
			try 
			{
				return  (ISchemaApplier)handlers.Pop();
			} 
			catch( Exception ) 
			{ }
			return null; 
		}

		public AttributeItem PopOutput() 
		{ 
			try 
			{
				return  (AttributeItem)outputs.Pop();
			} 
			catch( Exception ) 
			{ }
			return null; 
		}

		public AttributeItem PopInput() 
		{ 
			try 
			{
				return  (AttributeItem)inputs.Pop();
			} 
			catch( Exception ) 
			{ }
			return null; 
		}

		public AttributeItem PopMeta() 
		{ 
			try 
			{
				return  (AttributeItem)metas.Pop();
			} 
			catch( Exception ) 
			{ }
			return null; 
		}

		public void ProcessParameters()
		{
			AttributeItem input = this.GetOrAddItem("_input");
			AttributeItem meta=this.PeekInput();
			
			ObjectList q=input.GetAttrValues("*");

			bool bSetCSVHeader=false;
			for ( int i =0; i< q.GetCount(); ++i )
			{
				String item = (String) q.GetAt(i);
				String p=(String) input.FindValues(item,true).GetAt(0);
				
				if(item.StartsWith("@"))
				{
					// "@format" is rewritten to "@" plus its value before matching. "@format=json"
					// is then handled exactly like "@json", and an unknown value such as
					// "@format=foo" reaches the bSetCSVHeader branch and sets Link to "foo".
					if(item.Equals("@format"))
					{
						bSetCSVHeader=true;
						item = "@"+ p;
					}
					
					if(item.Equals("@html"))
					{
						this.response.Link= "html";
					}
					else if(item.Equals("@html-x"))
					{
						this.response.Link= "html";
						StringHelpers2.AppendTrace("ex_non_rss",this.response);
					}
					else if(item.Equals("@info"))
					{
						this.response.Description="info";
					}					
					else if(item.Equals("@info-j"))
					{
						this.response.Link="info-j";
						this.response.Description="info";
					}
					else if(item.Equals("@x-http-method")){
						// The requested method is stored lower-cased in "data:httpmethod" only
						// when the current meta's first value is null, "post" or "get", compared
						// case-insensitively.
						String httpmethod = meta.FindFirstValue("",false);
						if(httpmethod == null || StringUtil.EqualsIgnoreCase(httpmethod,"post") || StringUtil.EqualsIgnoreCase(httpmethod,"get"))
						{
							meta.ReplaceAttr("data:httpmethod",p.ToLower());		
						}
					
					}else if(item.Equals("@odata")){
						this.response.Link="odata";
					}				
					else if(item.Equals("@odataj")){
						this.response.Link="odata_json";
					}
					else if(item.Equals("@infoxml")){
						this.response.Link="infoxml";
						this.response.Description="info";
					}
					else if(item.Equals("@json"))
					{
						this.response.Link= "json";
					}
					else if(item.Equals("@json-x"))
					{
						this.response.Link= "json";
						StringHelpers2.AppendTrace("ex_non_rss",this.response);
					}
					else if(item.Equals("@jsonp")||item.Equals("@callback"))
					{
						this.response.Link= "jsonp";
						// The callback name is taken from the option value, then the "callback"
						// parameter, then the "jsonp" parameter, falling back to "jsonpResponse";
						// the choice is stored in response.Guid.
						if(StringHelpers2.IsNullOrEmpty(p))
						{
							ObjectList temp=input.FindValues("callback",true);
							if(temp!=null)
							{
								p=(String)temp.GetAt(0);
							}
						}
						if(StringHelpers2.IsNullOrEmpty(p))
						{
							ObjectList temp=input.FindValues("jsonp",true);
							if(temp!=null)
							{
								p=(String)temp.GetAt(0);
							}
						}
						if(StringHelpers2.IsNullOrEmpty(p))
						{
							p="jsonpResponse";
						}
						this.response.Guid=p;
					}
					else if(item.Equals("@rss"))
					{
						this.response.Link="rss";
					}
					else if(item.Equals("@csv"))
					{
						this.response.Link="csv";
					}
					else if(item.Equals("@console"))
					{
						this.response.Link="console";
					}
					else if(item.Equals("@csv-x"))
					{
						this.response.Link="csv";
						StringHelpers2.AppendTrace("ex_non_rss",this.response);
					}
					else if(item.Equals("@tsv"))
					{
						this.response.Link="tsv";
					}
					else if(item.Equals("@tsv-x"))
					{
						this.response.Link="tsv";
						StringHelpers2.AppendTrace("ex_non_rss",this.response);
					}
					else if(item.Equals("@ctable"))
					{
						this.response.IsDeleted=true;
					}
					else if(item.Equals("@infocon"))
					{
						this.response.Description="info";
						this.response.Link="infocon";
					}
					else if(item.Equals("@igoogle"))
					{
						// "@igoogle=info" selects the gadget info format, while any other value
						// only sets IsCompressed.
						if(p.Equals("info"))
						{
							this.response.Description="info";
							this.response.Link="googlegadgetinfo";
						}
						else
						{
							this.response.IsCompressed=true;
						}
					}
					else if(item.Equals("@xls"))
					{
						this.response.Link="iqy";
						this.response.Description="info";
					}
					else if(item.Equals("@xls-x"))
					{
						this.response.Link="iqy";
						this.response.Description="info";
						StringHelpers2.AppendTrace("ex_non_rss",this.response);
					}
					else if(item.Equals("@atom"))
					{
						this.response.Link="atom";
					}
					else if(item.Equals("@csize"))
					{
						this.response.Author=p;
					}
					else if(item.Equals("@soap"))
					{
						this.response.Link="soap";						
					}
					else if(item.Equals("@fmtoptions"))
					{
						StringHelpers2.AppendTrace(p, this.response);							
					}
					else if(item.Equals("@wsdl"))
					{						
						this.response.Description="info";
						this.response.Link="wsdl";						
					}
					else if(item.StartsWith("@odata"))
					{
						this.response.Link="odata";		
					}
					else if(item.StartsWith("@dsdefault"))
					{
						this.response.Link="dsdefault";						
					}
					else if(item.Equals("@phone"))
					{
						this.response.Link="phone";		
					}
					else if(item.Equals("@phoneinfo"))
					{
						this.response.Link="phoneinfo";	
						this.response.Description="info";						
					}
					else if(item.Equals("@"+ ConnectionPropertyNames.AuthToken))
					{
						this.response.Note=p;
					}
					else if(bSetCSVHeader)
					{
						this.response.Link=p;
					}
					else if(item.StartsWith("@ns:"))
					{
						NamespaceDeclaration mo=new NamespaceDeclaration();
						mo.Parse("xml"+StringUtil.Substring(item,1)+"="+p);
						if(mo.Prefix != null)
						{
							input.AddMapping(mo.Prefix, mo.Uri);
						}
					}
					else if(item.StartsWith("@xmlns:"))
					{
						NamespaceDeclaration mo=new NamespaceDeclaration();
						mo.Parse(StringUtil.Substring(item,1)+"="+p);
						if(mo.Prefix != null)
						{
							input.AddMapping(mo.Prefix, mo.Uri);
						}
					}
					else
					{
						// Any other '@' option has its values replaced with a null list, so it
						// does not pass through as an ordinary parameter.
						input.ReplaceAttrValues(item, (ObjectList)null);
						
					}
				}
			}
		}
		public void PushHandler(ISchemaApplier nv)
		{
			handlers.Push(nv);
		}
		public void PushOutput(AttributeItem input)
		{
			outputs.Push(input);
		}
		/// <summary>
		/// Applies the schema through the handler on top of the stack, while ProcessWithBaseHandler
		/// uses index 0; both throw if the handler slot is null.
		/// </summary>
		public void ProcessWithCurrentHandler(AttributeItem input)
		{
			ISchemaApplier op=PeekHandler();
			op.ApplySchema(this, input);
		}
		public void ProcessWithBaseHandler(AttributeItem var)
		{
			ISchemaApplier op = (ISchemaApplier)handlers.GetAt(0);
			op.ApplySchema(this,var);
		}

		public void PushInput(AttributeItem meta)
		{
			inputs.Push(meta);
		}

		public void PushMeta(AttributeItem output)
		{
			metas.Push(output);
		}

		public void InsertHandler(ISchemaApplier nv)
		{ 
			handlers.Insert(nv,0);
		}
		public void SetStatusCode(int mode)
		{
			statusCode=mode;
		}

		public void SetInputStream(StreamWrapper dc)
		{
			inputStream=dc;
		}

		public StreamWrapper GetStreamField()
		{
		   return inputStream;
		}

		public FeedItem GetResponse()
		{
			return response;
		}
		public Object GetObject(string n)
		{
			if(n!=null)
			{
				string key=n.ToUpper();
				if(objects.ContainsKey(key))
				{
					return objects.Get(key);
				}
			}
			return null;
		}
		
		/// <summary>
		/// A null value removes the entry, so storing null and never storing are the same. A null
		/// name throws, whereas GetObject returns null for one.
		/// </summary>
		public void SetObject(string n, Object o)
		{		
			if(n!=null)
			{
				string key=n.ToUpper();
				if(o != null)
				{
					objects.Put(key,o);
				}
				else if(objects.ContainsKey(key))
				{
					objects.Remove(key);
				}
			}
			else
			{	
				throw new NamedException("mirorel:setObject","The 'objName' can not be null.");
			}
		}
	}
	/// <summary>
	/// Owns per-engine services (event queue, logger, settings, configuration) and creates request
	/// contexts. The static fields are shared by all hosts in the process.
	/// </summary>
	internal sealed class EngineHost
	{
		public static bool isDebug=false;
		public static String appVersion="";
		public static String proxyServer="";
		public static String proxyPort="";
		public static String proxyUser="";
		public static String proxyPassword="";
		public static String proxyDomain="";
		public static String proxyScheme="";
		public static String RuntimeName=".NET";
		private static ExtraInfoMap sharedCache = new ExtraInfoMap();
		private static ObjectList definitionTypes=new ObjectList();
		private static ObjectList pooledArrays = new ObjectList();
		private static ObjectList pooledItems = new ObjectList();

		private static void ApplyLink(RequestContext c)
		{		
			AttributeItem d=c.PeekOutput();
			String n=StringHelpers2.BuildQueryString(d);
			AttributeItem Pf=c.GetOrAddItem("_meta");
			Pf.ReplaceAttr("rss:link",StringHelpers2.GetCurrentBaseUrl()+"?@html");
			c.response.Revision=n;			
		}
		private String fileName=null;
		private String serialNumber=null;
		private ErrorLogger logger=null;
		private EventQueue eventQueue = null;
		private String defaultSerial="INVALID_UNDEFINED_SNO";
		private int counter=0;
		private EngineSettings settings=null;
		private EngineConfiguration configuration = null;
		/// <summary>
		/// A null file name is stored as an empty string. The event queue is created before the
		/// logger and the logger before the settings, because each of them is constructed from the
		/// one before.
		/// </summary>
		public EngineHost(String fileName, String sno)
		{
			if(fileName == null)
			{
				this.fileName="";
			}
			else
			{
				this.fileName=fileName;
			}
			serialNumber = sno;
			ProfileLoader s=new ProfileLoader(this.fileName);
			eventQueue=new EventQueue(this);
			logger = new ErrorLogger(eventQueue);
			settings =new AssemblyTypeLoader(serialNumber, logger);	
		}

		public EngineSettings GetSettings()
		{
			return settings;
		}

		public String GetName()
		{
			return fileName;
		}

		public ErrorLogger GetOutputSettings()
		{
			return logger;
		}

		public EventQueue GetEventQueue()
		{
			return eventQueue;
		}

		public void ApplyParameters(ElementFactory c, System.Collections.IDictionary d)
		{
			EngineHost.ApplyInputParameters(((ScriptOperation)c).GetContext(),d);
		}
		/// <summary>
		/// Replaces all "_input" attributes with the dictionary's contents. Names that ParseUri
		/// does not accept are converted with ToSnakeCase, strings are set directly, and each list
		/// element is added under the name plus "#". Values of other types are skipped.
		/// ProcessParameters and ApplyLink must run after the copy, because both read the new
		/// input.
		/// </summary>
		public static void ApplyInputParameters(RequestContext c, System.Collections.IDictionary d)
		{

			AttributeItem input=c.GetOrAddItem("_input");
			input.ClearAttr("*");
			if(d != null)
			{
				IEnumerator iter=LockHelper.GetKeys(d);
				while(iter.MoveNext())
				{
					String name=(String)iter.Current;
					Object o=LockHelper.GetValue(d,name);

					if(StringHelpers2.ParseUri(name)==null)
					{
						name=Utilities.ToSnakeCase(name);
					}
			
					if(o is String)
					{
						input.SetAttr(name,(String)o);
					}
					else if(o is IList)
					{
						IList arr=(IList)o;
						IEnumerator iter2=arr.GetEnumerator();
						while(iter2.MoveNext())
						{
							String o1=(String)iter2.Current;
							input.SetAttr(name+"#",o1);
						}
					}
				}
			}
			c.ProcessParameters();
			
			ApplyLink(c);
		}
		/// <summary>
		/// Builds the request context with the output keyword as its base handler and wraps it in a
		/// ScriptOperation for the caller.
		/// </summary>
		public ElementFactory CreateRequest(OutputKeyword c, StreamWrapper e, StreamWrapper d)
		{
			RequestContext cd=null;

			cd=new RequestContext(this,c,e,d);
			CacheManager rtn = NullContextFactory.CreateEmptyContext();
			if(rtn != null)
			{
				rtn.Initialize();
			}

			cd.response.Timezone = serialNumber;
			ProfileLoader Ws = new ProfileLoader(fileName);
			
			// Each profile setting that is present is copied into the response field assigned
			// here, and a missing (null) setting leaves that field unchanged.
			String value = Ws.GetSetting("proxy_server");
			if(value != null)
				cd.response.Copyright = value;
			value = Ws.GetSetting("proxy_port");
			if(value != null)
				cd.response.Rights = value;
			value = Ws.GetSetting("proxy_user");
			if(value != null)
				cd.response.Owner = value;
			value = Ws.GetSetting("proxy_password");
			if(value != null)
				cd.response.Version = value;
			value = Ws.GetSetting("proxy_ssl");
			if(value != null)
				cd.response.Published = value;
			value = Ws.GetSetting("");
			if(value != null)
				cd.response.Updated = value;
			value = Ws.GetSetting("proxy_auto");
			if(value != null)
				cd.response.Generator = value;
			cd.response.Expires=fileName;
			cd.response.Encoding=defaultSerial;
			
			ElementFactory context=new ScriptOperation(cd);

			return context;
		}
		/// <summary>
		/// Activates the event queue and then drops the queue and logger references, so
		/// GetEventQueue and GetOutputSettings return null afterwards. A second call is harmless
		/// because the queue is null-checked.
		/// </summary>
		public void ReleaseResources()
		{
			if(eventQueue!=null)
			{
				eventQueue.Activate();
			}
			eventQueue=null;			
			logger=null;
		}
	
		/// <summary>
		/// Runs ReleaseResources during finalization and discards any exception so none escapes the
		/// finalizer.
		/// </summary>
		~EngineHost()
		{
			try
			{
				this.ReleaseResources();
			}
			catch(Exception)
			{ }
		}
		public EngineConfiguration GetConfiguration()
		{
			return configuration;
		}

		public void SetConfiguration(EngineConfiguration d)
		{
			configuration=d;
		}
		public static ExtraInfoMap GetSharedCache()
		{
			return sharedCache;
		}
		/// <summary>
		/// Matches on exact runtime type and returns the index of the last registered definition of
		/// that type, or -1 when none matches.
		/// </summary>
		public static int FindTypeIndex(Definition d)
		{
			int rtn=-1;
			for(int i=0 ; i<definitionTypes.GetCount(); i++)
			{
				Definition temp=(Definition)definitionTypes.PeekAt(i);
				if(d.GetType()==temp.GetType())
				{
					rtn=i;
				}
			}
			return rtn;
		
		}
		/// <summary>
		/// An index of -1 gives null, while a registered slot holding null gives an empty array.
		/// </summary>
		public static Binding[] GetPooledArray(int i)
		{
			Binding[] temp=null;
			if(i != -1)
			{
				temp=(Binding[])pooledArrays.PeekAt(i);
				if(temp == null)
				{
					temp = new Binding[0];		
				}
			}
			return temp;
		}
		public static void SetPooledItem(Binding a, int index)
		{			
			pooledItems.ReplaceAt(index,a);
		}
	}
}
