/*
 * Column reference node, optionally tied to a StatementTable, with an alias and an optional value
 * expression; EFS uses that value for the value assigned to a column. Every public overload
 * funnels into the private constructor, and those without an alias reuse the name and set hasAlias
 * to false. The table is passed through nY when it is stored and again when no returns it.
 */
using System;

namespace kwo170n
{
    public class EFg : ERj, ISqlVisitable
    {
        protected readonly StatementTable dpo;
        private readonly SqlExpressionNode value;
        private readonly bool hasAlias;

        public EFg(string name)
        : this(null, name, name, null, false)
        {
        }

        public EFg(string name, string alias)
        : this(null, name, alias, null, true)
        {
        }

        public EFg(string name, SqlExpressionNode value)
        : this(null, name, name, value, false)
        {
        }

        public EFg(string name, string alias, SqlExpressionNode value)
        : this(null, name, alias, value, true)
        {
        }

        public EFg(StatementTable table, string name)
        : this(table, name, name, null, false)
        {
        }

        public EFg(StatementTable table, string name, string alias)
        : this(table, name, alias, null, true)
        {
        }

        /// <summary>
        /// Because this overload takes an alias, it marks hasAlias true.
        /// </summary>
        public EFg(StatementTable table, string name, string alias, SqlExpressionNode value)
        : this(table, name, alias, value, true)
        {
        }

        public EFg(StatementTable table, string name, SqlExpressionNode value)
        : this(table, name, name, value, false)
        {
        }

        private EFg(StatementTable table, string name, string alias, SqlExpressionNode value, bool hasAlias)
        : base(name, alias)
        {
            dpo = table == null ? null : (StatementTable)table.nY();
            this.value = value;
            this.hasAlias = hasAlias;
        }

        public override SqlExpressionNode nq()
        {
            return value;
        }

        /// <summary>
        /// Edd.m decides whether value qualifies, and f() depends on this answer before it casts
        /// value to EgM.
        /// </summary>
        public override bool nG()
        {
            return Edd.m(value);
        }

        /// <summary>
        /// Returns true only when the value's literal has kind SqlLiteralKind.y. A null value, or
        /// any exception while evaluating it, gives false.
        /// </summary>
        public override bool nd()
        {
            try
            {
                SqlExpressionNode expression = nq();
                if (expression != null)
                {
                    return expression.nn().J() == SqlLiteralKind.y;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        public override object nY()
        {
            EFg copy = new EFg(dpo, ((ERj)this).f(), P(), value, hasAlias);
            copy.WF(this);
            return copy;
        }

        public override bool Equals(string name)
        {
            if (StringTools.jd(name))
            {
                return false;
            }

            return Ek.p(name, ((ERj)this).f());
        }

        public override bool np()
        {
            return false;
        }

        /// <summary>
        /// Always returns the empty literal from SqlLiteral.L(), and np() is always false.
        /// </summary>
        public override SqlLiteral nn()
        {
            return (SqlLiteral)SqlLiteral.L();
        }

        /// <summary>
        /// This f() hides the inherited name accessor, which is why the class calls ((ERj)this).f()
        /// for the column name. It returns the EgM's Q() when nG() holds and null otherwise; a Q()
        /// that is not a string also gives null.
        /// </summary>
        public string f()
        {
            if (nG())
            {
                return ((EgM)value).Q() as string;
            }

            return null;
        }

        public override StatementTable no()
        {
            return dpo == null ? null : (StatementTable)dpo.nY();
        }

        public override bool nb()
        {
            return hasAlias;
        }
    }
}
