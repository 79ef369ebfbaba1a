/*
 * td issues a "CACHE WITH TRUNCATE" command for the current table. In offline mode it returns an
 * nTM without using any connection. Otherwise it picks or builds a cache connection, binds it to A
 * and stores it on the server as ddx, then runs the parsed statement through nHk.s with no cache
 * file. W contains a path that clears the document's XmlResolver and then loads the document from
 * the string in source.
 */
namespace kwo170n
{
    /// <summary>
    /// Executes a truncating cache command for the current table.
    /// </summary>
    internal sealed class nHi : nHM
    {
        // Execute and return Result.
        protected internal override IResultCursor td()
        {
            object transformValue_000;

            // Check if db is offline.
            if (A.m("offline", false))
            {
                transformValue_000 = new nTM();
            }
            else
            {
                var dbConnection = A.mE();

                object validatedDatabaseConnection;
                // With autocache the server's shared ddt connection is reused; otherwise a new nuT
                // is built from the server's wF and ww and bound to A.
                if (A.m("autocache", false))
                {
                    validatedDatabaseConnection = (dbConnection as nHk).ddt;
                }
                else
                {
                    validatedDatabaseConnection = new nuT((dbConnection as nHk).wF(), (dbConnection as nHk).ww());
                    (validatedDatabaseConnection as nuT).SetConnection(A);
                }

                ((nuT)validatedDatabaseConnection).R = A;

                // When A.mt() is greater than 10, dno is switched off on the chosen connection.
                if (A.mt() > 10)
                {
                    ((nuT)validatedDatabaseConnection).dno = false;
                } // if

                (dbConnection as nHk).ddx = (nuT)validatedDatabaseConnection;

                // The statement text is "CACHE WITH TRUNCATE " followed by R.FK().K(); it is
                // parsed by EFX.m, and its FR node is what s executes.
                var tmp = EFX.m("CACHE WITH TRUNCATE " + R.FK().K());
                // A null l is replaced by a new StatementParameterList, so s always receives a value for this
                // argument.
                transformValue_000 = ((nHk)dbConnection).s(null, (nuT)validatedDatabaseConnection, (tmp as EFX).FR(), l ?? new StatementParameterList());
            }

            return (IResultCursor)transformValue_000;
        } // execute()

        internal static void W<T0, T1>(T0 document, T1 source, int first, int second) where T0 : System.Xml.XmlDocument where T1 : class
        {
            int counter = 0, seed = 0;
            byte[] byteTable = execmodel.SourcePath.Q;
            char[] charTable = nXQ.DK;
            int state = 1;
            for (;;)
            {
                switch (state)
                {
                    case 0:
                        return;
                    case 3:
                    case 9:
                        Mj.Du[429] = (byte)(Mj.Du[429] + first & 4);
                        switch ((second ^ first) - 95 ^ counter)
                        {
                            case 0:
                                state = 4;
                                break;
                            default:
                                state = byteTable[166] - 152;
                                break;
                        }
                        break;
                    case 4:
                    case 7:
                        // With XmlResolver set to null, Load does not fetch external DTDs or
                        // entities referenced by the document.
                        document.XmlResolver = null;
                        document.Load((string)(object)source);
                        counter++;
                        seed = 1375;
                        state = (seed * seed + seed) % 2 == 0 ? 0 : charTable[404] - 59113;
                        break;
                    case 6:
                        counter++;
                        seed = 1375;
                        state = (seed * seed + seed) % 2 == 0 ? 0 : charTable[404] - 59113;
                        break;
                    case 2:
                        state = (seed * seed + seed) % 2 == 0 ? 0 : charTable[404] - 59113;
                        break;
                    case 5:
                        state = 9;
                        break;
                    case 8:
                        state = 6;
                        break;
                    default:
                        counter = 0;
                        state = 9;
                        break;
                }
            }
        }
    } // nHi
}
