#region

using System;
using MelmeTro;

#endregion

namespace Asn1Codec
{
    internal sealed class CatchStatement : ElementBase
    {
        /// <summary>
        ///     Pattern to match exception code.
        /// </summary>
        private FormatParser codePattern;

        /// <summary>
        ///     Item holding the information of the caught exception.
        /// </summary>
        private FeedElement errorItem;

        /// <summary>
        ///     Name of the variable within which the exception message is stored.
        /// </summary>
        private const string ErrorVariable = "_error";

        /// <summary>
        ///     Cached name to the exception variable.
        /// </summary>
        private string errorVariableName;

        /// <summary>
        ///     Exception code that was thrown.
        /// </summary>
        private MIRORELException pendingException;

        internal sealed class ServerSettings
        {
        	internal bool Enabled = false;

        	internal string Name;

        	internal PathNode2 Handler;

        	internal ServerSettings() { }
        }

        private ServerSettings state;

        /// <summary>
        ///     Creates a new instance of MIRORELCatchKeyWord
        /// </summary>
        /// <param name="node">MIRORELScriptNode corresponding to the this keyword.</param>
        /// <exception cref="MIRORELException">
        ///     Some of the attributes are invalid or missing, or one or more parent keywords are
        ///     incorrect.
        /// </exception>
        public CatchStatement(PathNode2 node)
        {
            state = new ServerSettings();
            state.Enabled = false;
            errorVariableName = null;
            state.Handler = node;
            state.Enabled = false;
            SessionHelper.CreateKeyword(state.Handler.GetParent());

            bool allowed = MelmeTro.unauth_rst.StringsEqual<string, string>(state.Handler.GetParent().GetNamespaceValue(), "call", 117, 8)
                || MelmeTro.unauth_rst.StringsEqual<string, string>(state.Handler.GetParent().GetNamespaceValue(), "try", 539, 614)
                || MelmeTro.unauth_rst.StringsEqual<string, string>(state.Handler.GetParent().GetNamespaceValue(), "render", 479, 418)
                || MelmeTro.unauth_rst.StringsEqual<string, string>(state.Handler.GetParent().GetNamespaceValue(), "script", 464, 429);
            if (!allowed)
            {
                throw new SourceSyntaxException("mirorel:catch", MessageFormatter.Concat<string, string, string>("mirorel:catch is not allowed as a child of ", state.Handler.GetParent().GetDotNetVersionLabel(), ".", '\u0095', 185), state.Handler);
            }

            codePattern = new FormatParser("*", state.Handler);
            ArrayListEnumerator attributes = state.Handler.conditions.CreateCursor();
            while (attributes.HasNext())
            {
                SettingEntry attribute = (SettingEntry)attributes.Next();
                string name = attribute.GetKey();
                string text = attribute.GetValue();

                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "code", 77, 48))
                {
                    codePattern = new FormatParser(text, state.Handler);
                }
                else
                {
                    throw new SourceSyntaxException("mirorel:catch", MessageFormatter.Concat<string, string, string>("Unknown attribute ", name, ".", '[', 119), state.Handler);
                }
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the exception was thrown and was caught.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the exception has been caught; otherwise, <c>false</c>.
        /// </value>
        public bool IsCaught()
        {
            return state.Enabled;
        }

