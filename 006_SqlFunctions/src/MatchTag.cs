/*
 * Implements a conditional keyword that compares an evaluated value with an evaluated pattern and
 * runs its child keywords on a match, or an attached else keyword otherwise. The constructor
 * validates attributes and fixes the comparison mode; Execute and the static Matches do the
 * runtime test, and GenerateDefault emits equivalent code calling MIRORELMatchKeyWord.Exec.
 * AttachElse must run before execution or generation for the else branch to be used.
 */
namespace SqlFunctions {
    using System;

    internal sealed class MatchTag : KeywordBase, CallHandler {
        private FormatTemplate pattern;

        private FormatTemplate value;

        private XmlElementNode element;

        private KeywordBase elseKeyword;

        private System.Text.RegularExpressions.Regex regex;

        /// <summary>
        /// Comparison mode: 0 exact, 1 glob, 2 regex; the default type "exact" gives 0.
        /// </summary>
        private int matchType = 0;

        public MatchTag(XmlElementNode node) {
            element = node;
            elseKeyword = null;
            string type = "exact";
            ListEnumerator attributes = element.Attributes.CreateReader();
            while (attributes.HasMore()) {
                XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
                string name = attribute.GetLocalName();
                string text = attribute.GetValue();
                // Attribute names compare case-insensitively, but the type values below are
                // compared case-sensitively, so type="Regex" is rejected.
                if (StringUtil.EqualsIgnoreCase(name, "pattern")) {
                    pattern = new FormatTemplate(text, element);
                } else if (StringUtil.EqualsIgnoreCase(name, "type")) {
                    type = text;
                } else if (StringUtil.EqualsIgnoreCase(name, "value")) {
                    value = new FormatTemplate(text, element);
                } else {
                    throw new LocatedMirorelException(
                          "mirorel:match",
                          "Unknown attribute " + name + ".",
                          element);
                }
            }
            // Both value and pattern are required; leaving out type keeps the mode exact.
            if (value == null || pattern == null) {
                throw new LocatedMirorelException(
                      "mirorel:match",
                      "The attribute 'value' & 'pattern' must be specified for a mirorel:match.",
                      element);
            }
            if (type.Equals("exact")) {
                matchType = 0;
            } else if (type.Equals("glob")) {
                matchType = 1;
            } else if (type.Equals("regex")) {
                matchType = 2;
            } else {
                throw new LocatedMirorelException(
                      "mirorel:match",
                      "The attribute 'type' can only be 'exact', 'glob' or 'regex'.",
                      element);
            }
        }

        public void Execute(RequestContext context) {
            context.FlushSettings();
            context.SetStatusCode(element.Depth);
            if (Matches(this, context)) {
                // Children run in document order, and children whose UserData holds no keyword are
                // skipped.
                ListEnumerator children = element.GetChildren().CreateReader();
                while (children.HasMore()) {
                    XmlElementNode child = (XmlElementNode)children.NextItem();
                    KeywordBase keyword = (KeywordBase)child.UserData;
                    if (keyword != null) {
                        keyword.Execute(context);
                    }
                }
            } else if (elseKeyword != null) {
                elseKeyword.Execute(context);
            }
        }

        public static bool Matches(MatchTag tag, RequestContext context) {
            bool matched = false;
            // Both templates are re-evaluated on every test, so the outcome can change between
            // requests.
            string input = tag.value.Evaluate(context);
            string expected = tag.pattern.Evaluate(context);
            switch (tag.matchType) {
            case 0:
                // Exact mode is an ordinal, case-sensitive string equality.
                if (expected.Equals(input)) {
                    matched = true;
                }
                break;
            case 1:
                if (WildcardMatcher2.IsMatch(input, expected)) {
                    matched = true;
                }
                break;
            case 2:
                // The compiled regex is cached on the tag and reused, except when the pattern is
                // deferred, in which case it is rebuilt from the freshly evaluated text each time.
                if (tag.regex == null || tag.pattern.IsDeferred()) {
                    tag.regex =
                          new System.Text.RegularExpressions.Regex(expected);
                }
                System.Text.RegularExpressions.Match match = tag.regex.Match(input);
                // Match searches anywhere in the input, so pattern "ab" matches "xaby" unless the
                // pattern itself uses anchors.
                if (match.Success) {
                    matched = true;
                }
                break;
            }
            return matched;
        }

        public void AttachElse(XmlElementNode node) {
            // Only an ElseTag is accepted; removing it from the children keeps it from also
            // running as an ordinary child when the match succeeds.
            if (node.UserData is ElseTag) {
                element.RemoveChild(node);
                elseKeyword = (ElseTag)node.UserData;
            }
        }

        public void GenerateCode(CodeBuilderBase builder) {
            // Only the default code builder is supported; any other builder is told the keyword is
            // not supported.
            if (builder is DefaultCodeBuilder) {
                GenerateDefault((DefaultCodeBuilder)builder);
            } else {
                builder.ThrowNotSupported("mirorel:match");
            }
        }

        private void GenerateDefault(DefaultCodeBuilder builder) {
            if (element != null) {
                builder.WriteDescription(element).NewLine();
            }
            builder.Write("if (MIRORELMatchKeyWord.Exec(");
            object[] arguments = new object[3];
            arguments[0] = pattern;
            arguments[1] = matchType;
            arguments[2] = value;
            builder.WriteConstructorCall("MIRORELMatchKeyWord", arguments).Write(", ");
            builder.WriteContext().Write(")) {").NewLine().Indent();
            ListEnumerator children = element.GetChildren().CreateReader();
            while (children.HasMore()) {
                XmlElementNode child = (XmlElementNode)children.NextItem();
                KeywordBase keyword = (KeywordBase)child.UserData;
                if (keyword != null) {
                    keyword.GenerateCode(builder);
                }
            }
            // The else branch is emitted only when AttachElse stored one, mirroring Execute.
            if (elseKeyword != null) {
                builder.Outdent().Write("} else {").NewLine().Indent();
                elseKeyword.GenerateCode(builder);
            }
            builder.Outdent().Write("}").NewLine();
        }
    }
}
