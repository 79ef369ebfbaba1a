/*
 * Parses stored XML text made of sync, before and after blocks into ChangeSet objects, acting as
 * the parser's IItemSink. The explicit interface members forward parser events to the public
 * handlers. ProcessElementWithBlocks opens sets, rows and columns; SetTableNameFromValue captures
 * a column's text; and ProcessElement stores the finished column and resets the row cursor. The
 * state field and the binding record carry context between these calls. An error is stored in
 * error, makes both element handlers return early, and is thrown by GetBlocks once the parser has
 * returned.
 */
using System;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    public partial class SyncCommandProcessor : IItemSink
    {
        void IItemSink.OnStartElement(string value) { this.SetTableNameFromValue(value); }
        void IItemSink.ReadInfoElement(string namespaceUri, string elementName, string localName, bool isEmpty) { this.ProcessElement(namespaceUri, elementName, localName, isEmpty); }
        void IItemSink.OnText(string name) { this.OnCloseElement(name); }
        void IItemSink.OnIndexedValue(int index, string value) { this.OnAttribute(index, value); }
        void IItemSink.OnArrayValue(string name, string[] values) { this.OnListElement(name, values); }
        void IItemSink.OnComment(string name) { this.OnStartBlock(name); }
        void IItemSink.OnProcessingInstruction(string name) { this.OnEndBlock(name); }
        void IItemSink.OnDocType(string text) { this.OnTextElement(text); }
        void IItemSink.OnNamespaceDeclaration(string name, string value) { this.OnValueElement(name, value); }
        void IItemSink.OnStartAttribute(string namespaceUri, string elementName, string localName, bool isEmpty) { this.ProcessElementWithBlocks(namespaceUri, elementName, localName, isEmpty); }
        void IItemSink.OnEndAttribute(string name, string value) { this.OnCommentElement(name, value); }
        /// <summary>
        /// Parsing states: None outside any sync, Sync inside one, Before and After inside those
        /// blocks, and Column inside a table element whose children are columns.
        /// </summary>
        private const int StateNone = 0;
        private const int StateBefore = 1;
        private const int StateAfter = 2;
        private const int StateColumn = 3;
        private const int StateSync = 4;
        private const string UpsertAttribute = "isupsert";
        private int state;
        private XmlParser parser;
        private Exception error;
        private string text;
        private TypedList<ChangeSet> changeSets;
        private ChangeSet current;
        /// <summary>
        /// Label holds the open column element's name, Description its collected text, and Items
        /// the row list that finished columns are added to.
        /// </summary>
        private EncodedValue.Binding binding;

        public SyncCommandProcessor(string text)
        {
            binding = new EncodedValue.Binding();
            this.text = null;
            binding.Label = "";
            binding.Description = "";
            changeSets = new TypedList<ChangeSet>();
            current = null;
            // Parsing does not start here; GetBlocks feeds the stored text to the parser.
            parser = new XmlParser(this, new object());
            parser.ResetDocument();
            parser.ReadProperty("CacheContent=false");
            state = StateNone;
            this.text = text;
        }

        public ChangeSet[] GetBlocks()
        {
            // Each call runs the parser over the stored text and then rethrows the first error
            // recorded during that run.
            parser.WriteName(text);
            if (error != null)
            {
                throw error;
            }
            return changeSets.ToArrayOf(typeof(ChangeSet));
        }

        public void SetTableNameFromValue(string value)
        {
            // Text is kept only while a column element is open; anywhere else it is dropped.
            if (state == StateColumn)
            {
                binding.Description = StringUtil.aw(value);
            }
        }

        public void OnCloseElement(string name)
        {
        }

        public void ProcessElement(string namespaceUri, string elementName, string localName, bool isEmpty)
        {
            if (error != null)
                return;
            string name = StripPrefix(elementName);
            // Meeting the name of the open column again stores the collected text as a ColumnValue
            // in the chosen row list. Items is null after a sync element, and then nothing is
            // added.
            if (state == StateColumn && ByteConverter.EqualsOrdinalIgnoreCase(name, binding.Label))
            {
                if (binding.Items != null)
                {
                    binding.Items.Add(new ColumnValue(binding.Label, binding.Description));
                }
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "after"))
            {
                if (current != null)
                {
                    // Clearing Row makes the next before or after element start a fresh RowChange.
                    current.Row = null;
                }
                state = StateAfter;
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "before"))
            {
                state = StateBefore;
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "sync"))
            {
                current = null;
                binding.Items = null;
                state = StateNone;
            }
        }

        public void OnEndElement(string name)
        {
        }

        public void OnAttribute(int index, string value)
        {
        }

        public void OnListElement(string name, string[] values)
        {
        }

        public void OnStartBlock(string name)
        {
        }

        public void OnEndBlock(string name)
        {
        }

        public void OnTextElement(string text)
        {
        }

        public void OnValueElement(string name, string value)
        {
        }

        public void ProcessElementWithBlocks(string namespaceUri, string elementName, string localName, bool isEmpty)
        {
            if (error != null)
                return;
            string name = StripPrefix(elementName);
            if (ByteConverter.EqualsOrdinalIgnoreCase(name, "after"))
            {
                // An after that follows a before reuses the row that the before created, so both
                // halves land in one RowChange; an after on its own gets a new row.
                if (current.Row == null)
                {
                    current.Row = current.AddRow();
                }
                state = StateAfter;
                if (!current.Row.exists)
                {
                    // Looks for the isupsert marker among the attributes; a match sets exists,
                    // which RowChange.BuildSqlStatement turns into an UPSERT. An exception while
                    // reading one attribute skips only that attribute.
                    for (int n = 0; n < parser.GetAttributeCount(); n++)
                    {
                        try
                        {
                            if (StringUtil.ru(parser.GetAttributeValue(n), UpsertAttribute) && StringUtil.rg(StringUtil.aw(parser.GetAttributeName(n)), false))
                            {
                                current.Row.exists = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "before"))
            {
                current.Row = current.AddRow();
                state = StateBefore;
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "sync"))
            {
                current = new ChangeSet();
                changeSets.Add(current);
                state = StateSync;
            }
            else if (state == StateAfter || state == StateBefore)
            {
                if (current.Row == null)
                {
                    // Reached when a table element arrives after an after block has closed and no
                    // new before or after element has opened a row.
                    error = new Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + parser.lineNumber + "," + parser.GetPosition() + ").");
                    return;
                }
                RowChange row = current.Row;
                string tableName = row.tableName;
                if (tableName.Length == 0)
                {
                    row.tableName = name;
                }
                else if (!ByteConverter.EqualsOrdinalIgnoreCase(tableName, name))
                {
                    error = new Exception("The table name does not match. Expected: [" + tableName + "]. Error Position: (" + parser.lineNumber + "," + parser.GetPosition() + ").");
                }
                // Columns under after go into beforeColumns and those under before into
                // afterColumns. RowChange builds WHERE from afterColumns and the written values
                // from beforeColumns, so before supplies the match and after supplies the new
                // data.
                binding.Items = state == StateAfter ? row.beforeColumns : row.afterColumns;
                for (int n = 0; n < parser.GetAttributeCount(); n++)
                {
                    // Each attribute becomes a column, with the parser's attribute value as
                    // ColumnName and the StringUtil.aw result of the attribute name as Value.
                    binding.Items.Add(new ColumnValue(parser.GetAttributeValue(n), StringUtil.aw(parser.GetAttributeName(n))));
                }
                state = StateColumn;
            }
            else if (state == StateColumn)
            {
                // A child of a table element starts a new column, and its text arrives through
                // SetTableNameFromValue.
                binding.Label = name;
                binding.Description = "";
            }
            else if (state != StateNone)
            {
                error = new Exception("Unexpected element encountered: [" + elementName + "]");
            }
        }

        public void OnCommentElement(string name, string value)
        {
        }

        private static string StripPrefix(string c)
        {
            string b = c;
            int pos = c.IndexOf(':');
            if (pos > -1)
            {
                b = ByteConverter.SubstringFrom(c, pos + 1);
            }
            return b;
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct BitBuffer
        {
            internal uint[] Words;

            internal int BitCount;
        }
    }
}
