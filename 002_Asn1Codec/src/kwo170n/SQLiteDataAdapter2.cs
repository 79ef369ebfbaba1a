/*
 * Two ETj subclasses move a table to and from a backup table named by ETj.w; their log messages
 * describe drop, rename, merge and clear steps. ETw works through ETa.K and ETa.D, and ETY works
 * through CreateTemporaryTable, ETa.E and ETa.m. Each nA and nl returns early unless P accepts the
 * state value it passes. On success nA sets x to ETj.B, the value nl checks, and nl sets x back to
 * ETj.T. Failures are logged through R only when R is non-null and are never rethrown. ETX returns
 * 0 from cV for every column pair.
 */
using System;

namespace kwo170n
{
    sealed class ETw : ETj
    {
        public ETw(dbops.RealDbDataAccess a_Das, IProviderLog loggerDelegator)
          : base(a_Das, loggerDelegator)
        {
        }

        public override void nA(StatementTable table)
        {
            // Runs only when P accepts ETj.T; on success x becomes ETj.B, the value nl passes to
            // P.
            if (!P(ETj.T))
                return;

            StatementTable backupTable = ETj.w(table);

            try
            {
                ETa.K(j, backupTable);
            }
            catch (Exception ex)
            {
                // A failure here is logged at level 5 and the second step still runs, so a failed
                // first step does not stop the attempt.
                if (R != null)
                {
                    R.q(5, "", "Unable to drop the table '{0}' for backup. Error: {1}", new string[] { table.L(), StringTools.FK(ex) });
                }
            }

            try
            {
                ETa.D(j, table, backupTable);
                x = ETj.B;
            }
            catch (Exception ex)
            {
                // This failure is logged at level 2 and x keeps its old value, so it is not set to
                // ETj.B.
                if (R != null)
                {
                    R.q(2, "", "Unable to rename the table '{0}' for backup. Error: {1}", new string[] { table.L(), StringTools.FK(ex) });
                }
            }
        }

        public override void nl(StatementTable table)
        {
            if (!P(ETj.B))
                return;

            try
            {
                ETa.K(j, table);
            }
            catch (Exception ex)
            {
                if (R != null)
                {
                    R.q(5, "", "Unable to drop the table '{0}' for restoration. Error: {1}", new string[] { table.L(), StringTools.FK(ex) });
                }
            }

            // The backup name comes from ETj.w(table), as in nA, so both methods address the same
            // backup table.
            StatementTable backupTable = ETj.w(table);

            try
            {
                ETa.D(j, backupTable, table);
                x = ETj.T;
            }
            catch (Exception ex)
            {
                if (R != null)
                {
                    R.q(2, "", "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new string[] { table.L(), StringTools.FK(ex) });
                }
            }
        }
    }

    sealed class ETY : ETj
    {
        public ETY(dbops.RealDbDataAccess a_Das, IProviderLog loggerDelegator)
          : base(a_Das, loggerDelegator)
        {
        }

        public override void nA(StatementTable table)
        {
            if (!P(ETj.T))
                return;

            StatementTable backupTable = ETj.w(table);

            try
            {
                // The table returned by CreateTemporaryTable replaces the one from ETj.w, and a
                // failure returns before any merge or change to x.
                backupTable = j.CreateTemporaryTable(table, backupTable, true);
            }
            catch (Exception ex)
            {
                if (R != null)
                {
                    R.q(2, "", "Unable to create the backup table of the '{0}' for backup. Error: {1}", new string[] { table.L(), StringTools.FK(ex) });
                }
                return;
            }

            try
            {
                ETa.E(j, table, backupTable);
                x = ETj.B;
            }
            catch (Exception ex)
            {
                if (R != null)
                {
                    R.q(2, "", "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new string[] { table.L(), StringTools.FK(ex) });
                }
            }
        }

        public override void nl(StatementTable table)
        {
            if (!P(ETj.B))
                return;

            try
            {
                // If this step fails the method returns, so E and v never run and x is not reset
                // to ETj.T.
                ETa.m(j, table);
            }
            catch (Exception ex)
            {
                if (R != null)
                {
                    R.q(2, "", "Unable to clear rows of the original table '{0}'. Error: {1}", new string[] { table.L(), StringTools.FK(ex) });
                }
                return;
            }

            StatementTable backupTable = ETj.w(table);

            try
            {
                ETa.E(j, backupTable, table);
                // v runs only after E succeeds and before x is set; if either throws, x keeps its
                // value.
                v(table);
                x = ETj.T;
            }
            catch (Exception ex)
            {
                if (R != null)
                {
                    R.q(2, "", "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new string[] { table.L(), StringTools.FK(ex) });
                }
            }
        }
    }

    sealed class ETX : ETd
    {
        public ETX(dbops.RealDbDataAccess a_Das, IProviderLog loggerDelegator)
          : base(a_Das, loggerDelegator, 1)
        {
        }

        protected internal override int cV(ColumnDescription left, ColumnDescription right)
        {
            // Every pair of columns gives 0, whatever their contents.
            return 0;
        }
    }
}
