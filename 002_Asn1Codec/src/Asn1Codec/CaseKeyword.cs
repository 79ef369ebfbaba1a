#region

using System;
using System.Text.RegularExpressions;
using MelmeTro;

#endregion

namespace Asn1Codec
{
    internal sealed class CaseKeyword : ElementBase
    {
        /// <summary>
        ///     The value against which to match the actual value.
        /// </summary>
        private FormatParser valuePattern;

        /// <summary>
        ///     Script node corresponding to this keyword.
        /// </summary>
        private PathNode2 element;

        /// <summary>
        ///     A Regex object used for regex pattern matching. Created only when necessary.
        /// </summary>
        private Regex regex;

        /// <summary>
        ///     The matching mode: 0 for exact, 1 for glob, 2 for regex.
        /// </summary>
        private ProviderLimits.ValueHolder matchMode = new ProviderLimits.ValueHolder();

        /// <summary>
        ///     Creates a new instance of MIRORELCaseKeyWord
        /// </summary>
        /// <param name="node">MIRORELScriptNode corresponding to the this keyword.</param>
        /// <exception cref="MIRORELException">
        ///     Some of the attributes are invalid or missing, or one or more parent keywords are
        ///     incorrect.
        /// </exception>
        public CaseKeyword(PathNode2 node)
        {
            element = node;
            matchMode.Value = 0;
            SessionHelper.CreateKeyword(element.GetParent());
            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(element.GetParent().GetDotNetVersionLabel(), "mirorel:select", 853, 808))
            {
                throw new SourceSyntaxException("mirorel:case", MessageFormatter.Concat<string, string, string>("mirorel:case cannot be within ", element.GetParent().GetDotNetVersionLabel(), ".", 'ͱ', 861), element);
            }

