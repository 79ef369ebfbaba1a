/*
 * Maps a script node to its directive object and attaches that object to node.tag. The node's id
 * is compared case-insensitively against a fixed chain of keyword names. Only nodes whose name
 * passes the "mirorel:" check are mapped. An unknown id falls back to the session's operation
 * table and otherwise raises LocatedMirorelException. A push that has an op entry becomes a call
 * with feeding enabled. After attaching, the node is registered with its parent when the parent's
 * directive is an ICallNode, so a child parsed before its parent's directive exists is not
 * registered that way.
 */
using System.Collections;
using MelmeTro;
using MelmeTro.FeedOps;

namespace Ciphers {
    /// <summary>
    /// Creates the statement object for a script keyword.
    /// </summary>
    internal sealed class StatementParser {
        
        /// <summary>
        /// Creates the statement for the keyword of the node and attaches it to the node;
        /// returns null when the node already holds a statement.
        /// </summary>
        public static Directive CreateStatement(FeedNode node) {
            Directive kwCommand = null;
            // The id, not the full name, selects the keyword; for example, an id of "Set" or "SET"
            // yields SetElement.
            string operatorName = node.GetId();
            // Returning null on a node that already has a directive keeps calls such as
            // LastStatement's CreateStatement(parent) from replacing the parent's directive.
            if (node.tag != null) return null;
            // Only names with the "mirorel:" check pass; any other name throws at the end with the
            // full node name.
            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(node.Name(), "mirorel:", 841, 824)) {
                // Branches are tested in order and the first match wins. A constructor may throw,
                // in which case node.tag is never set.
                if (ByteConverter.EqualsIgnoreCase(operatorName, "info")) {
                    kwCommand = new InfoElement(node); // mirorel:info
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "set")) {
                    kwCommand = new SetElement(node); // mirorel:set
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "setc")) {
                    kwCommand = new SetcElement(node); // mirorel:setc
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "setm")) {
                    kwCommand = new SetMultiElement(node); // mirorel:setm
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "call")) {
                    // The same MirorelCallKeyword type is also built below for a push that has an
                    // op entry.
                    kwCommand = new MirorelCallKeyword(node); // mirorel:call
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "check")) {
                    kwCommand = new CheckNode(node); // mirorel:check
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "enum")) {
                    kwCommand = new MirorelEnumKeyword(node); // mirorel:enum
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "first")) {
                    kwCommand = new FirstElement(node); // mirorel:first
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "last")) {
                    // LastStatement's constructor parses its parent first and throws when the
                    // parent's directive is neither a call nor an enum.
                    kwCommand = new LastStatement(node); // mirorel:last
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "unset")) {
                    kwCommand = new UnsetElement(node); // mirorel:unset
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "restrict")) {
                    kwCommand = new RestrictRule(node); // mirorel:restrict
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "include")) {
                    kwCommand = new IncludeDirective(node); // mirorel:include
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "includec")) {
                    kwCommand = new IncludeCDirective(node); // mirorel:includec
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "map")) {
                    kwCommand = new MapDirective(node); // mirorel:map
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "cache")) {
                    kwCommand = new CacheKeywordHandler(node); // mirorel:cache
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "select") || ByteConverter.EqualsIgnoreCase(operatorName, "switch")) {
                    kwCommand = new MirorelSelectWriter(node); // mirorel:select
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "case")) {
                    kwCommand = new CaseKeyword(node); // mirorel:case
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "render")) {
                    kwCommand = new RenderKeyword(node); // mirorel:render
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "else")) {
                    kwCommand = new ElseHandler(node); // mirorel:else
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "equal") || ByteConverter.EqualsIgnoreCase(operatorName, "equals")) {
                    kwCommand = new EqualsElement(node); // mirorel:equal
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "exist") || ByteConverter.EqualsIgnoreCase(operatorName, "exists") || ByteConverter.EqualsIgnoreCase(operatorName, "notnull")) {
                    kwCommand = new NotNullElement(node); // mirorel:exist
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "notexist") || ByteConverter.EqualsIgnoreCase(operatorName, "notexists") || ByteConverter.EqualsIgnoreCase(operatorName, "null")) {
                    kwCommand = new NullElement(node); // mirorel:notexist
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "notequal") || ByteConverter.EqualsIgnoreCase(operatorName, "notequals")) {
                    kwCommand = new NotEqualsElement(node); // mirorel:notequal
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "if")) {
                    kwCommand = new IfKeyword(node); // mirorel:if
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "throw")) {
                    kwCommand = new ThrowElement(node); // mirorel:throw
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "finally")) {
                    kwCommand = new FinallyElement(node); // mirorel:finally
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "try")) {
                    kwCommand = new TryElement(node); // mirorel:try
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "print")) {
                    kwCommand = new PrintRenderer(node); // mirorel:print
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "catch")) {
                    kwCommand = new CatchKeyword(node); // mirorel:catch
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "break")) {
                    kwCommand = new BreakStatement(node); // mirorel:break
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "push")) {
                    bool hasOp;
                    ListEnumerator enumerator;
                    hasOp = false;
                    // Entries are scanned only until the first one whose transformed local name
                    // passes the "op" check; the push node's entries list is read directly here,
                    // so it must be present.
                    enumerator = node.entries.CreateEnumerator() as ListEnumerator;
                    while (enumerator.HasNext()) {
                        NamedValue entry = (NamedValue)enumerator.Next();
                        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(CsvWriter.TransformValue<string>(entry.GetLocalName(), 755, 745), "op", 96, 17)) {
                            hasOp = true;
                            break;
                        }
                    }
                    // With an op entry the push becomes a call with feeding enabled, so
                    // mirorel:last accepts it as a parent; without one it stays a plain push.
                    if (hasOp) {
                        MirorelCallKeyword call;
                        call = new MirorelCallKeyword(node); // mirorel:call feeding its input
                        call.SetFeedingEnabled(true);
                        kwCommand = call;
                    }
                    else {
                        kwCommand = new RssPushKeyword(node); // mirorel:push
                    }
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "match")) {
                    kwCommand = new MatchDirective(node); // mirorel:match
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "continue")) {
                    kwCommand = new ContinueHandler(node); // mirorel:continue
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "default")) {
                    kwCommand = new DefaultHandler(node); // mirorel:default
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "script")) {
                    // The script keyword creates ODataSessionInfo, the type that
                    // JsonResponseWriter.WriteBegin looks for on the node stack.
                    kwCommand = new ODataSessionInfo(node); // mirorel:script
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "import")) {
                    kwCommand = new ImportDirective(node); // mirorel:import
                }
                else if (ByteConverter.EqualsIgnoreCase(operatorName, "validate") || ByteConverter.EqualsIgnoreCase(operatorName, "assert")) {
                    kwCommand = new ValidateTag(node); // mirorel:validate
                }
                else if (RequestSettings.ContainsKeyOf<object, Hashtable>(FeedSession.GetOperationTable(), operatorName, 29, 'e')) {
                    kwCommand = new MirorelAliasKeyword(node);
                }
                else {
                    // This message quotes the id, while the error for names that fail the
                    // "mirorel:" check quotes the full node name.
                    throw new LocatedMirorelException("mirorel:parse", "Could not recognize the keyword '" + operatorName + "'. Please verify the keyword name.", node);
                }
                // The statement is attached before the parent link; a constructor that parses its
                // parent, as mirorel:last does, sees the parent already set when the parent is being
                // parsed.
                node.tag = kwCommand;
                // Children register with a parent only when the parent's directive is an
                // ICallNode; other parents get no AddChild call.
                if ((node.GetParent() != null) && (node.GetParent().tag is ICallNode)) {
                    ((ICallNode)node.GetParent().tag).AddChild(node);
                }
                // A newly built directive is returned; only the case of an already tagged node
                // returns null.
                return kwCommand;
            }
            // Reached for any node whose name fails the "mirorel:" check, whatever its id.
            throw new LocatedMirorelException("mirorel:parse", "Could not recognize the keyword '" + node.Name() + "'. Please verify the keyword name.", node);
        }
    }
}
