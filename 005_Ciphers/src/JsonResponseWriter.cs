using System.Collections;
using MelmeTro;
using MelmeTro.FeedOps;

namespace Ciphers {
    /// <summary>
    /// Renders results as a JSONP response.
    /// </summary>
    internal sealed class JsonResponseWriter : ResultWriterBase, IFeedHandler, IMetadataHandler {
        
        /// <summary>
        /// Node whose operation attribute and first child drive column selection; when it is still
        /// null, WriteBegin takes the context's current item instead.
        /// </summary>
        public AnnotationSource Node;
        
        /// <summary>
        /// Set by SelectColumns when a field is named "*"; from then on WriteRowData adds each
        /// row's attributes to columns.
        /// </summary>
        private bool selectAll;
        
        /// <summary>
        /// Ordered column names shared by row output and the footer; with selectAll on, this list
        /// keeps growing as rows arrive.
        /// </summary>
        private ObjectList columns;
        
        /// <summary>
        /// The body is a JavaScript callback call, so it is served as script rather than as plain
        /// JSON.
        /// </summary>
        public const string ContentType = "application/javascript";
        
        /// <summary>
        /// Writes one row as an array of values.
        /// </summary>
        public override void WriteRowData(FeedContext context, AnnotationSource row) {
            int index;
            // IsFirstRow, cleared after each row, decides whether a comma separates this row's
            // array from the previous one.
            if (!IsFirstRow) Writer.Write(",");
            Writer.Write("[");
            if (selectAll) { // every attribute of the row is a column
                ArrayList attributes;
                attributes = row.GetAttributes(null, false);
                // Each attribute that fails the ContainsItem check is appended, so a column first
                // seen in a later row also appears in the footer's column names.
                for (index = 0; index < ((ObjectList)attributes).GetCount(); index++) {
                    if (!PatternFilter2.ContainsItem<ArrayList, object>(columns, ((ObjectList)attributes).Get(index), 977, 930)) {
                        FinallyElement.AppendItem<object, ArrayList>(columns, ((ObjectList)attributes).Get(index), 163, '\u00E6');
                    }
                }
            }
            // Every value is written as a quoted, escaped string whatever its type, and the real
            // type is reported only in columntypes; for example, columns ["id","name"] with id=7
            // and name=x give ["7","x"].
            for (index = 0; index < columns.GetCount(); index = index + 1) {
                if (index > 0) Writer.Write(",");
                Writer.Write("\"");
                Writer.Write(Escape(row.GetValue((string)columns.Get(index))));
                Writer.Write("\"");
            }
            Writer.Write("]");
            IsFirstRow = false;
            // Flushing after every row pushes each row out as soon as it is complete.
            Flush(context);
        }
        
        /// <summary>
        /// Resolves the operation, selects the columns and opens the response.
        /// </summary>
        public override void WriteBegin(FeedContext context) {
            Directive directive;
            // An explicitly assigned Node is kept; otherwise the context's current item becomes
            // the node.
            if (Node == null) Node = context.PeekItem();
            // A node-stack entry takes precedence over the _opname attribute, and it is popped, so
            // each call consumes one entry.
            if (context.OutputOptions.NodeStack.Size() > 0) {
                directive = (ODataSessionInfo)context.OutputOptions.NodeStack.Pop();
                if (directive as ODataSessionInfo != null) {
                    base.Operation = ((ODataSessionInfo)directive).GetOperation();
                }
            }
            else {
                object operationName;
                operationName = Node.GetAttribute("_opname", false);
                // A missing or non-string _opname leaves Operation as it was (null after
                // construction).
                if (operationName is string) base.Operation = (OperationInfo)context.OutputOptions.Parameters.Get((string)operationName);
            }
            // Must follow the operation lookup, because SelectColumns reads base.Operation.
            SelectColumns();
            // The callback name passes through CallbackName first; the object opened here stays
            // open until WriteFooter writes "]})".
            Writer.Write("/**/");
            Writer.Write(CallbackName(context.OutputOptions.Callback));
            Writer.Write("({\"data\":[");
        }
        
        /// <summary>
        /// Writes the column names and column types and closes the response.
        /// </summary>
        public override void WriteFooter(FeedContext context) {
            int index;
            string type;
            // Closes the data array opened by WriteBegin.
            Writer.Write("],");
            Writer.Write("\"columnnames\":[");
            for (index = 0; index < columns.GetCount(); index = index + 1) {
                if (index > 0) Writer.Write(",");
                Writer.Write("\"");
                Writer.Write(Escape(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(columns.Get(index), 952, 935)));
                Writer.Write("\"");
            }
            Writer.Write("],\"columntypes\":[");
            for (index = 0; index < columns.GetCount(); index = index + 1) {
                if (index > 0) Writer.Write(",");
                // A column with no entry in ColumnTypes is reported as "string".
                type = "string";
                string column;
                column = (string)columns.Get(index);
                if (RequestSettings.ContainsKeyOf<object, Hashtable>(ColumnTypes, column, 879, '\u0317')) {
                    type = (string)ColumnTypes.Get(column);
                }
                Writer.Write("\"");
                Writer.Write(Escape(type));
                Writer.Write("\"");
            }
            Writer.Write("]})");
            
            Flush(context);
        }
        