            ArrayListEnumerator attributes = element.conditions.CreateCursor();
            while (attributes.HasNext())
            {
                SettingEntry attribute = (SettingEntry)attributes.Next();
                string name = attribute.GetKey();
                string text = attribute.GetValue();

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "value", 434, 463))
                {
                    valuePattern = new FormatParser(text, element);
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "match", 346, 295))
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(text, "exact", 282, 359))
                    {
                        matchMode.Value = 0;
                    }
                    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(text, "glob", 228, 153))
                    {
                        matchMode.Value = 1;
                    }
                    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(text, "regex", 726, 683))
                    {
                        matchMode.Value = 2;
                    }
                    else
                    {
                        throw new SourceSyntaxException("mirorel:case", "The attribute match can only take the values exact, glob and regex.", element);
                    }
                }
                else
                {
                    throw new SourceSyntaxException("mirorel:case", MessageFormatter.Concat<string, string, string>("Unknown attribute ", name, ".", 'Ğ', 306), element);
                }
            }

            if (valuePattern == null)
            {
                throw new SourceSyntaxException("mirorel:case", "Attribute value must be specified.", element);
            }

            PrepareRegex();
        }

        /// <summary>
        ///     Builds the regular expression up front when the pattern is fixed.
        /// </summary>
        private void PrepareRegex()
        {
            if (matchMode.Value == 2 && !valuePattern.IsRuntime())
            {
                try
                {
                    regex = new Regex(valuePattern.Render(null));
                }
                catch (MIRORELException ex)
                {
                    throw new SourceSyntaxException("mirorel:case", IdentifierFormatter.GetExceptionMessage<MIRORELException>(ex, 'ĩ', 303), element);
                }
            }
        }

        /// <summary>
        ///     Runs the child keywords of this case.
        /// </summary>
        /// <param name="context">page context provided to the script engine.</param>
        public void Execute(RequestContext context)
        {
            context.NotifyExecutor();
            context.SetDepth(element.flags);
            ObjectStack2 children = element.GetDescendants();
            ArrayListEnumerator cursor = children.CreateCursor();
            while (cursor.HasNext())
            {
                PathNode2 child = (PathNode2)cursor.Next();
                ElementBase keyword = (ElementBase)child.tag;
                if (keyword != null)
                {
                    keyword.Execute(context);
                }
            }
        }

        /// <summary>
        ///     Checks whether the actual value matches this case.
        /// </summary>
        /// <param name="actual">Value to match.</param>
        /// <param name="context">page context provided to the script engine.</param>
        /// <returns><c>true</c> if the value matches; otherwise, <c>false</c>.</returns>
        public bool Matches(string actual, RequestContext context)
        {
            bool result;
            switch (matchMode.Value)
            {
                case 0:
                    result = MelmeTro.unauth_rst.StringsEqual<string, string>(actual, valuePattern.Render(context), 144, 237);
                    break;
                case 1:
                    result = WildcardMatcher.MatchPattern(actual, valuePattern.Render(context));
                    break;
                case 2:
                    if (valuePattern.IsRuntime() || regex == null)
                    {
                        regex = new Regex(valuePattern.Render(context));
                    }

                    Match match = ByteStream2.MatchPattern<Regex, string>(regex, actual, 185, 217);
                    result = RdnSequenceElement.IsSuccess<Group>(match, 186, 'ó');
                    break;
                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        ///     Creates a new instance of MIRORELCaseKeyWord
        /// </summary>
        /// <param name="match">
        ///     Matching mode: 0 for exact matching, 1 for glob pattern matching, or 2 for full regular
        ///     expression.
        /// </param>
        /// <param name="value">Value against which to match the actual value.</param>
        public CaseKeyword(int match, string value)
        {
            matchMode.Value = match;
            if (value != null)
            {
                valuePattern = new FormatParser(value, (PathNode2)null);
            }

            PrepareRegex();
        }

        /// <summary>
        ///     Generate the code that needs to be provided outside of the <c>execute()</c> function,
        ///     such as member variable and method definitions.
        /// </summary>
        public void Compile(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                CompileDirect((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowUnsupported("mirorel:case");
            }
        }

        /// <summary>
        ///     A case is only compiled through its enclosing select.
        /// </summary>
        private void CompileDirect(DefaultCodeBuilder builder)
        {
            throw new MIRORELException("mirorel:compile", "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
        }

        /// <summary>
        ///     Generate the code corresponding to the XML within the current script's tag.
        /// </summary>
        /// <param name="builder">generator for generating code.</param>
        /// <param name="valueVariable">temporary variable holding the evaluation of the expression.</param>
        /// <param name="matchedVariable">variable in generated code that indicates whether code has been matched</param>
        public void CompileCase(CodeBuilder builder, string valueVariable, string matchedVariable)
        {
            if (builder is DefaultCodeBuilder)
            {
                WriteCase((DefaultCodeBuilder)builder, valueVariable, matchedVariable);
            }
            else
            {
                builder.ThrowUnsupported("mirorel:case");
            }
        }

        /// <summary>
        ///     Generate the code corresponding to the XML within the current script's tag.
        /// </summary>
        /// <param name="builder">generator for generating code.</param>
        /// <param name="valueVariable">temporary variable holding the evaluation of the expression.</param>
        /// <param name="matchedVariable">variable in generated code that indicates whether code has been matched</param>
        private void WriteCase(DefaultCodeBuilder builder, string valueVariable, string matchedVariable)
        {
            builder.WriteComment("mirorel:case").NewLine();
            builder.Write("if (");
            builder.WriteConstructorCall("MIRORELCaseKeyWord", new object[] { matchMode.Value, valuePattern })
                .WriteFormat(".matches({0}, {1})) ", new string[] { valueVariable, builder.GetContextVariable() })
                .Write("{").NewLine().Indent();

            ObjectStack2 children = element.GetDescendants();
            ArrayListEnumerator cursor = children.CreateCursor();
            while (cursor.HasNext())
            {
                PathNode2 child = (PathNode2)cursor.Next();
                ElementBase keyword = (ElementBase)child.tag;
                if (keyword != null)
                {
                    keyword.Compile(builder);
                }
            }

            if (matchedVariable != null)
            {
                builder.WriteFormat("{0} = true", new string[] { matchedVariable }).EndStatement();
            }

            builder.Outdent().Write("}").NewLine();
        }
    }
}
