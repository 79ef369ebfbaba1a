using System;
using System.Collections.Generic;
using System.Text;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Base of the script code generators: keeps the output text, the indentation and a counter of
    /// variable names per base name (0 gives the bare name, N the name followed by N, -1 all
    /// released).
    /// </summary>
    internal abstract partial class CodeBuilder
    {
        private const string IndentText = "  ";
        private const string ContextName = "ctx";
        protected internal StringBuilder output;
        private int indentLevel;
        private readonly Dictionary<string, int> variables = new Dictionary<string, int>();
        private MIRORELItem item;

        public abstract string GetLanguageName();

        public CodeBuilder()
        {
            this.output = new StringBuilder();
            this.indentLevel = 0;
            // The first "ctx" is declared at once so the context name is there before any push.
            this.DeclareVariable(ContextName);
        }

        public override string ToString()
        {
            return this.output.ToString();
        }

        public CodeBuilder Indent()
        {
            ++this.indentLevel;
            this.output.Append(IndentText);
            return this;
        }

        /// <summary>Lowers the level and takes back one trailing indent, so a closing token lines up.</summary>
        public CodeBuilder Outdent()
        {
            --this.indentLevel;
            if (this.indentLevel < 0)
            {
                this.indentLevel = 0;
            }
            if (this.output.Length >= IndentText.Length && this.output.ToString(this.output.Length - IndentText.Length, IndentText.Length) == IndentText)
            {
                this.output.Length -= IndentText.Length;
            }
            return this;
        }

        public CodeBuilder NewLine()
        {
            this.output.Append(Environment.NewLine);
            for (int index = this.indentLevel; index > 0; --index)
            {
                this.output.Append(IndentText);
            }
            return this;
        }

        public CodeBuilder EndStatement()
        {
            return this.Write(";").NewLine();
        }

        public CodeBuilder Write(string text)
        {
            if (text != null)
            {
                this.output.Append(text);
            }
            return this;
        }

        public CodeBuilder WriteComment(string text)
        {
            return this.WriteEscapedString(text, "//", "//", "");
        }

        public CodeBuilder WriteFormat(string format, params string[] args)
        {
            this.output.Append(string.Format(format, args));
            return this;
        }

        /// <summary>Each newline inside the text closes the literal and goes on on the next line with `+ "`.</summary>
        public CodeBuilder WriteStringLiteral(string text)
        {
            return this.WriteEscapedString(text, "\"", "  + \"", "\"");
        }

        public CodeBuilder Backspace(int count)
        {
            this.output.Length -= count;
            return this;
        }

        /// <summary>The current name for the base name; throws when it was never declared or is released.</summary>
        public string GetVariable(string name)
        {
            int index;
            if (string.IsNullOrEmpty(name) || !this.variables.TryGetValue(name, out index) || index < 0)
            {
                throw new MIRORELException("mirorel:compile", "Cannot find variable named: " + name + ".");
            }
            return index > 0 ? name + index : name;
        }

        /// <summary>A fresh name: after two calls with "x" the names are "x" and then "x1".</summary>
        public string DeclareVariable(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new MIRORELException("mirorel:compile", "The basename should not be empty.");
            }
            int index;
            if (!this.variables.TryGetValue(name, out index))
            {
                index = -1;
            }
            this.variables[name] = index + 1;
            return this.GetVariable(name);
        }

        /// <summary>Returns the current name and steps back to the previous one.</summary>
        public string ReleaseVariable(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new MIRORELException("mirorel:compile", "The basename should not be empty.");
            }
            string current = this.GetVariable(name);
            this.variables[name] = this.variables[name] - 1;
            return current;
        }

        public string DeclareContextVariable()
        {
            return this.DeclareVariable(ContextName);
        }

        public string GetContextVariable()
        {
            return this.GetVariable(ContextName);
        }

        public string ReleaseContextVariable()
        {
            return this.ReleaseVariable(ContextName);
        }

        public CodeBuilder WriteContextVariable()
        {
            return this.Write(this.GetContextVariable());
        }

        public void SetItem(MIRORELItem value)
        {
            this.item = value;
        }

        /// <summary>True only when the item's attribute starts with "true"; a missing attribute gives the default.</summary>
        public bool GetBoolAttribute(string name, bool defaultValue)
        {
            return this.item != null && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(this.item.GetAttr(name))
                ? this.item.GetAttr(name).StartsWith("true", StringComparison.Ordinal)
                : defaultValue;
        }

        public string GetStringAttribute(string name, string defaultValue)
        {
            return this.item != null && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(this.item.GetAttr(name))
                ? this.item.GetAttr(name)
                : defaultValue;
        }

        /// <summary>A null text is written as a bare null instead of a quoted literal.</summary>
        protected internal CodeBuilder WriteEscapedString(string text, string open, string continuation, string close)
        {
            if (text == null)
            {
                return this.Write("null");
            }
            this.output.Append(open);
            foreach (char ch in text)
            {
                switch (ch)
                {
                    case '\b': this.output.Append("\\b"); break;
                    case '\t': this.output.Append("\\t"); break;
                    case '\n':
                        this.output.Append("\\n").Append(close);
                        this.NewLine();
                        this.output.Append(continuation);
                        break;
                    case '\f': this.output.Append("\\f"); break;
                    case '\r': this.output.Append("\\r"); break;
                    case '"':
                    case '\\':
                        this.output.Append('\\').Append(ch);
                        break;
                    default: this.output.Append(ch); break;
                }
            }
            this.output.Append(close);
            return this;
        }

        /// <summary>For example, "my-page.mirorel" becomes "my_page_mirorel".</summary>
        protected internal static string ToIdentifier(string text)
        {
            return text.Replace(".", "_").Replace(":", "_").Replace("-", "_");
        }

        public void ThrowUnsupported(string feature)
        {
            throw new MIRORELException("mirorel:compile", "The " + feature + " is not support in " + this.GetLanguageName() + ".");
        }

        /// <summary>An empty language selects the default builder, "aspx" and "asp.net" ASPX, "jsp" JSP; any other name throws.</summary>
        public static CodeBuilder CreateBuilder(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return new DefaultCodeBuilder();
            }
            if (ByteConverter.EqualsOrdinalIgnoreCase(language, "aspx") || ByteConverter.EqualsOrdinalIgnoreCase(language, "asp.net"))
            {
                return new AspxCodeBuilder();
            }
            if (ByteConverter.EqualsOrdinalIgnoreCase(language, "jsp"))
            {
                return new JspCodeBuilder();
            }
            throw new MIRORELException("mirorel:compile", "Unsupported compile language: " + language + ".");
        }

        public static string GetPackageName(string path)
        {
            return BuildPackageName(path, false);
        }

        /// <summary>
        /// The path without its file name, as a namespace under MelmeTro; ".." removes one earlier
        /// part. For example, "a/../b/c.mirorel" becomes "MelmeTro.b".
        /// </summary>
        public static string BuildPackageName(string path, bool lowerCase)
        {
            string[] parts = path.Replace("/", "\\").Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> names = new List<string>();
            names.Add(lowerCase ? "melmetro" : "MelmeTro");
            for (int index = 0; index < parts.Length - 1; ++index)
            {
                if (parts[index].Trim() == "..")
                {
                    if (names.Count > 0)
                    {
                        names.RemoveAt(names.Count - 1);
                    }
                }
                else
                {
                    names.Add(ToIdentifier(parts[index].Trim()));
                }
            }
            return string.Join(".", names.ToArray());
        }

        public static string GetClassName(string path)
        {
            string[] parts = path.Replace("/", "\\").Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length <= 0)
            {
                throw new MIRORELException("", "Cannot get class name from filename: " + path);
            }
            return ToIdentifier(parts[parts.Length - 1].Trim());
        }
    }
}