        /// <summary>
        /// Writes the error wrapped in the callback.
        /// </summary>
        public override void WriteError(FeedContext context, MelmeTro.MIRORELException error) {
            // Uses the same prefix as WriteBegin but wraps only the base error output, without the
            // data, columnnames and columntypes keys.
            Writer.Write("/**/");
            Writer.Write(CallbackName(context.OutputOptions.Callback));
            Writer.Write("(");
            base.WriteError(context, error);
            Writer.Write(")");
            Flush(context);
        }
        
        /// <summary>
        /// Keeps only the characters of a JavaScript function reference in the callback name.
        /// </summary>
        private static string CallbackName(string name) {
            // Null stays null; any other input comes back holding only letters, digits and the
            // characters _ $ . [ ]. For example, "cb(1);x" becomes "cb1x".
            if (name == null) return null;
            System.Text.StringBuilder result = new System.Text.StringBuilder(name.Length);
            foreach (char c in name) {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' || c == '$' || c == '.' || c == '[' || c == ']') {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
        
        /// <summary>
        /// Collects the visible columns and their types from the operation.
        /// </summary>
        private void SelectColumns() {
            ArrayList fields;
            int index;
            // Without an operation the method also skips the first-child scan, so columns stays
            // empty and each row is written as [].
            if (base.Operation == null) return;
            fields = new ObjectList();
            // Non-empty Attributes win over Outputs; with neither, the loop runs over an empty
            // list.
            if (base.Operation.Attributes != null && base.Operation.Attributes.GetCount() > 0) {
                fields = base.Operation.Attributes;
            }
            else if (base.Operation.Outputs != null) {
                fields = base.Operation.Outputs;
            }
            for (index = 0; index < ((ObjectList)fields).GetCount(); index = index + 1) {
                BuildOptions field;
                string name;
                field = (BuildOptions)((ObjectList)fields).Get(index);
                // The column name comes from the field's Separator. A "*" field turns on selectAll
                // instead of adding a column, and any other field may also record a type from a
                // non-empty Filter.
                name = CsvWriter.TransformValue<string>(field.Separator, 543, 517);
                if (ObjectStack.AreStringsEqual<string, string>(name, "*", 125, 3)) selectAll = true;
                else {
                    FinallyElement.AppendItem<object, ArrayList>(columns, name, 615, '\u0222');
                    if (field.Filter != null && AtomFeedWriter3.GetStringLength<string>(field.Filter, '\u03EC', 912) > 0) {
                        ColumnTypes.Set(name, field.Filter);
                    }
                }
            }
            // Type names found on the first child replace the operation's columns: the list is
            // cleared and rebuilt, but types already set from Filter are kept.
            if (this.Node.GetChildren().GetCount() > 0) {
                AnnotationSource first;
                ArrayList typeNames;
                first = (AnnotationSource)this.Node.GetChildren().ItemAt(0);
                typeNames = first.SelectNames("prov:*@type");
                if (((ObjectList)typeNames).GetCount() > 0) {
                    ArrayListHelper.Clear<ArrayList>(columns, 738, 745);
                    for (index = 0; index < ((ObjectList)typeNames).GetCount(); index = index + 1) {
                        string typeName;
                        string column;
                        typeName = (string)((ObjectList)typeNames).ItemAt(index);
                        // Everything after the first five characters of each type name becomes the
                        // column name, matching the five-character "prov:" start of the pattern.
                        column = ByteConverter.Substring(typeName, 5, AtomFeedWriter3.GetStringLength<string>(typeName, '^', 34) - 5);
                        FinallyElement.AppendItem<object, ArrayList>(columns, column, 345, '\u011C');
                        if (!RequestSettings.ContainsKeyOf<object, Hashtable>(ColumnTypes, column, 995, '\u039B')) {
                            ColumnTypes.Set(column, first.GetValue(typeName));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Creates a new instance of the writer.
        /// </summary>
        public JsonResponseWriter() {
            // Columns and types start empty and IsFirstRow starts true; nothing shown here resets
            // them later.
            this.Node = null;
            base.Operation = null;
            selectAll = false;
            columns = new ObjectList();
            ColumnTypes = new ArgumentTable();
            IsFirstRow = true;
        }
        
        internal sealed class ScopeState {
            internal BitBuffer Context;
            
            internal ScopeState() {
            }
        }
        /// <summary>
        /// Each metadata entry is written as one data row.
        /// </summary>
        void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
        {
            WriteRowData(context, item);
        }

        /// <summary>
        /// Setting the response headers is where the JSONP body is opened, via WriteBegin.
        /// </summary>
        void IFeedHandler.SetResponseHeaders(FeedContext context)
        {
            WriteBegin(context);
        }

        /// <summary>
        /// Completing the feed closes the JSONP body, via WriteFooter.
        /// </summary>
        void IFeedHandler.CompleteWriting(FeedContext context)
        {
            WriteFooter(context);
        }
    }
}
