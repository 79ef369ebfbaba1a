/*
 * Combines a MarkupParser and a TextFormatter behind one object that stores writer settings,
 * routes named options to the right component, and forwards write calls to an IScriptWriter owner.
 * Both components are created with this object as owner, so the formatter's OnResult reaches this
 * object's OnResult and then the script writer's SetParam. Reset must run after both exist,
 * because it resets each of them.
 */
using System;
using System.Text;
using SqlFunctions;

namespace SqlFunctions
{
    internal sealed class WriterFacade : SessionBase, ITextWriter, IErrorLogger
    {
        /// <summary>
        /// Created once in the constructor; most options handled by ApplyConfig are stored on it.
        /// </summary>
        private MarkupParser parser;
    
        private TextFormatter formatter;
    
        /// <summary>
        /// Set by SetHasDeclaration and cleared by Reset.
        /// </summary>
        private Boolean hasDeclaration;
    
        /// <summary>
        /// Reset restores its defaults rather than replacing it, so the same object lasts as long
        /// as this facade.
        /// </summary>
        private XmlDeclaration declaration = new XmlDeclaration ();
    
        private String encoding = "";
    
        /// <summary>
        /// SetBufferText and Reset replace the builder with a new one instead of clearing it.
        /// </summary>
        private StringBuilder buffer = new StringBuilder ();

        private String propertyText = "";
    
        private String suffixText = "";

        /// <summary>
        /// started, inContent and finished are all cleared by Reset.
        /// </summary>
        private Boolean started = false;

        private Boolean inContent = false;

        /// <summary>
        /// Reset leaves the stream fields and both close flags alone; the flags are read and set
        /// only through ApplyConfig.
        /// </summary>
        private StreamWrapper2 inputStream = null;

        private StreamWrapper2 outputStream = null;

        private Boolean closeInputStream = true;
    
        private Boolean closeOutputStream = true;

        private Boolean finished = false;
    
        /// <summary>
        /// Null unless the owner implements IScriptWriter; every write method and OnResult then
        /// does nothing.
        /// </summary>
        private IScriptWriter scriptWriter = null;
    
        /// <summary>
        /// Both components must exist before Reset, which calls into each; an AuthException thrown
        /// by Reset is ignored, so construction still completes.
        /// </summary>
        public WriterFacade (Object owner, Object config) : base (config)
        {
          if (owner is IScriptWriter) {
            this.scriptWriter = (IScriptWriter) owner;
          }
    
          this.parser = new MarkupParser (this, config);
          this.formatter = new TextFormatter (this, config);
          try
          {
            this.Reset ();
          }
          catch (AuthException) {
          }
        }
    
        /// <summary>
        /// Disposes the parser and formatter before the base class, passing each the same disposing
        /// flag.
        /// </summary>
        public override void DisposeCore (Boolean disposing)
        {
          this.parser.DisposeCore (disposing);
          this.formatter.DisposeCore (disposing);
          base.DisposeCore (disposing);
        }
    
        /// <summary>
        /// Forwards to the parser's SetBuildDomTree; nothing is stored here.
        /// </summary>
        public void SetWriterFlag (Boolean value)
        {
          this.parser.SetBuildDomTree (value);
        }
    
        public void SetEncoding (String value)
        {
          this.encoding = value;
        }
    
        /// <summary>
        /// Starts a new builder holding the value, discarding any earlier contents.
        /// </summary>
        public void SetBufferText (String value)
        {
          this.buffer = new StringBuilder ();
          this.buffer.Append (value);
        }
    
        public void ConfigureProperty (String value)
        {
          this.propertyText = value;
        }
    
        public void SetSuffixText (String value)
        {
          this.suffixText = value;
        }
    
        public void SetHasDeclaration (Boolean value)
        {
          this.hasDeclaration = value;
        }
    
        /// <summary>
        /// Forwards to the parser's SetNamespacesEnabled; nothing is stored here.
        /// </summary>
        public void SetBoolOption (Boolean value)
        {
          this.parser.SetNamespacesEnabled (value);
        }
    
        public void ValidateSpelling (String value)
        {
          Boolean isEmpty;
    
          isEmpty = ByteUtils.IsNullOrEmpty (value);
          if (!isEmpty) {
            throw new AuthException (702, "Not yet implemented.");
          }
        }
    
        public void SetPrefixValue (String value)
        {
          this.parser.ValidateXPath (value);
        }
    
