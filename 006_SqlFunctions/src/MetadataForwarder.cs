/*
 * Wraps a MarkupParser, exposes its state through accessor methods and forwards its output
 * callbacks to an optional ContentHandlerBase. The constructor creates the parser with this object
 * as both callback targets and turns on DOM building, newline keeping and namespaces before a
 * first ValidateXPath call. Getters read namespace declarations, current attributes, child nodes
 * and selection fields from the parser, and setters change parser options or feed it text, turning
 * AuthException into ProviderException. With no handler the output callbacks are dropped.
 */
namespace SqlFunctions
{
    using System;

    internal class MetadataForwarder : ITextWriter, IDisposable
    {
        private MarkupParser parser = null;
        private ContentHandlerBase handler = null;

        public MetadataForwarder() : this(null)
        {
        }

        public MetadataForwarder(ContentHandlerBase target)
        {
            this.handler = target;
            // AuthException during setup is swallowed, unlike in the setters; if the parser
            // constructor threw, parser stays null and every accessor throws
            // NullReferenceException.
            try
            {
                this.parser = new MarkupParser(this, this);
                this.parser.SetBuildDomTree(true);
                this.parser.SetKeepNewlines(true);
                this.parser.SetNamespacesEnabled(true);
                this.parser.ValidateXPath("");
            }
            catch (AuthException)
            {
            }
        }

        /// <summary>
        /// Nulls the parser so repeated Dispose calls do nothing; the other members throw after it.
        /// </summary>
        public void Dispose()
        {
            if (this.parser != null)
            {
                this.parser.Dispose();
                this.parser = null;
            }
        }

        /// <summary>
        /// Switches the same DOM-building option the constructor turned on.
        /// </summary>
        public void SetMode(bool value)
        {
            try
            {
                this.parser.SetBuildDomTree(value);
            }
            catch (AuthException exception)
            {
                throw new ProviderException(exception);
            }
        }

        /// <summary>
        /// Key accessors cover the parser's namespace declarations: the name is the declared prefix
        /// and the value is its URI.
        /// </summary>
        public int GetKeyCount()
        {
            return this.parser.GetNamespaceDeclarations().Count;
        }

        public string GetKeyName(int index)
        {
            return ((NamespaceDeclaration2)this.parser.GetNamespaceDeclarations()[index]).GetDeclaredPrefix();
        }

        public string GetKeyValue(int index)
        {
            return ((NamespaceDeclaration2)this.parser.GetNamespaceDeclarations()[index]).GetUri();
        }

        public void SetFlag(bool value)
        {
            try
            {
                this.parser.SetNamespacesEnabled(value);
            }
            catch (AuthException exception)
            {
                throw new ProviderException(exception);
            }
        }

        /// <summary>
        /// Index accessors cover the attributes of the parser's current node, returning name,
        /// value, prefix and namespace URI; an entry that is not an AttributeNode fails the cast.
        /// </summary>
        public int GetIndexCount()
        {
            return this.parser.GetCurrentAttributes().Count;
        }

        public string GetIndexName(int index)
        {
            return ((AttributeNode)this.parser.GetCurrentAttributes()[index]).GetName();
        }

        public string GetIndexType(int index)
        {
            return ((AttributeNode)this.parser.GetCurrentAttributes()[index]).GetValue();
        }

        public string GetIndexFlag(int index)
        {
            return ((AttributeNode)this.parser.GetCurrentAttributes()[index]).GetPrefix();
        }

        public string GetIndexKind(int index)
        {
            return ((AttributeNode)this.parser.GetCurrentAttributes()[index]).GetNamespaceUri();
        }

        /// <summary>
        /// Parameter accessors cover the child element nodes, returning path, base URI, the
        /// Describe result and text.
        /// </summary>
        public int GetParameterCount()
        {
            return this.parser.GetChildNodes().Count;
        }

        public string GetParameterName(int index)
        {
            return ((ElementNode)this.parser.GetChildNodes()[index]).GetPath();
        }

