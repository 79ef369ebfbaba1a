/*
 * Loads a script named by a location string and runs it in a clean child context of the caller.
 * The constructor strips a scheme prefix and parses the rest into parts and query inputs. It then
 * obtains the body as a compiled component reference, a rich template, or text parsed from a
 * database, resource, context item or file. Process shares the caller's response with the child
 * and passes inputs and selected items along. ApplySchema forwards each item it receives to the
 * caller's handler and collects clones for the cache, which Process writes as headers afterwards.
 */
namespace SqlFunctions
{
    internal class SourceLoader : FeedCallBase, ISchemaApplier
    {
        protected internal Handler body;
        /// <summary>
        /// Filled by ParseQueryInto; element 0 is used as the script path, and element 1, when set,
        /// is copied to response.U in Process.
        /// </summary>
        private string[] parts = new string[2];
        private ISchemaApplier handler = null;
        private RequestContext context = null;
        private AttributeItem outputItem = null;
        private AttributeItem currentItem = null;
        private AttributeItem metaItem = null;
        /// <summary>
        /// True while an input pushed by ApplySchema is still on the caller's context.
        /// </summary>
        private bool inputPushed = false;
        private string location = "";
        protected internal ObjectList results = new ObjectList();
        protected internal AttributeItem inputs = new AttributeItem();
		
        public SourceLoader(RequestContext context, string location, string baseDirectory) : base()
        {
            bool isResource = false, isCompiled = false, isDatabase = false, isTemplate = false;
            if (location.StartsWith("resource://"))
            {
                this.location = StringUtil.u(location, "resource://".Length);
                isResource = true;
            }
            else
                if (location.StartsWith("jar://"))
                {
                    this.location = StringUtil.u(location, "jar://".Length);
                }
                else
                    if (location.StartsWith("compiled://"))
                    {
                        this.location = StringUtil.u(location, "compiled://".Length);
                        isCompiled = true;
                    }
                    else
                        if (location.StartsWith("database://"))
                        {
                            this.location = StringUtil.u(location, "database://".Length);
                            isDatabase = true;
                        }
                        else
                            if (location.StartsWith("template://"))
                            {
                                this.location = StringUtil.u(location, "template://".Length);
                                isTemplate = true;
                            }
                            else
                            {
                                this.location = location;
                            }
            StringHelpers2.ParseQueryInto(this.location, this.inputs, this.parts);
            if (!isTemplate)
            {
                if (this.parts[0] != null && this.parts[0].EndsWith(".xlsx"))
                {
                    isTemplate = true;
                }
            }
			
            if (isCompiled)
            {
                // The ScriptReference is loaded later by EnsureLoaded, not here.
                this.body = new ScriptReference(this.parts[0], baseDirectory);
            }
            else
                if (isDatabase)
                {
                    // TestConnection receives the whole location after the prefix, not only the
                    // path part.
                    this.body = new ScriptParser((string) null);
                    ((ScriptParser) this.body).ParseDocument(null, this.parts[0], StringHelpers2.TestConnection(this.location), null, null);
                }
                else
                    if (isTemplate)
                    {
                        this.body = new UnsupportedRichTemplate(this.parts[0], baseDirectory);
                        ((UnsupportedRichTemplate) this.body).Run();
                    }
                    else
                        if (!isResource)
                        {
                            // Text stored under the path in the context wins over a file on disk.
                            // If no file exists either, a compiled component named from the
                            // relative path is looked up, and if that also fails the path is still
                            // handed to ScriptParser to load.
                            string text = context.GetItemText(this.parts[0]);
                            if (text != null)
                            {
                                this.body = new ScriptParser((string) null);
                                ((ScriptParser) this.body).ParseDocument(baseDirectory, this.parts[0], text, null, null);
                            }
                            else
                                if (new FileHandle(this.parts[0]).IsPresent())
                                {
                                    this.body = StringHelpers2.IsNullOrEmpty(baseDirectory) ? new ScriptParser(this.parts[0]) : new ScriptParser(this.parts[0], baseDirectory);
                                    ((ScriptParser) this.body).LoadScriptFile();
                                }
                                else
                                {
                                    string relativePath = StringHelpers2.ToRelativePath(this.parts[0]);
                                    if (context.GetFilterChain().rH(CodeBuilderBase.ToNamespace(relativePath) + "." + CodeBuilderBase.GetClassName(relativePath), 5) != null)
                                    {
                                        this.body = new ScriptReference(relativePath, baseDirectory);
                                    }
                                    else
                                    {
                                        this.body = StringHelpers2.IsNullOrEmpty(baseDirectory) ? new ScriptParser(this.parts[0]) : new ScriptParser(this.parts[0], baseDirectory);
                                        ((ScriptParser) this.body).LoadScriptFile();
                                    }
                                }
                        }
                        else
                        {
                            // A resource's text comes from LookupResource and is parsed with no
                            // base directory.
                            this.body = new ScriptParser((string) null);
                            ((ScriptParser) this.body).ParseDocument(null, this.parts[0], StringHelpers2.LookupResource(this.parts[0]), null, null);
                        }
        }