        /// <summary>
        ///     Runs the child keywords when the pending exception is caught by this keyword.
        /// </summary>
        /// <param name="context">page context provided to the script engine.</param>
        public void Execute(RequestContext context)
        {
            context.NotifyExecutor();
            context.SetDepth(state.Handler.flags);
            if (pendingException != null)
            {
                state.Enabled = HandleException(this, pendingException, context);
                if (state.Enabled)
                {
                    try
                    {
                        ObjectStack2 children = state.Handler.GetDescendants();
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
                    finally
                    {
                        FinishCatch(this, context);
                    }
                }
            }
        }

        /// <summary>
        ///     If exception being thrown was caught via this catch, store its information in the call
        ///     stack and return true.
        /// </summary>
        /// <param name="statement">catch keyword.</param>
        /// <param name="exception">exception being thrown.</param>
        /// <param name="context">page context provided to the script engine.</param>
        /// <returns>
        ///     <c>true</c> if this exception has been caught, false otherwise.
        /// </returns>
        public static bool HandleException(CatchStatement statement, MIRORELException exception, RequestContext context)
        {
            if (exception == null)
            {
                return false;
            }

            if (statement.codePattern.IsRuntime() || statement.state.Name == null)
            {
                statement.state.Name = statement.codePattern.Render(context);
            }

            if (!Utilities2.PathsMatchInfo(QuotedPrintableDecoder.GetCode<MIRORELException>(exception, 'E', 18), statement.state.Name))
            {
                return false;
            }

            string message = IdentifierFormatter.GetExceptionMessage<MIRORELException>(exception, '̚', 796);
            FeedElement current = context.PeekResultItem();

            if (statement.errorItem == null || statement.errorVariableName == null)
            {
                statement.errorVariableName = context.NextFreeName("_error");
                statement.errorItem = context.GetOrAddItem(statement.errorVariableName);
            }

            statement.errorItem.SetAttribute("_description", message);
            statement.errorItem.SetAttribute("_message", message);
            statement.errorItem.SetAttribute("_code", QuotedPrintableDecoder.GetCode<MIRORELException>(exception, 'O', 24));
            statement.errorItem.SetAttribute("_details", exception.GetDetails());
            statement.errorItem.RemoveChild(current);
            context.PushInput(statement.errorItem);
            return true;
        }

        /// <summary>
        ///     Cleanup globals previously used to store exception information.
        /// </summary>
        /// <param name="statement">catch keyword.</param>
        /// <param name="context">page context provided to the script engine.</param>
        public static void FinishCatch(CatchStatement statement, RequestContext context)
        {
            context.PopResultItem();
            statement.errorItem.ValidateChildren();
            statement.errorItem.RemoveAttribute("*");
        }

        /// <summary>
        ///     Set the exception being thrown, so that the KeyWord can choose to process it.
        /// </summary>
        /// <param name="exception">Exception.</param>
        public void SetException(MIRORELException exception)
        {
            state.Enabled = false;
            pendingException = exception;
        }

        /// <summary>
        ///     Creates a new instance of MIRORELCatchKeyWord
        /// </summary>
        /// <param name="code">Pattern of the exception code to catch.</param>
        public CatchStatement(string code)
        {
            state = new ServerSettings();
            state.Enabled = false;
            errorVariableName = null;

            if (code != null)
            {
                codePattern = new FormatParser(code, (PathNode2)null);
            }
        }

        /// <summary>
        ///     Generate the code that needs to be provided outside of the <c>execute()</c> function,
        ///     such as member variable and method definitions.
        /// </summary>
        public void Compile(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                CompileCode((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowUnsupported("mirorel:catch");
            }
        }

        /// <summary>
        ///     Generate the code corresponding to the XML within the current script's tag.
        /// </summary>
        /// <param name="builder">generator for generating code.</param>
        private void CompileCode(DefaultCodeBuilder builder)
        {
            if (state.Handler != null)
            {
                builder.WriteCommentFor(state.Handler).NewLine();
            }

            string keywordVariable = builder.NewVariableDeclaration("MIRORELCatchKeyWord", new object[] { codePattern });
            builder.EndStatement();
            string condition = MessageFormatter.Concat<string, string, string>("if (!", builder.GetVariable("caughtEx"), " && MIRORELCatchKeyWord.Exec({0}, {1}, {2})) ", 'Ɠ', 447);
            builder.WriteFormat(condition, new string[] { keywordVariable, builder.GetVariable("exr"), builder.GetContextVariable() }).Write("{").NewLine().Indent();
            builder.Write(builder.GetVariable("caughtEx")).Write(" = true").EndStatement();
            builder.Write("try {").NewLine().Indent();

            ObjectStack2 children = state.Handler.GetDescendants();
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

            builder.Outdent().Write("} finally {").NewLine().Indent();
            builder.WriteFormat("MIRORELCatchKeyWord.Cleanup({0}, {1})", new string[] { keywordVariable, builder.GetContextVariable() }).EndStatement();
            builder.Outdent().Write("}").NewLine();
            builder.Outdent().Write("}").NewLine();
        }
    }
}
