namespace kwo170n
{
    /// <summary>
    /// Executes a select command against the cache.
    /// </summary>
    internal sealed class nHu : nHM
    {
        // Execute and return Result.
        protected internal override IResultCursor td()
        {
            var cacheDb = A.mE();

            // Holder for the Cache connection.
            object validatedDatabaseConnection = null;

            // Check if db is offline.
            if (A.m("offline", false) || A.m("autocache", false))
            {
                validatedDatabaseConnection = (cacheDb as nHk).ddt;
            }
            else
            {
                validatedDatabaseConnection = ((nHk)cacheDb).ddx;
            }

            var tmp = tY();
            try
            {
                var exec = ((tmp as EFX).Fu().E());
                // F is reset to 0 before it is passed as the behavior flags, so the reader gets
                // only the KeyInfo flag that y adds.
                F = 0;
                object dr = y(validatedDatabaseConnection as nuT, (tmp as EFX).Fu().r(), F);
                object result = this.a((nuT)validatedDatabaseConnection, (string)exec, dr as System.Data.IDataReader);
                return result as IResultCursor;
            }
            catch (System.Exception e)
            {
                (validatedDatabaseConnection as nuT).O();
                throw nvB.C(e);
            }
        } // execute()
    } // nHu
}
