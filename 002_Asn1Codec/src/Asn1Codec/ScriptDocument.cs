/*
 * Acts as the XmlParser's sink and builds a tree of parsed nodes from script source, then runs or
 * writes out the root node's keyword. Parse wraps embedded source in a mirorel:script root and
 * feeds it to a new XmlParser. It collects errors reported by the callbacks into one string and
 * throws them as mirorel:parse; FinishParse then takes the root node's tag as RootKeyWord. Literal
 * text, comments and processing instructions become mirorel:print children of the parser's current
 * root node, and text that follows under the same parent is added to one print handler.
 * ExecMIROREL runs the root keyword, and WriteTo writes default, ASPX or JSP code depending on the
 * builder's type.
 */
namespace Asn1Codec {
    using System;
    using System.IO;
    using MelmeTro;

    /// <summary>
    /// Gathers the parser callbacks into a tree of mirorel tags, turns runs of literal text into
    /// mirorel:print nodes, and writes the finished tree out as code for a target builder.
    /// </summary>
    internal sealed class ScriptDocument : IItemSink, IMirorelPage {
        /// <summary>
        /// The parser's OnStartElement callback carries character data, so it is handled as text to
        /// print.
        /// </summary>
        void IItemSink.OnStartElement(string text) { this.OnStartElement(text); }
        void IItemSink.OnEndElement(string text) { this.OnEndElement(text); }
        /// <summary>
        /// ReadInfoElement goes to OnEndTag, which flushes pending text, builds the keyword for the
        /// current root node and ends print coalescing.
        /// </summary>
        void IItemSink.ReadInfoElement(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.OnEndTag(namespaceUri, name, qualifiedName, isEmpty); }
        void IItemSink.OnText(string text) { this.OnText(text); }
        void IItemSink.OnIndexedValue(int code, string message) { this.OnIndexedValue(code, message); }
        void IItemSink.OnArrayValue(string name, string[] values) { this.OnArrayValue(name, values); }
        void IItemSink.OnComment(string text) { this.OnComment(text); }
        void IItemSink.OnProcessingInstruction(string text) { this.OnProcessingInstruction(text); }
        void IItemSink.OnDocType(string text) { this.OnDocType(text); }
        void IItemSink.OnNamespaceDeclaration(string name, string value) { this.OnNamespaceDeclaration(name, value); }
        /// <summary>
        /// OnStartAttribute goes to OnBeginTag, which flushes pending text before the tag is
        /// opened.
        /// </summary>
        void IItemSink.OnStartAttribute(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.OnBeginTag(namespaceUri, name, qualifiedName, isEmpty); }
        void IItemSink.OnEndAttribute(string name, string value) { this.OnEndAttribute(name, value); }
        /// <summary>
        /// Both this field and RootKeyWord are set only by FinishParse; RootKeyWord is the root
        /// node's tag.
        /// </summary>
        public PathNode2 RootElement = null;
        public KeywordBase RootKeyWord = null;
        /// <summary>
        /// Pushed onto the context's result stack while the script runs; Parse replaces it with its
        /// first argument.
        /// </summary>
        private string sourcePath = null;

        /// <summary>
        /// When true, Parse wraps the source in the mirorel:script root element.
        /// </summary>
        public bool IsEmbedded = true;
        /// <summary>
        /// Holds whitespace received through OnText until text, a tag or a flush uses it.
        /// </summary>
        private TextBuilder textBuffer = new TextBuilder();
        /// <summary>
        /// True after text, a comment or a processing instruction, so the next tag flushes the
        /// buffered trailing text.
        /// </summary>
        private bool hasText = false;
        private string title = null;
        private string description = null;

        private string scriptText = "";
        private bool strict = false;
        private string encoding = null;
        private string scriptFile;
        /// <summary>
        /// These two fields track the last print node and its parent, so text that follows can be
        /// appended to the same handler.
        /// </summary>
        private PathNode2 printParent = null;
        private PrintTagHandler printHandler = null;
        private XmlParser parser;
        /// <summary>
        /// Collects messages from callbacks that must not throw; Parse resets it to empty and fails
        /// if anything was added.
        /// </summary>
        private string errors;

        /// <summary>
        /// The path is resolved against the application, and sourcePath comes from TryLoadSource; a
        /// null script leaves both fields null.
        /// </summary>
        public ScriptDocument(string script) {
            if (script != null) {
                scriptFile = Utilities2.ResolveAppPath(null, script);
                sourcePath = Utilities2.TryLoadSource(scriptFile);
            }

            printParent = null;
            printHandler = null;
        }

