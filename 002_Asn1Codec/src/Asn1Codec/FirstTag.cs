using System;
using System.Collections;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class FirstTag : ElementBase {
		void ElementBase.Execute(RequestContext http_res) { this.EmitChildren(http_res); }
		void ElementBase.Compile(CodeBuilder writer) { this.CompileNode(writer); }

        private PathNode2 m_rst_info;

        public FirstTag(PathNode2 rst_elem) {
            m_rst_info = rst_elem;
            SessionHelper.CreateKeyword(m_rst_info.GetParent());
            bool is_valid_parent = m_rst_info.GetParent().tag is MirorelCallKeyword || m_rst_info.GetParent().tag is EnumKeyword;
            if (! is_valid_parent) {
                throw new SourceSyntaxException("mirorel:first", "mirorel:first can only be within mirorel:call or mirorel:enum.", m_rst_info);
            }
            is_valid_parent = rst_elem.conditions == null || rst_elem.conditions.GetCount() == 0;
            if (! is_valid_parent) {
                throw new SourceSyntaxException("mirorel:first", "mirorel:first should not have any attributes.", m_rst_info);
            }
        }

        public void EmitChildren(RequestContext http_res) {
            http_res.NotifyExecutor();
            http_res.SetDepth(m_rst_info.flags);
            ObjectStack2 templates = m_rst_info.GetDescendants();
            ArrayListEnumerator cursor = templates.CreateCursor();
            while (cursor.HasNext()) {
                PathNode2 curr_formatter = (PathNode2)cursor.Next();
                ElementBase part = curr_formatter.tag as ElementBase;
                bool part_is_not_null = part != null;
                if (part_is_not_null) {
                    part.Execute(http_res);
                }
            }
        }

        public void CompileNode(CodeBuilder writer) {
            bool is_default_builder = writer is DefaultCodeBuilder;
            if (is_default_builder) {
                this.WriteCode((DefaultCodeBuilder)writer);
            }
            else {
                writer.ThrowUnsupported("mirorel:first");
            }
        }

        private void WriteCode(DefaultCodeBuilder writer) {
            writer.WriteComment("mirorel:first").NewLine();
            ObjectStack2 templates = m_rst_info.GetDescendants();
            ArrayListEnumerator cursor = templates.CreateCursor();
            while (cursor.HasNext()) {
                PathNode2 curr_formatter = (PathNode2)cursor.Next();
                ElementBase part = curr_formatter.tag as ElementBase;
                bool part_is_not_null = part != null;
                if (part_is_not_null) {
                    part.Compile(writer);
                }
            }
        }
    }
}
