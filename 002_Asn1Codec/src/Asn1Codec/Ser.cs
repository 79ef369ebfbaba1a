/*
 * Reads an item from a file into the execution context. ReadItem.Exec checks the "file" input and
 * gets a formatter from ItemFormatter.Create, chosen by the "format" input. It then opens the file
 * through a LockHandle and a StreamReader and passes the reader to the formatter's ReadFrom.
 * ItemFormatter keeps one shared static instance per format, so Create resets it with Initialize
 * and binds the context before ReadFrom or WriteTo, which both call EnsureContext.
 * XmlItemFormatter receives parser callbacks through IItemSink, turning element text and
 * attributes into numbered outputs, and on writing emits the input item's attributes as escaped
 * XML elements inside a root tag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using MelmeTro;

using Asn1Codec;
namespace MelmeTro.BeldeVio {
  public partial class ReadItem : MIRORELOperation {
    /// <summary>
    /// Returns a fixed descriptor of the operation's inputs (file, format, cardpropertyonly,
    /// params:*) and outputs, with the namespace declaration taken from MirorelSupport.
    /// </summary>
    public string Info() {
      IEquatable<string> a = "<mirorel:info desc='Reads an mirorel item from a file.'>" + Asn1Codec.MirorelSupport.MirorelNamespaceDecl + "<input name=file desc='The path of the file from which to read the item.' required='true'/>" + "<input name=format desc='The format of the file.' values='XML,JSON,RSS,ATOM,VCARD' def='XML'/>" + "<input name=cardpropertyonly desc='Indicates whether to output vCard pre-defined properties only.' def='false'/>" + "<input name=params:* desc='Specifies parameters for a vCard properties. For example, params:tel@type=WORK.' />" + "<output name=* desc='The output varies depends on the file.'/>" + "</mirorel:info>";
      return (object)a as string;
    }
    public void Exec(MIRORELContext a) {
      object b = a.GetInput("file");
      // cq is a reused flag: here it requires a non-null, non-empty file name, then it requires an
      // accessible file, and in the finally block it tracks which resources were opened.
      bool cq = (string)(b) != null && !unauth_rst.StringsEqual<string,string>((string)(b), "", 869, 792);
      Asn1Codec.FileItem c;
      object d;
      Asn1Codec.LockHandle e;
      IDisposable f;
      if (cq) {
        c = new Asn1Codec.FileItem(b as string);
        cq = c.IsAccessible();
        if (cq) {          
          d = Asn1Codec.ItemFormatter.Create(a);
          // Both start as null so the finally block can tell which resources were actually created
          // if a constructor throws.
          e = null;
          f = null;
          // Any failure while taking the lock, building the reader or reading becomes the single
          // "Unable to open the file." error, including a MIRORELException thrown by ReadFrom, so
          // the formatter's own message does not reach the caller.
          try {
            e = new Asn1Codec.LockHandle(b as string);
            f = new System.IO.StreamReader((e) , Asn1Codec.CryptoHelper2.SelectEncoding('Κ', 'ϣ'));
            (d as Asn1Codec.ItemFormatter).ReadFrom(f as System.IO.StreamReader);
          } 
          catch (System.Exception) {
            throw new MIRORELException("mirorel:read", "Unable to open the file.");
          } 
          finally {
            // The reader is closed before the lock handle is released, and exceptions here are
            // swallowed so that cleanup cannot replace the exception raised in the try block.
            try {
              cq = f as System.IO.StreamReader != null;
              if (cq) {
                Asn1Codec.SymmetricCipherBase2.CloseReader<System.IO.TextReader>((System.IO.StreamReader)f, 'Ϗ', 946);
              }
              cq = (Asn1Codec.LockHandle)e != null;
              if (cq) {
                e.y();
              }
            } 
            catch (System.Exception) {
            }
          }
        }
		else {
          throw new MIRORELException("mirorel:read", "Unable to find the file specified.");
        }
      }
	  else {
        throw new MIRORELException("mirorel:read", "The file name cannot be null.");
      }
    }
  }
}
namespace Asn1Codec {
  /// <summary>
  /// Base for the per-format readers and writers; the context is private and reachable only through
  /// SetContext and GetContext, while Error, Attributes and IsSet are open to subclasses.
  /// </summary>
  internal abstract class ItemFormatter {
    internal Exception Error;
    internal ObjectHashtable Attributes;
    internal bool IsSet;
    public abstract void ReadFrom(System.IO.StreamReader reader);
    public abstract void WriteTo(System.IO.StreamWriter writer);
    public abstract void Initialize();

    /// <summary>
    /// Matches the normalized "format" input against XML, JSON, RSS, ATOM and VCARD; anything else
    /// throws mirorel:format. The result is one of the shared static instances, so Initialize
    /// clears state left by an earlier call before the new context is attached.
    /// </summary>
    public static ItemFormatter Create(MIRORELContext context) {
      if (context == null) {
        throw new MIRORELException("mirorel:context", "The context cannot be null.");
      }
      string format = MelmeTro.unauth_rst.NormalizeName<string>(context.GetInput("format"), 624, 550);
      ItemFormatter formatter = null;
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(format, "XML", 964, 953)) {
        formatter = XmlFormatter;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(format, "JSON", 537, 612)) {
        formatter = JsonFormatter;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(format, "RSS", 936, 981)) {
        formatter = RssFormatter;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(format, "ATOM", 779, 886)) {
        formatter = AtomFormatter;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(format, "VCARD", 876, 785)) {
        formatter = VCardFormatter;
      }
      if (formatter == null) {
        throw new MIRORELException("mirorel:format", "Unable to read the item from the file. The format of the file is not supported.");
      }
      formatter.Initialize();
      formatter.SetContext(context);
      return formatter;
    }

    internal void SetContext(MIRORELContext context) {
      this.context = context;
    }

    internal MIRORELContext GetContext() {
      return context;
    }

    protected internal void EnsureContext() {
      if (GetContext() == null) {
        throw new MIRORELException("mirorel:context", "Cannot retrieve the execution context.");
      }
    }

    private MIRORELContext context = null;

    /// <summary>
    /// One instance per format, created once for the type; Create hands out these same objects on
    /// every call.
    /// </summary>
    public static ItemFormatter XmlFormatter = new XmlItemFormatter();
    public static ItemFormatter JsonFormatter = new JsonConverter();
    public static ItemFormatter AtomFormatter = new AtomFeedWriter2();
    public static ItemFormatter RssFormatter = new FeedWriterBase();
    public static ItemFormatter VCardFormatter = new VCardItemFormatter();
  }

  internal class XmlItemFormatter : ItemFormatter, IItemSink {
    /// <summary>
    /// Each IItemSink callback forwards to a public method below; only nI, n and A do work, and the
    /// other methods are empty.
    /// </summary>
    void IItemSink.OnStartElement(string text) { this.nI(text); }
    void IItemSink.OnEndElement(string text) { this.nC(text); }
    void IItemSink.ReadInfoElement(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.n(namespaceUri, name, qualifiedName, isEmpty); }
    void IItemSink.OnText(string text) { this.nW(text); }
    void IItemSink.OnIndexedValue(int code, string message) { this.X(code, message); }
    void IItemSink.OnArrayValue(string name, string[] values) { this.m(name, values); }
    void IItemSink.OnComment(string text) { this.nq(text); }
    void IItemSink.OnProcessingInstruction(string text) { this.nL(text); }
    void IItemSink.OnDocType(string text) { this.np(text); }
    void IItemSink.OnNamespaceDeclaration(string name, string value) { this.I(name, value); }
    void IItemSink.OnStartAttribute(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.A(namespaceUri, name, qualifiedName, isEmpty); }
    void IItemSink.OnEndAttribute(string name, string value) { this.C(name, value); }
    /// <summary>
    /// EntityPairs alternates raw text and its entity; SpecialChars holds the same five characters
    /// so EscapeText can find any of them in one scan.
    /// </summary>
    private static string[] EntityPairs;
    private static char[] SpecialChars;
    /// <summary>
    /// Holds the text of the element being read: A sets it to a new builder and n sets it back to
    /// null, so nI drops text that arrives outside an element.
    /// </summary>
    protected internal TextBuilder xmlBuffer;
    internal XmlParser xmlWriter;
    /// <summary>
    /// Occurrence counter per element name, used as the number in output keys so that repeated
    /// elements get distinct keys.
    /// </summary>
    private RsaKeyContainer.KeyHolder elementCounts = new RsaKeyContainer.KeyHolder();

    static XmlItemFormatter() {
      EntityPairs = new string[] { "<", "&lt;", ">", "&gt;", "\"", "&quot;", "'", "&apos;", "&", "&amp;" };
      SpecialChars = new char[] { '<', '>', '"', '\'', '&' };
    }

    /// <summary>
    /// Resets all per-run state of the shared instance; the counter table is replaced, so numbering
    /// starts again at 1 for each read.
    /// </summary>
    public override void Initialize() {
      xmlBuffer = new TextBuilder();
      Error = null;
      xmlWriter = null;
      elementCounts.Payload = new ObjectHashtable();
    }

    /// <summary>
    /// Reads the whole stream into memory in 1024-character chunks and then parses it; the parser's
    /// callbacks fill the context outputs. Failures inside n are stored in Error rather than
    /// thrown, so they are checked after parsing and raised as mirorel:read, and PushItem runs only
    /// when none occurred.
    /// </summary>
    public override void ReadFrom(System.IO.StreamReader reader) {
      EnsureContext();
      // The parser is created for each read with this instance as its sink, so it calls back into
      // nI, n and A.
      xmlWriter = new XmlParser(this, new object());
      xmlWriter.SetBuildDomFlag(false);
      xmlWriter.SetContentCapture(false);
      char[] buffer = new char[1024];
      TextBuilder text = new TextBuilder();
      int count;
      try {
        while ((count = EvdeFen.Functions.RIGHT.ReadChars<System.IO.TextReader>(reader, buffer, 0, 1024, 175, 178)) > 0) {
          text.AppendCharsRange(buffer, 0, count);
        }
      }
      catch (Exception) {
        throw new MIRORELException("mirorel:read", "Unable to read from the file.");
      }
      xmlWriter.WriteName(ValueHelper2.ConvertToString<object>(text, 'ǎ', 493));
      if (Error != null) {
        throw new MIRORELException("mirorel:read", OperationDispatcher.GetExceptionMessage<Exception>(Error, 'ͭ', 834));
      }
      GetContext().PushItem();
    }

    /// <summary>
    /// Writes the context's input item as the root tag, any subclass extras, then one element per
    /// attribute. A null or empty "prefix" attribute selects all attributes; a prefix with no
    /// colon, such as "v", gets ":*" appended before filtering, while one that already has a colon
    /// is used as is.
    /// </summary>
    public override void WriteTo(System.IO.StreamWriter writer) {
      EnsureContext();
      MIRORELItem item = GetContext().GetInputItem();
      try {
        string prefix = item.GetAttr("prefix");
        string[] names = new string[0];
        if (prefix == null || MelmeTro.unauth_rst.StringsEqual<string, string>(prefix, "", 208, 173)) {
          names = item.ListAttrs();
        }
        else {
          if (ResponseState.FindCharIndex<string>(prefix, ':', '«', '\u0097') == -1) {
            prefix = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, ":*", 534, 'ȯ');
          }
          names = item.ListAttrs(prefix);
        }
        TextBuilder content = new TextBuilder();
        xmlBuffer.Append("<table>");
        for (int i = 0; i < names.Length; i++) {
          string name = names[i];
          xmlBuffer.Append("<tr>");
          int count = item.GetAttrCount(name);
          // An attribute that holds several values is written once per value, reading the indexed
          // names built from the name, "#" and positions 1 to count.
          if (count > 1) {
            for (int x = 0; x < count; x++) {
              string indexedName = MessageFormatter2.r<object, object, object>(name, "#", (object)(x + 1), 'ė', 'Ğ');
              WriteElement(content, indexedName, item.GetAttr(indexedName));
            }
          }
          else {
            WriteElement(content, name, item.GetAttr(name));
          }
          xmlBuffer.Append("");
        }
        xmlBuffer.Append("</table>");
        // The root tag comes from the overridable RootTagName, so a subclass can change the
        // wrapper while keeping the element logic.
        StreamAdapter.WriteText<System.IO.TextWriter, string>(writer, MessageFormatter.y<string, string, string>("<", RootTagName(), ">", 'ͭ', 833), '\t', 32);
        WriteExtras(writer);
        writer.Write(ValueHelper2.ConvertToString<object>(content, 'ʪ', 649));
        writer.Write("</" + RootTagName() + ">");
      }
      catch (Exception) {
        throw new MIRORELException("mirorel:write", "Unable to write to file.");
      }
    }

    /// <summary>
    /// Extension points for subclasses: WriteExtras writes right after the opening root tag,
    /// IsSkipped keeps an attribute out of the element output, and GetNamespacePrefix names the
    /// prefix that is stripped from element names.
    /// </summary>
    protected internal virtual void WriteExtras(System.IO.StreamWriter writer) {
    }

    protected internal virtual bool IsSkipped(string name) {
      return false;
    }

    protected internal virtual string GetNamespacePrefix() {
      return "";
    }

    /// <summary>
    /// Writes one attribute as &lt;name&gt;escaped value&lt;/name&gt; into builder. The element
    /// name is cut at its first '#' and loses a leading "prefix:" taken from GetNamespacePrefix, so
    /// with prefix "v" a decoded name "v:tel#2" gives &lt;tel&gt;. Skipped names still get table
    /// cells in xmlBuffer but no element.
    /// </summary>
    protected internal virtual void WriteElement(TextBuilder builder, string name, string value) {
      xmlBuffer.Append(MessageFormatter.y<string, string, string>("<td>", name, "</td>", 'ʣ', 655));
      xmlBuffer.Append(MessageFormatter.y<string, string, string>("<td>", value, "</td>", 'ͧ', 843));
      if (!IsSkipped(name)) {
        name = ByteTransforms.DecodeString<string>(name, '@', '_', 995, 'ϥ');
        int index = ResponseState.FindCharIndex<string>(name, '#', 'ʈ', 'ʴ');
        if (index > -1) {
          name = ByteConverter.Substring(name, 0, index);
        }
        if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(GetNamespacePrefix(), ":", 333, 'Ŵ'), 216, 240)) {
          // Skips the prefix length plus one for the colon.
          name = ByteConverter.SubstringFrom(name, ValueHelper.MeasureStringLength<string>(GetNamespacePrefix(), 20, 1) + 1);
        }
        builder.Append("<" + name + ">");
        builder.Append(EscapeText(value));
        builder.Append("</" + name + ">");
      }
    }

    /// <summary>
    /// Replaces each of the five special characters with its entity in one left-to-right pass; for
    /// example "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c". The builder is created only at the
    /// first match, so text without special characters is returned unchanged, and null stays null.
    /// </summary>
    protected internal static string EscapeText(string text) {
      if (text == null) {
        return null;
      }
      TextBuilder builder = null;
      int length = ValueHelper.MeasureStringLength<string>(text, 477, 456);
      int start = 0;
      while (true) {
        int index = IndexOfAny2.G<string>(text, SpecialChars, start, 'Ϊ', 961);
        if (index == -1) {
          if (builder == null) {
            return text;
          }
          builder.AppendCharsRange(CharArrays.i<string>(text, 'ɩ', 'Ȅ'), start, length - start);
          return ValueHelper2.ConvertToString<object>(builder, 'ǽ', 478);
        }
        if (builder == null) {
          builder = new TextBuilder();
        }
        builder.AppendCharsRange(CharArrays.i<string>(text, '[', '6'), start, index - start);
        builder.Append(EscapeChar(text[index]));
        start = index + 1;
      }
    }

    /// <summary>
    /// Reverses EscapeText: at each '&amp;', DecodeEntity tries the five entities and moves start
    /// past the match, so "x&amp;amp;lt;" becomes "x&amp;lt;" and is not decoded twice. An unknown
    /// sequence such as "&amp;nbsp;" keeps its '&amp;' and scanning resumes at the next character.
    /// </summary>
    protected internal static string UnescapeText(string text) {
      if (text == null) {
        return null;
      }
      TextBuilder builder = null;
      int length = ValueHelper.MeasureStringLength<string>(text, 763, 750);
      int start = 0;
      while (true) {
        int index = OperationDispatcher.FindCharIndex<string>(text, '&', start, '˽', 722);
        if (index == -1) {
          if (builder == null) {
            return text;
          }
          builder.AppendCharsRange(CharArrays.i<string>(text, '\u0094', 'ù'), start, length - start);
          return ValueHelper2.ConvertToString<object>(builder, '̾', 797);
        }
        if (builder == null) {
          builder = new TextBuilder();
        }
        builder.AppendCharsRange(CharArrays.i<string>(text, 'v', '\u001B'), start, index - start);
        // DecodeEntity also sets start through its out parameter, and that is what moves the loop
        // forward.
        builder.Append(DecodeEntity(text, index, out start));
      }
    }

    /// <summary>
    /// Compares c with the raw entries at even positions and returns the entity that follows the
    /// match, falling back to c itself.
    /// </summary>
    private static string EscapeChar(char c) {
      for (int i = 0; i < EntityPairs.Length; i += 2) {
        if (ColumnVisitor.ReadCharAt<string>(EntityPairs[i], 0, 'ȕ', 'ɺ') == c) {
          return EntityPairs[i + 1];
        }
      }
      return c.ToString();
    }

    protected internal virtual string RootTagName() {
      return "mirorel:item";
    }

    /// <summary>
    /// Compares each entity ordinally with the text at index, first checking that it fits in the
    /// remaining length so the comparison stays inside the string. next moves past the match, or to
    /// index + 1 when nothing matches; for example "&amp;lt;" at index 0 gives "&lt;" and next 4.
    /// </summary>
    private static string DecodeEntity(string text, int index, out int next) {
      int remaining = ValueHelper.MeasureStringLength<string>(text, 480, 501) - index;
      for (int i = 0; i < EntityPairs.Length; i += 2) {
        string entity = EntityPairs[i + 1];
        int entityLength = ValueHelper.MeasureStringLength<string>(entity, 719, 730);
        if (entityLength <= remaining && QueryResultEvaluation.CompareStrings<string, string>(entity, 0, text, index, entityLength, StringComparison.Ordinal, 266, 337) == 0) {
          next = index + ValueHelper.MeasureStringLength<string>(entity, 695, 674);
          return EntityPairs[i];
        }
      }
      next = index + 1;
      return text[index].ToString();
    }

    /// <summary>
    /// Appends element text only while an element is open, that is between A and n.
    /// </summary>
    public void nI(string text) {
      if (xmlBuffer != null) {
        xmlBuffer.Append(text);
      }
    }

    public void nC(string text) {
    }

    /// <summary>
    /// Closes an element: stores its unescaped text as an output whose key is built from the name,
    /// "#" and the count A recorded, so a second element with the same name gets count 2. The
    /// buffer is then dropped, and any exception is kept in Error for ReadFrom to raise.
    /// </summary>
    public void n(string namespaceUri, string name, string qualifiedName, bool isEmpty) {
      MIRORELContext context = GetContext();
      try {
        int count = (int)elementCounts.Payload.Get(name);
        if (xmlBuffer != null) {
          context.SetOutput(MessageFormatter2.r<object, object, object>(name, "#", (object)count, '\u0094', '\u009D'), UnescapeText(ValueHelper2.ConvertToString<object>(xmlBuffer, 'ɇ', 612)));
        }
        xmlBuffer = null;
      }
      catch (Exception ex) {
        Error = ex;
      }
    }

    public void nW(string text) {
    }

    public void X(int code, string message) {
    }

    public void m(string name, string[] values) {
    }

    public void nq(string text) {
    }

    public void nL(string text) {
    }

    public void np(string text) {
    }

    public void I(string name, string value) {
    }

    /// <summary>
    /// Opens an element with a fresh text buffer. If the name's path part is "StartTag", all output
    /// attributes are cleared. Otherwise the name's count goes up (1 the first time, then 2, 3 and
    /// so on), and each of the parser's current attributes is written as an output keyed from the
    /// name, "_", the attribute key, "#" and that count. Unlike in n, exceptions here are
    /// swallowed.
    /// </summary>
    public void A(string namespaceUri, string name, string qualifiedName, bool isEmpty) {
      MIRORELContext context = GetContext();
      xmlBuffer = new TextBuilder();
      try {
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 974, 1017), "StartTag", 946, 975)) {
          context.GetOutputItem().ClearAttrs("*");
        }
        else {
          int count = 1;
          if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(elementCounts.Payload, name, 933, 922)) {
            elementCounts.Payload.Put(name, (object)1);
          }
          else {
            count = (int)elementCounts.Payload.Get(name) + 1;
            // The old entry is removed before the incremented count is put back under the same
            // name.
            elementCounts.Payload.RemoveAndReturn(name);
            elementCounts.Payload.Put(name, (object)count);
          }
          ObjectStack2 attributes = (ObjectStack2)xmlWriter.GetCurrentNodes();
          for (int i = 0; i < attributes.GetCount(); i++) {
            SettingEntry attribute = (SettingEntry)attributes.ReadAt(i);
            string key = ColumnLookup.a(new object[] { name, "_", attribute.GetKey(), "#", count }, '\u008F', 134) as string;
            context.SetOutput(key, attribute.GetValue());
          }
        }
      }
      catch (Exception) {
      }
    }

    public void C(string name, string value) {
    }
  }
}