        public SourceLoader(RequestContext context, string location) : this(context, location, (string) null)
        {
        }
		
        public void SetLocationSuffix(string suffix)
        {
            // Only the inputs are replaced; parts keeps the path and second part from
            // construction.
            this.inputs = new AttributeItem();
            StringHelpers2.ParseQueryInto(this.location + suffix, this.inputs, null);
        }
		
        public virtual void Process(RequestContext context, bool shareStreams)
        {
            this.EnsureLoaded(context);
			
            StreamWrapper outputStream = null;
            StreamWrapper inputStream = null;
            this.metaItem = context.PeekMeta();
            this.outputItem = context.PeekOutput();
            this.handler = context.PeekHandler();
            this.currentItem = context.m();
            this.context = context;
            this.context.response.axn.C(this.body.pK());
            // With shared streams the child starts with the caller's streams, and the finally
            // block hands the child's streams back, so streams replaced inside the child reach the
            // caller.
            if (shareStreams)
            {
                outputStream = context.outputStream;
                inputStream = context.GetStreamField();
            }

            RequestContext child = this.context.CreateCleanContext(this, outputStream, inputStream);
            // The child uses the caller's response object itself, so changes made while the body
            // runs apply to the caller's response.
            child.response = this.context.response;
			
            // Each name read from response.k whose item exists in the caller's items is carried
            // into the child's items; no other items cross into the clean context.
            for (int index = 0; index < child.response.k.C(); index++)
            {
                string name = (string) this.context.response.k.D(index);
                if (this.context.items.l(name) != null)
                {
                    child.items.a(name, this.context.items.l(name));
                }
            }
			
            if (this.parts[1] != null)
            {
                child.response.U = this.parts[1];
            }
			
            // The child's _input item gets the query inputs and then the caller's output item as
            // parents before ProcessParameters runs.
            AttributeItem input = child.GetOrAddItem("_input");
            input.AddParent(this.inputs);
            input.AddParent(this.outputItem);
            child.ProcessParameters();
            child.flushed = context.flushed;
            this.results = new ObjectList();
			
            try
            {
                this.body.pA(child);
				
                if (this.results != null && this.results.GetCount() > 0)
                {
                    this.body.pK().GetCache().WriteHeaders(context, this.results);
                }
            }
            finally
            {
                // ApplySchema leaves at most one input pushed onto the context; this pops it only
                // if one is.
                if (this.inputPushed)
                {
                    this.context.PopInput();
                    this.inputPushed = false;
                }
				
                this.context.response.axn.q();

                if (shareStreams)
                {
                    context.outputStream = child.outputStream;
                    context.SetInputStream(child.GetStreamField());
                }
            }
        }

        public virtual void ApplySchema(RequestContext context, AttributeItem item)
        {
            // The caller's meta item is cleared, filled from item, handed to the caller's handler
            // and cleared again, so it holds this item's attributes only during that call.
            this.metaItem.ClearAttr(null);
            this.metaItem.CopyFrom(item, false);

            // Inputs are read from the context passed in, while the push, pop and forwarding use
            // the caller's context saved by Process.
            var currentInput = context.GetInputAt();
            var currentOutput = context.m();
            if (currentInput != currentOutput)
            {
                currentInput.AddParent(currentOutput);
            }
			
            // An earlier entry's push is undone first; the last is undone in Process's finally block.
            if (this.inputPushed)
            {
                this.context.PopInput();
            }
            this.context.PushInput(currentInput);
            this.inputPushed = true;
            this.handler.ApplySchema(this.context, this.metaItem);
            this.metaItem.ClearAttr(null);
			
            if (this.body.pK() != null && this.body.pK().GetCache() != null)
            {
                var cache = this.body.pK().GetCache();
                if (!cache.IsComplete() && cache.Cacheable)
                {
                    // The first collected entry is a clone of the item that was current in the
                    // caller when Process started; a clone of each item follows it.
                    if (this.results.GetCount() == 0)
                    {
                        this.results.Add(AttributeItem.DeepClone(this.currentItem, false));
                    }
                    this.results.Add(AttributeItem.DeepClone(item, false));
                }
            }
        }
		
        public ServiceOperation GetExecutor(RequestContext context)
        {
            this.EnsureLoaded(context);
            ServiceOperation operation = this.body.pK().GetInfo();
            return operation;
        }
		
        private void EnsureLoaded(RequestContext context)
        {
            // Bodies other than ScriptReference are ready after construction; a reference is
            // loaded once, on first use.
            if (this.body is ScriptReference)
            {
                var reference = (ScriptReference) this.body;
                if (!reference.IsLoaded())
                {
                    reference.Load(context);
                }
            }
        }
    }
}
