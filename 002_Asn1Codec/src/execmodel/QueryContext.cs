using System;
using System.Diagnostics;
using System.Globalization;
using EvdeFen;
using EvdeFen.Sql;
using Asn1Codec;

namespace execmodel
{
	/// <summary>
	/// The query context stores necessary information about query to push to optimizer.
	/// </summary>
	public class QueryContext : IQueryContext
	{
        private static SqlValueConverter clientConverter;
        private static SqlValueConverter serverConverter;
        private static String logFile;

        /// <summary>
        /// Prepare the data converter.
        /// </summary>
        /// <param name="client">True to return the client data converter otherwise the server data converter.</param>
        public static SqlValueConverter DataConverter(bool client)
        {
            return client ? clientConverter : serverConverter;
        }

        /// <summary>
        /// initialize the type convert object.
        /// </summary>
        public static void InitCoreTypeConverter(IDataConnection connection)
        {
            //Check if the value has been already initialized.
            if (clientConverter != null)
            {
                return;
            }

            if (connection is ApiServerConnectionBase)
            {
                // Connections of the API server type supply their own converters, and the
                // property-based setup below is skipped.
                clientConverter = ((ApiServerConnectionBase)connection).GetSqlEngine();
                serverConverter = ((ApiServerConnectionBase)connection).GetSqlDialect();
                return;
            }

            IFormatProvider cultureHelper = ReflectionResolver.GetCurrentCulture(762, '˸');
            CultureInfo culture = cultureHelper as CultureInfo;

            clientConverter = SqlValueConverter.Default.Clone();
            // Neither converter reports GMT time; only the connection property decides conversion
            // to GMT.
            clientConverter.SetReportsGmtTime(false);
            serverConverter = SqlValueConverter.Default.Clone();
            serverConverter.SetReportsGmtTime(false);

            //set the locales, everything defaults to the server locale, however the client can be set as the driver does not respect
            //a datetime locale
            clientConverter.SetCulture(cultureHelper as CultureInfo);
            clientConverter.SetReplaceInvalidDatesWithNull(GetBooleanProperty(connection, "replaceinvaliddateswithnull"));
            clientConverter.SetConvertDateTimeToGmt(GetBooleanProperty(connection, "convertdatetimetogmt"));

            // The server converter writes the SQL literals, so it formats with the invariant culture.
            serverConverter.SetCulture(CultureInfo.InvariantCulture);
            serverConverter.SetReplaceInvalidDatesWithNull(GetBooleanProperty(connection, "replaceinvaliddateswithnull"));
            serverConverter.SetConvertDateTimeToGmt(GetBooleanProperty(connection, "convertdatetimetogmt"));
        }

        /// <summary>
        /// initialize the logger object
        /// </summary>
        public static void InitLogger(IDataConnection connection)
        {
            int verbosity;
            try
            {
                // If the verbosity property is missing or invalid, verbosity falls back to 0,
                // which turns logging off.
                verbosity = IntParser.A<string>(connection.GetConnectionProperty("verbosity"), 'R', 109);
            }
            catch (Exception e)
            {
                verbosity = 0;
            }

            string logfile = connection.GetConnectionProperty("logfile");
            // A log file is kept only when verbosity is at least minLogVerbosity (5) and the
            // logfile property is not empty.
            logFile = verbosity >= minLogVerbosity ? (string.IsNullOrEmpty(logfile) ? null : logfile) : null;
        }

        public static bool IsLoggerAvailable()
        {
            return logFile != null;
        }

        public static void Logout(string message, int verbosity)
        {
            if (!IsLoggerAvailable())
                return;
            MelmeTro.Logger.GetLogger(logFile).Info(verbosity, message);
        }

        public static void Logout(string message)
        {
            // The default message level is 6.
            Logout(message, 6);
        }

        private static Boolean GetBooleanProperty(IDataConnection a, string b)
        {
            try
            {
                // Only MIRORELException is turned into false; other exceptions still propagate.
                return StringUtil.rg(a.GetConnectionProperty(b), false);
            }
            catch (MelmeTro.MIRORELException e)
            {
                return false;
            }
        }

        private QueryParameterCollection parameters;
        private TypedList<IPlugOperand> pushedSources;
        private PushContextHolder pushContext = new PushContextHolder();

