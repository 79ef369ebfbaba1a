/*
 * Turns command text into an executable nLX statement object for a connection. lV is the entry
 * point: it applies the connection's backslash setting, parses the text by command type, and
 * either hands one parsed query to P or wraps the P result for each of several queries in an nYS.
 * P picks a concrete statement class by testing parts of the query in a fixed priority order.
 * Private helpers recognise system tables, SCOPE_IDENTITY selects, and create or drop text. lV
 * stores the connection, parsed query and command type on the statement it returns, and P passes
 * the connection and query to xA on each statement it builds.
 */
using System;

namespace kwo170n
{
    internal class nLT : nLp
    {
        /// <summary>
        /// Only command types 1 and 4 yield a statement. Any other value, or type 1 text that
        /// parses into zero queries, leaves statement null and ends in the invalid statement
        /// exception.
        /// </summary>
        public nLX lV(nvL connection, int commandType, string commandText)
        {
            IObjectTreeNode statement = null;
            bool offline = connection.m("offline", false);
            bool escapedSql = connection.m("EscapedSQL", true);
            // When EscapedSQL is off, every backslash is doubled before parsing, so a\b becomes
            // a\\b. Null text skips this step.
            if (!escapedSql && commandText != null)
            {
                EF builder = new EF();
                int i = 0;
                while (i < commandText.Length)
                {
                    char ch = commandText[i];
                    if (ch == '\\')
                    {
                        builder.l('\\');
                    }
                    builder.l(ch);
                    i++;
                }
                commandText = builder.Y();
            }
            ICopyable parsedStatement = null;
            if (commandType == 1)
            {
                // Each parsed query becomes its own statement through P. With several queries,
                // only the first parsed query is kept in parsedStatement, so it is the one checked
                // for errors below and stored on the composite nYS.
                EFX[] parsed = EFX.S(commandText);
                if (parsed.Length == 1)
                {
                    parsedStatement = parsed[0];
                    statement = P(connection, parsed[0]);
                }
                else if (parsed.Length > 1)
                {
                    parsedStatement = parsed[0];
                    nLX[] statements = new nLX[parsed.Length];
                    int i = 0;
                    while (i < statements.Length)
                    {
                        statements[i] = P(connection, parsed[i]);
                        i++;
                    }
                    statement = new nYS(connection, statements);
                }
            }
            else if (commandType == 4)
            {
                statement = new nBv();
                // The text must be longer than two characters and wrapped in braces for the inner
                // part to go through EFX.m: "{abc}" has length 5, so Substring(1, 3) gives "abc".
                // Anything else, including null, becomes a NONQUERY EFX with a null ERE.
                if (commandText != null && commandText.Length > 2 && commandText.Substring(0, 1) == "{" && commandText.Substring(commandText.Length - 1, 1) == "}")
                {
                    parsedStatement = EFX.m(commandText.Substring(1, commandText.Length - 1 - 1));
                }
                else
                {
                    parsedStatement = new EFX(commandText, (ERE)null, ExecuteType.NONQUERY);
                }
            }
            if (statement as nLX == null)
            {
                throw ProviderMessages.T("EvdeFenStatement", "Invalid statement for the command type specified. " + commandText, new object[0]);
            }
            // Parse errors held in K() are raised only when the connection is not offline,
            // connection.w() is false, and the query is not a NONQUERY. In every other case the
            // statement is returned with the error still attached to its query.
            if (!offline && !connection.w())
            {
                EFX parsedQuery = parsedStatement as EFX;
                if (parsedQuery != null && parsedQuery.K() != null && parsedQuery.N() != ExecuteType.NONQUERY)
                {
                    throw parsedQuery.K();
                }
            }
            (statement as nLX).A = connection;
            (statement as nLX).R = (EFX)parsedStatement;
            (statement as nLX).dcy = commandType;
            return (nLX)statement;
        }

