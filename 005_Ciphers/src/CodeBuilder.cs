/*
 * Builds generated source text into a TextBuilder, tracking the indentation and a numbered name
 * counter for each variable base name. The write methods append to output and return the builder,
 * so calls chain, for example Write("x").EndStatement(). Variable names come from a counter per
 * base name: NextVariableIndex raises it, GetVariable reads it, and PopVariable reads it and then
 * lowers it, so a nested scope's name is released in reverse order. The constructor registers
 * "ctx", so the outermost context name is plain "ctx". CreateBuilder picks the subclass for a
 * language name, and static helpers turn file paths into namespace and class identifiers.
 */
using MelmeTro;
using MelmeTro.FeedOps;
using System;
using System.Collections;

namespace Ciphers
{
  internal abstract class CodeBuilder
  {
    private const string IndentText = "  ";
    private const string ContextName = "ctx";
    protected internal TextBuilder output;
    private int indentLevel;
    /// <summary>
    /// scope.Index maps each base name to its current counter, and scope.Item is the element whose
    /// attributes GetBoolAttribute and GetAttributeOrDefault read.
    /// </summary>
    private EnvelopedDataBody.ContextMap scope;

    public abstract string GetLanguageName();

    public CodeBuilder()
    {
      this.scope = new EnvelopedDataBody.ContextMap();
      this.output = new TextBuilder();
      this.indentLevel = 0;
      this.scope.Index = new KeyValueMap<string, int>();
      this.scope.Item = (MIRORELItem) null;
      try
      {
        // Sets the "ctx" counter from absent to 0, so GetContextName works before any
        // NextContextName call.
        this.NextVariableIndex("ctx");
      }
      catch (MIRORELException)
      {
      }
    }

    public override string ToString() => MIRORELItemSorter.ConvertToString<object>(this.output, 793, 774);

    /// <summary>
    /// The indent is written into output at once, not only after the next NewLine, so it also
    /// applies to the current line.
    /// </summary>
    public CodeBuilder Indent()
    {
      ++this.indentLevel;
      this.output.AppendString("  ");
      return this;
    }

    /// <summary>
    /// The level never goes below 0. If output ends with one indent unit, that unit is cut off,
    /// which undoes the indent NewLine just wrote for the line being closed.
    /// </summary>
    public CodeBuilder Outdent()
    {
      --this.indentLevel;
      if (this.indentLevel < 0)
        this.indentLevel = 0;
      if (this.output.Length >= "  ".Length && ObjectStack.AreStringsEqual<string, string>("  ", ByteConverter.SubstringFrom(this.output, this.output.Length - "  ".Length), 713, 695))
        this.output.SetLength(this.output.Length - "  ".Length);
      return this;
    }

    /// <summary>
    /// Writes a line break followed by one two-space unit per indent level; at level 2 the new line
    /// starts with four spaces.
    /// </summary>
    public CodeBuilder NewLine()
    {
      this.output.AppendString(ExpressionEvaluator.NewLine);
      for (int index = this.indentLevel; index > 0; --index)
        this.output.AppendString("  ");
      return this;
    }

    public CodeBuilder EndStatement() => this.Write(";").NewLine();

    public CodeBuilder Write(string text)
    {
      if (text != null)
        this.output.AppendString(text);
      return this;
    }

    public CodeBuilder WriteComment(string text)
    {
      // Every line of the text gets a "//" prefix. Quotes, backslashes and control characters are
      // escaped here just as they are in string literals.
      this.WriteEscapedString(text, "//", "//", "");
      return this;
    }

    public CodeBuilder WriteExpression(FeedNode node)
    {
      return this.WriteComment(node.context.GetSourceText(node.ordinal, node.depth));
    }

    public CodeBuilder WriteFormat(string format, params string[] args)
    {
      this.output.AppendString(ExpressionEvaluator.Format(format, args));
      return this;
    }

    /// <summary>
    /// A multi-line text is written as a chain of literals. For "a\nb" the output is "a\n" on one
    /// line, then, on the next indented line, + "b".
    /// </summary>
    public CodeBuilder WriteStringLiteral(string text) => this.WriteEscapedString(text, "\"", "  + \"", "\"");

    /// <summary>
    /// Shortens output by count characters; count must not exceed the current length.
    /// </summary>
    public CodeBuilder Backtrack(int count)
    {
      this.output.SetLength(this.output.Length - count);
      return this;
    }

