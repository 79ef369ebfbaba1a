namespace Asn1Codec
{
    /// <summary>The code generator of the default script language.</summary>
    internal sealed partial class DefaultCodeBuilder : CodeBuilder
    {
        public override string GetLanguageName()
        {
            return "Default Code Builder";
        }

        /// <summary>
        /// Writes `Type var = new Type(args)` with no semicolon and returns the variable name,
        /// numbered by the same counter as the others.
        /// </summary>
        public string NewVariableDeclaration(string typeName, params object[] args)
        {
            string baseName = char.ToLowerInvariant(typeName[0]) + typeName.Substring(1);
            string variable = this.DeclareVariable(baseName);
            this.output.Append(typeName).Append(" ").Append(variable).Append(" = ");
            this.WriteConstructorCall(typeName, args);
            return variable;
        }

        public CodeBuilder WriteConstructorCall(string typeName, params object[] args)
        {
            // "this" and "super" are written without "new", as a constructor chain call.
            if (typeName != "this" && typeName != "super")
            {
                this.output.Append("new ");
            }
            this.output.Append(typeName).Append("(");
            if (args != null)
            {
                for (int index = 0; index < args.Length; ++index)
                {
                    if (index > 0)
                    {
                        this.output.Append(", ");
                    }
                    object arg = args[index];
                    if (arg == null)
                    {
                        this.output.Append("null");
                    }
                    else if (arg is string || arg is FormatParser)
                    {
                        string text = arg.ToString();
                        // These two texts are written as calls, so the generated code evaluates them.
                        if (text == "getFileBeingParsed()" || text == "getWorkingDirectory()")
                        {
                            this.Write(text);
                        }
                        else
                        {
                            this.WriteStringLiteral(text);
                        }
                    }
                    else if (arg is bool)
                    {
                        this.Write(((bool)arg) ? "true" : "false");
                    }
                    else
                    {
                        this.output.Append(arg);
                    }
                }
            }
            this.output.Append(")");
            return this;
        }
    }
}
