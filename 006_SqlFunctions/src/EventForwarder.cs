/*
 * Sits between a WriterFacade and an optional ITableWriter. The constructor creates the facade
 * with this object as both of its callback targets and then applies its options in a fixed order.
 * The facade's root nodes are read back by index, and each callback the facade raises goes to an
 * ITableWriter method with a different name. With no target the callbacks are dropped, while the
 * facade still runs.
 */
namespace SqlFunctions
{
    using System;

    internal class EventForwarder : IScriptWriter, IDisposable
    {
        /// <summary>
        /// May be null; every callback checks it before forwarding.
        /// </summary>
        private ITableWriter tableWriter = null;
        private WriterFacade writer = null;

        public EventForwarder() : this(null)
        {
        }

        public EventForwarder(ITableWriter target)
        {
            this.tableWriter = target;
            // AuthException during setup is swallowed: if the facade constructor threw, writer
            // stays null and the item accessors throw NullReferenceException, and if a later
            // setting threw, the settings after it are never applied.
            try
            {
                this.writer = new WriterFacade(this, this);
                this.writer.SetWriterFlag(true);
                this.writer.SetEncoding("");
                this.writer.ConfigureProperty("");
                this.writer.SetBufferText("");
                this.writer.SetSuffixText("");
                this.writer.SetHasDeclaration(false);
                this.writer.SetBoolOption(true);
                this.writer.ValidateSpelling("");
                this.writer.ValidateSyntax("");
                this.writer.SetPrefixValue("");
                this.writer.ValidateToken("");
                this.writer.ValidateEncoding("");
            }
            catch (AuthException)
            {
            }
        }

        /// <summary>
        /// Clears the field so a second Dispose does nothing; the item accessors throw after
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            if (this.writer != null)
            {
                this.writer.Dispose();
                this.writer = null;
            }
        }

        /// <summary>
        /// Item accessors read the facade's current root nodes by position; an index out of range
        /// throws, and a node that is not an AttributeNode fails the cast.
        /// </summary>
        public int GetItemCount()
        {
            return this.writer.GetRootNodes().Count;
        }

        public string GetItemName(int index)
        {
            return ((AttributeNode)this.writer.GetRootNodes()[index]).GetName();
        }

        public string GetItemType(int index)
        {
            // The item type is the node's namespace URI.
            return ((AttributeNode)this.writer.GetRootNodes()[index]).GetNamespaceUri();
        }

        public virtual void BeginScript(string text)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.BeginTable(text);
            }
        }

        public virtual void EndScript(string text)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.EndTable(text);
            }
        }

        public virtual void AddStatement(string name, string type, string value, bool flag)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.AddColumn(name, type, value, flag);
            }
        }

        /// <summary>
        /// Callbacks reach the target under unrelated names, such as Comment to DropTable, Begin to
        /// DeleteRow and Emit to Unlink; only the argument lists carry over unchanged.
        /// </summary>
        public virtual void Comment(string text)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.DropTable(text);
            }
        }

        public virtual void SetParam(int index, string value)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.SetRow(index, value);
            }
        }

        public virtual void SetParams(string name, string[] values)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.InsertValues(name, values);
            }
        }

        public virtual void Begin(string text)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.DeleteRow(text);
            }
        }

        public virtual void Append(string text)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.UpdateRow(text);
            }
        }

        public virtual void Terminate(string text)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.LockTable(text);
            }
        }

        public virtual void Replace(string oldValue, string newValue)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.Rename(oldValue, newValue);
            }
        }

        public virtual void AddClause(string name, string type, string value, bool flag)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.AddIndex(name, type, value, flag);
            }
        }

        public virtual void Swap(string first, string second)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.Link(first, second);
            }
        }

        public virtual void Emit(string text)
        {
            if (this.tableWriter != null)
            {
                this.tableWriter.Unlink(text);
            }
        }
    }
}
