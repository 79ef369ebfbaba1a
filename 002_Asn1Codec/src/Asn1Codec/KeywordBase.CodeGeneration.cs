namespace Asn1Codec {
    using System;
    using MelmeTro;

    /// <summary>
    /// Code generation of the root keyword of a page, after its twin in 006 (GenerateExec,
    /// GenerateProcessException, GenerateExecFinally, GenerateGetCall, GeneratePostCall). The
    /// mirorel:catch and mirorel:finally keywords under the script node go into processException
    /// and execFinally, the script's mirorel:cache into the constructor's setCache; every other keyword goes into exec.
    /// </summary>
    internal partial class KeywordBase {
        /// <summary>The constructor of the page class: the script's attributes, then its info, cache and restriction.</summary>
        public void e(DefaultCodeBuilder vc, string className) {
            vc.Write("public " + className + "() {").NewLine().Indent();
            vc.WriteConstructorCall("super", method, language, source, inputMask).EndStatement();
            vc.Write("setFileBeingParsed(getFileBeingParsed())").EndStatement();
            vc.Write("setWorkingDirectory(getWorkingDirectory())").EndStatement();
            if (info != null) {
                string une = vc.NewVariableDeclaration("MIRORELInfoImpl", info.GetOperationName());
                vc.EndStatement();
                vc.Write(une).Write(".setDefaultValidate(true)").EndStatement();
                vc.Write(une).Write(".deserializeFromString(").WriteStringLiteral(info.BuildMirorelInfoXml()).Write(")").EndStatement();
                vc.Write(une).Write(".setMethods(").WriteStringLiteral(info.GetMethods()).Write(")").EndStatement();
                vc.Write("setInfo(" + une + ")").EndStatement();
            }
            if (GetCache() != null) {
                vc.Write("setCache(" + cache.GetKey(vc) + ")").EndStatement();
            }
            RestrictKeyword restrict = restriction as RestrictKeyword;
            if (restrict != null) {
                vc.Write("addAllowDirective(" + restrict.CompileInit(vc) + ")").EndStatement();
            }
            vc.Outdent().Write("}").NewLine().NewLine();
        }

        /// <summary>The exec method: every keyword under the script but mirorel:catch and mirorel:finally.</summary>
        public void w(DefaultCodeBuilder vc, bool functioned) {
            if (CountChildren(false, false) > 0) {
                if (functioned)
                    vc.Write("/*#, delegate#*//*@*/");
                else
                    vc.Write("/*#override#*/").NewLine();

                vc.Write("protected void exec");
                if (functioned) {
                    vc.Write("/*@*/");
                    vc.DeclareContextVariable();
                }
                vc.Write("(MIRORELIntContext ");
                vc.WriteContextVariable().Write(") throws MIRORELException {").NewLine().Indent();
                CompileChildren(vc, false, false);
                vc.Outdent().Write("}").NewLine().NewLine();

                if (functioned)
                    vc.ReleaseContextVariable();
            } else {
                if (functioned)
                    vc.Write("/*#, null#*/");
            }
        }

        /// <summary>The processException method: the mirorel:catch keywords in turn; an exception none catches is thrown on.</summary>
        public void HA(DefaultCodeBuilder vc, bool functioned) {
            if (CountChildren(true, false) > 0) {
                if (functioned)
                    vc.Write("/*#, delegate#*//*@*/");
                else
                    vc.Write("/*#override#*/").NewLine();

                vc.Write("protected boolean processException");
                if (functioned) {
                    vc.Write("/*@*/");
                    vc.DeclareContextVariable();
                }
                vc.Write("(MIRORELException " + vc.DeclareVariable("exr") + ", MIRORELIntContext ");
                vc.WriteContextVariable().Write(") throws MIRORELException {").NewLine().Indent();
                vc.Write("boolean ").Write(vc.DeclareVariable("caughtEx")).Write(" = false").EndStatement();

                vc.Write("/*##if !OFFICE365#*/").NewLine();
                CompileChildren(vc, true, false);
                vc.Write("/*##endif#*/").NewLine();

                vc.Write("if(!").Write(vc.GetVariable("caughtEx")).Write(") throw ").Write(vc.GetVariable("exr")).EndStatement();
                vc.Write("return true").EndStatement();
                vc.Outdent().Write("}").NewLine().NewLine();

                vc.ReleaseVariable("caughtEx");
                vc.ReleaseVariable("exr");

                if (functioned)
                    vc.ReleaseContextVariable();
            } else {
                if (functioned)
                    vc.Write("/*#, null#*/");
            }
        }

        /// <summary>The execFinally method: the mirorel:finally keyword under the script.</summary>
        public void HH(DefaultCodeBuilder vc, bool functioned) {
            if (CountChildren(false, true) > 0) {
                if (functioned)
                    vc.Write("/*#, delegate#*//*@*/");
                else
                    vc.Write("/*#override#*/").NewLine();

                vc.Write("protected void execFinally");
                if (functioned) {
                    vc.Write("/*@*/");
                    vc.DeclareContextVariable();
                }
                vc.Write("(MIRORELIntContext ");
                vc.WriteContextVariable().Write(") throws MIRORELException {").NewLine().Indent();
                CompileChildren(vc, false, true);
                vc.Outdent().Write("}").NewLine().NewLine();

                if (functioned)
                    vc.ReleaseContextVariable();
            } else {
                if (functioned)
                    vc.Write("/*#, null#*/");
            }
        }

        /// <summary>The page info of an ASPX page, set on the page's context.</summary>
        public void F(AspxCodeBuilder vc, string className) {
            if (info != null) {
                string une = vc.DeclareVariable("info");
                vc.Write("MIRORELInfoImpl " + une + " = new MIRORELInfoImpl(\"" + className + "\")").EndStatement();
                vc.Write(une).Write(".DeserializeFromString(").WriteStringLiteral(info.BuildMirorelInfoXml()).Write(")").EndStatement();
                vc.Write(une).Write(".SetMethods(").WriteStringLiteral(info.GetMethods()).Write(")").EndStatement();
                vc.WriteContextVariable().Write(".SetInfo(" + une + ")").EndStatement();
                vc.ReleaseVariable("info");
            }
        }

        /// <summary>The page info of a JSP page, set on the page's context.</summary>
        public void Y(JspCodeBuilder vc, string className) {
            if (info != null) {
                string une = vc.DeclareVariable("info");
                vc.Write("MIRORELInfoImpl " + une + " = new MIRORELInfoImpl(\"" + className + "\")").EndStatement();
                vc.Write(une).Write(".deserializeFromString(").WriteStringLiteral(info.BuildMirorelInfoXml()).Write(")").EndStatement();
                vc.Write(une).Write(".setMethods(").WriteStringLiteral(info.GetMethods()).Write(")").EndStatement();
                vc.WriteContextVariable().Write(".setInfo(" + une + ")").EndStatement();
                vc.ReleaseVariable("info");
            }
        }

        /// <summary>The body of an ASPX page; unless functioned, wrapped in a call of the context's Execute.</summary>
        public void S(AspxCodeBuilder vc, bool functioned) {
            if (!functioned) {
                vc.WriteContextVariable().Write(".Execute(\"" + System.IO.Path.GetFileName(path) + "\", delegate(MIRORELContext ").Write(vc.DeclareContextVariable()).Write(") {").NewLine().Indent();
            }
            CompileAll(vc);
            if (!functioned) {
                vc.ReleaseContextVariable();
                vc.Outdent().Write("})").EndStatement();
            }
        }

        /// <summary>The body of a JSP page; unless functioned, wrapped in a callback the context executes.</summary>
        public void P(JspCodeBuilder vc, bool functioned) {
            if (!functioned) {
                vc.WriteContextVariable().Write(".execute(\"" + System.IO.Path.GetFileName(path) + "\", new MIRORELCallback() {").NewLine().Indent();
                vc.Write("public void callback(MIRORELContext ").Write(vc.DeclareContextVariable()).Write(") throws Exception {").NewLine().Indent();
            }
            CompileAll(vc);
            if (!functioned) {
                vc.ReleaseContextVariable();
                vc.Outdent().Write("}").NewLine();
                vc.Outdent().Write("})").EndStatement();
            }
        }

        private int CountChildren(bool catches, bool finals) {
            int count = 0;
            if (element != null) {
                ArrayListEnumerator cursor = element.GetDescendants().CreateCursor();
                while (cursor.HasNext()) {
                    if (IsPart(((PathNode2)cursor.Next()).tag as ElementBase, catches, finals)) {
                        count++;
                    }
                }
            }
            return count;
        }

        private void CompileChildren(CodeBuilder vc, bool catches, bool finals) {
            ArrayListEnumerator cursor = element.GetDescendants().CreateCursor();
            while (cursor.HasNext()) {
                ElementBase child = ((PathNode2)cursor.Next()).tag as ElementBase;
                if (IsPart(child, catches, finals)) {
                    child.Compile(vc);
                }
            }
        }

        private void CompileAll(CodeBuilder vc) {
            if (element == null) {
                return;
            }
            ArrayListEnumerator cursor = element.GetDescendants().CreateCursor();
            while (cursor.HasNext()) {
                ElementBase child = ((PathNode2)cursor.Next()).tag as ElementBase;
                if (child != null) {
                    child.Compile(vc);
                }
            }
        }

        private bool IsPart(ElementBase child, bool catches, bool finals) {
            if (child == null || child == GetCache()) {
                return false;
            }
            if (catches) {
                return child is CatchStatement;
            }
            if (finals) {
                return child is FinallyStatement;
            }
            return !(child is CatchStatement) && !(child is FinallyStatement);
        }
    }
}