        /// <summary>
        /// The first non-null accessor wins, so a query with both g() and FQ() gets npS.
        /// Updategrams also need the allowupdategrams setting. The system table test runs before
        /// the offline fallback nHH, and when the connection is offline nHH shadows the create,
        /// drop and every later check.
        /// </summary>
        public nLX P(nvL connection, EFX query)
        {
            bool offline = connection.m("offline", false);
            bool allowUpdategrams = connection.m("allowupdategrams", false);
            object settings = connection.mE();
            object statement = null;
            if (allowUpdategrams && query.Fx() != null)
            {
                statement = new npd();
            }
            else if (query.g() != null)
            {
                statement = new npS();
            }
            else if (query.FQ() != null)
            {
                statement = new nQQ();
            }
            else if (query.FC() != null)
            {
                statement = new npL();
            }
            else if (query.FM() != null)
            {
                statement = new nYF();
            }
            else if (query.Fu() != null)
            {
                statement = new nHu();
            }
            else if (query.FK() != null)
            {
                statement = new nHi();
            }
            else if (query.Fa() != null)
            {
                statement = new npk();
            }
            else if (query.Fh() != null)
            {
                statement = new npp();
            }
            else if (IsSystemTable(connection, query))
            {
                statement = new nTX();
            }
            else if (offline)
            {
                statement = new nHH();
            }
            else if (IsCreateStatement(query))
            {
                statement = new nHZ();
            }
            else if (IsDropStatement(query))
            {
                statement = new nQj();
            }
            else if (query.FR() != null)
            {
                statement = new nLM();
            }
            else if (query.Fs() != null)
            {
                statement = new npn();
            }
            else if (query.D() != null)
            {
                statement = new nQn();
            }
            else if (query.a() != null)
            {
                // Within the a() branch, nF() is tested first, then a SCOPE_IDENTITY select, then
                // the dual table when IncludeDualTable is on, with nQk as the default.
                if (query.a().nF())
                {
                    statement = new nQv();
                }
                else if (IsScopeIdentityQuery(query, ((ERE)query.a()).E()))
                {
                    statement = new nQS();
                }
                else if (connection.m("IncludeDualTable", false) && ((ERE)query.a()).E() != null && string.Compare(((ERE)query.a()).E().ToLower(), "dual", StringComparison.Ordinal) == 0)
                {
                    statement = new nTO();
                }
                else
                {
                    statement = new nQk();
                }
            }
            else if (query.FF() != null)
            {
                statement = new nQR();
            }
            else if (query.Z() != null)
            {
                statement = new nQE();
            }
            else if (query.O() != null)
            {
                statement = new nQF();
            }
            else if (query.Fw() != null)
            {
                statement = new nQg();
            }
            else if (query.FY() != null)
            {
                statement = new nBL();
            }
            else if (query.Fj() != null)
            {
                statement = new nQd();
            }
            else if (query.E() != null)
            {
                statement = new nQL();
            }
            else if (query.T() != null)
            {
                statement = new nQH();
            }
            else if (query.FV() != null)
            {
                statement = new nQp();
            }
            else if (query.Fj() != null)
            {
                statement = new nQd();
            }
            else if (connection.m("autocache", false))
            {
                statement = new nLM();
            }
            else if (query.u())
            {
                statement = new nBv();
            }
            else if (connection.m(ConnectionSettingNames.Uy, false))
            {
                statement = new nQT();
            }
            if (statement as nLX == null)
            {
                // A stored parse error in dps is thrown in preference to the generic message,
                // which includes the query text from C().
                if (query.dps != null)
                {
                    throw query.dps;
                }
                throw ProviderMessages.T("EvdeFenStatement", "Invalid statement for the command type specified. " + query.C(), new object[0]);
            }
            (statement as nLX).xA(connection, query, 1);
            return (nLX)statement;
        }

        /// <summary>
        /// A name counts only if it starts with "sys_" in any case and nwZ.P accepts the lowered
        /// form; a query with no a() value or a name rejected by StringTools.jd is never a system table.
        /// </summary>
        private static bool IsSystemTable(nvL connection, EFX query)
        {
            bool result;
            if (query.a() != null)
            {
                string tableName = ((ERE)query.a()).E();
                if (!StringTools.jd(tableName))
                {
                    string lowered = tableName.ToLowerInvariant();
                    if (lowered.StartsWith("sys_", StringComparison.Ordinal))
                    {
                        result = nwZ.P(lowered);
                        return result;
                    }
                }
            }
            result = false;
            return result;
        }

        private static bool IsScopeIdentityQuery(EFX query, string tableName)
        {
            // True only when the table name is the empty string rather than null, nt().v() equals
            // 1, and item 0 is an EFR whose f() in upper case is exactly SCOPE_IDENTITY. Because
            // of the upper-casing, scope_identity also matches.
            bool result = tableName != null && tableName == "" && query.a() != null && query.a().nt().v() == 1 && query.a().nt().u(0) as EFR != null && string.Compare(query.a().nt().u(0).f().ToUpper(), "SCOPE_IDENTITY", StringComparison.Ordinal) == 0;
            return result;
        }

        private static bool IsCreateStatement(EFX query)
        {
            bool result;
            if (query.Q() == null)
            {
                result = false;
            }
            else
            {
                // E() returns an object, and any value that is not a string counts as not a create
                // statement.
                object text = query.Q().E();
                result = (text is string && Egp.D((string)text));
            }
            return result;
        }

        private static bool IsDropStatement(EFX query)
        {
            bool result;
            if (query.Q() == null)
            {
                result = false;
            }
            else
            {
                // As in the create test, a null Q() or a non-string E() value gives false before
                // Egp.B is consulted.
                object text = query.Q().E();
                result = (text is string && Egp.B((string)text));
            }
            return result;
        }

        public nLT()
        {
        }

        /// <summary>
        /// Holds four fields and has no behavior of its own.
        /// </summary>
        internal sealed class B
        {
            internal IFeedElement w;

            internal string F;

            internal nk R;

            internal CX Q;
        }
    }
}
