namespace kwo170n
{
    /// <summary>
    /// This class provides support for executing database commands
    /// against the cache connection.
    /// </summary>
    internal abstract class nHM : nLX
    {
        internal nuT d;

        /// <summary>
        /// Execute a query against the cache.
        /// </summary>
        /// <param name="source">The cache connection.</param>
        /// <param name="sql">The native sql statement.</param>
        protected internal System.Data.IDataReader y(nuT source, string sql, int unifiedBehavior)
        {
            System.Data.IDataReader dr;
            try
            {
                // Execute query which returns the result set.
                source.B();
                // KeyInfo is always added so that the reader's schema includes key columns, which
                // nHO reads as IsKey.
                object transformValue_261 = source.f(sql, nLj.w(unifiedBehavior) | System.Data.CommandBehavior.KeyInfo, l);
                dr = transformValue_261 as System.Data.IDataReader;
            }
            catch (System.Exception e)
            {
                // On failure source.O() is called before the error is wrapped, so a failed execute
                // does not leave the source open.
                source.O();
                throw nvB.C(e);
            }

            return dr;
        }

        /// <summary>
        /// Get a DataReader from a prepared statement.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="preparedStatement"></param>
        /// <param name="unifiedBehavior"></param>
        /// <returns></returns>
        protected internal System.Data.IDataReader P(nuT source, string preparedStatement, int unifiedBehavior)
        {
            System.Data.IDataReader dr;
            try
            {
                // Execute query which returns the result set.
                source.B();
                object transformValue_124 = source.K(preparedStatement, nLj.w(unifiedBehavior) | System.Data.CommandBehavior.KeyInfo, l);
                dr = (System.Data.IDataReader)transformValue_124;
            }
            catch (System.Exception e)
            {
                source.O();
                throw nvB.C(e);
            }

            return dr;
        }

        protected internal override IResultCursor tl(IResultCursor schemaStatement)
        {
            schemaStatement = base.tl(schemaStatement);
            // After the base processing, the statement is wrapped in an nju and handed to A.PM for
            // follow-up handling.
            var dbes = new nju(A, this.g(), R);
            dbes.D(schemaStatement);
            A.PM(dbes);
            return schemaStatement;
        }

        // Get a result set from the current execution.
        /// <exception cref="ua"> in case of failure.</exception>
        protected internal IResultCursor a(nuT source, string sql, System.Data.IDataReader dr)
        {
            object dbEnum;
            try
            {
                // -1 is passed as the row limit argument to the result set constructor.
                dbEnum = new dbops.RealDbSingleResultSet(dr, -1, null);
            }
            catch (System.Exception e)
            {
                source.O();
                throw nvB.C(e);
            }

            return (IResultCursor)dbEnum;
        }
    } // nHM
}
