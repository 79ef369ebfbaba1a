/*
 * Stands in for an attribute item by forwarding every call to whichever item is on top of the
 * request context's output stack at the moment of the call. No item is kept, so code holding this
 * proxy reads and writes different items as the context pushes and pops output items between
 * calls. Results, including lists, maps and filtered items, are returned as the top item produces
 * them, not wrapped in another proxy.
 */
namespace SqlFunctions {
    internal sealed class ContextWriterProxy : AttributeItem {
        private RequestContext context = null;

        private string separator = "_";

        /// <summary>
        /// The context must be non-null, since each forwarded call dereferences it; if PeekOutput
        /// returns null, the forwarded call fails with a NullReferenceException rather than doing
        /// nothing.
        /// </summary>
        public ContextWriterProxy(RequestContext context) {
            this.context = context;
        }

        /// <summary>
        /// The top item is looked up afresh here and in each method below, so two calls in a row
        /// may reach different items if the output stack changed in between.
        /// </summary>
        public override void AddMapping(string name, string value) {
            AttributeItem item = context.PeekOutput();
            item.AddMapping(name, value);
        }

        public override void AddParent(AttributeItem parent) {
            AttributeItem item = context.PeekOutput();
            item.AddParent(parent);
        }

        public override void AppendAttr(string name, string value) {
            AttributeItem item = context.PeekOutput();
            item.AppendAttr(name, value);
        }

        public override void ClearAttr(string name) {
            AttributeItem item = context.PeekOutput();
            item.ClearAttr(name);
        }

        public override void ClearParents() {
            AttributeItem item = context.PeekOutput();
            item.ClearParents();
        }

        /// <summary>
        /// The returned item is whatever the current top produces; later pushes do not redirect it,
        /// because it is not this proxy.
        /// </summary>
        public override AttributeItem CreateFiltered(string filter, bool flag) {
            AttributeItem item = context.PeekOutput();
            AttributeItem result = item.CreateFiltered(filter, flag);
            return result;
        }

        /// <summary>
        /// The copy lands in the item on top when this runs; pushing a new output item first is how
        /// a caller aims it elsewhere.
        /// </summary>
        public override void CopyFrom(AttributeItem source, bool flag) {
            AttributeItem item = context.PeekOutput();
            item.CopyFrom(source, flag);
        }

        public override string GetAttr(string name, bool flag) {
            AttributeItem item = context.PeekOutput();
            string result = item.GetAttr(name, flag);
            return result;
        }

        public override string GetIndexedAttr(string name, bool flag, int index) {
            AttributeItem item = context.PeekOutput();
            string result = item.GetIndexedAttr(name, flag, index);
            return result;
        }

        public override int CountAttrValues(string name, bool flag) {
            AttributeItem item = context.PeekOutput();
            int result = item.CountAttrValues(name, flag);
            return result;
        }

        public override ObjectList FindValues(string name, bool flag) {
            AttributeItem item = context.PeekOutput();
            ObjectList result = item.FindValues(name, flag);
            return result;
        }

        public override string FindFirstValue(string name, bool flag) {
            AttributeItem item = context.PeekOutput();
            string result = item.FindFirstValue(name, flag);
            return result;
        }

        public override ObjectList EnsureParents() {
            AttributeItem item = context.PeekOutput();
            ObjectList result = item.EnsureParents();
            return result;
        }

        public override string GetMappedAttr(string name) {
            AttributeItem item = context.PeekOutput();
            string result = item.GetMappedAttr(name);
            return result;
        }

        public override ExtraInfoMap GetAttributeMap() {
            AttributeItem item = context.PeekOutput();
            ExtraInfoMap result = item.GetAttributeMap();
            return result;
        }

        public override ObjectList ResolveAttrValues(string name, bool flag) {
            AttributeItem item = context.PeekOutput();
            ObjectList result = item.ResolveAttrValues(name, flag);
            return result;
        }

        public override void RemoveMapping(string name, string value) {
            AttributeItem item = context.PeekOutput();
            item.RemoveMapping(name, value);
        }

        /// <summary>
        /// The success flag is the top item's own answer; the proxy adds no checks of its own.
        /// </summary>
        public override bool TrySetAttr(string name, string value) {
            AttributeItem item = context.PeekOutput();
            bool result = item.TrySetAttr(name, value);
            return result;
        }

        public override void SetAttr(string name, string value) {
            AttributeItem item = context.PeekOutput();
            item.SetAttr(name, value);
        }

        public override void ReplaceAttr(string name, string value) {
            AttributeItem item = context.PeekOutput();
            item.ReplaceAttr(name, value);
        }

        /// <summary>
        /// The values list is passed straight through, so the top item alone decides how a null or
        /// empty list is treated.
        /// </summary>
        public override void ReplaceAttrValues(string name, ObjectList values) {
            AttributeItem item = context.PeekOutput();
            item.ReplaceAttrValues(name, values);
        }

        public override void ReplaceParents(ObjectList parents) {
            AttributeItem item = context.PeekOutput();
            item.ReplaceParents(parents);
        }
    }
}
