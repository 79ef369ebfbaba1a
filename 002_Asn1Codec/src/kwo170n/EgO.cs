/*
 * Checks that the column qualifiers in a join condition name known tables, and runs checks on a
 * single table. EgB creates one instance for each subquery that has a join. It passes the tables
 * collected from earlier levels as the root list and the subquery's own tables as the second list,
 * and it calls S on each table it walks. Only binary expressions whose two operands are both ERj
 * columns are checked; the other visit methods do nothing.
 */
using System;

namespace kwo170n
{
    /// <summary>
    /// A helper class that defines checks between a physical table and its subqueries.
    /// </summary>
    internal sealed class EgO : nSg
    {
        #region Fields

        /// <summary>
        /// A list of a root physical tables.
        /// </summary>
        private readonly CloneableList<StatementTable> _rootTables;

        /// <summary>
        /// A list of subqueries from the root physical table.
        /// </summary>
        private readonly CloneableList<StatementTable> _subqueries;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EgO"/> class.
        /// </summary>
        /// <param name="rootTables">
        /// A list of physical tables.
        /// </param>
        /// <param name="subqueries">
        /// A list of subqueries.
        /// </param>
        public EgO(CloneableList<StatementTable> rootTables, CloneableList<StatementTable> subqueries)
        {
            // Both lists are held by reference, and EgB adds the subquery list to its root list
            // only after this visitor has run.
            _rootTables = rootTables;
            _subqueries = subqueries;
        }

        #endregion Constructors

        #region Visiting methods

        public void kt(StatementTable table)
        {
        }

        public void kt(ERE expression)
        {
        }

        public void kt(ERj expression)
        {
        }

        public void kt(ERQ expression)
        {
            if (expression is ERX)
            {
                var binaryExpression = expression as ERX;
                // If either operand is not a column, the whole expression is skipped without an
                // error, even when the other side is a column.
                if (!(binaryExpression.Q() is ERj))
                {
                    return;
                }

                if (!(binaryExpression.J() is ERj))
                {
                    return;
                }

                var left = (ERj)binaryExpression.Q();
                var right = (ERj)binaryExpression.J();

                // A column with no qualifier passes; otherwise its qualifier must match a table
                // name or alias in either list. For example, "a.id = b.ref" needs both "a" and "b"
                // to be found.
                var result = left.no() == null
                             || (EgB.r(left.no().N(), _rootTables) || EgB.r(left.no().N(), _subqueries));

                if (!result)
                {
                    throw Asn1Codec.ErrorFactory2.Y(EgB.V, "No table found with the alias '{0}'.", new Object[]
                                                                                   {
                                                                                       left.no().N()
                                                                                   });
                }

                // The right side is checked only after the left one passes, so the error names the
                // first unknown qualifier.
                result = right.no() == null
                         || (EgB.r(right.no().N(), _rootTables) || EgB.r(right.no().N(), _subqueries));

                if (!result)
                {
                    throw Asn1Codec.ErrorFactory2.Y(EgB.V, "No table found with the alias '{0}'.", new Object[]
                                                                                   {
                                                                                       right.no().N()
                                                                                   });
                }
            }
        }

        #endregion Visiting methods

        #region Methods

        /// <summary>
        /// When yA holds, the u() value is checked; otherwise, when yW holds, the joined table is
        /// checked; when neither holds, nothing is checked.
        /// </summary>
        public static void S(StatementTable physicalTable)
        {
            if (physicalTable.yA())
            {
                var condition = physicalTable.u();

                try
                {
                    // The as cast yields null when the value is not an EFC.
                    Egp.S(condition as EFC);
                }
                catch (Exception exc)
                {
                    // Failures are rethrown as ua under "SqlTableRelationChecker" rather than
                    // EgB.V, with the message text taken from StringTools.FK.
                    throw new ua("SqlTableRelationChecker", StringTools.FK(exc));
                }
            }
            else if (physicalTable.yW())
            {
                var joinPhysTable = physicalTable.J();

                try
                {
                    // The joined table J() is wrapped in a new EFZ with one Egi field (named "*")
                    // and empty lists elsewhere, and that EFZ is what Egp.S receives.
                    var rightField = new CloneableList<ERj>();
                    rightField.Add(new Egi());
                    var onClause = new EFZ(rightField, null, null, new CloneableList<EFB>(), new CloneableList<SqlExpressionNode>(),
                                           false, joinPhysTable, new CloneableList<EgM>(), false, null, null, false, null);
                    Egp.S(onClause);
                }
                catch (Exception exc)
                {
                    throw new ua("SqlTableRelationChecker", StringTools.FK(exc));
                }
            }
        }

        #endregion
    }
}
