/*
 * INSERT statement node, built either empty from a context or by parsing. Parsing reads INTO and
 * the table name, then one of DEFAULT VALUES, a column list between Egd.c and Egd.g, or no list.
 * It then takes either a SELECT, whose column count must match a non-empty list, or a VALUES
 * clause whose values fill the listed columns in order. The column list lives in the inherited
 * dpg; the insert-select, the DEFAULT VALUES flag and a condition live in an aH.abd state. WM
 * deep-copies these through nY, and WG visits the statement first and then each column.
 */
namespace kwo170n
{
    public class EFS : ERE
    {
        /// <summary>
        /// Statement keyword, set to INSERT by both constructors and returned by S(); the subclass
        /// EFv sets it again.
        /// </summary>
        protected string w;
        private aH.abd state;

        public EFS(njv context)
        : base(context)
        {
            state = new aH.abd();
            w = "INSERT";
            state.f = false;
        }

        /// <summary>
        /// The statement is visited before its columns. dpg must be non-null here, because its
        /// enumerator is taken without a check.
        /// </summary>
        public override void WG(nSg visitor)
        {
            visitor.kt((ERE)this);
            CloneableListEnumerator<ERj> enumerator = (CloneableListEnumerator<ERj>)dpg.g();
            try
            {
                while (enumerator.MoveNext())
                {
                    ERj column = enumerator.i;
                    column.WG(visitor);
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

        /// <summary>
        /// Falls back to the base list only when dpg is null.
        /// </summary>
        public override CloneableList<ERj> nt()
        {
            if (dpg != null)
            {
                return dpg;
            }

            return base.nt();
        }

        public override void Wd(CloneableList<ERj> columns)
        {
            dpg = columns;
        }

        public string S()
        {
            return w;
        }

        public EFS(EgS parser, njv context)
        : base(context)
        {
            state = new aH.abd();
            w = "INSERT";
            state.f = false;
            // This first token is discarded before ParseTable requires INTO.
            parser.S();
            ParseTable(parser);
            object next = parser.g();
            // DEFAULT must be followed by VALUES and sets the flag. The token Egd.c opens a column
            // list that must close with Egd.g. Any other token leaves an empty column list.
            if (EwT.t<object, object>(next as Egd, "DEFAULT", 706, 767))
            {
                parser.S();
                parser.N("VALUES");
                state.f = true;
            }
            else if (EwT.t<object, object>((Egd)next, Egd.c, 706, 767))
            {
                parser.u(Egd.c.G);
                dpg = Edd.B(parser, (ERE)this);
                parser.u(Egd.g.G);
            }
            else
            {
                dpg = new CloneableList<ERj>();
            }

            object following = parser.g();
            // The counts are compared only when a column list was given. For example, 3 listed
            // columns with a 2-column SELECT throws, while an empty list accepts a SELECT of any
            // width.
            if (EwT.t<object, object>((Egd)following, "SELECT", 163, 158))
            {
                state.Q = Edd.PP(parser, context) as EFC;
                if (dpg.v() > 0 && state.Q.nt().v() != dpg.v())
                {
                    throw parser.m(Asn1Codec.ErrorFactory2.Format("SQL column count does not match.", new object[0]));
                }

                // Each position up to the list length is checked, and '*' on either side is
                // rejected.
                for (int index = 0; index < dpg.v(); index++)
                {
                    if (StringEqualsProxy.Q<string, string>(dpg.u(index).f(), "*", 160, 154) || StringEqualsProxy.Q<string, string>(state.Q.nt().u(index).f(), "*", 12, 54))
                    {
                        throw Asn1Codec.ErrorFactory2.Y("QueryException", "Column name '*' cannot be used for INSERT-SELECT query.", new object[0]);
                    }
                }
            }
            else if (!v())
            {
                // This branch runs only without DEFAULT VALUES; after the values are parsed, Edd.J
                // is called with the parser.
                ParseValues(parser);
                Edd.J(this, parser);
            }
        }

        public override ERQ nU()
        {
            return (ERQ)state.O;
        }

        public override void Wj(ERQ condition)
        {
            state.O = condition;
        }

        /// <summary>
        /// Further conditions are ANDed with the existing one using BooleanOperator.t.
        /// </summary>
        public override void Wb(ERQ condition)
        {
            if (state.O == null)
            {
                state.O = condition;
            }
            else
            {
                // The existing condition becomes the left operand, so conditions accumulate left
                // to right.
                state.O = new ERB(state.O, BooleanOperator.t, condition);
            }
        }

        public override object nY()
        {
            EFS copy = new EFS((njv)null);
            copy.WM(this);
            return copy;
        }

        /// <summary>
        /// Members are copied with nY, so the copy owns its own SELECT, column list and condition
        /// objects; members that are null stay null.
        /// </summary>
        protected override void WM(ERE source)
        {
            base.WM(source);
            EFS other = (EFS)source;
            w = other.w;
            state.Q = other.state.Q == null ? null : (EFC)other.state.Q.nY();
            dpg = other.dpg == null ? null : (CloneableList<ERj>)other.dpg.nY();
            state.f = other.state.f;
            state.O = other.state.O == null ? null : (ERQ)other.state.O.nY();
        }

        /// <summary>
        /// Edd.L's part at index 2 is the object name and must not fail the StringTools.jd check.
        /// Parts 0 and 1 precede it in the StatementTable, and the name is passed twice.
        /// </summary>
        private void ParseTable(EgS parser)
        {
            parser.u("INTO");
            string[] parts = (string[])Edd.L(parser, commandDialect);
            if (StringTools.jd(parts[2]))
            {
                throw parser.m(Asn1Codec.ErrorFactory2.Format("Expected table name but statement ended prematurely.", new object[0]));
            }

            commandObjectName = parts[2];
            commandTable = new StatementTable(parts[0], parts[1], commandObjectName, commandObjectName);
        }

        /// <summary>
        /// Performs the same DEFAULT VALUES check as the parsing constructor and reports whether it
        /// matched.
        /// </summary>
        private bool TryParseDefaultValues(EgS parser)
        {
            object next = parser.g();
            if (EwT.t<object, object>(next as Egd, "DEFAULT", 567, 522))
            {
                parser.S();
                parser.N("VALUES");
                state.f = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each value replaces the EFg at its position with a new EFg that keeps the name and
        /// carries that value, so dpg must hold EFg entries. With an empty list, the first value
        /// already throws. Example: columns (a, b) with VALUES (1, 2) set a=1 and b=2 and leave
        /// index at 2, which passes the final count check.
        /// </summary>
        private void ParseValues(EgS parser)
        {
            if (!EwT.t<object, object>(parser.S(), "VALUES", 123, 70))
            {
                throw parser.m(Asn1Codec.ErrorFactory2.Format("Expected 'VALUES'. Found: {0}", new object[] { parser.K() }));
            }

            if (!EwT.t<object, object>(parser.S(), "(", 113, 76))
            {
                throw parser.m(Asn1Codec.ErrorFactory2.Format("Expected '('. Found: {0}", new object[] { parser.K() }));
            }

            int index = 0;
            while (true)
            {
                SqlExpressionNode value = (SqlExpressionNode)Edd.N(parser, this);
                if (value == null)
                {
                    throw parser.m(Asn1Codec.ErrorFactory2.Format("Expected value but statement ended prematurely.", new object[0]));
                }

                // A value that parsed as an EFg is turned into an EgM literal of kind k that holds
                // its name.
                if (value is EFg)
                {
                    value = new EgM(SqlLiteralKind.k, ((ERj)value).f());
                }

                if (index >= dpg.v())
                {
                    throw parser.m(Asn1Codec.ErrorFactory2.Format("VALUE clause has more values than the column list.", new object[0]));
                }

                EFg column = (EFg)dpg.u(index);
                column = new EFg(((ERj)column).f(), value);
                dpg.D(index, column);
                index++;
                // A comma continues the loop and is consumed; any other token ends the loop, and
                // the closing Egd.g is then required.
                if (!EwT.t<object, object>(parser.g(), ",", 182, 139))
                {
                    break;
                }

                parser.S();
            }

            parser.u(Egd.g.G);
            if (index < dpg.v())
            {
                throw parser.m(Asn1Codec.ErrorFactory2.Format("VALUE clause has fewer values than the column list.", new object[0]));
            }
        }

        public EFC D()
        {
            return state.Q as EFC;
        }

        public void B(EFC select)
        {
            state.Q = select;
        }

        public bool v()
        {
            return state.f;
        }
    }
}
