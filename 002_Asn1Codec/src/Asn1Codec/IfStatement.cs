/*
 * Decides whether a script node's child keywords run, or an optional else keyword instead, and
 * emits equivalent source code for the same decision. The constructor reads the node's attributes
 * into templated expressions. At run time Execute asks the virtual Evaluate, which by default
 * calls EvaluateCondition. EvaluateCondition either evaluates an "exp" expression, caching its
 * boolean per rendered text in a static LRU cache, or looks up an item and attribute and applies
 * the operator, using Compare for value tests. Subclasses such as CheckStatement override Evaluate
 * and EmitHeader and reuse Execute and CompileCode. An else node only takes effect once passed to
 * SetElse.
 */
#region

using System;
using System.Data;
using MelmeTro;
using SqlFunctions;

#endregion

namespace Asn1Codec
{
    internal class IfStatement : ElementBase, IConditional
    {
        /// <summary>
        /// Routes the interface call to SetElse, so code holding only an IConditional can attach an
        /// else node.
        /// </summary>
        void IConditional.Apply(PathNode2 node) { this.SetElse(node); }
        /// <summary>
        ///     Name of the attribute to examine.
        /// </summary>
        protected internal FormatParser attrExpression;

        /// <summary>
        ///     Optional action to take ( break, continue ).
        /// </summary>
        protected internal string actionName;

        /// <summary>
        ///     Keyword executed when the condition does not hold.
        /// </summary>
        protected internal ElementBase elseBranch;

        /// <summary>
        ///     Item to examine.
        /// </summary>
        protected internal FormatParser itemExpression;

        /// <summary>
        ///     Value against which the attribute value should be compared.
        /// </summary>
        protected internal FormatParser valueExpression;

        /// <summary>
        ///     Expression to evaluate.
        /// </summary>
        protected internal FormatParser expressionValue;

        /// <summary>
        /// Node whose attributes, flags and descendants drive Execute and CompileCode; the
        /// string-argument constructors leave it unset.
        /// </summary>
        protected internal PathNode2 element;

        /// <summary>
        ///     Operator.
        /// </summary>
        protected internal string operatorName = "notnull";

        /// <summary>
        /// Leaves every field at its default; CheckStatement's node constructor relies on it
        /// implicitly and assigns the fields itself.
        /// </summary>
        public IfStatement()
        {
        }

