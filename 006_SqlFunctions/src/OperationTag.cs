/*
 * Runs one service operation for a script and passes each produced item on to the caller's schema
 * handler. The operation is named either by a location with a query, whose parameters become
 * inputs, or by a Definition. The Definition and the ServiceOperation built from its metadata are
 * created on first use and then reused. Run answers info requests directly; otherwise it builds a
 * result item from the inputs and invokes the definition through a ScriptOperation, with this tag
 * as its schema applier.
 */
namespace SqlFunctions
{
    using System;
	
    internal sealed class OperationTag : FeedCallBase, ISchemaApplier
    {
        private string serviceName;
        private string operationName;

        private Definition definition;
        /// <summary>
        /// Stays empty for tags built from a Definition, which makes Process skip query parsing.
        /// </summary>
        private string location = "";
        private string suffix = "";
        /// <summary>
        /// Replaced by a new item on every Process call, so inputs from an earlier call never carry
        /// over.
        /// </summary>
        private AttributeItem input = new AttributeItem();

        private ServiceOperation operation = null;
        private ISchemaApplier handler = null;
		
        public OperationTag(string location) : base()
        {
            this.location = location;
            string[] parts = new string[1];
            StringHelpers2.ParseQueryInto(location, this.input, parts);
            this.operationName = parts[0];
            this.serviceName = this.operationName;
        }
		
        public OperationTag(Definition definition) : base()
        {
            this.definition = definition;
            this.operationName = StringHelpers2.GetTypeName(definition);
            // Operations built from a Definition all share the fixed service name "MIRORELOperation".
            // Only the operation name varies.
            this.serviceName = "MIRORELOperation";
        }

        public ServiceOperation GetExecutor(RequestContext context)
        {
            if (this.definition == null)
            {
                // GetExecutor and Process both create the Definition from the operation name when
                // it is missing, so whichever runs first fixes it for the tag.
                this.definition = context.CreateProvider(this.operationName);
            }
			
            // The ServiceOperation is built once per tag, and Run checks the same field, so
            // metadata is loaded only once either way.
            if (this.operation == null)
            {
                this.operation = new ServiceOperation(this.serviceName);
				
                string metadata = this.definition.s();
                if (metadata != null)
                {
                    this.operation.LoadMetadata(metadata);
                }
            }
			
            ServiceOperation result = this.operation;
            return result;
        }
		
        public void SetSuffix(string suffix)
        {
            this.suffix = suffix;
        }
		
        /// <summary>
        /// Inputs are reset on every call and parsed again from location plus suffix. A tag built
        /// from a Definition has no location and runs with empty inputs.
        /// </summary>
        public void Process(RequestContext context, bool isolated)
        {
            this.input = new AttributeItem();
            if (this.definition == null)
            {
                this.definition = context.CreateProvider(this.operationName);
            }
            if (!string.IsNullOrEmpty(this.location))
            {
                // The suffix is appended directly to the location text before parsing; without a
                // location the suffix is ignored.
                StringHelpers2.ParseQueryInto(this.location + this.suffix, this.input, null);
            }
            this.Run(this.definition, context);
        }
		
        private void InvokeOperation(Definition definition, ScriptOperation scriptOperation)
        {
            int typeIndex = EngineHost.FindTypeIndex(definition);
            // When FindTypeIndex returns -1, the definition is called through L; any other index
            // takes the pooled path.
            if (typeIndex != - 1)
            {
                // A filtered copy of the input record is stored in the pool, then each pooled
                // entry is copied into the result item and pushed, so one result is pushed per
                // array element.
                var item = new RssItem(((RssItem) scriptOperation.GetInputItem()).GetRecord().CreateFiltered("*", true));
                EngineHost.SetPooledItem(item, typeIndex);
                var pooled = EngineHost.GetPooledArray(typeIndex);
								
                for (int index = 0; index < pooled.Length; index++)
                {
                    var result = scriptOperation.GetResultItem();
                    result.CopyFrom(pooled[index]);
                    scriptOperation.PushResults();					
                }
            }
            else
            {
                definition.L(scriptOperation);
            }
        }
		
        public void Run(Definition definition, RequestContext context)
        {
            if (this.operation == null)
            {
                this.operation = new ServiceOperation(this.serviceName);
                string metadata = definition.s();
                if (metadata != null)
                {
                    this.operation.LoadMetadata(metadata);
                }
            }
			
            // In info mode no inputs are linked and the definition is not invoked.
            if (context.response.d != null && context.response.d.Equals("info"))
            {
                this.operation.HandleInfoRequest(context);
            }
            else
            {
                this.input.AddParent(context.PeekOutput());
                var result = this.operation.BuildResultItem(this.input, context);
                if (!this.operation.Strict)
                {
                    result.AddParent(this.input);
                }
				
                var resultItem = new RssItem(result);
                var metaItem = new RssItem(context.PeekMeta());
                var outputItem = new RssItem(context.m());
                var output = context.m();

                string prefix = this.operation.GetDefaultPrefix();
                // ApplySchema forwards to this handler. It is captured only in this branch, so
                // info-only calls leave whatever an earlier Run stored.
                this.handler = context.PeekHandler();
                if (!StringHelpers2.IsNullOrEmpty(prefix))
                {
                    metaItem.SetPrefix(prefix);
                }
				
                try
                {
                    // _path is set on the output item for the duration of the call and cleared in
                    // the finally block, even when the operation throws.
                    output.ReplaceAttr("_path", (string) context.scopeNames.n());
                    var scriptOperation = new ScriptOperation(context, resultItem, metaItem, outputItem, (ISchemaApplier) this);
                    this.InvokeOperation(definition, scriptOperation);
                }
                catch (System.Exception exception)
                {
                    // LocatedMirorelException, ReadOnlyItemException and a NamedException that
                    // already has a category pass through unchanged. A NamedException with a null
                    // or empty category is rethrown under ToColonName of the operation name, and
                    // any other exception is wrapped under that category with its message and
                    // stack trace.
                    if (exception is LocatedMirorelException)
                    {
                        throw (LocatedMirorelException) exception;
                    }
                    else
                        if (exception is ReadOnlyItemException)
                        {
                            throw (ReadOnlyItemException) exception;
                        }
                        else
                            if (exception is NamedException)
                            {
                                if (((NamedException) exception).GetCategory() == null || ((NamedException) exception).GetCategory().Length == 0)
                                {
                                    throw new NamedException(StringHelpers2.ToColonName(this.operationName), ((NamedException) exception).GetMessage(), ((NamedException) exception).GetFullMessage());
                                }
                                else
                                {
                                    throw (NamedException) exception;
                                }
                            }
                            else
                            {
                                throw new NamedException(StringHelpers2.ToColonName(this.operationName), exception.Message, exception.StackTrace);
                            }
                }
                finally
                {
                    output.ReplaceAttrValues("_path", null);
                }
            }
        }
		
        public void ApplySchema(RequestContext context, AttributeItem item)
        {
            if (this.handler != null)
            {
                var currentInput = context.GetInputAt();
                var currentOutput = context.m();
                // The current input gets the current output as parent only when they are different
                // items, and this happens before the item is forwarded.
                if (currentInput != currentOutput)
                {
                    currentInput.AddParent(currentOutput);
                }
                this.handler.ApplySchema(context, item);
            }
        }
    }
}