    /// <summary>
    /// Throws if the name is empty, was never registered, or its counter has dropped below 0. At
    /// counter 0 it returns the bare name; above 0, the name is combined with the number.
    /// </summary>
    public string GetVariable(string name)
    {
      if (ExpressionEvaluator.IsNullOrEmpty(name) || !RequestSettings.ContainsKeyOf<object, Hashtable>(this.scope.Index, name, 722, 'ʪ') || this.scope.Index.Get(name) < 0)
        throw new MIRORELException("mirorel:compile", $"Cannot find variable named: {name}.");
      int num = this.scope.Index.Get(name);
      if (num > 0)
        name = Sha256Hash.ConcatPair<object, object>(name, (object) num, '˝', 'ʪ');
      return name;
    }

    /// <summary>
    /// Example: the first call for "ctx" finds no entry, so it uses -1 and stores 0, giving "ctx".
    /// The next call stores 1 and gives "ctx" combined with 1.
    /// </summary>
    public string NextVariableIndex(string name)
    {
      if (ExpressionEvaluator.IsNullOrEmpty(name))
        throw new MIRORELException("mirorel:compile", "The basename should not be empty.");
      int index = -1;
      if (RequestSettings.ContainsKeyOf<object, Hashtable>(this.scope.Index, name, 812, '͔'))
        index = this.scope.Index.Get(name);
      this.scope.Index.Set(name, index + 1);
      return this.GetVariable(name);
    }

    /// <summary>
    /// Returns the current name before lowering the counter. Calling it more times than
    /// NextVariableIndex leaves a negative counter, and the next GetVariable on that name then
    /// throws.
    /// </summary>
    public string PopVariable(string name)
    {
      if (ExpressionEvaluator.IsNullOrEmpty(name))
        throw new MIRORELException("mirorel:compile", "The basename should not be empty.");
      string str = this.GetVariable(name);
      this.scope.Index.Set(name, this.scope.Index.Get(name) - 1);
      return str;
    }

    /// <summary>
    /// These context helpers apply the counter rules above to the fixed base name "ctx".
    /// </summary>
    public string NextContextName() => this.NextVariableIndex("ctx");

    public string GetContextName() => this.GetVariable("ctx");

    public string GetContextVariable() => this.PopVariable("ctx");

    public CodeBuilder WriteContext() => this.Write(this.GetContextName());

    public MIRORELItem GetItem() => this.scope.Item;

    public void SetItem(MIRORELItem item) => this.scope.Item = item;

    /// <summary>
    /// Returns defaultValue when no item is set, the name is empty, or the attribute is empty.
    /// Otherwise the result is whether the attribute text begins with "true".
    /// </summary>
    public bool GetBoolAttribute(string name, bool defaultValue)
    {
      return this.scope.Item != null && !StringUtil.IsNullOrEmpty(name) && !StringUtil.IsNullOrEmpty(this.scope.Item.GetAttr(name)) ? StringUtil.HasPrefix(this.scope.Item.GetAttr(name), "true") : defaultValue;
    }

    public string GetAttributeOrDefault(string name, string defaultValue)
    {
      return this.scope.Item != null && !StringUtil.IsNullOrEmpty(name) && !StringUtil.IsNullOrEmpty(this.scope.Item.GetAttr(name)) ? this.scope.Item.GetAttr(name) : defaultValue;
    }

    /// <summary>
    /// A null text writes the word null with no open or close marks. Each '\n' ends the current
    /// piece with close, starts a new indented line and continues with continuation, so
    /// open/continuation/close decide whether the result is a chained literal or a comment block.
    /// </summary>
    protected internal CodeBuilder WriteEscapedString(string text, string open, string continuation, string close)
    {
      if (text == null)
        return this.Write("null");
      this.output.AppendString(open);
      for (int index = 0; index < text.Length; ++index)
      {
        char ch = text[index];
        switch (ch)
        {
          case '\b':
            this.output.AppendString("\\b");
            continue;
          case '\t':
            this.output.AppendString("\\t");
            continue;
          case '\n':
            this.output.AppendString("\\n").AppendString(close);
            this.NewLine();
            this.output.AppendString(continuation);
            continue;
          case '\f':
            this.output.AppendString("\\f");
            continue;
          case '\r':
            this.output.AppendString("\\r");
            continue;
          // Quotes and backslashes get a leading backslash so they stay inside the generated
          // literal.
          case '"':
          case '\\':
            this.output.AppendChar('\\').AppendChar(ch);
            continue;
          default:
            this.output.AppendChar(ch);
            continue;
        }
      }
      this.output.AppendString(close);
      return this;
    }

