/*
 * Builds the handler object for one parsed keyword element and stores it on the element's
 * UserData, so Create attaches a handler to an element at most once. Create checks the prefix,
 * then compares the element's namespace-URI value with each built-in keyword text in a fixed
 * order. If none matches, it accepts names present in EngineHost's shared cache and throws a
 * LocatedMirorelException otherwise. Handler constructors receive the element and may call Create
 * on other nodes, such as a parent, which is why an element that already has a handler makes
 * Create return null. After attaching a handler, Create hands the element to the parent's handler
 * through pc when that handler is a CallHandler.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Holds only the static Create method and keeps no state of its own; all bookkeeping lives on
    /// the elements' UserData.
    /// </summary>
    internal sealed class KeywordFactory
    {
        /// <summary>
        /// Returns null when the node already has a handler attached, so a caller cannot tell
        /// "already created" from a result by the return value alone; read node.UserData for the
        /// handler. Throws LocatedMirorelException for a prefix other than "mirorel:" or an unknown name.
        /// </summary>
        public static KeywordBase Create(XmlElementNode node)
        {
            // Every branch below either assigns a new handler or throws, so a null return comes
            // only from the early exit for an element that already has a handler.
            KeywordBase keyword = null;
            // The keyword name is read from GetNamespaceUri, while the prefix test below reads
            // GetPrefix; both come from the same element.
            string name = node.GetNamespaceUri();

            // This check runs before the prefix test, so an element that already carries a handler
            // returns null whatever its prefix is. It also stops repeated work when a handler
            // constructor, such as LastKeyword's, calls Create on a node that is already handled.
            if (node.UserData != null)
            {
                return null;
            }

            // Only elements whose prefix starts with "mirorel:" are keywords. Any other prefix reaches
            // the final else and is reported as an unrecognized keyword, not skipped.
            if (node.GetPrefix().StartsWith("mirorel:"))
            {
                // The tests run in the order written and the first one that passes wins. Where two
                // keyword texts could both match a name, the earlier branch decides, so a new
                // keyword has to be placed with that order in mind.
                if (StringUtil.n(name, "info"))
                {
                    // Each handler constructor receives the element before the handler is stored
                    // on UserData. A constructor that throws therefore leaves UserData null, and a
                    // later Create on the same element tries again.
                    keyword = new InfoKeyword(node);
                }
                else
                    if (StringUtil.n(name, "set"))
                    {
                        // The set keyword is handled by ColumnNode2; setc and setm below each have
                        // their own handler class.
                        keyword = new ColumnNode2(node);
                    }
                    else
                        if (StringUtil.n(name, "setc"))
                        {
                            keyword = new SetConstKeyword(node);
                        }
                        else
                            if (StringUtil.n(name, "setm"))
                            {
                                // setm builds SetMethodKeyword, separate from the SetConstKeyword
                                // built for setc just above.
                                keyword = new SetMethodKeyword(node);
                            }
                            else
                                if (StringUtil.n(name, "call"))
                                {
                                    // A plain call builds CallKeyword without the emit flag; the
                                    // push branch further down can build the same class with the
                                    // flag set.
                                    keyword = new CallKeyword(node);
                                }
                                else
                                    if (StringUtil.n(name, "check"))
                                    {
                                        keyword = new CheckElement(node);
                                    }
                                    else
                                        if (StringUtil.n(name, "enum"))
                                        {
                                            // EnumerateTag, together with CallKeyword, is one of
                                            // the two parent handler types that LastKeyword's
                                            // constructor accepts.
                                            keyword = new EnumerateTag(node);
                                        }
                                        else
                                            if (StringUtil.n(name, "first"))
                                            {
                                                keyword = new FirstElement(node);
                                            }
                                            else
                                                if (StringUtil.n(name, "last"))
                                                {
                                                    // LastKeyword's constructor calls Create on its
                                                    // parent and throws when the parent's handler is
                                                    // neither CallKeyword nor EnumerateTag, so a
                                                    // misplaced last element fails here during creation.
                                                    keyword = new LastKeyword(node);
                                                }
                                                else
                                                    if (StringUtil.n(name, "unset"))
                                                    {
                                                        keyword = new UnsetElement(node);
                                                    }
                                                    else
                                                        if (StringUtil.n(name, "restrict"))
                                                        {
                                                            keyword = new RestrictKeyword(node);
                                                        }
                                                        else
                                                            if (StringUtil.n(name, "include"))
                                                            {
                                                                // include and includec build different handlers,
                                                                // IncludeTag and CompiledIncludeTag.
                                                                keyword = new IncludeTag(node);
                                                            }
                                                            else
                                                                if (StringUtil.n(name, "includec"))
                                                                {
                                                                    keyword = new CompiledIncludeTag(node);
                                                                }
                                                                else
                                                                    if (StringUtil.n(name, "map"))
                                                                    {
                                                                        // MapKeyword's constructor rejects unknown
                                                                        // attributes and requires from, to and map, so a
                                                                        // malformed map element also fails during creation.
                                                                        keyword = new MapKeyword(node);
                                                                    }
                                                                    else
                                                                        if (StringUtil.n(name, "cache"))
                                                                        {
                                                                            keyword = new CacheKeyWord(node);
                                                                        }
                                                                        else
                                                                            if (StringUtil.n(name, "select")
                                                                                || StringUtil.n(name, "switch"))
                                                                            {
                                                                                // select and switch are aliases that both build
                                                                                // SelectKeyword; case, default and else each get
                                                                                // separate handlers further down.
                                                                                keyword = new SelectKeyword(node);
                                                                            }
                                                                            else
                                                                                if (StringUtil.n(name, "case"))
                                                                                {
                                                                                    // Create itself does not check that a case element
                                                                                    // sits inside a select or switch.
                                                                                    keyword = new CaseElement(node);
                                                                                }
                                                                                else
                                                                                    if (StringUtil.n(name, "render"))
                                                                                    {
                                                                                        keyword = new RenderKeyword(node);
                                                                                    }
                                                                                    else
                                                                                        if (StringUtil.n(name, "else"))
                                                                                        {
                                                                                            keyword = new ElseTag(node);
                                                                                        }
                                                                                        else
                                                                                            if (StringUtil.n(name, "equal")
                                                                                                || StringUtil.n(name, "equals"))
                                                                                            {
                                                                                                // equal/equals, exist/exists/notnull,
                                                                                                // notexist/notexists/null and notequal/notequals are
                                                                                                // alias groups, each building one condition class.
                                                                                                // The null and notnull spellings belong to opposite
                                                                                                // groups.
                                                                                                keyword = new EqualsCondition(node);
                                                                                            }
                                                                                            else
                                                                                                if (StringUtil.n(name, "exist")
                                                                                                    || StringUtil.n(name, "exists")
                                                                                                    || StringUtil.n(name, "notnull"))
                                                                                                {
                                                                                                    // exist, exists and notnull all build
                                                                                                    // NotNullCondition.
                                                                                                    keyword = new NotNullCondition(node);
                                                                                                }
                                                                                                else
                                                                                                    if (StringUtil.n(name, "notexist")
                                                                                                        || StringUtil.n(name, "notexists")
                                                                                                        || StringUtil.n(name, "null"))
                                                                                                    {
                                                                                                        // notexist, notexists and null all build
                                                                                                        // NullCondition, the counterpart of the group above.
                                                                                                        keyword = new NullCondition(node);
                                                                                                    }
                                                                                                    else
                                                                                                        if (StringUtil.n(name, "notequal")
                                                                                                            || StringUtil.n(name, "notequals"))
                                                                                                        {
                                                                                                            // notequal and notequals both build
                                                                                                            // NotEqualsCondition.
                                                                                                            keyword = new NotEqualsCondition(node);
                                                                                                        }
                                                                                                        else
                                                                                                            if (StringUtil.n(name, "if"))
                                                                                                            {
                                                                                                                keyword = new IfElement(node);
                                                                                                            }
                                                                                                            else
                                                                                                                if (StringUtil.n(name, "throw"))
                                                                                                                {
                                                                                                                    // try, catch, finally and throw each build their own
                                                                                                                    // class, and Create checks no placement for catch or
                                                                                                                    // finally.
                                                                                                                    keyword = new ThrowElement(node);
                                                                                                                }
                                                                                                                else
                                                                                                                    if (StringUtil.n(name, "finally"))
                                                                                                                    {
                                                                                                                        keyword = new FinallyElement(node);
                                                                                                                    }
                                                                                                                    else
                                                                                                                        if (StringUtil.n(name, "try"))
                                                                                                                        {
                                                                                                                            keyword = new TryElement(node);
                                                                                                                        }
                                                                                                                        else
                                                                                                                            if (StringUtil.n(name, "print"))
                                                                                                                            {
                                                                                                                                keyword = new PrintTag(node);
                                                                                                                            }
                                                                                                                            else
                                                                                                                                if (StringUtil.n(name, "catch"))
                                                                                                                                {
                                                                                                                                    keyword = new CatchElement(node);
                                                                                                                                }
                                                                                                                                else
                                                                                                                                    if (StringUtil.n(name, "break"))
                                                                                                                                    {
                                                                                                                                        // break and continue build the separate classes
                                                                                                                                        // BreakStatement and ContinueStatement.
                                                                                                                                        keyword = new BreakStatement(node);
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                        if (StringUtil.n(name, "push"))
                                                                                                                                        {
                                                                                                                                            // push has two forms, chosen by attribute names
                                                                                                                                            // alone. Any attribute whose local name, lowercased,
                                                                                                                                            // starts with "op" makes it a call with the emit
                                                                                                                                            // flag; otherwise it becomes a PushTag.
                                                                                                                                            bool hasOperation = false;
                                                                                                                                            // The scan stops at the first matching attribute,
                                                                                                                                            // and attribute values are never read.
                                                                                                                                            for (var reader = node.Attributes.CreateReader(); reader.HasMore(); )
                                                                                                                                            {
                                                                                                                                                XmlAttributeNode attribute = (XmlAttributeNode)reader.NextItem();
                                                                                                                                                string attributeName = attribute.GetLocalName();
                                                                                                                                                // For example, the local names "op", "OP" and
                                                                                                                                                // "Operation" all match after ToLower, while "name"
                                                                                                                                                // does not.
                                                                                                                                                if (attributeName.ToLower().StartsWith("op"))
                                                                                                                                                {
                                                                                                                                                    hasOperation = true;
                                                                                                                                                    break;
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                            if (hasOperation)
                                                                                                                                            {
                                                                                                                                                // The CallKeyword constructor runs on the push
                                                                                                                                                // element itself, so it sees the same attributes,
                                                                                                                                                // including the one that selected this branch.
                                                                                                                                                CallKeyword call = new CallKeyword(node);
                                                                                                                                                // The emit flag is the only thing that separates
                                                                                                                                                // this push-style call from an ordinary mirorel:call
                                                                                                                                                // built above.
                                                                                                                                                call.SetEmitFlag(true);
                                                                                                                                                keyword = call;
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                // Without any such attribute the element becomes a
                                                                                                                                                // PushTag, and the parent notification below still
                                                                                                                                                // applies to it.
                                                                                                                                                keyword = new PushTag(node);
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                            if (StringUtil.n(name, "match"))
                                                                                                                                            {
                                                                                                                                                keyword = new MatchTag(node);
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                                if (StringUtil.n(name, "continue"))
                                                                                                                                                {
                                                                                                                                                    keyword = new ContinueStatement(node);
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                    if (StringUtil.n(name, "default"))
                                                                                                                                                    {
                                                                                                                                                        // default builds DefaultBranch on its own, with no
                                                                                                                                                        // check here for an enclosing select.
                                                                                                                                                        keyword = new DefaultBranch(node);
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                        if (StringUtil.n(name, "script"))
                                                                                                                                                        {
                                                                                                                                                            keyword = new ScriptElement(node);
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                            if (StringUtil.n(name, "import"))
                                                                                                                                                            {
                                                                                                                                                                keyword = new ImportElement(node);
                                                                                                                                                            }
                                                                                                                                                            else
                                                                                                                                                                if (StringUtil.n(name, "validate") || StringUtil.n(name, "assert"))
                                                                                                                                                                {
                                                                                                                                                                    // validate and assert are aliases that both build
                                                                                                                                                                    // ValidateKeyword.
                                                                                                                                                                    keyword = new ValidateKeyword(node);
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                    if (EngineHost.GetSharedCache().ContainsKey(name))
                                                                                                                                                                    {
                                                                                                                                                                        keyword = new KeywordStatement(node);
                                                                                                                                                                    }
                                                                                                                                                                    else
                                                                                                                                                                    {
                                                                                                                                                                        // The message quotes the namespace-URI value used
                                                                                                                                                                        // for matching, not the prefix.
                                                                                                                                                                        throw new LocatedMirorelException
                                                                                                                                                                            ("mirorel:parse",
                                                                                                                                                                                "Could not recognize the keyword '" + name + "'. Please verify the keyword name.", node);
                                                                                                                                                                    }
                // UserData is set only after the constructor returns, so during construction a
                // handler sees its own element as unhandled. This assignment is what makes later
                // Create calls on the element return null.
                node.UserData = keyword;
                // The parent is notified after UserData is set, so this element's handler is
                // already attached when pc runs. A parent without a handler, or with a handler of
                // another type, is not notified.
                if (node.GetParent() != null && node.GetParent().UserData is CallHandler)
                {
                    ((CallHandler) node.GetParent().UserData).pc(node);
                }
            }
            else
            {
                // Any element whose prefix does not start with "mirorel:" ends here, and this
                // message quotes the prefix rather than the keyword name.
                throw new LocatedMirorelException("mirorel:parse", "Could not recognize the keyword '" + node.GetPrefix() + "'. Please verify the keyword name.", node);
            }
            // Reached only after a new handler was constructed and attached, so the value returned
            // here is never null.
            return keyword;
        }
    }
}
