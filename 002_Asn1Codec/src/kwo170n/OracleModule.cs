/*
 * Stores application logs for a module that keeps one static ServerInfo, so the base class
 * initializes its database once for all instances. InitDatabase builds two tables, app_logs and
 * app_requests, from column types that AdoOps supplies for the connection's provider. Each table
 * is probed with a query that returns no rows; a failing probe leads to CREATE TABLE and then the
 * Oracle-only sequence and trigger for the id column. Index creation follows with its errors
 * ignored. Automatic closing of the connection is turned off for the whole run and restored in
 * finally.
 */
namespace kwo170n
{
	using System;

	public class OracleModule : SQLEngineModule
	{
		private const string OracleProvider = "Oracle.DataAccess.Client";

		private static ServerInfo nologgingServerInfo = new ServerInfo("app_logs.db");
		
		protected internal override ServerInfo GetServerInfo(IOperationContext properties)
		{
			// The properties are not consulted; every command shares this one instance and its
			// initialization flag.
			object ret = nologgingServerInfo;
			return ret as ServerInfo;
		}

		protected internal override void InitDatabase()
		{
			AdoOps logSet = SQLEngineOps.GetAdoConnection(conn);
			try
			{
				// Keeps the connection open across the many statements below.
				conn.AutoCloseConnection(false);
				string logsql = "CREATE TABLE " + logSet.GetSyntax().AddQualifier("app_logs") + " (" + logSet.GetSyntax().AddQualifier("id") + logSet.GetAutoincrementSqlString() + "," + logSet.GetSyntax().AddQualifier("timestamp") + " " + logSet.GetDatetimeSqlString() + " NOT NULL," + logSet.GetSyntax().AddQualifier("type") + " " + logSet.GetStringSqlString(false, 20) + " NOT NULL," + logSet.GetSyntax().AddQualifier("script") + " " + logSet.GetStringSqlString(false, 250) + " NOT NULL," + logSet.GetSyntax().AddQualifier("message") + " " + logSet.GetStringSqlString(false, 8000) + " NOT NULL)";
				// WHERE 0=1 returns no rows. Any exception from the probe, not only a missing
				// table, is taken to mean the table is absent.
				string checksql = "SELECT * FROM " + logSet.GetSyntax().AddQualifier("app_logs") + " WHERE 0=1";
				try
				{
					conn.ExecuteQuery(checksql).Dispose();
				}
				catch(Exception)
				{
					// If CREATE TABLE fails, the exception leaves InitDatabase and the
					// initialization flag in InitCommand stays unset.
					conn.ExecuteSQL(logsql);
					LogStructModify(logSet, "app_logs");
				}
				try
				{
					// Both indexes share one try, so a failure on the first, such as an index that
					// already exists, skips the second.
					conn.ExecuteSQL(GenerateIndexSqlString(logSet, "app_logs", "timestamp"));
					conn.ExecuteSQL(GenerateIndexSqlString(logSet, "app_logs", "type"));
				}
				catch(Exception)
				{
				}
				string reqsql = "CREATE TABLE " + logSet.GetSyntax().AddQualifier("app_requests") + " (" + logSet.GetSyntax().AddQualifier("id") + logSet.GetAutoincrementSqlString() + "," + logSet.GetSyntax().AddQualifier("timestamp") + " " + logSet.GetDatetimeSqlString() + " NOT NULL," + logSet.GetSyntax().AddQualifier("remoteip") + " " + logSet.GetStringSqlString(false, 45) + " NOT NULL," + logSet.GetSyntax().AddQualifier("method") + " " + logSet.GetStringSqlString(false, 10) + " NOT NULL," + logSet.GetSyntax().AddQualifier("url") + " " + logSet.GetStringSqlString(false, 1500) + " ," + logSet.GetSyntax().AddQualifier("script") + " " + logSet.GetStringSqlString(false, 250) + " NOT NULL," + logSet.GetSyntax().AddQualifier("user") + " " + logSet.GetStringSqlString(false, 50) + "," + logSet.GetSyntax().AddQualifier("bytes") + " " + logSet.GetIntNumberSqlString() + "," + logSet.GetSyntax().AddQualifier("time") + " " + logSet.GetIntNumberSqlString() + "," + logSet.GetSyntax().AddQualifier("error") + " " + logSet.GetStringSqlString(false, 8000) + "," + logSet.GetSyntax().AddQualifier("status") + " " + logSet.GetStringSqlString(false, 10) + ")";
				string checkreqsql = "SELECT * FROM " + logSet.GetSyntax().AddQualifier("app_requests") + " WHERE 0=1";
				// An existing table without the time column is treated as the older layout that
				// lacks time, error and status, and all three columns are added.
				string checkreqtimesql = "SELECT " + logSet.GetSyntax().AddQualifier("time") + " FROM " + logSet.GetSyntax().AddQualifier("app_requests") + " WHERE 0=1";
				try
				{
					conn.ExecuteQuery(checkreqsql).Dispose();
					try
					{
						conn.ExecuteQuery(checkreqtimesql).Dispose();
					}
					catch(Exception)
					{
						// An exception from any of these ALTER statements is caught by the outer
						// handler, which then runs CREATE TABLE.
						conn.ExecuteSQL("ALTER TABLE " + logSet.GetSyntax().AddQualifier("app_requests") + " ADD " + logSet.GetSyntax().AddQualifier("time") + " " + logSet.GetIntNumberSqlString());
						conn.ExecuteSQL("ALTER TABLE " + logSet.GetSyntax().AddQualifier("app_requests") + " ADD " + logSet.GetSyntax().AddQualifier("error") + " " + logSet.GetStringSqlString(false, 8000));
						conn.ExecuteSQL("ALTER TABLE " + logSet.GetSyntax().AddQualifier("app_requests") + " ADD " + logSet.GetSyntax().AddQualifier("status") + " " + logSet.GetStringSqlString(false, 10));
					}
				}
				catch(Exception)
				{
					conn.ExecuteSQL(reqsql);
					LogStructModify(logSet, "app_requests");
				}
				try
				{
					conn.ExecuteSQL(GenerateIndexSqlString(logSet, "app_requests", "timestamp"));
					conn.ExecuteSQL(GenerateIndexSqlString(logSet, "app_requests", "method"));
				}
				catch(Exception)
				{
				}
			}
			finally
			{
				// Restored even when a statement above throws.
				conn.AutoCloseConnection(true);
			}
		}