    /// <summary>
    /// For example, "my-page.mirorel" becomes "my_page_mirorel".
    /// </summary>
    protected internal static string ToIdentifier(string text)
    {
      return ExpressionEvaluator.Replace(ExpressionEvaluator.Replace(ExpressionEvaluator.Replace(text, ".", "_"), ":", "_"), "-", "_");
    }

    /// <summary>
    /// Always throws a compile MIRORELException; the message names the feature and this builder's
    /// GetLanguageName.
    /// </summary>
    public void ThrowUnsupported(string feature)
    {
      string[] strArray = new string[5]
      {
        "The ",
        feature,
        " is not support in ",
        this.GetLanguageName(),
        "."
      };
      throw new MIRORELException("mirorel:compile", CommandBase.JoinParts(strArray, 1020, 'ύ'));
    }

    /// <summary>
    /// An empty or null language gives DefaultCodeBuilder. Matching ignores case, so "ASP.NET"
    /// gives AspxCodeBuilder. Any name other than those listed throws.
    /// </summary>
    public static CodeBuilder CreateBuilder(string language)
    {
      if (ExpressionEvaluator.IsNullOrEmpty(language))
        return new DefaultCodeBuilder();
      if (ExpressionEvaluator.EqualsIgnoreCase(language, "aspx") || ExpressionEvaluator.EqualsIgnoreCase(language, "asp.net"))
        return new AspxCodeBuilder();
      return ExpressionEvaluator.EqualsIgnoreCase(language, "jsp") ? (CodeBuilder) new JspCodeBuilder() : throw new MIRORELException("mirorel:compile", $"Unsupported compile language: {language}.");
    }

    /// <summary>
    /// Returns the mixed-case namespace for the path, not its last segment.
    /// </summary>
    public static string GetFileName(string path) => CodeBuilder.BuildNamespace(path, false);

    /// <summary>
    /// The last path segment, the file name, is left out. ".." removes one earlier part and can
    /// even remove the root "melmetro" part. For example, "a/../b/c.mirorel" becomes "MelmeTro.b".
    /// </summary>
    public static string BuildNamespace(string path, bool lowerCase)
    {
      // Both slash kinds are treated as separators. lowerCase affects only the root part, so
      // "x/y-z/p.mirorel" with lowerCase true gives "melmetro.x.y_z".
      string normalized = ExpressionEvaluator.Replace(path, "/", "\\");
      string[] parts = (string[]) ExpressionEvaluator.Split(normalized, true, "\\");
      ArrayList arrayList = new ObjectList();
      if (lowerCase)
        FinallyElement.AppendItem<object, ArrayList>(arrayList, "melmetro", 231, '¢');
      else
        FinallyElement.AppendItem<object, ArrayList>(arrayList, "MelmeTro", 356, 'ġ');
      // The loop stops before the last part so the file name is left out; GetClassName uses that
      // part instead.
      for (int index = 0; index < parts.Length - 1; ++index)
      {
        if (ObjectStack.AreStringsEqual<string, string>(parts[index], "..", 815, 849))
        {
          if (((ObjectList) arrayList).GetCount() > 0)
            ((ObjectList) arrayList).RemoveRange(((ObjectList) arrayList).GetCount() - 1);
        }
        else
          FinallyElement.AppendItem<object, ArrayList>(arrayList, CodeBuilder.ToIdentifier(parts[index]), 173, 'è');
      }
      return ExpressionEvaluator.Join(".", (string[]) arrayList.ToArray(typeof (string)));
    }

    /// <summary>
    /// Example: "dir/my-page.mirorel" gives "my_page_mirorel". Throws if the split yields no parts.
    /// </summary>
    public static string GetClassName(string path)
    {
      string[] strArray = (string[]) ExpressionEvaluator.Split(ExpressionEvaluator.Replace(path, "/", "\\"), true, "\\");
      if (strArray.Length <= 0)
        throw new MIRORELException("", $"Cannot get class name from filename: {path}");
      return CodeBuilder.ToIdentifier(strArray[strArray.Length - 1]);
    }
  }
}
