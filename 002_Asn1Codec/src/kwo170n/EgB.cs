using System;

namespace kwo170n
{
    /// <summary>
    /// A helper class that defines checks against an SQL query.
    /// </summary>
    internal sealed class EgB : nSg
    {
        #region Constants

        /// <summary>
        /// A subsystem name.
        /// </summary>
        public const string V = "SqlQueryChecker";

        #endregion Constants

        #region Fields

        /// <summary>
        /// A list of physical tables.
        /// </summary>
        private readonly CloneableList<StatementTable> _physicalTables;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EgB"/> class.
        /// </summary>
        /// <param name="physicalTables">
        /// A list of physical tables.
        /// </param>
        public EgB(CloneableList<StatementTable> physicalTables)
        {
            _physicalTables = physicalTables;
        }

        #endregion Constructors

        #region Visiting methods

        public void kt(StatementTable physicalTable)
        {
            // Build the list of physical tables.
            CloneableList<StatementTable> rootTableList = new CloneableList<StatementTable>();

            // Prepare the visitor.
            EgQ rootTableVisitor = new EgQ(rootTableList, new ConcatProxy());

            // Checks the root table's own relation before collecting its tables, so a broken
            // condition or join is reported under the table relation subsystem first.
            EgO.S(physicalTable);

            try
            {
                physicalTable.WG(rootTableVisitor);
            }
            catch (Exception exc)
            {
                // Any failure inside the visitor is rewrapped under this checker's subsystem name,
                // so callers see one error type per checker.
                throw new ua(V, StringTools.FK(exc));
            }

            // Each pass moves one level down the subquery chain; rootTableList grows by each
            // level's tables, so later joins can name any table from an outer level.
            while (physicalTable.yt())
            {
                ICopyable subQuery = physicalTable.S();

                // Collect the physical tables of the subquery.
                CloneableList<StatementTable> subQueryList = new CloneableList<StatementTable>();
                EgQ subQueryVisitor = new EgQ(subQueryList, new ConcatProxy());
                // The cast has no type check; a subquery that is not an EFL would give null and
                // fail on the next call.
                EFL subPhysicalTable = subQuery as EFL;
                try
                {
                    subPhysicalTable.Q().WG(subQueryVisitor);
                }
                catch (Exception exc)
                {
                    throw new ua(V, StringTools.FK(exc));
                }

                // The join condition is checked before this level's tables are merged into
                // rootTableList, but EgO receives both lists, so either side may name a table from
                // this level.
                if (subPhysicalTable.w() != null)
                {
                    // Check the join against the tables collected so far.
                    EgO joinVisitor = new EgO(rootTableList, subQueryList);
                    try
                    {
                        subPhysicalTable.w().WG(joinVisitor);
                    }
                    catch (Exception exc)
                    {
                        throw new ua(V, StringTools.FK(exc));
                    }
                }

                // The walk continues from the subquery's table, so the loop ends only when a table
                // reports no further subquery.
                physicalTable = subPhysicalTable.Q();
                EgO.S(physicalTable);

                // Add physical tables from the subquery to the list of tables.
                rootTableList.K(subQueryList);
            }
        }

        public void kt(ERE baseExpression)
        {
        }

        public void kt(ERj dataColumn)
        {
            // A column with no table qualifier has no alias to check and is always accepted.
            if (dataColumn.no() == null)
            {
                return;
            }

            var isTableFound = r(dataColumn.no().N(), _physicalTables);
            if (!isTableFound)
            {
                throw Asn1Codec.ErrorFactory2.Y(V, "No table found with the alias '{0}'.", new Object[]
                                                                        {
                                                                            dataColumn.no().N()
                                                                        });
            }
        }

        public void kt(ERQ expression)
        {
            // Only binary expressions are inspected, and only operands that are data columns
            // directly; deeper nesting is not visited here.
            if (expression is ERX)
            {
                var binaryExpression = expression as ERX;

                if (binaryExpression.Q() is ERj)
                {
                    kt((ERj)binaryExpression.Q());
                }

                if (binaryExpression.J() is ERj)
                {
                    kt((ERj)binaryExpression.J());
                }
            }
        }

        #endregion

        /// <summary>
        /// Determines whether the specified alias is in the list or not.
        /// </summary>
        /// <param name="alias">An alias to check.</param>
        /// <param name="physicalTables">A list of physical tables to check in.</param>
        /// <returns>
        ///   <c>true</c> if such alias is in the list; false otherwise.
        /// </returns>
        public static bool r(string alias, CloneableList<StatementTable> physicalTables)
        {
            // An empty table list leaves this false, so any qualified column then fails the check.
            var result = false;

            CloneableListEnumerator<StatementTable> table = physicalTables.g();
            try
            {
                while (table.MoveNext())
                {
                    StatementTable physTable = table.i;
                    // The table name or its alias must match the given alias.
                    if (StringTools.Fg(alias, physTable.N()) || StringTools.Fg(alias, physTable.f()))
                    {
                        result = true;
                        break;
                    }
                }
            }
            finally
            {
                // The enumerator is disposed even when the loop breaks early on a match.
                if (table != null)
                {
                    ((IDisposable)table).Dispose();
                }
            }

            return result;
        }
    }
}
