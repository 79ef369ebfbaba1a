/*
 * Default code builder, used when CreateBuilder gets no language name. It writes variable
 * declarations and constructor calls into the shared output. Each argument is formatted by its
 * runtime type. The caller ends the statement with EndStatement.
 */
using MelmeTro.FeedOps;
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Ciphers
{
  internal sealed partial class DefaultCodeBuilder : CodeBuilder
  {
    public override string GetLanguageName() => "Default Code Builder";

    /// <summary>
    /// The variable name comes from the shared counter, so declaring the same type twice gives the
    /// bare base name and then a numbered one. Writes "Type name = " followed by the constructor
    /// call, with no semicolon, and returns the name.
    /// </summary>
    public string DeclareVariable(string typeName, params object[] args)
    {
      string baseName = ExpressionEvaluator.ToVariableName(typeName);
      string variable = this.NextVariableIndex(baseName);
      this.output.AppendString(typeName).AppendString(" ").AppendString(variable).AppendString(" = ");
      this.WriteConstructorCall(typeName, args);
      return variable;
    }

    public CodeBuilder WriteConstructorCall(string typeName, params object[] args)
    {
      // "this" and "super" are written as constructor chaining calls, without "new".
      if (!ObjectStack.AreStringsEqual<string, string>(typeName, "this", 122, 4) && !ObjectStack.AreStringsEqual<string, string>(typeName, "super", 484, 410))
        this.output.AppendString("new ");
      this.output.AppendString(typeName).AppendString("(");
      if (args != null && args.Length != 0)
      {
        for (int index = 0; index < args.Length; ++index)
        {
          if (index > 0)
            this.output.AppendString(", ");
          object obj = args[index];
          if (obj == null)
            this.output.AppendString("null");
          else if (obj is string || obj is FormatTemplate)
          {
            string text = MIRORELItemSorter.ConvertToString<object>(obj, 778, 789);
            // These two call texts are written as code so they run in the generated source. Any
            // other string becomes a quoted literal, so ("x", null, "getWorkingDirectory()") is
            // written as ("x", null, getWorkingDirectory()).
            if (ObjectStack.AreStringsEqual<string, string>(text, "getFileBeingParsed()", 597, 555) || ObjectStack.AreStringsEqual<string, string>(text, "getWorkingDirectory()", 997, 923))
              this.Write(MIRORELItemSorter.ConvertToString<object>(obj, 913, 910));
            else
              this.WriteStringLiteral(MIRORELItemSorter.ConvertToString<object>(obj, 244, 235));
          }
          else if (obj is bool)
            this.Write(CsvWriter.TransformValue<string>(MIRORELItemSorter.ConvertToString<object>(obj, 727, 712), 255, 229));
          else if (obj is CipherInitializer)
            this.Write(((CipherInitializer) obj).Suffix);
          else
            this.output.AppendObject(obj);
        }
      }
      this.output.AppendString(")");
      return this;
    }


    internal static TextWriter GetConsoleWriter(short tag, char mask) => Console.Out;

    internal sealed class ScopeState
    {
      internal JsonWriter Writer;
    }

    [StructLayout(LayoutKind.Auto)]
    internal struct ListPair
    {
      internal ArrayList First;
      internal ArrayList Second;
    }
  }
}