        public ScriptDocument(string script, string rbsPath) {
            scriptFile = script;

            sourcePath = rbsPath;
            printParent = null;
            printHandler = null;
        }

        public KeywordBase GetRootKeyWord() {
            return this.RootKeyWord;
        }

        /// <summary>
        /// No-op when RootKeyWord is null. The push onto the result stack is undone in the finally
        /// block even if the keyword throws.
        /// </summary>
        public void ExecMIROREL(RequestContext c) {
            try {
                if (sourcePath != null)
                    c.resultStack.Push(sourcePath);
                if (RootKeyWord != null)
                    RootKeyWord.Execute(c);
            } finally {
                if (sourcePath != null)
                    c.resultStack.Pop();
            }
        }

        public void WriteTo(CodeBuilder code, string declaringType) {
            if (code is DefaultCodeBuilder) {
                this.WriteDefaultCode((DefaultCodeBuilder)code, declaringType);
            } else if (code is AspxCodeBuilder) {
                WriteAspxCode((AspxCodeBuilder)code, declaringType);
            } else if (code is JspCodeBuilder) {
                WriteJspCode((JspCodeBuilder)code, declaringType);
            } else {
                code.ThrowUnsupported("mirorel:script");
            }
        }

        private void WriteDefaultCode(DefaultCodeBuilder code, string declaringType) {
            IComparable cname;
            code.Write("/*#");
            code.Write("using MelmeTro.core").EndStatement();
            code.Write("using System.Reflection").EndStatement();
            code.Write("#*/").NewLine();

            code.WriteFormat("package {0}", new String[] {CodeBuilder.BuildPackageName(declaringType, true)}).EndStatement().NewLine();
            code.Write("import core.*").EndStatement();
            code.Write("import melmetro.*").EndStatement();
            code.Write("import melmetro.oputils.common.*").EndStatement();
            code.Write("import java.io.*").EndStatement();

            code.NewLine();
            cname = CodeBuilder.GetClassName(declaringType);

            code.Write("/*#[Obfuscation(Feature = \"rename /type:" + CodeBuilder.BuildPackageName(declaringType, false) + "." + (string)cname + "\", Exclude = true)]#*/").NewLine();
            code.WriteFormat("public class {0} extends MIRORELRootKeyWord implements MIRORELLocalExecutable ", new String[] {(string)cname}).Write("{").NewLine().NewLine().Indent();
            this.RootKeyWord.e(code, (string)cname);

            this.RootKeyWord.w(code, false);
            this.RootKeyWord.HA(code, false);
            this.RootKeyWord.HH(code, false);

            code.Write("public MIRORELRootKeyWord getRootKeyWord() { return this; } ").NewLine().NewLine();

            code.Write("public void execMIROREL(MIRORELIntContext ");
            code.WriteContextVariable().Write(") throws MIRORELException { Exec(this, ");
            code.WriteContextVariable().Write("); }").NewLine();

            code.Outdent().Write("}").NewLine();
        }
        /// <summary>
        /// Four sections, each switched by a boolean builder attribute that defaults to true. The
        /// header opens a script block and a try that creates the context from the "rtk" attribute.
        /// Info and body are written by the root keyword. The footer's catch passes the exception
        /// to the context, or rethrows when the context was never created.
        /// </summary>
        private void WriteAspxCode(AspxCodeBuilder code, string declaringType) {
            object classname;
            
            classname = new FileItem(declaringType).GetDirectoryName();
            // A type with no file name produces no output at all.
            if (Utilities2.IsEmpty(classname as String)) {
                return;
            }
            if (code.GetBoolAttribute("header", true)) {
                code.Write("<%@ Page Language=\"C#\" %>").NewLine();
                code.Write("<%@ import Namespace=\"EvdeFen\" %>").NewLine();
                code.NewLine();
                code.Write("<%").NewLine().Indent();
                code.Write("MIRORELContext ").Write(code.GetContextVariable()).Write(" = null").EndStatement();
                code.Write("try {").NewLine().Indent();
                code.Write(code.GetContextVariable()).Write(" = new MIRORELContext(\"" + code.GetStringAttribute("rtk", "") + "\")").EndStatement();
            }
            if (code.GetBoolAttribute("info", true)) {
                this.RootKeyWord.F(code, classname as String);
            }
            if (code.GetBoolAttribute("body", true)) {
                this.RootKeyWord.S(code, false);
            }
            if (code.GetBoolAttribute("footer", true)) {
                code.Outdent().Write("} catch (Exception ex) {").NewLine().Indent();
                code.Write("if (").Write(code.GetContextVariable()).Write(" != null) ").Write(code.GetContextVariable()).Write(".Notify(ex)").EndStatement();
                code.Write("else throw").EndStatement();
                code.Outdent().Write("}").NewLine();
                code.Outdent().Write("%>").NewLine();
            }
        }