        public string GetParameterDefault(int index)
        {
            return ((ElementNode)this.parser.GetChildNodes()[index]).GetBaseUri();
        }

        public string GetParameterMode(int index)
        {
            return ((ElementNode)this.parser.GetChildNodes()[index]).Describe();
        }

        public string GetParameterSize(int index)
        {
            return ((ElementNode)this.parser.GetChildNodes()[index]).GetText();
        }

        /// <summary>
        /// These getters take no arguments and read the parser's selection fields; SetCatalog below
        /// is the method that passes a new expression to ValidateXPath.
        /// </summary>
        public string GetCatalog()
        {
            return this.parser.GetSelectedName();
        }

        public string GetSchema()
        {
            return this.parser.GetSelectedTag();
        }

        public string GetSeparator()
        {
            return this.parser.GetParentName();
        }

        public string GetQuoteChar()
        {
            return this.parser.GetXPathResult();
        }

        public void SetCatalog(string value)
        {
            try
            {
                this.parser.ValidateXPath(value);
            }
            catch (AuthException exception)
            {
                throw new ProviderException(exception);
            }
        }

        public string GetNamePattern()
        {
            return this.parser.GetSelectedKey();
        }

        public string GetIdentifierCase()
        {
            return this.parser.GetSelectedValue();
        }

        public string GetEscapeChar()
        {
            return this.parser.GetSelectedInnerText();
        }

        /// <summary>
        /// Returns the parser's result for the expression directly; AuthException is rethrown as
        /// ProviderException.
        /// </summary>
        public string GetMetadataFor(string value)
        {
            try
            {
                return this.parser.EvaluateXPath(value);
            }
            catch (AuthException exception)
            {
                throw new ProviderException(exception);
            }
        }

        /// <summary>
        /// Passes the value to the parser's AppendText; no filter is stored on this object.
        /// </summary>
        public void SetFilter(string value)
        {
            try
            {
                this.parser.AppendText(value);
            }
            catch (AuthException exception)
            {
                throw new ProviderException(exception);
            }
        }

        /// <summary>
        /// Output callbacks pass every argument unchanged to the handler method of the same name,
        /// or do nothing when there is no handler.
        /// </summary>
        public virtual void WriteLine(string text)
        {
            if (this.handler != null)
            {
                this.handler.WriteLine(text);
            }
        }

        public virtual void WriteRaw(string text)
        {
            if (this.handler != null)
            {
                this.handler.WriteRaw(text);
            }
        }

        public virtual void WriteField(string name, string type, string value, bool flag)
        {
            if (this.handler != null)
            {
                this.handler.WriteField(name, type, value, flag);
            }
        }

        public virtual void WriteHeader(string text)
        {
            if (this.handler != null)
            {
                this.handler.WriteHeader(text);
            }
        }

        public virtual void OnResult(int code, string message)
        {
            if (this.handler != null)
            {
                this.handler.OnResult(code, message);
            }
        }

        public virtual void WriteValues(string name, string[] values)
        {
            if (this.handler != null)
            {
                this.handler.WriteValues(name, values);
            }
        }

        public virtual void WriteQuoted(string text)
        {
            if (this.handler != null)
            {
                this.handler.WriteQuoted(text);
            }
        }

        public virtual void WriteComment(string text)
        {
            if (this.handler != null)
            {
                this.handler.WriteComment(text);
            }
        }

        public virtual void WriteFooter(string text)
        {
            if (this.handler != null)
            {
                this.handler.WriteFooter(text);
            }
        }

        public virtual void WriteKeyValue(string key, string value)
        {
            if (this.handler != null)
            {
                this.handler.WriteKeyValue(key, value);
            }
        }

        public virtual void WriteNamedField(string name, string type, string value, bool flag)
        {
            if (this.handler != null)
            {
                this.handler.WriteNamedField(name, type, value, flag);
            }
        }

        public virtual void WritePair(string first, string second)
        {
            if (this.handler != null)
            {
                this.handler.WritePair(first, second);
            }
        }
    }
}