        public void ValidateEncoding (String value)
        {
          Boolean isEmpty;
    
          isEmpty = ByteUtils.IsNullOrEmpty (value);
          if (!isEmpty) {
            throw new AuthException (702, "Not yet implemented.");
          }
        }
    
        public void ValidateSyntax (String value)
        {
          Boolean isEmpty;
    
          isEmpty = ByteUtils.IsNullOrEmpty (value);
          if (!isEmpty) {
            throw new AuthException (702, "Not yet implemented.");
          }
        }
    
        public void ValidateToken (String value)
        {
          Boolean isEmpty;
    
          isEmpty = ByteUtils.IsNullOrEmpty (value);
          if (!isEmpty) {
            throw new AuthException (702, "Not yet implemented.");
          }
        }
    
        public NodeList GetRootNodes ()
        {
          NodeList nodes;
    
          nodes = this.parser.GetCurrentAttributes ();
          return nodes;
        }
    
        /// <summary>
        /// Returns this facade's own settings to their initial values and restores the declaration
        /// defaults, then calls the parser's IsMonoRuntime and the formatter's GetEncoding, which
        /// closes owned output and clears the formatter's buffered state.
        /// </summary>
        public void Reset ()
        {
          this.encoding = "";
          this.buffer = new StringBuilder ();
          this.propertyText = "";
          this.suffixText = "";
          this.declaration.ResetDefaults ();
          this.hasDeclaration = false;
          this.started = false;
          this.inContent = false;
          this.finished = false;
          this.parser.IsMonoRuntime ();
          this.formatter.GetEncoding ();
        }
    
