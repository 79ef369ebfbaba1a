using System;
using System.Runtime.InteropServices;
using MelmeTro;

namespace Ciphers
{
    /// <summary>
    /// Handles mirorel:try: runs the child directives and, on an error, offers it to the collected
    /// catch handlers in order, then always runs the finally block.
    /// </summary>
    internal sealed class TryElement : Directive, ICallNode
    {
        private ObjectList handlers;

        private FinallyElement finallyElement = null;

        private AesKeyDeriver.KeyContext nodeHolder = new AesKeyDeriver.KeyContext();

        public TryElement(FeedNode node)
        {
            this.nodeHolder.Context = node;
            this.handlers = new ObjectList();
            // mirorel:try takes no attributes, so any attribute is an error at load time.
            bool hasAttributes = node.entries != null && node.entries.GetCount() != 0;
            if (hasAttributes)
            {
                throw new LocatedMirorelException("mirorel:try", "mirorel:try should not have any attributes.", this.nodeHolder.Context);
            }
        }

        public void Execute(FeedContext context)
        {
            context.NotifyListener();
            context.SetDepth(this.nodeHolder.Context.kind);
            try
            {
                try
                {
                    // Children that are not directives are skipped; catch and finally children
                    // were already removed by AddChild, so they are not run as ordinary steps.
                    for (ListEnumerator enumerator = (ListEnumerator)((ObjectList)this.nodeHolder.Context.GetChildren()).CreateEnumerator(); enumerator.HasNext(); )
                    {
                        Directive directive = ((FeedNode)enumerator.Next()).tag as Directive;
                        bool isDirective = directive != null;
                        if (isDirective)
                        {
                            directive.Execute(context);
                        }
                    }
                }
                catch (MelmeTro.MIRORELException ex)
                {
                    this.HandleException(ex, context);
                }
                catch (Exception ex)
                {
                    MelmeTro.MIRORELException wrapped = new MelmeTro.MIRORELException("system", CodecException.GetMessage(ex));
                    this.HandleException(wrapped, context);
                }
            }
            finally
            {
                bool hasFinally = this.finallyElement != null;
                // Runs on success, after a handled error and also while an unhandled error
                // propagates.
                if (hasFinally)
                {
                    this.finallyElement.Render(context);
                }
            }
        }

        private void HandleException(MelmeTro.MIRORELException exception, FeedContext context)
        {
            bool handled = false;
            for (int i = 0; i < this.handlers.GetCount(); i++)
            {
                Directive directive = this.handlers.ItemAt(i) as Directive;
                (directive as CatchKeyword).SetException(exception);
                (directive as Directive).Execute(context);
                // The first handler that reports the error as handled stops the search; later
                // handlers are not run.
                bool stop = handled = (directive as CatchKeyword).IsHandled();
                if (stop)
                {
                    break;
                }
            }
            // With no handlers, or none that handles it, the original exception is rethrown.
            bool rethrow = !handled;
            if (rethrow)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Catch and finally children are pulled out of the child list so they run only through the
        /// try logic.
        /// </summary>
        public void AddChild(FeedNode child)
        {
            bool isCatch = child.tag is CatchKeyword;
            if (isCatch)
            {
                this.nodeHolder.Context.RemoveNode(child);
                this.handlers.AddItem(child.tag);
            }
            else
            {
                bool isFinally = child.tag is FinallyElement;
                if (isFinally)
                {
                    // A second finally is an error at load time.
                    bool firstFinally = this.finallyElement == null;
                    if (firstFinally)
                    {
                        this.finallyElement = (FinallyElement)child.tag;
                    }
                    else
                    {
                        throw new LocatedMirorelException("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", this.nodeHolder.Context);
                    }
                    this.nodeHolder.Context.RemoveNode(child);
                }
            }
        }

        public void Emit(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.EmitDefault((DefaultCodeBuilder)builder);
                return;
            }
            builder.ThrowUnsupported("mirorel:try");
        }

        private void EmitDefault(DefaultCodeBuilder builder)
        {
            builder.WriteComment("mirorel:try").NewLine();
            builder.Write("try {").NewLine().Indent();
            for (ListEnumerator enumerator = (ListEnumerator)((ObjectList)this.nodeHolder.Context.GetChildren()).CreateEnumerator(); enumerator.HasNext(); )
            {
                Directive directive = ((FeedNode)enumerator.Next()).tag as Directive;
                bool isDirective = directive != null;
                if (isDirective)
                {
                    directive.Compile(builder);
                }
            }
            builder.Outdent().Write("} catch(Exception ex) {").NewLine().Indent();
            // The variable names are allocated before the handlers are emitted and released only
            // after the final rethrow check, so the handlers' generated code can refer to them.
            string exceptionVariable = builder.NextVariableIndex("exr");
            builder.Write("MIRORELException " + exceptionVariable + " = null").EndStatement();
            builder.Write("if (ex instanceof MIRORELException) " + exceptionVariable + " = (MIRORELException) ex").EndStatement();
            builder.Write("else " + exceptionVariable + " = new MIRORELException(\"system\",CoreException.getExceptionMessage(ex))").EndStatement().NewLine();
            builder.Write("boolean ").Write(builder.NextVariableIndex("caughtEx")).Write(" = false").EndStatement();
            bool hasHandlers = this.handlers.GetCount() > 0;
            if (hasHandlers)
            {
                for (int i = 0; i < this.handlers.GetCount(); i++)
                {
                    Directive handler = this.handlers.ItemAt(i) as Directive;
                    (handler as CatchKeyword).EmitTo(builder);
                }
            }
            // Mirrors HandleException: generated code rethrows when no handler marked the error as
            // caught.
            builder.Write("if(!").Write(builder.GetVariable("caughtEx")).Write(") throw ").Write(builder.GetVariable("exr")).EndStatement();
            builder.PopVariable("caughtEx");
            builder.PopVariable("exr");
            builder.Outdent().Write("} finally {").NewLine().Indent();
            bool hasFinally = this.finallyElement != null;
            if (hasFinally)
            {
                this.finallyElement.Analyze(builder);
            }
            builder.Outdent().Write("}").NewLine();
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct ClauseInfo
        {
            internal OperandStack first;

            internal OperandStack second;

            internal OperandStack third;

            internal ArgumentTable fourth;
        }
        void Directive.Compile(CodeBuilder builder)
        {
            Emit(builder);
        }
    }
}