		/// <summary>
		/// On Oracle, creates the sequence and trigger that fill the id column. Failures are ignored.
		/// </summary>
		private void LogStructModify(AdoOps logSet, string tablename)
		{
			// Any other provider returns without changes.
			if(StringOps.Compare(logSet.GetProviderName(), OracleProvider) == 0)
			{
				// Example: app_requests gives app_requests_SEQ and app_requests_TRG.
				object seqname = tablename + "_SEQ";
				object trgname = tablename + "_TRG";
				object seqsql = "CREATE SEQUENCE " + seqname + " START WITH 1 INCREMENT BY 1 NOCACHE NOCYCLE";
				try
				{
					conn.ExecuteSQL(seqsql as string);
				}
				catch(Exception)
				{ }

				// Before each insert the trigger copies the sequence's next value into the row's
				// ID. Only the table name is quoted.
				object trgsql = "CREATE TRIGGER " + trgname + " BEFORE INSERT ON " + TextOps.QuoteIdentifier(tablename) + " FOR EACH ROW BEGIN SELECT " + seqname + ".NEXTVAL INTO :NEW.ID FROM SYS.DUAL; END;";
				try
				{
					conn.ExecuteSQL(trgsql as string);
				}
				catch(Exception)
				{ }
			}
		}
	}
}