        /// <summary>
        /// Same layout as the ASPX writer, with a JSP page directive, a context built from
        /// application, request and response, and a catch of Throwable that rethrows it.
        /// </summary>
        private void WriteJspCode(JspCodeBuilder code, string declaringType) {
            object classname;
            classname = new FileItem(declaringType).GetDirectoryName();

            if (Utilities2.IsEmpty(classname as String)) {
                return;
            }
            if (code.GetBoolAttribute("header", true)) {
                code.Write("<%@ page contentType=\"text/html;charset=UTF-8\" language=\"java\" %>");
                code.Write("<%@ page import=\"evdefen.*\" %>");
                code.Write("<%").NewLine().Indent();
                code.Write("MIRORELContext ").Write(code.GetContextVariable()).Write(" = null").EndStatement();
                code.Write("try {").NewLine().Indent();
                code.Write(code.GetContextVariable()).Write(" = new MIRORELContext(application, request, response, \"" + code.GetStringAttribute("rtk", "") + "\")").EndStatement();
            }
            if (code.GetBoolAttribute("info", true)) {
                this.RootKeyWord.Y(code, (string)classname);
            }
            if (code.GetBoolAttribute("body", true)) {
                this.RootKeyWord.P(code, false);
            }
            if (code.GetBoolAttribute("footer", true)) {
                code.Outdent().Write("} catch (Throwable ex) {").NewLine().Indent();
                code.Write("if (").Write(code.GetContextVariable()).Write(" != null) ").Write(code.GetContextVariable()).Write(".notify(ex)").EndStatement();
                code.Write("else throw ex").EndStatement();
                code.Outdent().Write("}").NewLine();
                code.Outdent().Write("%>");
            }
        }

        /// <summary>
        /// An empty encoding reads the file with the engine's platform-encoding setting; otherwise
        /// the named encoding is used. The text is parsed with the current sourcePath and without
        /// extra lines before or after the body.
        /// </summary>
        private void LoadFile(string expression) {
            object result = null;
            if (Utilities2.IsEmpty(encoding))
                result = Utilities2.ReadText((MIRORELContext)null, expression, MIRORELEngine.usePlatformEncodedScripts);
            else
                result = Utilities2.ReadAllText(null, expression, encoding);

            Parse(this.sourcePath, expression, (string)result, null, null);
        }

        /// <summary>
        /// Prints the buffer only up to its last newline, dropping that newline, any '\r' just
        /// before it and the indentation after it. Example: "  foo\r\n   " has its newline at 6 and
        /// '\r' at 5, so "  foo" is printed. A buffer with no newline is printed whole.
        /// </summary>
        private void FlushText() {
            int lastIndex = textBuffer.LastIndexOf("\n");
            object code;
            if (lastIndex != -1) {
                if (lastIndex > 0 && textBuffer[lastIndex - 1] == '\r')
                    lastIndex--;
                code = ByteConverter.SubstringOfBuilder(textBuffer, 0, lastIndex);
            } else {
                code = textBuffer.ToString();
            }
            AddPrint((string)code);
        }

