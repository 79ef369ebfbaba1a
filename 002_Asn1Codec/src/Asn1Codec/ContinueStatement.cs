using MelmeTro;
using EvdeFen.Functions;
namespace Asn1Codec {
	/// <summary>
	/// mirorel:continue takes no attributes. Executing it unwinds by throwing BreakException after the
	/// executor has been notified and the depth set from the node's flags.
	/// </summary>
	internal sealed class ContinueStatement : ElementBase {
		void ElementBase.Compile(CodeBuilder c) { this.GenerateCode(c); }

        private KeyDerivation2.Holder impl = new KeyDerivation2.Holder();

        public ContinueStatement(PathNode2 node) {

            impl.Value = node;

            if ((node.conditions != null) && (node.conditions.GetCount() > 0)) {
                throw new SourceSyntaxException("mirorel:continue", "mirorel:continue should not have any attributes.",
                        impl.Value);
            }
        }

        public void Execute(RequestContext e) {
            e.NotifyExecutor();
            e.SetDepth (impl.Value.flags);
            throw new BreakException(impl.Value);
        }

		/**
		 * Generate code for mirorel:continue.
		 *
		 * @param context    Used to add generated code statements.
		 */
		public void GenerateCode(CodeBuilder adapterContext) {
			if (adapterContext is DefaultCodeBuilder) {
				GenerateDefault( (DefaultCodeBuilder) adapterContext);
			} else {
				adapterContext.ThrowUnsupported ("mirorel:continue");
			}
		}

        /// <summary>
        /// Generated code throws MIRORELContinueException, preceded by a comment naming the source node
        /// when there is one.
        /// </summary>
        private void GenerateDefault(DefaultCodeBuilder javaAdapterContext) {

            if (impl.Value != null) {
                javaAdapterContext.WriteCommentFor(impl.Value).NewLine();
            }

			javaAdapterContext.Write ("throw new MIRORELContinueException(null)").EndStatement();
		}
	}
}
