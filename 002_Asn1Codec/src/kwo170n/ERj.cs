/*
 * Base for expression nodes that carry a name and an alias. Its overridable hooks by default
 * report no table, no referenced node, not constant and a result of SqlLiteral.L(). E builds a
 * display string from the table's L() text, a dot and the name, falling back to the alias. Bound
 * column info lives in the inherited R field: a reads it, K sets it, and WF copies it from another
 * node.
 */
namespace kwo170n
{
    public abstract class ERj: SqlExpressionNode, ISqlVisitable
    {
        private Lv.TextPair identifiers = new Lv.TextPair();

        protected ERj(string name, string alias)
        {
            identifiers.j = name;
            identifiers.t = alias;
        }

        public virtual string f()
        {
            return identifiers.j;
        }

        public virtual string P()
        {
            return identifiers.t;
        }

        public virtual StatementTable no()
        {
            ISqlVisitable result = null;
            return (StatementTable)result;
        }

        public string D()
        {
            StatementTable localSchema;
            // Null when no already has no table, which is the default.
            return (localSchema = no()) == null ? null : localSchema.f() as string;
        }


        public string E()
        {
            EF currentString = new EF();
            StatementTable localSchema;
            if ((localSchema = no()) != null)
            {
                currentString.l(localSchema.L());
            }
            // The dot is added only when the table part wrote text, so without a table the name
            // stands alone. For example, table text "t" and name "c" give "t.c" for the final
            // conversion.
            if (currentString.x > 0)
            {
                currentString.l(".");
            }
            if(f() != null)
            {
                currentString.l(f());
            }
            else
            {
                // The alias is used only when the name is null. With both null, only the table
                // part and its dot remain.
                if(P() != null) 
                {
                    currentString.l(P());
                }
            }
            return nXk.Y<object>(currentString, 542, 'ɓ') as string;
        }

        public virtual SqlExpressionNode nq()
        {
            SqlExpressionNode result = null;
            return result;
        }

        public virtual bool nG()
        {
            bool result = false;
            return result;
        }

        public virtual bool nd()
        {
            bool result = true;
            return result;
        }

        public virtual SqlLiteral r()
        {
            SqlExpressionNode localJoin;
            // With no node from nq, which is null by default, the result is SqlLiteral.L().
            return (localJoin = nq()) == null ? SqlLiteral.L() : localJoin.nn();
        }

        public virtual SqlExpressionNode nj()
        {
            SqlExpressionNode result = null;
            return result;
        }

        /// <summary>
        /// False whenever the name or the alias is null; otherwise true only when the StringEqualsProxy.Q check
        /// fails.
        /// </summary>
        public virtual bool nb()
        {
            bool result = false;
            // A null name or alias skips the comparison.
            if (f() != null && P() != null)
            {
                if ( StringEqualsProxy.Q<string, string>(f(), P(), 864, 858) )
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        public BoundColumnInfo a()
        {
            return R as BoundColumnInfo;
        }

        public void K(BoundColumnInfo value)
        {
            this.R = value;
        }

        public abstract bool Equals(string other);

        public void WG(nSg visitor)
        {
            visitor.kt(this);
        }

        protected override void WF(SqlExpressionNode other)
        {
            // The cast throws when other is not an ERj. Only R is carried over, and x is left as
            // it is.
            ERj local = (ERj)other;
            this.R = local.R;
        }
    }
}