        internal sealed class PushContextHolder
        {
            internal PushOptimizationContext U;

            internal PushContextHolder()
            {
            }
        }

        #region Constructor

        /// <summary>
        /// Constructor for QueryContext.
        /// </summary>
        /// <param name="queryParameters">Any parameters given to the query.</param>
        /// <param name="pushOptimizationContext">Optimization context that locates rank of operations to push down.</param>
        public QueryContext(QueryParameterCollection queryParameters, PushOptimizationContext pushOptimizationContext)
        {
            pushContext.U = pushOptimizationContext;
            parameters = queryParameters;
        }
        #endregion

        /// <summary>
        /// Gets the push down information about the query
        /// </summary>
        public PushOptimizationContext GetPushOptimizationContext()
        {
            return pushContext.U;
        }
        
        /// <summary>
        /// Gets information about the query parameters.
        /// </summary>
        public QueryParameterCollection GetQueryParameters()
        {
            return this.parameters;
        }

        /// <summary>
        /// Gets the push down operands
        /// </summary>
        public TypedList<IPlugOperand> GetPushedSelectPlugs(String tableAlias)
        {
            Object o = new Object();
            TypedHashtable<String, Object> s = new TypedHashtable<String, Object>();
            TypedList<IPlugOperand> list = new TypedList<IPlugOperand>();

            // AssignSources must be called first, or pushedSources is null here.
            using (TypedEnumerator<IPlugOperand> sources = pushedSources.GetTypedEnumerator())
            {
                while (sources.MoveNext())
                {
                    IPlugOperand c = sources.Current;

                    Debug.Assert(c.SourceTable() != null);

                    // User source has to be exactly the same as in table/query where plug came from.
                    if (tableAlias != null || c is ExpressionSourceColumn)
                    {
                        if (!Utilities.EqualsIgnoreCase__((c.SourceTable().GetAlias()), tableAlias))
                        {
                            continue;
                        }
                    }

                    // Exclude pseudo-columns from pushed iteration
                    if (c.IsPseudoSrc())
                    // exclude pseudo-columns from push select list
                    {
                        // Pseudo-column plugs that are WHERE-style criteria are skipped. Any other
                        // pseudo-column must serve a join, an aggregate, an order, a group or
                        // HAVING, or the query fails.
                        if (c.IsCriteria() && !c.IsHavingCriteria())
                        {                           
                            continue;
                        }

                        if (!(c.IsJoinCriteria() || c.IsAggregatable() || c.IsOrderBy() || c.IsGroupBy() || c.IsHavingCriteria()))
                        {
                            throw new Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + c.Name());
                        }
                    }

                    String alias = c.SourceTable().GetAlias();
                    Object o2 = c.SourcColumn();
                    if (o2 is String)
                    {
                        if (tableAlias == null && alias != null)
                        {
                            // When all tables are listed, the column key gets the alias appended
                            // as column->alias, so columns with the same name in different tables
                            // stay apart.
                            o2 = (Object)((String)o2 + "->" + alias);
                        }
                        o2 = MelmeTro.unauth_rst.NormalizeName<string>((String)o2, 304, 358);
                    }

                    // To handle server function in the core engine, the qualified target table name is used as a key.
                    if (c.IsServerFunc())
                    {
                        if ((c.TargetName() is String))
                        {
                            String name = MelmeTro.unauth_rst.NormalizeName<string>(c.TargetName(), 272, 326);
                            if ((o2 is String))
                            {
                                // Server functions are keyed by their normalised target name, so
                                // each call stays separate.
                                o2 = (Object)((String)o2 + "->" + name);
                            }
                            else
                            {
                                o2 = (Object)name;
                            }
                        }
                    }

                    // If there are duplicate name and same alias, it skip duplacated name and use first one.
                    if (!s.ContainsKey(o2 as String))
                    {
                        s.Put((String)o2, o);
                        list.Add(c as IPlugOperand);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Assigning push down sources
        /// </summary>
        public void AssignSources(TypedList<IPlugOperand> querySources)
        {
            this.pushedSources = querySources;
        }

        private static int minLogVerbosity = 5;
	}
}
