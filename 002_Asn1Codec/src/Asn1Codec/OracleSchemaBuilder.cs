/*
 * Creates and upgrades the app_logs and app_requests tables used as the log store. Every instance
 * shares one static OperationState, so EnsureInitialized runs CreateSchema only once, whether the
 * connection is the user database or the SQLite fallback file app_logs.db. CreateSchema builds
 * provider-specific DDL through the connection's ConnectionProvider and probes each table with an
 * empty SELECT. It creates a table when the probe fails, adds columns missing from older
 * app_requests tables, and tries to add indexes. CreateSequenceTrigger adds an id sequence and
 * trigger, but only on the Oracle client provider.
 */
namespace Asn1Codec {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	public class OracleSchemaBuilder : CommandSettings {
		/// <summary>
		/// Static, so that all instances share the IsCreated flag and the SyncLock.
		/// </summary>
		private static CommandSettings.OperationState state = new CommandSettings.OperationState("app_logs.db");
		private const string OracleProvider = "Oracle.DataAccess.Client";
		protected internal override void CreateSchema() {
			object obj = DatabaseConnector.GetDbFactory(this.Connection);
			try {
				// Autocommit is turned off for the whole schema step and restored in finally, even
				// if a statement throws.
				this.Connection.SetAutoCommit(false);
				// Column types come from the provider: id uses GetAutoIncrementClause, timestamp
				// uses GetDefaultCollation, text columns use FormatParameter with their lengths,
				// and bytes and time use GetCatalogPrefix. One definition therefore serves every
				// supported database.
				object[] array = new string[][]
				{
				new string[]
				{
					"CREATE TABLE ",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("app_logs"),
					" (",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("id"),
					(obj as ConnectionProvider).GetAutoIncrementClause(),
					",",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("timestamp"),
					" ",
					(obj as ConnectionProvider).GetDefaultCollation(),
					" NOT NULL,",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("type"),
					" ",
					((ConnectionProvider)obj).FormatParameter(false, 20),
					" NOT NULL,",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("script"),
					" ",
					(obj as ConnectionProvider).FormatParameter(false, 250),
					" NOT NULL,",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("message"),
					" ",
					(obj as ConnectionProvider).FormatParameter(false, 8000),
					" NOT NULL)"
				},
				new string[]
				{
					"CREATE TABLE ",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("app_requests"),
					" (",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("id"),
					(obj as ConnectionProvider).GetAutoIncrementClause(),
					",",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("timestamp"),
					" ",
					(obj as ConnectionProvider).GetDefaultCollation(),
					" NOT NULL,",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("remoteip"),
					" ",
					((ConnectionProvider)obj).FormatParameter(false, 45),
					" NOT NULL,",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("method"),
					" ",
					(obj as ConnectionProvider).FormatParameter(false, 10),
					" NOT NULL,",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("url"),
					" ",
					((ConnectionProvider)obj).FormatParameter(false, 1500),
					" ,",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("script"),
					" ",
					(obj as ConnectionProvider).FormatParameter(false, 250),
					" NOT NULL,",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("user"),
					" ",
					(obj as ConnectionProvider).FormatParameter(false, 50),
					",",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("bytes"),
					" ",
					((ConnectionProvider)obj).GetCatalogPrefix(),
					",",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("time"),
					" ",
					(obj as ConnectionProvider).GetCatalogPrefix(),
					",",
					((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("error"),
					" ",
					(obj as ConnectionProvider).FormatParameter(false, 8000),
					",",
					(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("status"),
					" ",
					((ConnectionProvider)obj).FormatParameter(false, 10),
					")"
				}
				};
				object[] array2 = array;
				object @object = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(array2[0] as string[], 87, 74);
				// A query with WHERE 0=1 returns no rows but fails if the table is absent; that
				// failure is the signal to create the table.
				IComparable<string> comparable = MessageFormatter.y("SELECT * FROM", (obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("app_logs"), "WHERE 0=1", 'ŋ', 359);
				try {
					this.Connection.QueryRows(comparable as string).Close();
				} catch (Exception obj2) {
					// After the table is created, the sequence and trigger are added, which on
					// Oracle fill the id column.
					this.Connection.ExecuteNonQuery(@object as string);
					this.CreateSequenceTrigger((ConnectionProvider)obj, "app_logs");
				}
				try {
					// Index failures are ignored, so running this again on a database where the
					// indexes already exist has no effect.
					this.Connection.ExecuteNonQuery(CommandSettings.BuildIndexSql((ConnectionProvider)obj, "app_logs", "timestamp"));
					this.Connection.ExecuteNonQuery(CommandSettings.BuildIndexSql(obj as ConnectionProvider, "app_logs", "type"));
				} catch (Exception obj3) {
				}
				array2 = array;
				@object = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(array2[1] as string[], 147, 142);
				comparable = MessageFormatter.y("SELECT * FROM ", (obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("app_requests"), " WHERE 0=1", 'Ϟ', 1010);
				// Probing the time column detects an app_requests table that was created before
				// the time, error and status columns existed.
				IEnumerable<char> enumerable = MessageFormatter.y("SELECT " + (obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("time") + " FROM ", (obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("app_requests"), " WHERE 0=1", 'İ', 284);
				try {
					this.Connection.QueryRows(comparable as string).Close();
					try {
						// If the time column is missing, all three columns are added together.
						// Because these ALTER statements sit inside the outer try, an exception
						// from them also reaches the create branch below.
						this.Connection.QueryRows(enumerable as string).Close();
					} catch (Exception obj4) {
						this.Connection.ExecuteNonQuery(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
						{
							"ALTER TABLE ",
							((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("app_requests"),
							"ADD ",
							((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("time"),
							" ",
							(obj as ConnectionProvider).GetCatalogPrefix()
						}, 853, 840));
						this.Connection.ExecuteNonQuery(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
						{
							"ALTER TABLE ",
							(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("app_requests"),
							"ADD ",
							(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("error"),
							" ",
							((ConnectionProvider)obj).FormatParameter(false, 8000)
						}, 674, 703));
						this.Connection.ExecuteNonQuery(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
						{
							"ALTER TABLE ",
							(obj as ConnectionProvider).GetRebuildOptions().QuoteIdentifier("app_requests"),
							"ADD ",
							((ConnectionProvider)obj).GetRebuildOptions().QuoteIdentifier("status"),
							" ",
							(obj as ConnectionProvider).FormatParameter(false, 10)
						}, 584, 597));
					}
				} catch (Exception obj5) {
					this.Connection.ExecuteNonQuery(@object as string);
					this.CreateSequenceTrigger(obj as ConnectionProvider, "app_requests");
				}
				try {
					// Index failures are ignored here, as for app_logs.
					this.Connection.ExecuteNonQuery(CommandSettings.BuildIndexSql(obj as ConnectionProvider, "app_requests", "timestamp"));
					this.Connection.ExecuteNonQuery(CommandSettings.BuildIndexSql((ConnectionProvider)obj, "app_requests", "method"));
				} catch (Exception obj6) {
				}
			} finally {
				this.Connection.SetAutoCommit(true);
			}
		}
		/// <summary>
		/// Acts only when StringUtil.rP accepts the provider's cached name against the Oracle
		/// client name. It then creates table_SEQ and a BEFORE INSERT trigger table_TRG that sets
		/// :NEW.ID from the sequence's NEXTVAL; for app_logs these are app_logs_SEQ and
		/// app_logs_TRG. Errors from either statement are swallowed, so existing objects don't stop
		/// schema creation.
		/// </summary>
		private void CreateSequenceTrigger(ConnectionProvider provider, string table) {
			if (StringUtil.rP(provider.GetProviderNameCached(), OracleProvider)) {
				ICloneable cloneable = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(table, "_SEQ", 199, 'þ');
				IEquatable<string> equatable = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(table, "_TRG", 363, 'Œ');
				IComparable<string> comparable = MessageFormatter.y("CREATE SEQUENCE ", cloneable as string, " START WITH 1 INCREMENT BY 1 NOCACHE NOCYCLE", 'Ǖ', 505);
				try {
					this.Connection.ExecuteNonQuery(comparable as string);
				} catch (Exception thrownObject) {
				}
				// The table name in the ON clause passes through unauth_rst.NormalizeName, while
				// the sequence and trigger names use the raw table name.
				object @object = new string[]
				{
				"CREATE TRIGGER ",
				equatable as string,
				" BEFORE INSERT ON ",
				MelmeTro.unauth_rst.NormalizeName(table, 500, 418),
				" FOR EACH ROW BEGIN SELECT ",
				cloneable as string,
				".NEXTVAL INTO :NEW.ID FROM SYS.DUAL; END;"
				};
				@object = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(@object as string[], 890, 871);
				try {
					this.Connection.ExecuteNonQuery(@object as string);
				} catch (Exception thrownObject) {
				}
			}
		}
		/// <summary>
		/// Always returns the shared static state, whatever the context.
		/// </summary>
		protected internal override CommandSettings.OperationState ResolveState(MelmeTro.MIRORELContext context) {
			return OracleSchemaBuilder.state;
		}
	}
}
