/*
 * Fetches rows into an nid through a command that is built and used under a lock on the connection
 * object. It also builds SQL that selects from a table with one numbered parameter per given
 * column. M disposes its command in a finally block and never returns null.
 */
using System;
using System.Data;
using System.Data.Common;

namespace kwo170n
{
    sealed class ETT : ETv
    {
        public ETT(dbops.RealDbDataAccess a_Das, IProviderLog loggerDelegator)
          : base(a_Das, loggerDelegator)
        {
        }

        public override nid M(IResultCursor source, StatementTable table, ColumnDescription[] rowIdsDesc, niS databaseBuildProperties)
        {
            nid dataContainer;
            DbCommand command = null;

            try
            {
                lock (dbDataAccess.GetDbConnection())
                {
                    command = xo(table, source.GetMetadata(), out DataTable tempTable);
                    niS dBBuildProperties = databaseBuildProperties.i();
                    // A negative W is clamped to zero before y reads it; zero and positive values
                    // pass through unchanged.
                    if (dBBuildProperties.W < 0)
                        dBBuildProperties.W = 0;

                    dataContainer = y(command, tempTable, source, rowIdsDesc, dBBuildProperties);
                }
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            // A null result from y becomes an empty nid, so callers need no null check.
            if (dataContainer == null)
                dataContainer = new nid();
            return dataContainer;
        }

        protected internal override string cz(StatementTable table, ColumnDescription[] columns)
        {
            ISqlVisitable whereExpression = null;

            for (int i = 0; i < columns.Length; i++)
            {
                ISqlVisitable idbLeftExp = new EFg(columns[i].r());
                // Parameter names are 1-based and the condition nests to the left, so columns c1,
                // c2, c3 give ((c1 W @p1) t (c2 W @p2)) t (c3 W @p3).
                EgM iRightExp = new EgM(String.Concat("@p", (i + 1)));

                // The first column starts the expression; each later one is chained to it with
                // BooleanOperator.t.
                if (whereExpression as ERQ == null)
                {
                    whereExpression = new ERX((SqlExpressionNode)(idbLeftExp as EFg), PredicateOperator.W, iRightExp);
                }
                else
                {
                    whereExpression = new ERB((ERQ)whereExpression, BooleanOperator.t, new ERX((SqlExpressionNode)(EFg)idbLeftExp, PredicateOperator.W, iRightExp));
                }
            }


            // With an empty columns array the loop never runs, and Wj receives a null condition.
            ERZ select = new ERZ((njv)null);
            select.Wh(table);
            select.Wj((ERQ)whereExpression);
            string sql = dbDataAccess.BuildNativeSQL(select);
            return sql;
        }
    }
}
