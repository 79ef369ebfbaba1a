/*
 * Describes one join in a statement: the join kind, the joined StatementTable, an ERQ ON
 * condition, a flag, and whether OUTER is written. The kind, condition and flag live in an ESM.F
 * value held in state, while table and isOuter are readonly fields. f maps the kind to its SQL
 * keyword text and v chooses which table text to print. nY rebuilds through the full constructor,
 * so the copy holds the same table and condition references.
 */
namespace kwo170n
{
    public sealed class EFL : ICopyable
    {
        private readonly StatementTable table;
        private readonly bool isOuter;
        private ESM.F state = new ESM.F();

        public EFL(JoinKind joinType, StatementTable table, ERQ condition, bool flag, bool isOuter)
        {
            state.R = joinType;
            this.table = table;
            state.joinOnCondition = condition;
            state.h = flag;
            this.isOuter = isOuter;
        }

        /// <summary>
        /// The shorter overloads default isOuter to false, and the three-argument one also defaults
        /// the flag to false.
        /// </summary>
        public EFL(JoinKind joinType, StatementTable table, ERQ condition, bool flag)
        : this(joinType, table, condition, flag, false)
        {
        }

        public EFL(JoinKind joinType, StatementTable table, ERQ condition)
        : this(joinType, table, condition, false, false)
        {
        }

        public JoinKind T()
        {
            return state.R;
        }

        /// <summary>
        /// Only LEFT, RIGHT and FULL honour isOuter; for example kind m with isOuter true gives
        /// "LEFT OUTER JOIN". INNER, CROSS and NATURAL ignore it, and any kind not listed yields
        /// the empty string.
        /// </summary>
        public string f()
        {
            if (state.R == JoinKind.m)
            {
                return isOuter ? "LEFT OUTER JOIN" : "LEFT JOIN";
            }

            if (state.R == JoinKind.W)
            {
                return isOuter ? "RIGHT OUTER JOIN" : "RIGHT JOIN";
            }

            if (state.R == JoinKind.r)
            {
                return isOuter ? "FULL OUTER JOIN" : "FULL JOIN";
            }

            if (state.R == JoinKind.a)
            {
                return "INNER JOIN";
            }

            if (state.R == JoinKind.o)
            {
                return "CROSS JOIN";
            }

            if (state.R == JoinKind.i)
            {
                return "NATURAL JOIN";
            }

            // JoinKind.t is the comma form of a join.
            if (state.R == JoinKind.t)
            {
                return ",";
            }

            return "";
        }

        public StatementTable Q()
        {
            return table;
        }

        public ERQ w()
        {
            return state.joinOnCondition;
        }

        /// <summary>
        /// Returns null when there is no table, the yd() text when table.J() is non-null, and f()
        /// otherwise.
        /// </summary>
        public string v()
        {
            if (table == null)
            {
                return null;
            }

            if (table.J() != null)
            {
                return table.yd();
            }

            return table.f();
        }

        public bool O()
        {
            return state.h;
        }

        public bool m()
        {
            return isOuter;
        }

        /// <summary>
        /// All five values are passed back in, so isOuter and the flag survive the copy.
        /// </summary>
        public object nY()
        {
            return new EFL(state.R, table, state.joinOnCondition, state.h, isOuter);
        }
    }
}
