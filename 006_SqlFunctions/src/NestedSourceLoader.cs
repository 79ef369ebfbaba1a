/*
 * Runs a loaded script body in the caller's own request context, where the base class creates a
 * clean child context instead. Process pushes this loader as the current schema handler and keeps
 * the handler it replaced. ApplySchema forwards each item to that earlier handler and, for a
 * cacheable cache that is not complete, collects clones in results. Once the body finishes, any
 * collected results are written as headers.
 */
namespace SqlFunctions
{
    internal sealed class NestedSourceLoader : SourceLoader
    {
        private ISchemaApplier parentHandler = null;
		
        public NestedSourceLoader(RequestContext context, string location, string baseDirectory) : base(context, location, baseDirectory)
        {
        }
		
        public NestedSourceLoader(RequestContext context, string location) : base(context, location)
        {
        }
		
        public override void Process(RequestContext context, bool shareStreams)
        {
            context.response.axn.C(this.body.pK());
            AttributeItem input = context.GetOrAddItem("_input");
            input.AddParent(this.inputs);
            this.results = new ObjectList();
            try
            {
                // The handler is read before the push, so it is the caller's handler, not this
                // loader.
                this.parentHandler = context.PeekHandler();
                context.PushHandler(this);
				
                if (context.PeekOutput() != null && context.PeekOutput().GetAttrValue("@info") != null)
                {
                    context.response.d = "info";
                }
                this.body.pA(context);
				
                if (this.results != null && this.results.GetCount() > 0)
                {
                    this.body.pK().GetCache().WriteHeaders(context, this.results);
                }
            }
            finally
            {
                // The finally block pops the handler and makes the response.axn call that pairs
                // with the one before the try, even when the body throws.
                context.PopHandler();
                context.response.axn.q();
            }
        }

        public override void ApplySchema(RequestContext context, AttributeItem item)
        {
            if (this.parentHandler != null)
            {
                this.parentHandler.ApplySchema(context, item);
            }
            if (this.body.pK() != null && this.body.pK().GetCache() != null)
            {
                var cache = this.body.pK().GetCache();
                if (!cache.IsComplete() && cache.Cacheable)
                {
                    if (this.results.GetCount() == 0)
                    {
                        this.results.Add(AttributeItem.DeepClone(context.m(), false));
                    }
                    this.results.Add(AttributeItem.DeepClone(item, false));
                }
            }
        }
    }
}
