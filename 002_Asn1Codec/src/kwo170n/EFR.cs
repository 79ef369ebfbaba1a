/*
 * Function-call expression node with a name, an alias, an argument list and optional EFO options.
 * When no alias is passed, BuildAlias derives one from the name and the arguments, joining parts
 * with underscores and recursing into nested calls through AliasPart; hasAlias records whether the
 * caller supplied the alias. nn evaluates by asking the bound owner's converter for a value and
 * wraps it as a literal of kind k. nY copies name, alias, arguments, hasAlias and options into a
 * new instance, and WF then copies the base state.
 */
namespace kwo170n
{
    public sealed class EFR : ERj, ISqlVisitable
    {
        public const string i = "fn ";
        private readonly bool hasAlias;
        private readonly EFO options;

        /// <summary>
        /// Overloads without an alias get theirs from BuildAlias and set hasAlias to false;
        /// overloads that take an alias set it to true.
        /// </summary>
        public EFR(string name, CloneableList<SqlExpressionNode> arguments)
            : this(name, BuildAlias(name, arguments), arguments, false, null)
        {
        }

        public EFR(string name, CloneableList<SqlExpressionNode> arguments, EFO options)
            : this(name, BuildAlias(name, arguments), arguments, false, options)
        {
        }

        public EFR(string name, string alias, CloneableList<SqlExpressionNode> arguments)
            : this(name, alias, arguments, true, null)
        {
        }

        public EFR(string name, string alias, CloneableList<SqlExpressionNode> arguments, EFO options)
            : this(name, alias, arguments, true, options)
        {
        }

        /// <summary>
        /// The argument list is stored in the n field of a Rug.A holder; K reads it back with "as",
        /// so it returns null if n holds some other type.
        /// </summary>
        private Rug.A argumentsHolder = new Rug.A();

        private EFR(string name, string alias, CloneableList<SqlExpressionNode> arguments, bool hasAlias, EFO options)
            : base(name, alias)
        {
            argumentsHolder.n = arguments;
            this.hasAlias = hasAlias;
            this.options = options;
        }

        /// <summary>
        /// Returns false when StringTools.jd is true for the name; otherwise Ek.p compares the name
        /// with f().
        /// </summary>
        public override bool Equals(string name)
        {
            if (StringTools.jd(name))
            {
                return false;
            }

            return Ek.p(name, f());
        }

        public CloneableList<SqlExpressionNode> K()
        {
            return argumentsHolder.n as CloneableList<SqlExpressionNode>;
        }

        public EFO u()
        {
            return options;
        }

        public override bool np()
        {
            return false;
        }

        public override SqlLiteral nn()
        {
            // Without an owner or owner.T there is nothing to evaluate, so the empty result from
            // SqlLiteral.L() is returned.
            BoundColumnInfo owner = (BoundColumnInfo)a();
            if (owner == null || owner.T == null)
            {
                return (SqlLiteral)SqlLiteral.L();
            }

            // Any exception from the converter is swallowed and text stays the empty string, so a
            // failing kU still produces a literal of kind k.
            object text = "";
            try
            {
                text = ((IColumnValueConverter)owner.T).kU(null);
            }
            catch (System.Exception)
            {
            }

            return new SqlLiteral(SqlLiteralKind.k, ConcatProxy.K<object, object>(text, "", '̌', 'ͳ'));
        }

        /// <summary>
        /// nb() passes hasAlias along, so an alias that was derived stays marked as derived in the
        /// copy.
        /// </summary>
        public override object nY()
        {
            EFR copy = new EFR(f(), P(), K(), nb(), options);
            copy.WF(this);
            return copy;
        }

        public override bool nb()
        {
            return hasAlias;
        }

        /// <summary>
        /// Tests the function name f() against the constant i through Fwa.K.
        /// </summary>
        public bool X()
        {
            return Fwa.K<string, string>(f(), i, '͔', 791);
        }

        /// <summary>
        /// With a null name the builder stays empty and the arguments are never read; otherwise the
        /// name comes first. For name SUM with one argument, the builder holds SUM, then "_", then
        /// that argument's AliasPart text. The result is the nXk.Y output for the builder.
        /// </summary>
        private static string BuildAlias(string name, CloneableList<SqlExpressionNode> arguments)
        {
            EF builder = new EF();
            if (name != null)
            {
                builder.l(name);
                CloneableListEnumerator<SqlExpressionNode> enumerator = (CloneableListEnumerator<SqlExpressionNode>)arguments.g();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        SqlExpressionNode argument = enumerator.i;
                        // EgM arguments are skipped unless the StringTools.Fb check on "EXPR" and the name
                        // passes.
                        if (argument is EgM && !StringTools.Fb("EXPR", name))
                        {
                            continue;
                        }

                        string part = AliasPart(argument);
                        // A part is appended only when it is non-null and aR.h returns a positive
                        // value for it. AliasPart is then called a second time for the text that
                        // is appended, so a nested call's alias is built twice.
                        if (part != null && aR.h<string>(part, '˘', 'ʽ') > 0)
                        {
                            builder.l("_").l(AliasPart(argument));
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }

            return (string)nXk.Y<object>(builder, 1008, 'ν');
        }

        /// <summary>
        /// The EFR test must come before the ERj test because EFR derives from ERj; otherwise
        /// nested calls would be handled as plain names. EFa pairs give "left_right" built
        /// recursively, EgM nodes give their literal's T("") text only when np() is true, and any
        /// other node gives the empty string.
        /// </summary>
        private static string AliasPart(SqlExpressionNode expression)
        {
            if (expression is EFR)
            {
                EFR function = (EFR)expression;
                return BuildAlias(function.f(), function.K());
            }

            if (expression is ERj)
            {
                return NormalizeName(((ERj)expression).f());
            }

            if (expression is EFa)
            {
                EFa pair = (EFa)expression;
                object left = pair.w();
                object right = pair.O();
                EF builder = new EF();
                builder.l(AliasPart((SqlExpressionNode)left)).l("_").l(AliasPart((SqlExpressionNode)right));
                return (string)nXk.Y<object>(builder, 27, 'V');
            }

            if (expression is EgM && expression.np())
            {
                return expression.nn().T("");
            }

            return "";
        }

        /// <summary>
        /// Rebuilds the name one character at a time; each character is either appended as is or
        /// passed through StringTools.KZ first, depending on the StringTools.KA and StringTools.FY checks.
        /// </summary>
        private static string NormalizeName(string name)
        {
            object result = "";
            // name must be non-null, because name.Length is read without a check.
            for (int index = 0; index < name.Length; index++)
            {
                // Because StringTools.FY tests the text built so far, the choice for one character
                // can depend on the characters before it.
                bool keepCharacter = StringTools.KA(RBg.m<string>(name, index, 'ʹ', '\u0378')) || StringTools.FY((string)result);
                if (!keepCharacter)
                {
                    result = TwoPartConcatProxy.B<string, string>(result as string, StringTools.KZ(RBg.m<string>(name, index, 'Ƣ', 'Ʈ')), 'Ș', 520);
                }
                else
                {
                    result = ConcatProxy.K<object, object>(result as string, RBg.m<string>(name, index, 'ȅ', 'ȉ'), 'ʫ', '˔');
                }
            }

            return (string)result;
        }
    }
}