        /// <summary>
        /// Nothing happens while the parser has no root node. A later print under the same parent
        /// is appended to the existing handler; otherwise a new print node is created with the
        /// parser's line number, given a keyword and attached. Errors are recorded rather than
        /// thrown.
        /// </summary>
        private void AddPrint(string textToPrint) {
            PathNode2 declaringType;
            try {
                declaringType = parser.rootNode;
                if (declaringType == null)
                    return;

                if (printParent == declaringType && printHandler != null) {
                    // Coalesce Statements
                    printHandler.Append(textToPrint);
                    return;
                }

                object printNode;
                printNode = new PathNode2(declaringType, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print", "mirorel", "print", new ObjectStack2(), new ObjectStack2(), -1, -1, parser, parser.lineNumber);
                ((PathNode2)printNode).textBuffer.Append(textToPrint);
                SessionHelper.CreateKeyword((PathNode2)printNode);

                declaringType.AppendChild((PathNode2)printNode);

                printParent = declaringType;
                printHandler = (PrintTagHandler)((PathNode2)printNode).tag;
            } catch (MIRORELException re) {
                errors = errors + "Code: " + QuotedPrintableDecoder.e<MIRORELException>(re, 'A', 22) + "\nMessage: " + MimeCodecException.GetExceptionText(re) + "\n";
            }
        }

        /// <summary>Whitespace ahead of a tag: kept, and printed only once a line of text follows it.</summary>
        public void OnText(string script) {
            textBuffer.Append(script);
        }

        /// <summary>
        /// End-of-element events add nothing to the tree.
        /// </summary>
        public void OnEndElement(string script) {

        }

        /// <summary>
        /// Clearing printHandler ensures that text after this point starts a new print node instead
        /// of joining the one before the tag.
        /// </summary>
        public void OnEndTag(string name, string uri, string localName, bool isEmpty) {
            PathNode2 declaringType;

            if (hasText)
                FlushText();

            textBuffer.SetLength(0);
            hasText = false;

            declaringType = parser.rootNode;
            try
            {
                SessionHelper.CreateKeyword(declaringType);

                if (printHandler != null) {
                    printHandler = null;
                }
            } catch (MIRORELException e) {
                errors = errors + QuotedPrintableDecoder.e<MIRORELException>(e, '\u0174', 291) + " -- " + QuotedPrintableDecoder.e<MIRORELException>(e, '\u026F', 567) + " -- " + MimeCodecException.GetExceptionText(e) + "\n";
            }
        }

        public void OnDocType(string s) {

        }

        public void OnIndexedValue(int i, string s) {

        }

        public void OnArrayValue(string s, string[] args) {

        }

        /// <summary>Text (the parser's character data): printed, after any whitespace kept before it.</summary>
        public void OnStartElement(string script) {
            // Empty text is ignored. Otherwise the buffered whitespace and the text are printed
            // together, and the buffer is emptied.
            if (script == null || script.Length <= 0)
                return;
            textBuffer.Append(script);
            AddPrint(textBuffer.ToString());
            hasText = true;
            textBuffer.SetLength(0);
        }

        /// <summary>
        /// The comment is reproduced as "&lt;!" + text + "&gt;" in its own print node. Empty text
        /// or a missing root node returns early, before hasText is set.
        /// </summary>
        public void OnComment(string script) {
            PathNode2 declaringType;

            if (script == null || script.Length <= 0)
                return;
            
            declaringType = parser.rootNode;
            if (declaringType == null)
                return;

            try {
                PathNode2 printNode;
                
                printNode = new PathNode2(declaringType, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print", "mirorel", "print", new ObjectStack2(), new ObjectStack2(), -1, -1, parser, parser.lineNumber);
                printNode.textBuffer.Append("<!" + script + ">");
                SessionHelper.CreateKeyword(printNode);

                declaringType.AppendChild(printNode);
            } catch (MIRORELException e) {
                errors = errors + "Code: " + QuotedPrintableDecoder.e<MIRORELException>(e, '\u0357', 768) + "\nMessage: " + MimeCodecException.GetExceptionText(e) + "\n";
            }
            hasText = true;
        }

        /// <summary>
        /// Reproduced as "&lt;?" + text + "?&gt;" in its own print node, with the same early
        /// returns as comments.
        /// </summary>
        public void OnProcessingInstruction(string script) {
            PathNode2 declaringType;

            if (script == null || script.Length <= 0)
                return;
            
            declaringType = parser.rootNode;
            if (declaringType == null)
                return;

            try {
                PathNode2 printNode;

                printNode = new PathNode2(declaringType, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print", "mirorel", "print", new ObjectStack2(), new ObjectStack2(), -1, -1, parser, parser.lineNumber);
                printNode.textBuffer.Append("<?" + script + "?>");
                SessionHelper.CreateKeyword(printNode);

                declaringType.AppendChild(printNode);
            } catch (MIRORELException e) {
                errors = errors + "Code: " + QuotedPrintableDecoder.e<MIRORELException>(e, '\u027D', 554) + "\nMessage: " + MimeCodecException.GetExceptionText(e) + "\n";
            }

            hasText = true;
        }

        public void OnNamespaceDeclaration(string script, string expression) {

        }

        /// <summary>
        /// Flushes text pending since the last text event, then discards any whitespace buffered
        /// before the tag.
        /// </summary>
        public void OnBeginTag(string script, string expression, string s, bool b) {
            if (hasText)
                FlushText();

            textBuffer.SetLength(0);
            hasText = false;
        }

        public void OnEndAttribute(string s, string name) {

        }

        /// <summary>
        /// Calls CheckXPath("/") before reading the root node, in the same way as FinishParse.
        /// </summary>
        public  PathNode2 GetRoot() {
            parser.CheckXPath("/");
            return parser.rootNode;
        }

        /// <summary>
        /// A null or empty scriptFile throws. A file reported missing or an IOException during the
        /// check becomes a "does not exist" parse error; otherwise the file is loaded and parsed.
        /// </summary>
        public void OpenScript() {
            object file;
            if (scriptFile == null || scriptFile.Equals(""))
                throw new MIRORELException("mirorel:parse", "The script filename should be specified.");

            file = scriptFile;

            try {
                if (!((FileService)new FileServiceRouter(null)).FileExists((string)file, ""))
                    throw new IOException();
            } catch (IOException fe) {
                throw new MIRORELException("mirorel:parse", "The file '" + scriptFile + "' does not exist.");
            }

            this.LoadFile(scriptFile);
        }

        /// <summary>
        /// The first argument becomes sourcePath and the parser's emptyText. The second, replaced
        /// by "" when null, becomes the XML declaration, and js is the body. The lines given before
        /// and after are fed around the body.
        /// </summary>
        public void Parse(string s, string script, string js, string ahead_script_line, string behind_script_line) {
            try {
                this.sourcePath = s;

                this.parser = new XmlParser(this, this);
                parser.SetHtmlCaching(this.strict);
                parser.SetBuildDomFlag(true);

                if (script == null)
                    script = "";
                parser.xmlDeclaration = script;
                parser.emptyText = s;
                parser.SetDefaultPrefix("mirorel:");

                errors = "";

                scriptText = js;

                if (IsEmbedded) {
                    // Embedded scripts are wrapped in an mirorel:script root that declares the mirorel
                    // namespace under both prefixes, so a bare fragment parses as one document.
                    parser.AppendName("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:MIROREL=\"http://www.melmetro.com/ns?BeldeVio/v2/\">");
                }
                if (ahead_script_line != null) {
                    parser.AppendName(ahead_script_line);
                }
                // Recorded after the wrapper and the line before the body are fed, so these values
                // mark where the body itself starts.
                parser.uX = parser.lineNumber - 1;
                parser.uG = parser.position;
                parser.AppendName(js);
                if (behind_script_line != null) {
                    parser.AppendName(behind_script_line);
                }
                if (IsEmbedded) {
                    parser.AppendName("</mirorel:script>");
                }

                // Errors recorded by the callbacks fail the parse even when the parser itself did
                // not throw.
                if (errors != null && !errors.Equals(""))
                    throw new MIRORELException("mirorel:parse", "\n" + errors);

                FinishParse();

                // A missing root keyword after parsing means no usable document element was built.
                if (this.RootKeyWord == null)
                    throw new MIRORELException("mirorel:parse", "The MIRORELScript being parsed is not a well structured XML document.");
            } catch (Exception e) {
                // Every failure is thrown again as mirorel:parse, with the collected errors placed in
                // front.
                throw new MIRORELException("mirorel:parse", "\n" + errors + "\n " + MimeCodecException.GetExceptionText(e));
            }
        }

        private void FinishParse()
        {
            parser.CheckXPath("/");

            RootElement = parser.rootNode;
            this.RootKeyWord = (KeywordBase)RootElement.tag;
        }

        public string GetTitle() {
            string result;

            result = title;

            return result;
        }

        public string GetDescription() {
            object result;

            result = description;

            return result as string;
        }

        /// <summary>
        /// Passed to the parser by Parse, so it must be set before Parse is called.
        /// </summary>
        public void SetStrict(bool isSafeMode) {
            strict = isSafeMode;
        }

        /// <summary>
        /// GetSource and SetSource read and write the encoding that LoadFile uses; a null or empty
        /// value selects the platform-encoding read.
        /// </summary>
        public string GetSource() {
            return encoding;
        }

        public void SetSource(string platformEncoding) {
            encoding = platformEncoding;
        }
    }
}