        /// <summary>
        ///     Creates a new instance of MIRORELIfKeyWord
        /// </summary>
        /// <param name="node">MIRORELScriptNode corresponding to the this keyword.</param>
        /// <exception cref="MIRORELException">
        ///     Some of the attributes are invalid or missing, or one or more parent keywords are
        ///     incorrect.
        /// </exception>
        public IfStatement(PathNode2 node)
        {
            element = node;
            elseBranch = null;

            // Attribute names are matched case-insensitively, and any unrecognised name throws at
            // construction. A repeated attribute replaces the value read earlier.
            ArrayListEnumerator attributes = element.conditions.CreateCursor();
            while (attributes.HasNext())
            {
                SettingEntry attribute = (SettingEntry)attributes.Next();
                string name = attribute.GetKey();
                string text = attribute.GetValue();

                if (ByteConverter.EqualsOrdinalIgnoreCase(name, "attr"))
                {
                    attrExpression = new FormatParser(text, element);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "value"))
                {
                    valueExpression = new FormatParser(text, element);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "action"))
                {
                    actionName = text;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "item"))
                {
                    itemExpression = new FormatParser(text, element);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "operator"))
                {
                    // The operator text passes through GetPathPart before being stored. Compare
                    // and EvaluateCondition test the stored result against names such as "equals",
                    // "lessthan", "null" and "hasvalue".
                    operatorName = MelmeTro.includes.infoModal_rst.GetPathPart<string>(text, 284, 299);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "exp"))
                {
                    expressionValue = new FormatParser(text, element);
                }
                else
                {
                    throw new SourceSyntaxException("mirorel:if", MessageFormatter.Concat<string, string, string>("Unknown attribute ", name, ".", 'ǣ', 463), element);
                }
            }

            // Only attr or exp is required; item, value, operator and action are optional. If both
            // attr and exp are given, EvaluateCondition uses exp and ignores attr.
            if (attrExpression == null && expressionValue == null)
            {
                throw new SourceSyntaxException("mirorel:if", "Attribute 'attr' or 'exp' must be specified for mirorel:if.", element);
            }
        }

        /// <summary>
        ///     Given two strings compare based on the operator.
        /// </summary>
        /// <param name="actual">first value.</param>
        /// <param name="expected">second value.</param>
        /// <returns>the comparison based on operator.</returns>
        private bool Compare(string actual, string expected)
        {
            // The three string operators are decided here, before any numeric parse is attempted,
            // so "1.0" equals "1" is false.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(operatorName, "equals", 203, 182))
            {
                return MelmeTro.unauth_rst.StringsEqual<string, string>(actual, expected, 656, 749);
            }

            if (MelmeTro.unauth_rst.StringsEqual<string, string>(operatorName, "equalsignorecase", 804, 857))
            {
                return ByteConverter.EqualsOrdinalIgnoreCase(actual, expected);
            }

            if (MelmeTro.unauth_rst.StringsEqual<string, string>(operatorName, "notequals", 471, 426))
            {
                return !MelmeTro.unauth_rst.StringsEqual<string, string>(actual, expected, 490, 407);
            }

            // Other operators try a numeric comparison first. For example, "9" lessthan "10"
            // parses to 9 < 10 and returns true, whereas CompareTo would order "9" after "10". An
            // operator other than lessthan or greaterthan leaves result false.
            bool result = false;
            try
            {
                double left = AsnNull.ParseDouble<string>(actual, 371, 324);
                double right = AsnNull.ParseDouble<string>(expected, 882, 837);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(operatorName, "lessthan", 145, 236))
                {
                    if (left < right)
                    {
                        return true;
                    }
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(operatorName, "greaterthan", 431, 466))
                {
                    if (left > right)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Reached when either value fails to parse as a number. It falls back to string
                // ordering: CompareValues for lessthan and CompareTo for greaterthan. For example,
                // "apple" greaterthan "banana" gives a negative CompareTo and so false.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(operatorName, "lessthan", 940, 977))
                {
                    if (SetElement.CompareValues<string, string>(actual, expected, 'Ƹ', 474) < 0)
                    {
                        result = true;
                    }
                }
                else if (operatorName.Equals("greaterthan"))
                {
                    if (actual.CompareTo(expected) > 0)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        ///     Runs the child keywords when the condition holds, otherwise the else branch.
        /// </summary>
        /// <param name="context">page context provided to the script engine.</param>
        public virtual void Execute(RequestContext context)
        {
            context.NotifyExecutor();
            context.SetDepth(element.flags);

            // Evaluate is virtual, so a subclass can substitute its own test while keeping this
            // run logic.
            if (Evaluate(context))
            {
                ObjectStack2 children = element.GetDescendants();
                ArrayListEnumerator cursor = children.CreateCursor();
                while (cursor.HasNext())
                {
                    PathNode2 child = (PathNode2)cursor.Next();
                    // Each child node's tag holds the keyword built for it; nodes without one are
                    // skipped.
                    ElementBase keyword = (ElementBase)child.tag;
                    if (keyword != null)
                    {
                        keyword.Execute(context);
                    }
                }

                // The action is applied only when the condition held and after every child has
                // run. "break" and "continue" each throw an exception out of Execute; any other
                // action text is ignored.
                if (actionName != null)
                {
                    if (ByteConverter.EqualsOrdinalIgnoreCase(actionName, "break"))
                    {
                        throw new BreakOutsideLoopException(element);
                    }

                    if (ByteConverter.EqualsOrdinalIgnoreCase(actionName, "continue"))
                    {
                        throw new BreakException(element);
                    }
                }
            }
            else if (elseBranch != null)
            {
                // The else keyword runs only when the condition is false and SetElse has attached
                // one.
                elseBranch.Execute(context);
            }
        }

        protected internal virtual bool Evaluate(RequestContext context)
        {
            return EvaluateCondition(this, context);
        }

        /// <summary>
        /// Static and taking the statement explicitly, so CheckStatement.EvaluateCheck can fall
        /// back to it for its attribute form.
        /// </summary>
        public static bool EvaluateCondition(IfStatement statement, RequestContext context)
        {
            bool result = false;

            if (statement.expressionValue != null)
            {
                string expression = statement.expressionValue.Render(context);
                // The cache is keyed by the rendered expression text and shared by every instance,
                // so repeated text skips parsing and evaluation.
                if (expressionCache.ContainsKey(expression))
                {
                    result = expressionCache.Get(expression);
                }
                else
                {
                    try
                    {
                        Expression parsed = Expression.BuildTokens(expression, 1);
                        try
                        {
                            string evaluated = parsed.Evaluate(null);
                            try
                            {
                                // If ToBoolean rejects the evaluated text with a
                                // LocalizedException, any non-empty result counts as true and an
                                // empty or null one as false.
                                result = StringUtil.ToBoolean(evaluated, false);
                            }
                            catch (LocalizedException)
                            {
                                result = !StringUtil.IsNullOrEmpty(evaluated);
                            }
                        }
                        catch (ExpressionException ex)
                        {
                            // Evaluation failures are reported as SourceSyntaxException naming the
                            // expression. A result is cached only after evaluation succeeds.
                            throw new SourceSyntaxException("mirorel:if", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Failed to eval expression: ", expression, ". Error: ", StringUtil.GetMessage(ex), 'Ƣ', 395), statement.element);
                        }

                        expressionCache.Put(expression, result);
                    }
                    catch (ExpressionException ex)
                    {
                        // Parse failures from BuildTokens are reported separately from evaluation
                        // failures, with the same exception type.
                        throw new SourceSyntaxException("mirorel:if", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Cannot parse expression: ", expression, ". Error: ", StringUtil.GetMessage(ex), 'Õ', 252), statement.element);
                    }
                }
            }
            else
            {
                FeedElement item = null;
                string attributeName = null;

                if (statement.itemExpression != null)
                {
                    item = context.TryFindItem(statement.itemExpression.Render(context));
                }

                if (statement.attrExpression != null)
                {
                    // An attr of the form "order.total" names the item before the dot and the
                    // attribute after it. This overrides any item found from the item attribute.
                    int dot = ResponseState.FindCharIndex<string>(statement.attrExpression.Render(context), '.', 'ϯ', 'ϓ');
                    if (dot != -1)
                    {
                        item = context.TryFindItem(Annotation.SliceText<string>(statement.attrExpression.Render(context), 0, dot, 143, 'Õ'));
                        attributeName = SyncStatusTable.SubstringFrom<string>(statement.attrExpression.Render(context), dot + 1, 484, 489);
                    }
                    else
                    {
                        // Without a dot, the attribute is read from the item named by the item
                        // attribute or, if there is none, from the context's current result item.
                        attributeName = statement.attrExpression.Render(context);
                        if (statement.itemExpression == null)
                        {
                            item = context.PeekResultItem();
                        }
                    }
                }

                // A missing item is an answer in itself for three operators: "null" gives true,
                // "hasvalue" gives false, and "notnull" leaves result false. Every other operator
                // throws, naming the item or attribute that was looked up.
                if (item == null)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(statement.operatorName, "null", 805, 856))
                    {
                        result = true;
                    }
                    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(statement.operatorName, "hasvalue", 332, 305))
                    {
                        result = false;
                    }
                    else if (!MelmeTro.unauth_rst.StringsEqual<string, string>(statement.operatorName, "notnull", 138, 247))
                    {
                        string subject = "";
                        if (statement.itemExpression != null)
                        {
                            subject = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Item ", statement.itemExpression.Render(context), 38, '\u001F');
                        }
                        else if (statement.attrExpression != null)
                        {
                            subject = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Attribute ", statement.attrExpression.Render(context), 819, '̊');
                        }

                        throw new SourceSyntaxException("mirorel:if", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(subject, " does not exist, only null and notnull operators can be evaluated.", 234, 'Ó'), statement.element);
                    }
                }
                else if (attributeName != null)
                {
                    string actual = null;
                    int count = item.CountValues(attributeName);
                    string expected = statement.valueExpression != null ? statement.valueExpression.Render(context) : null;

                    // When the attribute has at least one value and the value expression renders
                    // non-null, Compare decides, whatever the operator. For example, count 1,
                    // value "5", operator lessthan, stored "3" gives true.
                    if (count > 0 && expected != null)
                    {
                        actual = item.GetValue(attributeName);
                        result = statement.Compare(actual, expected);
                    }
                    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(statement.operatorName, "null", 682, 727))
                    {
                        // With operator "null", only an attribute with no values gives true.
                        if (count == 0)
                        {
                            result = true;
                        }
                    }
                    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(statement.operatorName, "notnull", 525, 624))
                    {
                        // With operator "notnull", any count above zero gives true.
                        if (count > 0)
                        {
                            result = true;
                        }
                    }
                    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(statement.operatorName, "hasvalue", 341, 296))
                    {
                        // "hasvalue" needs GetValue to return a non-empty string; an attribute
                        // that exists with an empty value gives false.
                        actual = item.GetValue(attributeName);
                        if (actual != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(actual, "", 420, 473))
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        // Comparison operators reach here only when the attribute has no values or
                        // the value expression is missing or renders null. Each case throws
                        // instead of returning false.
                        if (count > 1)
                        {
                            throw new SourceSyntaxException("mirorel:if", MessageFormatter.Concat<string, string, string>("The attribute '", attributeName, "' has more than one value. It cannot be compared with a single value.", 'Ɖ', 421), statement.element);
                        }

                        if (actual == null)
                        {
                            throw new SourceSyntaxException("mirorel:if", MessageFormatter.Concat<string, string, string>("The attribute '", attributeName, "' does not exist.", 'Ǚ', 501), statement.element);
                        }

                        throw new SourceSyntaxException("mirorel:if", string.Concat(new object[] { "The value '", statement.valueExpression, "' against which the attribute '", attributeName, "' was being compared evaluates to null." }), statement.element);
                    }
                }
                else
                {
                    // An item found with no attribute name supports only existence tests:
                    // "notnull" gives true, "null" gives false, and anything else throws.
                    if (statement.operatorName.Equals("notnull"))
                    {
                        result = true;
                    }
                    else if (!statement.operatorName.Equals("null"))
                    {
                        throw new SourceSyntaxException("mirorel:if", "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", statement.element);
                    }
                }
            }

            return result;
        }

        /// <summary>
        ///     Sets the keyword executed when the condition does not hold.
        /// </summary>
        /// <param name="node">Node of the else keyword.</param>
        public void SetElse(PathNode2 node)
        {
            // Nodes whose tag is not an ElseHandler are ignored. An accepted node is removed from
            // this element's children, so it is reached through elseBranch rather than as an
            // ordinary child.
            if (node.tag is ElseHandler)
            {
                element.RemoveChild(node);
                elseBranch = (ElseHandler)node.tag;
            }
        }

        /// <summary>
        ///     Sets up this KeyWord.
        /// </summary>
        /// <param name="item">Item compared via eval or equal.</param>
        /// <param name="name">Name of the attribute.</param>
        /// <param name="oper">Operator used to compare two items.</param>
        /// <param name="value">Value against which the attribute value should be compared.</param>
        /// <param name="exp">Expression to evaluate.</param>
        /// <param name="act">Optional action to take ( break, continue ).</param>
        public IfStatement(string item, string name, string oper, string value, string exp, string act)
        {
            // Each null argument leaves its field at the default, so operatorName stays "notnull".
            // Expressions are built without a node, and no attr-or-exp check is made here.
            if (item != null)
            {
                itemExpression = new FormatParser(item, (PathNode2)null);
            }

            if (name != null)
            {
                attrExpression = new FormatParser(name, (PathNode2)null);
            }

            if (oper != null)
            {
                operatorName = oper;
            }

            if (value != null)
            {
                valueExpression = new FormatParser(value, (PathNode2)null);
            }

            if (exp != null)
            {
                expressionValue = new FormatParser(exp, (PathNode2)null);
            }

            if (act != null)
            {
                actionName = act;
            }
        }

        /// <summary>
        ///     Generate the code that needs to be provided outside of the <c>execute()</c> function,
        ///     such as member variable and method definitions.
        /// </summary>
        public void Compile(CodeBuilder builder)
        {
            // Only DefaultCodeBuilder is supported. Others get ThrowUnsupported with an empty
            // keyword name, whereas CheckStatement passes its own name.
            if (builder is DefaultCodeBuilder)
            {
                CompileCode((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowUnsupported("");
            }
        }

        /// <summary>
        ///     Generate the code corresponding to the XML within the current script's tag.
        /// </summary>
        /// <param name="builder">generator for generating code.</param>
        private void CompileCode(DefaultCodeBuilder builder)
        {
            // A source comment is written only when a script node exists.
            if (element != null)
            {
                builder.WriteCommentFor(element).NewLine();
            }

            // EmitHeader writes the opening "if (...) {" and indents. Everything after it is
            // emitted inside that block until the closing brace.
            EmitHeader(builder);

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

            // The break or continue throw is emitted after the compiled children and inside the if
            // block, matching the run-time order in Execute.
            if (actionName != null)
            {
                if (ByteConverter.EqualsOrdinalIgnoreCase(actionName, "break"))
                {
                    builder.Write("throw new MIRORELBreakException(null)").EndStatement();
                }

                if (ByteConverter.EqualsOrdinalIgnoreCase(actionName, "continue"))
                {
                    builder.Write("throw new MIRORELContinueException(null)").EndStatement();
                }
            }

            // The if block is closed and an else block opened at the same indentation. The closing
            // brace written after it then ends whichever block is open.
            if (elseBranch != null)
            {
                builder.Outdent().Write("} else {").NewLine().Indent();
                elseBranch.Compile(builder);
            }

            builder.Outdent().Write("}").NewLine();
        }

        /// <summary>
        ///     Writes the condition that opens the generated block.
        /// </summary>
        /// <param name="builder">code generator to generate code to process this keyword.</param>
        protected internal virtual void EmitHeader(DefaultCodeBuilder builder)
        {
            builder.Write("if (MIRORELIfKeyWord.Exec(");
            // The six values are written in the order of the six-string constructor's parameters
            // (item, name, oper, value, exp, act), so the generated code rebuilds an equivalent
            // keyword. CheckStatement appends a seventh.
            builder.WriteConstructorCall("MIRORELIfKeyWord", new object[] { itemExpression, attrExpression, operatorName, valueExpression, expressionValue, actionName }).Write(", ");
            builder.WriteContextVariable().Write(")) {").NewLine().Indent();
        }

        /// <summary>
        /// Shared by every IfStatement and subclass and keyed by rendered expression text. Entries
        /// are added only after a successful evaluation.
        /// </summary>
        private static LruCache<string, bool> expressionCache = new LruCache<string, bool>();
    }
}