        /// <summary>
        /// A bare key queries an option and returns its current value as text; a key with a value
        /// sets it and returns an empty string. Names are tested in order and the first match wins.
        /// HTMLComments, ErrorOnEmptyAttr and CheckPendingException are passed whole to the
        /// parser's ApplyConfig, and unknown names go to the base class.
        /// </summary>
        protected internal override String ApplyConfig (AttributeParser option)
        {
          if (option.NameEquals ("IgnoreBadAttributePrefixes")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsIgnoreBadAttributePrefixes ();
            }
            this.parser.SetIgnoreBadAttributePrefixes (option.AsBool ());
          } else if (option.NameEquals ("IgnoreBadElementPrefixes")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsIgnoreBadElementPrefixes ();
            }
            this.parser.SetIgnoreBadElementPrefixes (option.AsBool ());
          } else if (option.NameEquals ("CacheContent")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsCaptureContent ();
            }
            this.parser.SetCaptureContent (option.AsBool ());
          } else if (option.NameEquals ("HTMLComments")) {
            return this.parser.ApplyConfig (option);
          } else if (option.NameEquals ("ResolveXPathOnSet")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsResolveXPath ();
            }
            this.parser.SetResolveXPath (option.AsBool ());
          } else if (option.NameEquals ("CustomNamespace")) {
            if (option.IsBareKey ()) {
              return "";
            }
            this.parser.AddNamespaceDeclaration (option.GetValue ());
          } else if (option.NameEquals ("PreserveWhitespace")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsPreserveWhitespace ();
            }
            this.parser.SetSuppressed (option.AsBool ());
          } else if (option.NameEquals ("ErrorOnEmptyAttr")) {
            return this.parser.ApplyConfig (option);
          } else if (!(!option.NameEquals ("HasXPath") || option.IsBareKey ())) {
            return "" + this.parser.HasXPathNode (option.GetValue ());
          } else if (option.NameEquals ("CheckPendingException")) {
            return this.parser.ApplyConfig (option);
          } else if (option.NameEquals ("AllowLeadingDigit")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsAllowLeadingDigit ();
            }
            this.parser.SetAllowLeadingDigit (option.AsBool ());
          } else if (option.NameEquals ("FlushOnEOL")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsKeepNewlines ();
            }
            this.parser.SetKeepNewlines (option.AsBool ());
          } else if (!(!option.NameEquals ("XContents") || !option.IsBareKey ())) {
            return this.parser.GetSelectedContent ();
          } else if (option.NameEquals ("CloseInputStreamAfterProcess")) {
            if (option.IsBareKey ()) {
              return "" + this.closeInputStream;
            }
            this.closeInputStream = option.AsBool ();
          } else if (option.NameEquals ("CloseStream") || option.NameEquals ("CloseOutputStreamAfterProcess")) {
            if (option.IsBareKey ()) {
              return "" + this.closeOutputStream;
            }
            this.closeOutputStream = option.AsBool ();
          } else if (option.NameEquals ("QuoteChar")) {
            if (option.IsBareKey ()) {
              return "" + this.formatter.GetUseCustomAwtEventQueue ();
            }
            // Only the first character of the value is kept, so the value must be non-empty.
            this.formatter.SetQuoteChar (option.GetValue () [0]);
          } else if (option.NameEquals ("EOL")) {
            if (option.IsBareKey ()) {
              // ?? guards the query; the formatter's setter already stores null as an empty
              // string.
              return this.formatter.GetDoubleByteFlag () ?? "";
            }
            this.formatter.SetThreadUiCulture (option.GetValue ());
          } else if (option.NameEquals ("Indent")) {
            if (option.IsBareKey ()) {
              return this.formatter.GetIndentString () ?? "";
            }
            this.formatter.SetIndentString (option.GetValue ());
          } else if (option.NameEquals ("ExtraSpaceChars")) {
            if (option.IsBareKey ()) {
              return this.parser.GetExtraNameChars () ?? "";
            }
            this.parser.SetExtraNameChars (option.GetValue ());
          } else if (option.NameEquals ("ExtraNameChars")) {
            if (option.IsBareKey ()) {
              return this.parser.GetExtraNameStartChars () ?? "";
            }
            this.parser.SetExtraNameStartChars (option.GetValue ());
          } else if (option.NameEquals ("Offset")) {
            // Offset can only be queried; a value is accepted, ignored, and an empty string
            // returned.
            if (option.IsBareKey ()) {
              return "" + this.parser.GetPosition ();
            }
          } else if (option.NameEquals ("IncludeElementPrefix")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsKeepPrefixes ();
            }
            this.parser.SetKeepPrefixes (option.AsBool ());
          } else if (option.NameEquals ("DisableEvalEntityEvent")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsRawEntities ();
            }
            this.parser.SetRawEntities (option.AsBool ());
          } else if (option.NameEquals ("FireAttributeEvent")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.IsCollectAttributes ();
            }
            this.parser.SetCollectAttributes (option.AsBool ());
          } else if (option.NameEquals ("StringProcessingOptions")) {
            if (option.IsBareKey ()) {
              return "" + this.parser.GetEntityMode ();
            }
            // This option is read as an integer through AsInt, unlike the on/off options.
            this.parser.SetEntityMode (option.AsInt ());
          } else if (!(!option.NameEquals ("RawText") || !option.IsBareKey ())) {
            // RawText, like XContents, answers only a bare key and returns the parser's text
            // directly; with a value it falls to the base class.
            return this.parser.IsSecurityBypassed ();
          } else {
            return base.ApplyConfig (option);
          }
          return "";
        }
    
        /// <summary>
        /// Each write method passes its arguments unchanged to one IScriptWriter member and does
        /// nothing when the owner is not a script writer; WriteLine goes to BeginScript.
        /// </summary>
        public void WriteLine (String text)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.BeginScript (text);
          }
        }
    
        /// <summary>
        /// WritePair goes to Swap with both strings in their given order.
        /// </summary>
        public void WritePair (String first, String second)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.Swap (first, second);
          }
        }
    
        public void WriteHeader (String text)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.Comment (text);
          }
        }
    
        public void WriteQuoted (String text)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.Begin (text);
          }
        }
    
        public void WriteValues (String name, String[] values)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.SetParams (name, values);
          }
        }
    
        /// <summary>
        /// WriteNamedField goes to AddClause and WriteField to AddStatement, each with the same
        /// four arguments.
        /// </summary>
        public void WriteNamedField (String first, String second, String third, Boolean flag)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.AddClause (first, second, third, flag);
          }
        }
    
        public void WriteField (String first, String second, String third, Boolean flag)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.AddStatement (first, second, third, flag);
          }
        }
    
        public void WriteFooter (String text)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.Terminate (text);
          }
        }
    
        public void WriteRaw (String text)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.EndScript (text);
          }
        }
    
        public void WriteKeyValue (String key, String value)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.Replace (key, value);
          }
        }
    
        public void WriteComment (String text)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.Append (text);
          }
        }
    
        /// <summary>
        /// Receives results from the formatter, which was given this object as its logger, and
        /// passes them to the script writer's SetParam.
        /// </summary>
        public override void OnResult (Int32 code, String message)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.SetParam (code, message);
          }
        }
    
        /// <summary>
        /// WriteRaw2 goes to Emit, while WriteRaw goes to EndScript.
        /// </summary>
        public void WriteRaw2 (String text)
        {
          if (this.scriptWriter != null) {
            this.scriptWriter.Emit (text);
          }
        }
    }
}
