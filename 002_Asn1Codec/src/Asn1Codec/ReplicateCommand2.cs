/*
 * Replicates source tables, views or a cached query into a cache store in interval batches,
 * keeping a status row per target that carries progress from one run to the next. PrepareParser
 * picks the source and status data access objects and builds one ReplicateTable per target;
 * CreateResultSet then locks each target's cache table and calls its Replicate method. Replicate
 * reads the saved status, may run a deleted-row pass, then runs an initial request and follow-up
 * interval requests through one CacheExecutor, saving status after each batch. The watermark is a
 * key column found from configured time-check column names; without one, a single request with no
 * time criteria is run. Status reads and writes are serialized on a static lock shared by all
 * instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.src;
using dbops;

namespace Asn1Codec
{
	/// <summary>
	/// Statement behind the REPLICATE command: Initialize reads the cache options, PrepareParser
	/// sets up data access and targets, and CreateResultSet does the work and returns only a row
	/// count.
	/// </summary>
	internal sealed class ReplicateCommand2 : BaseDataStatement
	{
		/// <summary>
		/// Per-target replication state. Subclasses supply the source statement, the cache table
		/// and the key column; this base class turns them into ReplicateRequest objects and drives
		/// the batch loop. Initialize must run before Replicate, because it creates aliasTable and
		/// clears the cached key column.
		/// </summary>
		internal abstract class ReplicateTable
		{
			/// <summary>
			/// Year offset used by CreateDeletedRequest: a deleted-row lookup never starts more
			/// than 28 years before the date produced by FlexDate.Empty().
			/// </summary>
			private const int MaxLookback = -28;

			/// <summary>
			/// Target as named in the command or in the catalog listing; FindTable matches
			/// exclusions against it and Initialize copies its bare name into aliasTable.
			/// </summary>
			public SqlTable table;

			/// <summary>
			/// Table with catalog and schema kept only when the configuration allows them;
			/// FullTableReplicate selects from it and reports it as the source table.
			/// </summary>
			protected SqlTable convertedTable;

			/// <summary>
			/// Cache-side table named only by the target's table name; it is the status row key,
			/// the lock name and the target of every cache statement.
			/// </summary>
			protected SqlTable aliasTable;

			/// <summary>
			/// Column list of the generated or cloned select; FullTableReplicate removes excluded
			/// columns from it.
			/// </summary>
			protected SqlCollection<SqlColumn> columns;

			protected ReplicateCommand2 owner;

			protected ILogger logger;

			protected CacheConfig options;

			protected int rowsAffected;

			protected int rowsDeleted;

			/// <summary>
			/// Lazily resolved watermark column. Null means it has not been looked up yet; the
			/// shared NoKeyColumn instance means the lookup found nothing, and callers test for it
			/// by reference.
			/// </summary>
			protected SqlColumn keyColumn;

			private SqlParser rangeParser;

			/// <summary>
			/// Cache query given in the command; only CacheQueryReplicate sets it.
			/// </summary>
			internal SqlStatement statement;

			public abstract void ExcludeColumn(string p0);

			public abstract SqlTable GetSourceTable();

			public abstract SqlStatement GetStatement();

			public abstract SqlTable GetCacheTable();

			public abstract SqlColumn GetKeyColumn();

			protected abstract ColumnInfoCollection GetColumnInfo(SqlTable p0);

			/// <summary>
			/// Takes the logger and options from the owner, so the owner's connection context and
			/// options must already be set.
			/// </summary>
			protected ReplicateTable(ReplicateCommand2 f, SqlTable j)
			{
				owner = f;
				table = j;
				logger = owner.ConnectionContext.GetLogger();
				options = owner.options;
			}

			public int GetRowsAffected()
			{
				return rowsAffected;
			}

			public int GetRowsDeleted()
			{
				return rowsDeleted;
			}

			/// <summary>
			/// Subclasses call this after building their own state; clearing keyColumn makes
			/// GetKeyColumn look the column up again.
			/// </summary>
			public virtual void Initialize()
			{
				aliasTable = new SqlTable(table.GetName());
				rowsAffected = 0;
				rowsDeleted = 0;
				keyColumn = null;
			}

			/// <summary>
			/// Replicates this target and returns the rows written, or 0 when the previous run is
			/// still within cacheTolerance. f is the cache key handed to every executor. Counters
			/// are reset first so GetRowsAffected and GetRowsDeleted report only this call.
			/// </summary>
			public int Replicate(string f)
			{
				rowsAffected = 0;
				rowsDeleted = 0;
				// j names the status row; p is the saved watermark, used as the lower bound of
				// both the deleted-row request and the initial request.
				object j = GetCacheTable();
				object n = owner.LoadStatus(j as SqlTable);
				object p = ((ReplicateStatusRecord)n).lastModTime;
				// Whether a run is due is judged from lastRunTime, not from the watermark.
				bool flag = owner.IsReplicateDue(((ReplicateStatusRecord)n).lastRunTime);
				int result;
				if (!flag)
				{
					if (logger != null)
					{
						logger.Log(2, "", MessageFormatter.Concat("LastModifiedTime, '", (n as ReplicateStatusRecord).lastModTime == null ? "" : ValueHelper2.ConvertToString<object>((n as ReplicateStatusRecord).lastRunTime, 'π', 995), "' is within Cache Tolerance. Skipping Replicate command.", 'ʈ', 676));
					}
					result = 0;
				}
				else
				{
					// Deleted rows are processed before inserts and updates; a null request means
					// that pass is turned off or not possible for this target.
					object q = CreateDeletedRequest((FlexDate)p);
					flag = (ReplicateRequest)q == null;
					if (!flag)
					{
						rowsDeleted = owner.ReplicateDeleted(f, q as ReplicateRequest);
					}
					// t is null when the statement selects no columns, and then the loop below
					// does nothing. ac becomes lastRunTime in each saved status row and is taken
					// again before each following batch.
					object t = CreateInitialRequest(p as FlexDate);
					object ac = FlexDate.Empty();
					// One executor serves every batch; ConfigureExecutor re-initializes it per
					// request and the finally block closes it once.
					object ad = owner.CreateExecutor();
					((CacheExecutor)ad).SetTransform(owner.ConnectionContext.GetUpdateLog());
					// The last argument marks the first batch; later batches clear flag bits that
					// only the first one keeps.
					ConfigureExecutor(ad as CacheExecutor, f, (ReplicateRequest)t, true);
					object af;
					try
					{
						// Worked case: watermark W and an interval end E1 before endDate give a
						// full batch over (W, E1]; the next request covers (E1, E2]; once the next
						// interval end would reach endDate the request has no upper bound,
						// isFullBatch is false and the loop stops after running it.
						while (t != null)
						{
							rowsAffected += owner.ExecuteBatch(ad as CacheExecutor, (ReplicateRequest)t);
							// An error reported in the summary row is turned into an exception so
							// the catch block records it as an error status and rethrows.
							flag = StringUtil.IsNullOrEmpty(((ReplicateRequest)t).errorMessage);
							if (!flag)
							{
								throw new System.Exception((t as ReplicateRequest).errorMessage);
							}
							// Status is saved after every batch, so an interrupted run resumes
							// from the last completed interval.
							owner.SaveStatus((SqlTable)j, (ReplicateRequest)t, rowsAffected, (FlexDate)ac);
							// A request that was not a full batch is the final one.
							flag = !(t as ReplicateRequest).isFullBatch;
							if (flag)
							{
								break;
							}
							t = CreateNextRequest((ReplicateRequest)t);
							ac = FlexDate.Empty();
							ConfigureExecutor(ad as CacheExecutor, f, t as ReplicateRequest, false);
						}
					}
					catch (System.Exception ax)
					{
						// The message is stored on the current request so SaveStatus writes status
						// E with it; no watermark is written then, so the stored one stays.
						af = ax;
						((ReplicateRequest)t).errorMessage = StringUtil.GetErrorMessage((System.Exception)af);
						owner.SaveStatus((SqlTable)j, (ReplicateRequest)t, rowsAffected, ac as FlexDate);
						throw (System.Exception)af;
					}
					finally
					{
						// Closing errors are ignored so they cannot replace an exception already
						// being thrown.
						try
						{
							((CacheExecutor)ad).CloseResources();
						}
						catch (System.Exception az)
						{
							af = az;
						}
					}
					// Only the insert and update count is returned; deleted rows are read through
					// GetRowsDeleted.
					result = rowsAffected;
				}
				return result;
			}

			/// <summary>
			/// Keeps catalog and schema only when DbOptions says multiple catalogs or schemas are
			/// supported. Example: cat.sch.T becomes plain T when neither option is on, or sch.T
			/// when only schemas are supported.
			/// </summary>
			protected SqlTable GetQualifiedTable(SqlTable f)
			{
				System.IComparable<string> j = null;
				System.Collections.Generic.IEnumerable<char> n = null;
				bool flag = !ConfigReader.Instance.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false);
				if (!flag)
				{
					j = f.GetCatalog();
				}
				flag = !ConfigReader.Instance.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false);
				if (!flag)
				{
					n = f.GetSchema();
				}
				return new SqlTable((object)j as string, (object)n as string, f.GetName());
			}

			/// <summary>
			/// Decides whether the initial request gets an interval upper bound. False without a
			/// key column, true for a select over more than one table, and otherwise false only
			/// when the statement's table matches an IgnoreIntervalsOnInitialReplicate entry, both
			/// names compared through GetPathPart.
			/// </summary>
			private bool UseIntervals()
			{
				ISqlElement f = GetKeyColumn();
				bool flag = f == NoKeyColumn;
				bool result;
				if (flag)
				{
					result = false;
				}
				else
				{
					object j = GetStatement();
					flag = !((SqlStatement)j is SqlSelectStatement);
					if (!flag)
					{
						// With two or more tables the ignore list is not consulted and the answer
						// is true.
						flag = ((SqlSelectStatement)(j as SqlStatement)).GetTables().Size() <= 1;
						if (!flag)
						{
							result = true;
							return result;
						}
					}
					SqlTable n = (j as SqlStatement).GetTable();
					System.IEquatable<string> p = MelmeTro.includes.infoModal_rst.GetPathPart<string>(n.GetName(), 333, 378);
					string[] diA = ConfigReader.Instance.GetConfigAsStringArray(DbOptions.IgnoreIntervalsOnInitialReplicate);
					flag = (object)diA != null;
					if (flag)
					{
						string[] array = diA;
						for (int i = 0; i < array.Length; i++)
						{
							System.IEquatable<string> f2 = MelmeTro.includes.infoModal_rst.GetPathPart<string>(array[i], 216, 239);
							flag = MelmeTro.unauth_rst.StringsEqual<string, string>((string)f2, (string)p, 20, 105);
							if (flag)
							{
								result = false;
								return result;
							}
						}
					}
					result = true;
				}
				return result;
			}

			/// <summary>
			/// Builds the GETDELETED request listing rows removed since watermark f. Returns null
			/// on a first run (f null), when the configuration does not support deleted rows, when
			/// skip-deleted is on, without a key column, when the source is not a single table, or
			/// when the table's SupportGetDeleted extra info is false; an absent value counts as
			/// true.
			/// </summary>
			private ReplicateRequest CreateDeletedRequest(FlexDate f)
			{
				bool flag = f == null;
				ReplicateRequest result;
				if (flag)
				{
					result = null;
				}
				else
				{
					flag = !ConfigReader.Instance.GetConfigAsBoolean(DbOptions.ReplicationSupportDeleted, false);
					if (flag)
					{
						result = null;
					}
					else
					{
						flag = options.SkipDeletedEnabled;
						if (flag)
						{
							result = null;
						}
						else
						{
							object j = GetKeyColumn();
							flag = j == NoKeyColumn;
							if (flag)
							{
								result = null;
							}
							else
							{
								ISqlElement n = GetSourceTable();
								// CacheQueryReplicate returns null here for multi-table selects,
								// so joins get no deleted-row pass.
								flag = !(n is SqlTable);
								if (flag)
								{
									result = null;
								}
								else
								{
									// GetTableInfo throws when the name is found neither among
									// tables nor among views.
									object p = owner.GetTableInfo(n as SqlTable);
									flag = p != null && !StringUtil.ToBoolean(((TableInfo)p).GetExtraInfo("SupportGetDeleted"), true);
									if (flag)
									{
										result = null;
									}
									else
									{
										// Clamp: a watermark older than MaxLookback years before
										// FlexDate.Empty() is replaced by that limit.
										object q = new FlexDate(f.ToDateTime());
										object t = FlexDate.Empty();
										((FlexDate)t).AddYears(MaxLookback);
										flag = (q as FlexDate).CompareTo((FlexDate)t) >= 0;
										if (!flag)
										{
											q = t as FlexDate;
										}
										object ac = new SqlGetDeletedStatement(null);
										((SqlGetDeletedStatement)ac).SetTable(n as SqlTable);
										// The lower bound is inclusive here (>=), unlike the
										// strict > of the follow-up batches.
										object ad = new SqlCriteria((SqlExpression)(SqlColumn)j, ComparisonType.BIGGER_EQUAL, new SqlValueExpression("@p1"));
										((SqlGetDeletedStatement)ac).SetCriteria((SqlCriteria)ad);
										object af = SqlBuilder.CreateBuilder();
										object aj = new SqlCacheStatement(null);
										((SqlCacheStatement)aj).SetTable(GetCacheTable());
										((SqlCacheStatement)aj).SetCacheStatement((SqlGetDeletedStatement)ac);
										((SqlBuilder)af).SetStatement((SqlCacheStatement)aj);
										// No end date and isFullBatch false, so the deleted pass
										// is always a single request.
										result = new ReplicateRequest(SqlParser.Parse(((SqlBuilder)af).Build()), q as FlexDate, null, false);
									}
								}
							}
						}
					}
				}
				return result;
			}

			/// <summary>
			/// Builds the first request. f is the saved watermark; without one, the configured
			/// start date is used, or failing that the smallest key value. Returns null when the
			/// statement selects no columns.
			/// </summary>
			private ReplicateRequest CreateInitialRequest(FlexDate f)
			{
				bool flag = GetStatement().GetColumns().Size() == 0;
				ReplicateRequest result;
				if (flag)
				{
					result = null;
				}
				else
				{
					object j = null;
					object n = null;
					bool flag2 = false;
					// Strict > by default so a row equal to the saved watermark is not copied
					// again.
					ComparisonType q = ComparisonType.BIGGER;
					flag = UseIntervals();
					if (flag)
					{
						flag = f == null;
						if (flag)
						{
							j = owner.GetStartDate(this);
							flag = j as FlexDate == null;
							if (flag)
							{
								// Starting from the smallest key value needs >=, or the earliest
								// row would be left out.
								j = owner.GetMinTime(this);
								q = ComparisonType.BIGGER_EQUAL;
							}
						}
						else
						{
							j = f;
						}
						flag = (FlexDate)j != null;
						if (flag)
						{
							// n is the interval's upper bound; when GetIntervalEnd gives null
							// (interval off, or end reaching endDate) the request is unbounded and
							// not a full batch.
							object t = owner.GetIntervalEnd((FlexDate)j, options.ComputeReplicateMinutes());
							flag = (FlexDate)t != null;
							if (flag)
							{
								flag2 = true;
								n = t;
							}
						}
					}
					else
					{
						// Without intervals the watermark still becomes the lower bound when a key
						// column exists.
						j = f;
					}
					object ac = new SqlCacheStatement(null);
					((SqlCacheStatement)ac).SetTable(GetCacheTable());
					((SqlCacheStatement)ac).SetUseTempTable(options.TempTableEnabled);
					// Range criteria are added to the object returned by Clone, not to the
					// statement from GetStatement, which BuildRangeParser reads again later.
					object ad = GetStatement().Clone();
					SqlExpression a = null;
					SqlExpression b = null;
					ISqlElement af = GetKeyColumn();
					flag = af != NoKeyColumn;
					if (flag)
					{
						// Throws a ReplicationException when the statement's own WHERE clause
						// refers to the key column by name.
						CheckCriteria(GetStatement().GetCriteria(), ((SqlColumn)af).GetColumnName());
						flag = (FlexDate)j != null;
						if (flag)
						{
							a = new SqlCriteria((SqlExpression)(SqlColumn)af, q, new SqlValueExpression("@p1"));
							flag = n != null;
							if (flag)
							{
								b = new SqlCriteria(af as SqlColumn, ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@p2"));
							}
						}
						// Merging: existing criteria C, lower bound A and upper bound B give C AND
						// (A AND B); without C it is A AND B; with one bound it is C AND A, or A
						// alone. When the existing criteria are null or not a condition node, the
						// bounds replace them.
						SqlExpression key = ((SqlStatement)ad).GetCriteria();
						flag = a is SqlConditionNode && b != null;
						if (flag)
						{
							flag = !(key is SqlConditionNode);
							if (flag)
							{
								key = new SqlCondition((SqlConditionNode)a, SqlLogicalOperator.And, (SqlConditionNode)b);
							}
							else
							{
								key = new SqlCondition((SqlConditionNode)key, SqlLogicalOperator.And, new SqlCondition((SqlConditionNode)a, SqlLogicalOperator.And, b as SqlConditionNode));
							}
						}
						else
						{
							flag = (SqlConditionNode)a != null;
							if (flag)
							{
								flag = !(key is SqlConditionNode);
								if (flag)
								{
									key = (SqlConditionNode)a;
								}
								else
								{
									key = new SqlCondition((object)key as SqlConditionNode, SqlLogicalOperator.And, (SqlConditionNode)a);
								}
							}
							else
							{
								flag = b != null;
								if (flag)
								{
									flag = !(key is SqlConditionNode);
									if (flag)
									{
										key = (b as SqlConditionNode);
									}
									else
									{
										key = new SqlCondition((object)key as SqlConditionNode, SqlLogicalOperator.And, (SqlConditionNode)b);
									}
								}
							}
						}
						((SqlStatement)ad).SetCriteria((SqlConditionNode)key);
					}
					((SqlCacheStatement)ac).SetCacheStatement(ad as SqlStatement);
					object obj = SqlBuilder.CreateBuilder();
					((SqlBuilder)obj).SetStatement((SqlCacheStatement)ac);
					// The cache statement is rendered to SQL text and parsed again to get the
					// parser the executor takes.
					object k = SqlParser.Parse(((SqlBuilder)obj).Build());
					// j becomes @p1 and n becomes @p2 through GetParameters; flag2 marks a
					// bounded, full batch.
					result = new ReplicateRequest(k as SqlParser, j as FlexDate, (FlexDate)n, flag2);
				}
				return result;
			}

			/// <summary>
			/// Builds the request after a full batch, with the previous end as the new exclusive
			/// start. Returns null without a key column or after a final batch.
			/// </summary>
			private ReplicateRequest CreateNextRequest(ReplicateRequest f)
			{
				object j = GetKeyColumn();
				bool flag = j == NoKeyColumn;
				ReplicateRequest result;
				if (flag)
				{
					result = null;
				}
				else
				{
					flag = !f.isFullBatch;
					if (flag)
					{
						result = null;
					}
					else
					{
						// n is the old end date and q the new end; q stays null when the next
						// interval would reach endDate, which makes this the final request.
						object n = f.endDate;
						object p = owner.GetIntervalEnd((FlexDate)n, options.ComputeReplicateMinutes());
						object q = null;
						bool flag2 = false;
						flag = (FlexDate)p != null;
						if (flag)
						{
							flag2 = true;
							q = p as FlexDate;
						}
						flag = n is FlexDate && (FlexDate)q != null;
						object k;
						if (flag)
						{
							// The bounded parser is built once per target; later intervals reuse
							// it with new parameter values.
							flag = rangeParser == null;
							if (flag)
							{
								object y = new SqlCriteria((SqlExpression)(j as SqlColumn), ComparisonType.BIGGER, new SqlValueExpression("@p1"));
								object ad = new SqlCriteria((SqlExpression)(j as SqlColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@p2"));
								rangeParser = BuildRangeParser(f, new SqlCondition(y as SqlConditionNode, SqlLogicalOperator.And, ad as SqlConditionNode));
							}
							k = rangeParser;
						}
						else
						{
							// Final interval: only a lower bound. With no start date at all, only
							// the statement's own criteria remain.
							flag = n is FlexDate;
							if (flag)
							{
								k = BuildRangeParser(f, new SqlCriteria((SqlExpression)(j as SqlColumn), ComparisonType.BIGGER, new SqlValueExpression("@p1")));
							}
							else
							{
								k = BuildRangeParser(f, null);
							}
						}
						// With the convertdatetimetogmt connection option on, the new request gets
						// the results of Clone instead of the previous request's FlexDate
						// instances.
						flag = owner.ConnectionContext.GetConnectionBool("convertdatetimetogmt", false);
						if (flag)
						{
							flag = n is FlexDate;
							if (flag)
							{
								n = ((FlexDate)n).Clone();
							}
							flag = q is FlexDate;
							if (flag)
							{
								q = ((FlexDate)q).Clone();
							}
						}
						object proto = new ReplicateRequest((SqlParser)k, (FlexDate)n, (FlexDate)q, flag2);
						result = (ReplicateRequest)proto;
					}
				}
				return result;
			}

			/// <summary>
			/// Clones the previous cache statement and replaces its WHERE clause with the user's own
			/// criteria and j. A null j leaves only the user's criteria.
			/// </summary>
			private SqlParser BuildRangeParser(ReplicateRequest f, SqlConditionNode j)
			{
				// Starts from the previous request's cache statement so table, columns and cache
				// target carry over; only the WHERE clause is replaced.
				object n = (SqlCacheStatement)f.parser.GetCache().Clone();
				SqlConditionNode filter = GetStatement().GetCriteria();
				if (filter != null)
				{
					// Example: own criteria C and range R give C AND R; without C the range alone;
					// with neither, null.
					j = j == null ? filter : new SqlCondition(filter, SqlLogicalOperator.And, j);
				}
				((SqlCacheStatement)n).GetCacheStatement().SetCriteria(j);
				((SqlCacheStatement)n).SetUseTempTable(options.TempTableEnabled);
				object p = SqlBuilder.CreateBuilder();
				(p as SqlBuilder).SetStatement((SqlCacheStatement)n);
				return SqlParser.Parse(((SqlBuilder)p).Build());
			}

			/// <summary>
			/// Prepares the shared executor for request n and does nothing when n is null. j is the
			/// cache key and p marks the first batch.
			/// </summary>
			private void ConfigureExecutor(CacheExecutor f, string j, ReplicateRequest n, bool p)
			{
				bool flag = n != null;
				if (flag)
				{
					f.Initialize(owner.ConnectionContext, n.parser, 1);
					f.BatchSettings.CacheKey = j;
					// Incremental is true for bounded batches and false for the final unbounded
					// request and for single requests.
					f.BatchSettings.Incremental = n.isFullBatch;
					object q = GetKeyColumn();
					flag = q != NoKeyColumn;
					if (flag)
					{
						f.BatchSettings.CheckColumn = (q as SqlColumn).GetColumnName();
					}
					// After the first batch, bit 0 of TableFlags and DataFlags is cleared: -2 has
					// every bit set but the lowest, so a value of 3 becomes 2.
					bool flag2 = !p;
					if (flag2)
					{
						f.BatchSettings.TableFlags &= -2;
						f.BatchSettings.DataFlags &= -2;
					}
				}
			}

			/// <summary>
			/// Walks the condition tree: combined conditions on both sides, NOT nodes on their
			/// inner condition, comparisons on both operands; null and other node types are passed
			/// over.
			/// </summary>
			private void CheckCriteria(SqlExpression f, string j)
			{
				bool flag = f != null;
				if (flag)
				{
					flag = f is SqlCondition;
					SqlCondition sqlCondition;
					if (flag)
					{
						sqlCondition = (SqlCondition)f;
						CheckCriteria(sqlCondition.GetLeft(), j);
						CheckCriteria(sqlCondition.GetRight(), j);
					}
					else
					{
						flag = f is SqlConditionNot;
						if (flag)
						{
							SqlConditionNot sqlConditionNot = (SqlConditionNot)f;
							CheckCriteria(sqlConditionNot.GetCondition(), j);
						}
						else
						{
							flag = f is SqlCriteria;
							if (flag)
							{
								SqlCriteria sqlCriteria = (SqlCriteria)f;
								CheckColumn(sqlCriteria.GetLeft(), j);
								CheckColumn(sqlCriteria.GetRight(), j);
							}
						}
					}
				}
			}

			/// <summary>
			/// Throws when f is a column whose name equals j ignoring case; values and other
			/// expressions pass.
			/// </summary>
			private void CheckColumn(SqlExpression f, string j)
			{
				bool flag = f == null || !(f is SqlColumn) || !StringUtil.EqualsIgnoreCase(((SqlColumn)f).GetColumnName(), j);
				if (!flag)
				{
					throw new MIRORELException("ReplicationException", MessageFormatter.Concat("The ", j, " column is not allowed in the WHERE clause", 'ǝ', 497));
				}
			}
		}

		/// <summary>
		/// Replicates a whole table or view by selecting every column listed in its metadata from
		/// the qualified source table.
		/// </summary>
		internal sealed class FullTableReplicate : ReplicateTable
		{
			private ColumnInfoCollection columnInfos;

			private SqlSelectStatement selectStatement;

			public FullTableReplicate(ReplicateCommand2 f, SqlTable j) : base(f, j)
			{
			}

			/// <summary>
			/// Loads column metadata, builds one column per entry and a SELECT over convertedTable,
			/// then calls base.Initialize. Must run before ExcludeColumn, which edits the column
			/// list built here.
			/// </summary>
			public override void Initialize()
			{
				columnInfos = owner.GetColumnInfos(table);
				convertedTable = GetQualifiedTable(table);
				columns = new SqlCollection<SqlColumn>();
				object j = columnInfos.GetItemList();
				for (int i = 0; i < ((ColumnInfo[])j).Length; i++)
				{
					ColumnInfo columnInfo = (j as ColumnInfo[])[i];
					columns.Add(new SqlGeneralColumn(GetQualifiedTable(table), columnInfo.GetColumnName()));
				}
				selectStatement = new SqlSelectStatement(null);
				selectStatement.SetTable(convertedTable);
				selectStatement.SetColumns(columns);
				base.Initialize();
			}

			/// <summary>
			/// Removes the first column whose name matches f ignoring case; unknown names are
			/// ignored.
			/// </summary>
			public override void ExcludeColumn(string f)
			{
				SqlColumn sqlColumn = FindColumn(f);
				bool flag = sqlColumn != null;
				if (flag)
				{
					columns.Remove(sqlColumn);
				}
			}

			public override SqlTable GetSourceTable()
			{
				return convertedTable;
			}

			public override SqlStatement GetStatement()
			{
				return selectStatement as SqlStatement;
			}

			public override SqlTable GetCacheTable()
			{
				return aliasTable;
			}

			/// <summary>
			/// Picks the first name from GetTimeCheckColumns that exists in the table's metadata;
			/// when none matches, the NoKeyColumn sentinel is stored so the lookup is not repeated.
			/// </summary>
			public override SqlColumn GetKeyColumn()
			{
				bool flag = keyColumn == null;
				if (flag)
				{
					object n = owner.GetTimeCheckColumns(table);
					LookupCollection<ColumnInfo> p = GetColumnInfo(null);
					string[] array = n as string[];
					for (int i = 0; i < array.Length; i++)
					{
						string text = array[i];
						flag = ((ColumnInfoCollection)p).ContainsKey(text);
						if (flag)
						{
							// The key column is created without a table qualifier.
							keyColumn = new SqlGeneralColumn(text);
							break;
						}
					}
				}
				flag = keyColumn == null;
				if (flag)
				{
					keyColumn = (SqlColumn)ReplicateCommand2.NoKeyColumn;
				}
				return keyColumn;
			}

			protected override ColumnInfoCollection GetColumnInfo(SqlTable f)
			{
				return columnInfos;
			}

			/// <summary>
			/// Linear case-insensitive search returning null when no column matches; the enumerator
			/// is disposed even on early return.
			/// </summary>
			private SqlColumn FindColumn(string f)
			{
				object obj = columns.GetEnumerator();
				SqlColumn result;
				try
				{
					while (((SqlCollectionEnum<SqlColumn>)obj).MoveNext())
					{
						ISqlElement sqlElement = ((SqlCollectionEnum<SqlColumn>)obj).Current;
						object n = sqlElement;
						bool flag = StringUtil.EqualsIgnoreCase(f, (n as SqlColumn).GetColumnName());
						if (flag)
						{
							object result2 = n as SqlColumn;
							result = (SqlColumn)result2;
							return result;
						}
					}
				}
				finally
				{
					bool flag2 = obj as SqlCollectionEnum<SqlColumn> != null;
					if (flag2)
					{
						(obj as SqlCollectionEnum<SqlColumn>).Dispose();
					}
				}
				result = null;
				return result;
			}
		}

		/// <summary>
		/// Replicates the result of a cache statement given in the command into a cache table named
		/// by the command.
		/// </summary>
		internal sealed class CacheQueryReplicate : ReplicateTable
		{
			private TypedHashtable<string, ColumnInfoCollection> statementColumns;

			/// <summary>
			/// j is the cache table name and n the statement, kept in the base statement field.
			/// </summary>
			public CacheQueryReplicate(ReplicateCommand2 f, string j, SqlStatement n) : base(f, new SqlTable(j))
			{
				statement = n;
			}

			/// <summary>
			/// Collects column metadata per table of the statement and clones the statement's
			/// columns, then runs base.Initialize.
			/// </summary>
			public override void Initialize()
			{
				statementColumns = owner.GetStatementColumns(statement);
				columns = new SqlCollection<SqlColumn>();
				object proto = statement.GetColumns().GetEnumerator();
				try
				{
					while (((SqlCollectionEnum<SqlColumn>)proto).MoveNext())
					{
						ISqlElement sqlElement = ((SqlCollectionEnum<SqlColumn>)proto).Current;
						columns.Add((SqlColumn)((SqlColumn)sqlElement).Clone());
					}
				}
				finally
				{
					bool flag = proto as SqlCollectionEnum<SqlColumn> != null;
					if (flag)
					{
						(proto as SqlCollectionEnum<SqlColumn>).Dispose();
					}
				}
				base.Initialize();
			}

			/// <summary>
			/// Column exclusion has no effect for query-based targets.
			/// </summary>
			public override void ExcludeColumn(string f)
			{
			}

			/// <summary>
			/// Returns the statement's single table, or null for a select over two or more tables.
			/// </summary>
			public override SqlTable GetSourceTable()
			{
				bool flag = statement is SqlSelectStatement;
				object obj;
				if (flag)
				{
					object j = ((SqlSelectStatement)statement).GetTables();
					flag = ((SqlCollection<SqlTable>)j).Size() <= 1;
					if (!flag)
					{
						obj = null;
						return obj as SqlTable;
					}
				}
				obj = statement.GetTable();
				return obj as SqlTable;
			}

			public override SqlStatement GetStatement()
			{
				return statement;
			}

			public override SqlTable GetCacheTable()
			{
				return aliasTable;
			}

			/// <summary>
			/// Searches each table of the statement for a configured time-check column present in
			/// its metadata. The column is cloned from the select list when it resolves there;
			/// otherwise, if a wildcard matches the table, it is built from metadata and qualified
			/// by the table only when several tables are involved.
			/// </summary>
			public override SqlColumn GetKeyColumn()
			{
				bool flag = keyColumn == null;
				if (flag)
				{
					object j = GetStatement();
					flag = j is SqlSelectStatement;
					object n;
					if (flag)
					{
						n = ((SqlSelectStatement)(j as SqlStatement)).GetTables();
					}
					else
					{
						// A statement that is not a select is treated as a one-table statement.
						n = new SqlCollection<SqlTable>();
						((SqlCollection<SqlTable>)n).Add(((SqlStatement)j).GetTable());
					}
					object p = ((SqlCollection<SqlTable>)n).GetEnumerator();
					try
					{
						while (((SqlCollectionEnum<SqlTable>)p).MoveNext())
						{
							object q = ((SqlCollectionEnum<SqlTable>)p).Current;
							object obj = owner.GetTimeCheckColumns(q as SqlTable);
							LookupCollection<ColumnInfo> sNg = GetColumnInfo(q as SqlTable);
							string[] array = obj as string[];
							for (int i = 0; i < array.Length; i++)
							{
								string text = array[i];
								flag = ((ColumnInfoCollection)sNg).ContainsKey(text);
								if (flag)
								{
									ISqlElement sqlElement = ((SqlStatement)j).GetResolvedColumn(((SqlTable)q).GetAlias(), text);
									flag = sqlElement is SqlColumn;
									object text2;
									if (flag)
									{
										keyColumn = (SqlColumn)((ISqlCloneable)sqlElement).Clone();
									}
									else
									{
										flag = HasWildcardFor(j as SqlStatement, (SqlTable)q);
										if (flag)
										{
											try
											{
												// A ColumnNameByName failure is logged and leaves
												// keyColumn unset for this table.
												text2 = ((ColumnInfoCollection)sNg).ColumnNameByName(text);
												keyColumn = new SqlGeneralColumn((n as SqlCollection<SqlTable>).Size() > 1 ? ((SqlTable)q) : null, (string)text2);
											}
											catch (MIRORELException e)
											{
												text2 = e;
												flag = logger != null;
												if (flag)
												{
													logger.Log(2, "", StringUtil.GetErrorMessage((MIRORELException)text2));
												}
											}
										}
									}
									// Ends the search among this table's candidate names; the
									// outer loop still visits the remaining tables.
									break;
								}
							}
						}
					}
					finally
					{
						flag = p as SqlCollectionEnum<SqlTable> != null;
						if (flag)
						{
							(p as SqlCollectionEnum<SqlTable>).Dispose();
						}
					}
					// Falls back to the sentinel when no table yields a key column.
					flag = keyColumn == null;
					if (flag)
					{
						keyColumn = (SqlColumn)ReplicateCommand2.NoKeyColumn;
					}
				}
				return keyColumn;
			}

			/// <summary>
			/// Looks metadata up by the part of the table name that GetPathPart returns; null when
			/// statementColumns has no entry for it.
			/// </summary>
			protected override ColumnInfoCollection GetColumnInfo(SqlTable f)
			{
				object j = MelmeTro.includes.infoModal_rst.GetPathPart<string>(f.GetName(), 74, 125);
				bool flag = MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(statementColumns, j as string, 666, 677);
				LookupCollection<ColumnInfo> result;
				if (flag)
				{
					result = statementColumns.Get2((string)j);
				}
				else
				{
					result = null;
				}
				return (ColumnInfoCollection)result;
			}

			/// <summary>
			/// True when the select list has a wildcard with no table, or one whose resolved table
			/// name equals j's ignoring case.
			/// </summary>
			private bool HasWildcardFor(SqlStatement f, SqlTable j)
			{
				object obj = f.GetColumns().GetEnumerator();
				bool result;
				try
				{
					while (((SqlCollectionEnum<SqlColumn>)obj).MoveNext())
					{
						ISqlElement sqlElement = ((SqlCollectionEnum<SqlColumn>)obj).Current;
						bool flag = (SqlColumn)(object)sqlElement is SqlWildcardColumn;
						if (flag)
						{
							ISqlCloneable sqlCloneable = ((SqlColumn)sqlElement).GetTable();
							flag = !(sqlCloneable is SqlTable);
							if (flag)
							{
								result = true;
								return result;
							}
							ISqlElement sqlElement2 = f.GetResolvedTable(((SqlTable)sqlCloneable).GetName());
							flag = StringUtil.EqualsIgnoreCase(((SqlTable)sqlElement2).GetName(), j.GetName());
							if (flag)
							{
								result = true;
								return result;
							}
						}
					}
				}
				finally
				{
					bool flag2 = obj as SqlCollectionEnum<SqlColumn> != null;
					if (flag2)
					{
						(obj as SqlCollectionEnum<SqlColumn>).Dispose();
					}
				}
				result = false;
				return result;
			}
		}

		internal sealed class ReplicateRequest
		{
			public readonly SqlParser parser;

			public readonly FlexDate startDate;

			public readonly FlexDate endDate;

			/// <summary>
			/// True only when the request has an upper bound from GetIntervalEnd; Replicate keeps
			/// looping only while it is true.
			/// </summary>
			public readonly bool isFullBatch;

			public bool isDone;

			/// <summary>
			/// Largest record time reported by the batch; SaveStatus prefers it over endDate as the
			/// new watermark.
			/// </summary>
			public FlexDate checkpoint;

			public int recordCount;

			public string errorMessage;

			public ReplicateRequest(SqlParser f, FlexDate j, FlexDate n, bool p)
			{
				parser = f;
				startDate = j;
				endDate = n;
				isFullBatch = p;
				isDone = false;
				checkpoint = null;
				recordCount = 0;
				errorMessage = null;
			}

			public QueryParameterCollection GetParameters()
			{
				object j = new QueryParameterCollection();
				bool flag = startDate != null;
				if (flag)
				{
					((QueryParameterCollection)j).Add(new QueryParameter("p1", 6, startDate));
					flag = endDate != null;
					if (flag)
					{
						((QueryParameterCollection)j).Add(new QueryParameter("p2", 6, endDate));
					}
				}
				return j as QueryParameterCollection;
			}
		}

		/// <summary>
		/// Reads the summary row returned by a cache command.
		/// </summary>
		internal sealed class ReplicateResultReader
		{
			public FlexDate lastRecordTime;

			public int affectedRows;

			public string lastError;

			private getOAuthAccessToken_mirorel.ResultSetHolder holder = new getOAuthAccessToken_mirorel.ResultSetHolder();

			public ReplicateResultReader(IResultSet f)
			{
				var n = this;
				var j = f;
				n.holder.Results = j;
			}

			/// <summary>
			/// Only the first row is read. Absent columns or null values leave the defaults: null
			/// time, 0 rows, null error.
			/// </summary>
			public void ReadResult()
			{
				bool flag = !holder.Results.Next();
				if (!flag)
				{
					object f = new ColumnInfoCollection(holder.Results.GetMetadata());

					int num = ((ColumnInfoCollection)f).FindIndex("LAST_RECORD_MAX_TIME", null);
					flag = num > -1;
					if (flag)
					{
						object obj = holder.Results.GetValue(num, 6);
						flag = obj != null;
						if (flag)
						{
							lastRecordTime = (FlexDate) obj;
						}
					}
					num = ((ColumnInfoCollection) f).FindIndex("AFFECTED_ROWS", null);
					flag = num > -1;
					if (flag)
					{
						object obj = holder.Results.GetValue(num, 11);
						flag = obj != null;
						if (flag)
						{
							affectedRows = (int) obj;
						}
					}
					num = ((ColumnInfoCollection) f).FindIndex("LAST_ERROR_MESSAGE", null);
					flag = num > -1;
					if (flag)
					{
						lastError = (String) holder.Results.GetValue(num, 16);
					}
				}
			}
		}

		/// <summary>
		/// Holds one row of the EVDEFEN_SYNC_STATUS table, keyed by table name. Save and Load hold
		/// the static SyncLock so concurrent commands do not interleave.
		/// </summary>
		internal sealed class ReplicateStatusRecord
		{
			private string tableNameColumn;
			private string lastModColumn;
			private string statusColumn;
			private string affectedRowsColumn;
			public string tableName;
			public FlexDate lastModTime;
			public FlexDate lastRunTime;
			public string status;
			public string info;
			public int affectedRowCount;
			/// <summary>
			/// Status table name, last-run and info column names, and the data access used for
			/// every status query.
			/// </summary>
			private MelmeTro.AppOps.BuildConnectionString.StatusTableNames names;

			/// <summary>
			/// f is the data access for the status table; the column names fixed here match the
			/// CREATE TABLE in EnsureTable.
			/// </summary>
			public ReplicateStatusRecord(IDataAccess f)
			{
				names = new MelmeTro.AppOps.BuildConnectionString.StatusTableNames();
				var j = "EVDEFEN_SYNC_STATUS";
				names.TableName = j;
				tableNameColumn = "TableName";
				lastModColumn = "LastModTime";
				var n = "LastRunTime";
				names.LastRunColumn = n;
				statusColumn = "Status";
				var p = "Info";
				names.InfoColumn = p;
				affectedRowsColumn = "AffectedRows";
				var q = f;
				names.DataAccess = q;
				affectedRowCount = 0;
			}

			/// <summary>
			/// Writes this record under SyncLock, creating or upgrading the status table first. An
			/// existing row for tableName is updated; otherwise a row is inserted.
			/// </summary>
			public void Save()
			{
				object lockObject;
				ItemForwarder.EnterLock<object>(lockObject = ReplicateCommand2.SyncLock, 'Ƞ', 584);
				try
				{
					EnsureTable();
					object proto = new QueryParameterCollection();
					object obj = null;
					bool flag = Exists(tableName);
					object n;
					if (flag)
					{
						obj = new SqlUpdateStatement(null);
						((SqlUpdateStatement)obj).SetTable(new SqlTable(names.TableName));
						n = new SqlCollection<SqlColumn>();
						// lastModTime is written only when set, so an error run keeps the stored
						// watermark instead of clearing it.
						flag = lastModTime != null;
						if (flag)
						{
							((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(lastModColumn, new SqlValueExpression("@p1")));
						}
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(names.LastRunColumn, new SqlValueExpression("@p2")));
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(statusColumn, new SqlValueExpression("@p3")));
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(names.InfoColumn, new SqlValueExpression("@p4")));
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(affectedRowsColumn, new SqlValueExpression("@p5")));
						((SqlUpdateStatement)obj).SetColumns((SqlCollection<SqlColumn>)n);
						// Parameter names differ between the UPDATE and INSERT forms; each
						// parameter list must stay aligned with its own column list.
						object p = new SqlCriteria(new SqlGeneralColumn(tableNameColumn), ComparisonType.EQUAL, new SqlValueExpression("@p6"));
						((SqlUpdateStatement)obj).SetCriteria((SqlCriteria)p);
						flag = lastModTime != null;
						if (flag)
						{
							((QueryParameterCollection)proto).Add(new QueryParameter("p1", 6, lastModTime));
						}
						((QueryParameterCollection)proto).Add(new QueryParameter("p2", 6, lastRunTime == null ? (null) : lastRunTime));
						((QueryParameterCollection)proto).Add(new QueryParameter("p3", 16, status));
						((QueryParameterCollection)proto).Add(new QueryParameter("p4", 16, info));
						((QueryParameterCollection)proto).Add(new QueryParameter("p5", 11, affectedRowCount));
						((QueryParameterCollection)proto).Add(new QueryParameter("p6", 16, tableName));
					}
					else
					{
						obj = new SqlInsertStatement(null);
						((SqlInsertStatement)obj).SetTable(new SqlTable(names.TableName));
						n = new SqlCollection<SqlColumn>();
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(tableNameColumn, new SqlValueExpression("@p1")));
						flag = lastModTime != null;
						if (flag)
						{
							((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(lastModColumn, new SqlValueExpression("@p2")));
						}
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(names.LastRunColumn, new SqlValueExpression("@p3")));
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(statusColumn, new SqlValueExpression("@p4")));
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(names.InfoColumn, new SqlValueExpression("@p5")));
						((SqlCollection<SqlColumn>)n).Add(new SqlGeneralColumn(affectedRowsColumn, new SqlValueExpression("@p6")));
						((SqlInsertStatement)obj).SetColumns((SqlCollection<SqlColumn>)n);
						((QueryParameterCollection)proto).Add(new QueryParameter("p1", 16, tableName));
						flag = lastModTime != null;
						if (flag)
						{
							((QueryParameterCollection)proto).Add(new QueryParameter("p2", 6, lastModTime));
						}
						((QueryParameterCollection)proto).Add(new QueryParameter("p3", 6, lastRunTime == null ? (null) : lastRunTime));
						((QueryParameterCollection)proto).Add(new QueryParameter("p4", 16, status));
						((QueryParameterCollection)proto).Add(new QueryParameter("p5", 16, info));
						((QueryParameterCollection)proto).Add(new QueryParameter("p6", 11, affectedRowCount));
					}
					object p2 = SqlBuilder.CreateBuilder();
					((SqlBuilder)p2).SetStatement((SqlStatement)obj);
					object q = null;
					try
					{
						// Any result set from the write is closed at once.
						q = names.DataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(((SqlBuilder)p2).Build()), 1), (QueryParameterCollection)proto, 0);
					}
					finally
					{
						flag = (IResultSet)q != null;
						if (flag)
						{
							((IResultSet)q).Close();
						}
					}
				}
				finally
				{
					// The lock is released in finally so a failed write does not keep other
					// commands waiting.
					MelmeTro.ApiOps.Delete.ExitMonitor<object>(lockObject, 309, 317);
				}
			}

			/// <summary>
			/// Fills this record from the status row whose table name equals tableName. Query
			/// errors, including an absent status table, are ignored and leave the fields as they
			/// were, so IsReplicateDue treats the table as never run.
			/// </summary>
			public void Load()
			{
				object lockObject;
				ItemForwarder.EnterLock<object>(lockObject = ReplicateCommand2.SyncLock, '˛', 691);
				try
				{
					object proto = new TextBuilder();
					TextBuilder cS = (TextBuilder) proto;
					cS.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
					{
						"SELECT * FROM [",
						names.TableName,
						"] WHERE [",
						tableNameColumn,
						"] = @p1"
					}, 997, 1016));
					object obj = null;
					QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
					queryParameterCollection.Add(new QueryParameter("p1", 16, tableName));
					try
					{
						try
						{
							// The query is built as text with bracketed names and the table name
							// passed as @p1.
							obj = names.DataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(ValueHelper2.ConvertToString<object>(proto as TextBuilder, '̟', 828)), 1), queryParameterCollection, 0);
							bool flag = ((IResultSet)obj).Next();
							if (flag)
							{
								object proto2 = new ColumnInfoCollection(((IResultSet)obj).GetMetadata());
								int num = ((ColumnInfoCollection)proto2).FindIndex(lastModColumn, null);
								flag = num > -1;
								if (flag)
								{
									object value = ((IResultSet)obj).GetValue(num, 6);
									flag = value != null;
									if (flag)
									{
										lastModTime = (FlexDate)value;
									}
								}
								num = ((ColumnInfoCollection)proto2).FindIndex(names.LastRunColumn, null);
								flag = num > -1;
								if (flag)
								{
									object value = ((IResultSet)obj).GetValue(num, 6);
									flag = value != null;
									if (flag)
									{
										lastRunTime = (FlexDate)value;
									}
								}
								num = ((ColumnInfoCollection)proto2).FindIndex(affectedRowsColumn, null);
								flag = num > -1;
								if (flag)
								{
									object value = ((IResultSet)obj).GetValue(num, 11);
									flag = value != null;
									if (flag)
									{
										affectedRowCount = (int)value;
									}
								}
								num = ((ColumnInfoCollection)proto2).FindIndex(names.InfoColumn, null);
								flag = num > -1;
								if (flag)
								{
									info = (String)((IResultSet)obj).GetValue(num, 16);
								}
								num = ((ColumnInfoCollection)proto2).FindIndex(statusColumn, null);
								flag = num > -1;
								if (flag)
								{
									status = (String)((IResultSet)obj).GetValue(num, 16);
								}
								num = ((ColumnInfoCollection)proto2).FindIndex(tableNameColumn, null);
								flag = num > -1;
								if (flag)
								{
									tableName = (string)((IResultSet)obj).GetValue(num, 16);
								}
							}
						}
						catch (System.Exception e)
						{
							object ex = e;
						}
					}
					finally
					{
						bool flag = (IResultSet)obj != null;
						if (flag)
						{
							try
							{
								((IResultSet)obj).Close();
							}
							catch (System.Exception exc)
							{
								ISerializable serializable = exc;
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
			}

			/// <summary>
			/// Creates the status table when GetColumns throws or returns nothing; otherwise makes
			/// sure an older table has the AffectedRows column.
			/// </summary>
			private void EnsureTable()
			{
				ColumnInfo[] array;
				try
				{
					array = names.DataAccess.GetColumns(null, null, names.TableName);
				}
				catch (System.Exception ex)
				{
					object ex2 = (ex);
					array = null;
				}
				bool flag = array != null && array.Length != 0;
				if (!flag)
				{
					object p = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
					{
						"CREATE TABLE [",
						names.TableName,
						"] ([",
						tableNameColumn,
						"] VARCHAR(250) PRIMARY KEY, [",
						lastModColumn,
						"] TIMESTAMP,[",
						names.LastRunColumn,
						"] TIMESTAMP, [",
						statusColumn,
						"] VARCHAR(1), [",
						names.InfoColumn,
						"] VARCHAR(4000), [",
						affectedRowsColumn,
						"] INTEGER)"
					}, 153, 132);
					names.DataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(p as string), 1), null, 0);
				}
				else
				{
					EnsureAffectedRowsColumn(array);
				}
			}

			/// <summary>
			/// Reports whether a status row exists for f; query errors count as no row, which makes
			/// Save try an INSERT.
			/// </summary>
			private bool Exists(string f)
			{
				object p = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
				{
					"SELECT * FROM [",
					names.TableName,
					"] WHERE [",
					tableNameColumn,
					"] = @p1"
				}, 402, 399);
				object proto = new QueryParameterCollection();
				((QueryParameterCollection)proto).Add(new QueryParameter("p1", 16, f));
				object obj = null;
				bool result;
				try
				{
					obj = names.DataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(p as string), 1), proto as QueryParameterCollection, 0);
					result = ((IResultSet)obj).Next();
				}
				catch (System.Exception e)
				{
					object ex = e;
					result = false;
				}
				finally
				{
					bool flag = (IResultSet)obj != null;
					if (flag)
					{
						((IResultSet)obj).Close();
					}
				}
				return result;
			}

			/// <summary>
			/// Adds AffectedRows through ALTER TABLE when absent; throws when the status data
			/// access does not report ALTER support.
			/// </summary>
			private void EnsureAffectedRowsColumn(ColumnInfo[] f)
			{
				bool flag = false;
				for (int i = 0; i < f.Length; i++)
				{
					bool flag2 = StringUtil.EqualsIgnoreCase(affectedRowsColumn, f[i].GetColumnName());
					if (flag2)
					{
						flag = true;
					}
				}
				bool flag3 = !flag;
				if (flag3)
				{
					bool flag4 = ReplicateCommand2.SupportsAlterTable(names.DataAccess);
					if (flag4)
					{
						object p = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
						{
							"ALTER TABLE [",
							names.TableName,
							"] ADD COLUMN [",
							affectedRowsColumn,
							"] INT"
						}, 69, 88);
						names.DataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(p as string), 1), null, 0);
					}
					else
					{
						throw new MIRORELException("ReplicateStatement", "The Cache DataAccess does not support alter column.");
					}
				}
			}
		}

		/// <summary>
		/// Holds the parsed ReplicateStartDate, read by GetStartDate for targets that have a key
		/// column.
		/// </summary>
		private PolicySequenceOf.Holder startDateHolder = new PolicySequenceOf.Holder();
		public ReplicateCommand2()
		{
		}

		/// <summary>
		/// Provider for a local status database, used when the source cannot hold the status table.
		/// </summary>
		private const string SqliteProviderName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
		private ILogger logger;
		/// <summary>
		/// Upper limit for interval ends; GetIntervalEnd returns null once an interval reaches it.
		/// </summary>
		private FlexDate endDate;
		/// <summary>
		/// Total rows written by all targets, reported by WrapResultSet.
		/// </summary>
		private int rowsUpdated;
		/// <summary>
		/// Data access holding the status table; it may be the same object as sourceAccess.
		/// </summary>
		private IDataAccess cacheAccess;
		private IDataAccess sourceAccess;
		public CacheConfig options;
		/// <summary>
		/// Minimum gap between runs checked by IsReplicateDue; 0 turns the check off, and
		/// Initialize sets it to 0.
		/// </summary>
		public int cacheTolerance;
		/// <summary>
		/// Static lock shared by every instance, so status reads and writes from concurrent
		/// commands never interleave.
		/// </summary>
		private static object SyncLock = new object();
		/// <summary>
		/// Sentinel for no key column, compared by reference and never by name.
		/// </summary>
		private static SqlGeneralColumn NoKeyColumn = new SqlGeneralColumn(null);
		/// <summary>
		/// File name for the local status database when the schema cache location is a directory.
		/// </summary>
		private static string StatusFileName = "evdefen_sync_status.db";

		/// <summary>
		/// Parses cache options from the connection string; a failure is kept in LastError and
		/// rethrown by PrepareParser, so base initialization still runs.
		/// </summary>
		public override void Initialize(ApiServerConnectionBase f, SqlParser j, int n)
		{
			try
			{
				options = CacheConfig.ParseConfig(f.GetConnectionString(false));
				options.CacheDriver = f.GetSchemaCache().GetCacheConnectionString();
				cacheTolerance = 0;
			}
			catch (System.Exception e)
			{
				ISerializable serializable = e;
				base.LastError = (System.Exception)serializable;
			}
			base.Initialize(f, j, n);
		}

		protected internal override void OnInitialize()
		{
		}

		/// <summary>
		/// Validates options, builds and initializes the targets, parses the date limits and opens
		/// the data access objects. Runs before CreateResultSet.
		/// </summary>
		protected internal override void PrepareParser()
		{
			bool flag = base.LastError != null;
			if (flag)
			{
				throw base.LastError;
			}
			// A cache location without a cache provider is rejected.
			flag = StringUtil.IsNullOrEmpty(options.CacheProvider) && !StringUtil.IsNullOrEmpty(options.CacheLocation);
			if (flag)
			{
				throw ErrorFactory2.CreateException("Replicate", "The CacheProvider property is required for REPLICATE commands.", new object[0]);
			}
			logger = ConnectionContext.GetLogger();
			// Targets are built and initialized before the dates are parsed; Replicate reads the
			// dates only later.
			ResultRows = CreateReplicateTables(Parser.GetReplicate());
			object obj = null;
			startDateHolder.Payload = (FlexDate)obj;
			// An unparsable start or end date fails the command with a message quoting the value.
			flag = !StringUtil.IsNullOrEmpty(options.ReplicateStartDateValue);
			if (flag)
			{
				try
				{
					object obj2 = FlexDate.TryParse(options.ReplicateStartDateValue);
					startDateHolder.Payload = obj2 as FlexDate;
				}
				catch (System.Exception ex)
				{
					System.Exception f = ex;
					object p = ErrorFactory2.Format("Failed to parse ReplicateStartDate.", new object[0]);
					object n = ErrorFactory2.Format("Error parsing date value [{0}].", new object[] { options.ReplicateStartDateValue });
					throw new System.Exception(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(p as string, (string)n, 23, '.'), f);
				}
			}
			flag = !StringUtil.IsNullOrEmpty(options.ReplicateEndDateValue);
			if (flag)
			{
				try
				{
					endDate = FlexDate.TryParse(options.ReplicateEndDateValue);
				}
				catch (System.Exception ex)
				{
					System.Exception f = ex;
					object p = ErrorFactory2.Format("Failed to parse ReplicateEndDate.", new object[0]);
					object n = ErrorFactory2.Format("Error parsing date value [{0}].", new object[] { options.ReplicateEndDateValue });
					throw new System.Exception(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(p as string, (string)n, 372, 'ō'), f);
				}
			}
			// Without a configured end, endDate takes the value of FlexDate.Empty().
			flag = endDate == null;
			if (flag)
			{
				endDate = FlexDate.Empty();
			}
			flag = ConnectionContext.GetConnectionBool("convertdatetimetogmt", false);
			if (flag)
			{
				flag = startDateHolder.Payload != null;
				if (flag)
				{
					object n2 = startDateHolder.Payload.Clone();
					startDateHolder.Payload = n2 as FlexDate;
				}
				flag = endDate != null;
				if (flag)
				{
					endDate = endDate.Clone();
				}
			}
			// A skip-deleted clause in the command turns the option on, which stops the
			// deleted-row pass.
			flag = Parser.GetCache().IsSkipDeleted();
			if (flag)
			{
				options.SkipDeletedEnabled = true;
			}
			// When the cache data access allows multiple connections, this instance is connected
			// here and disconnected by CloseResources; otherwise a second instance from
			// CreateCacheDataAccess(false) is used and is not connected here.
			object n3 = ConnectionContext.CreateCacheDataAccess(true);
			flag = ((IDataAccess)n3).GetDbOption().AllowMultipleConnections;
			if (flag)
			{
				sourceAccess = (n3 as IDataAccess);
				sourceAccess.Connect();
			}
			else
			{
				sourceAccess = ConnectionContext.CreateCacheDataAccess(false);
			}
			// With no status provider or connection set, the source holds the status table if
			// SupportsCaching accepts it; otherwise a SQLite file under the schema cache location
			// is used.
			flag = StringUtil.IsNullOrEmpty(options.CacheStatusProvider) && StringUtil.IsNullOrEmpty(options.CacheStatusConnection);
			if (flag)
			{
				flag = SupportsCaching(sourceAccess);
				if (flag)
				{
					cacheAccess = sourceAccess;
				}
				else
				{
					options.CacheStatusProvider = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
					options.CacheStatusConnection = GetDefaultConnectionString();
					object proto = new ObjectHashtable();
					((ObjectHashtable)proto).Put("providername", options.CacheStatusProvider);
					((ObjectHashtable)proto).Put("connectionstring", options.CacheStatusConnection);
					cacheAccess = new RealDbDataContextFactory(logger).Create(options.CacheStatusProvider, proto as ObjectHashtable);
					cacheAccess.Connect();
				}
			}
			else
			{
				// When the status settings equal the cache settings, a separate connection is
				// opened only if multiple connections are allowed; otherwise the source is shared.
				flag = StringUtil.EqualsIgnoreCase(options.CacheStatusProvider, options.CacheProvider) && StringUtil.EqualsIgnoreCase(options.CacheStatusConnection, options.CacheDriver);
				if (flag)
				{
					flag = sourceAccess.GetDbOption().AllowMultipleConnections;
					if (flag)
					{
						object proto2 = new ObjectHashtable();
						((ObjectHashtable)proto2).Put("providername", options.CacheStatusProvider);
						((ObjectHashtable)proto2).Put("connectionstring", options.CacheStatusConnection);
						cacheAccess = new RealDbDataContextFactory(logger).Create(options.CacheStatusProvider, proto2 as ObjectHashtable);
						cacheAccess.Connect();
					}
					else
					{
						cacheAccess = sourceAccess;
					}
				}
				else
				{
					// Different status settings: an empty provider or connection is taken from the
					// cache settings before connecting.
					flag = StringUtil.IsNullOrEmpty(options.CacheStatusProvider);
					if (flag)
					{
						options.CacheStatusProvider = options.CacheProvider;
					}
					flag = StringUtil.IsNullOrEmpty(options.CacheStatusConnection);
					if (flag)
					{
						options.CacheStatusConnection = options.CacheDriver;
					}
					object proto3 = new ObjectHashtable();
					((ObjectHashtable)proto3).Put("providername", options.CacheStatusProvider);
					((ObjectHashtable)proto3).Put("connectionstring", options.CacheStatusConnection);
					cacheAccess = new RealDbDataContextFactory(logger).Create(options.CacheStatusProvider, proto3 as ObjectHashtable);
					cacheAccess.Connect();
				}
			}
		}

		/// <summary>
		/// Logs the original query text at level 2 after the base timestamp update.
		/// </summary>
		protected internal override void UpdateTimestamp()
		{
			base.UpdateTimestamp();
			bool flag = logger != null;
			if (flag)
			{
				ILogger iLogger = logger;
				int level = 2;
				String info = "";
				object obj = TraceMessages.FormatMessage("Executing query: [{0}].", new object[] { Parser.GetOriginal() });
				(iLogger).Log(level, info, (string)obj);
			}
		}

		/// <summary>
		/// Replicates every target in order and returns an empty result set carrying the total of
		/// written rows. A busy lock skips only that target; any other exception stops the run, is
		/// logged and rethrown.
		/// </summary>
		protected internal override IResultSet CreateResultSet()
		{
			IEnumerable list = null;
			rowsUpdated = 0;
			ErrorCode = 0;
			object result;
			try
			{
				// A cache key is registered and flagged for the run and removed in the finally
				// block whatever the outcome.
				list = ResultCacheManager.GetCachedKey(this, FlexDate.Empty());
				ResultCacheManager.SetFlag((string) list, true);
				ReplicateTable[] array = ResultRows;
				for (int i = 0; i < array.Length; i++)
				{
					ReplicateTable rv = array[i];
					object obj = null;
					try
					{
						// The exclusive job is taken before Replicate and released in finally,
						// even when taking it failed and obj is still null.
						obj = AcquireLock(rv.GetCacheTable());
						rv.Replicate(list as string);
					}
					catch (ReplicationBusyException ex)
					{
						// A locked cache table is logged and skipped; the counters below are still
						// added although Replicate did not run.
						ReplicationBusyException sVg = ex;
						bool flag = logger != null;
						if (flag)
						{
							ILogger iLogger = logger;
							int level = 1;
							String info = "";
							object obj2 = TraceMessages.FormatMessage("The [{0}] cache table is locked.", new object[] { rv.GetCacheTable().GetName() });
							(iLogger).Log(level, info, (string)obj2);
						}
					}
					finally
					{
						ReleaseJob(obj as ReplicationJob);
					}
					rowsUpdated += rv.GetRowsAffected();
					// ErrorCode is reused to total the deleted rows, which WrapResultSet reports
					// as rows deleted.
					ErrorCode += rv.GetRowsDeleted();
				}
				result = new EmptyResultSet(rowsUpdated);
			}
			catch (System.Exception ex)
			{
				System.Exception f = ex;
				bool flag2 = logger != null;
				if (flag2)
				{
					logger.Log(0, "", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Replication Failed. Error: ", MimeCodecException.GetExceptionText(f), 260, 'Ľ'));
				}
				throw f;
			}
			finally
			{
				ResultCacheManager.Remove(list as string);
			}
			return result as IResultSet;
		}

		/// <summary>
		/// Logs the query, deleted and written row counts and elapsed milliseconds, then returns f
		/// unchanged.
		/// </summary>
		protected internal override IResultSet WrapResultSet(IResultSet f)
		{
			bool flag = logger != null;
			if (flag)
			{ 
				object obj = TraceMessages.FormatMessage("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[] { Parser.GetOriginal(), ErrorCode, rowsUpdated, Clock.GetMilliseconds() - LastExecutionTicks });
				(logger).Log(1, "", obj as string);
			}
			return f;
		}

		/// <summary>
		/// Disconnects the status connection only when it is separate from the source, and the
		/// source only when PrepareParser connected it.
		/// </summary>
		public override void CloseResources()
		{
			bool flag = cacheAccess != null && sourceAccess != cacheAccess;
			if (flag)
			{
				try
				{
					cacheAccess.Disconnect();
				}
				catch (System.Exception e)
				{
					ISerializable serializable = e;
				}
				cacheAccess = null;
			}
			flag = sourceAccess.GetDbOption().AllowMultipleConnections;
			if (flag)
			{
				sourceAccess.Disconnect();
				sourceAccess = null;
			}
			base.CloseResources();
		}

		/// <summary>
		/// Passes the event to the update log's TransformColumns when the update log is a
		/// ConnectionSettings2.
		/// </summary>
		public void RaiseBeforeTransform(TransformEventArgs f)
		{
			object transform = ConnectionContext.GetUpdateLog();
			bool flag = transform is ConnectionSettings2;
			if (flag)
			{
				((ConnectionSettings2)transform).TransformColumns(f);
			}
		}

		public void RaiseAfterTransform(TransformEventArgs f)
		{
			object transform = ConnectionContext.GetUpdateLog();
			bool flag = (ConnectionSettings2)transform != null;
			if (flag)
			{
				((ConnectionSettings2)transform).TransformRow(f);
			}
		}

		/// <summary>
		/// Collects candidate key column names for table f: first from the
		/// ReplicateTimeCheckColumns connection property (comma separated), then from the
		/// ReplicationTimeCheck option (joined with semicolons). Order matters, since GetKeyColumn
		/// takes the first name found in the metadata.
		/// </summary>
		protected internal string[] GetTimeCheckColumns(SqlTable f)
		{
			object obj = StringUtil.DefaultIfNull(ConnectionContext.GetConnectionProperty("ReplicateTimeCheckColumns"), "");
			string text = StringUtil.Join(";", ConfigReader.Instance.GetConfigAsStringArray(DbOptions.ReplicationTimeCheck, new string[] { "" }));
			object obj2 = new TypedList<string>();
			try
			{
				// Both lists are parsed before either is added, so a parse error in either one
				// logs a warning and yields an empty array.
				object d = ParseColumnList((String)obj, f.GetName(), ',');
				object d2 = ParseColumnList(text, f.GetName(), ';');
				((TypedList<string>)obj2).AddRange(d as TypedList<string>);
				(obj2 as TypedList<string>).AddRange((TypedList<string>)d2);
			}
			catch (System.Exception e)
			{
				object ex = (e);
				bool flag = logger != null;
				if (flag)
				{
					ILogger iLogger = logger;
					int level = 2;
					String info = "";
					object obj3 = TraceMessages.FormatMessage("Warning: {0}", new object[] { StringUtil.GetErrorMessage((System.Exception)ex) });
					(iLogger).Log(level, info, (string)obj3);
				}
			}
			return ((TypedList<string>)obj2).ToArrayOf(typeof(String));
		}

		protected internal IResultSet ExecuteCommand(CacheExecutor f, QueryParameterCollection j)
		{
			return f.ExecuteQuery2(j);
		}

		/// <summary>
		/// Saves status after a batch. On success the new watermark is the batch checkpoint, else
		/// the request end, else p when time-check columns exist and rows were written; status
		/// becomes S. On error status becomes E with the message and no watermark, so Save keeps
		/// the stored one. p is also saved as lastRunTime.
		/// </summary>
		private void SaveStatus(SqlTable f, ReplicateRequest j, int n, FlexDate p)
		{
			object obj = new ReplicateStatusRecord(cacheAccess);
			bool flag = StringUtil.IsNullOrEmpty(j.errorMessage);
			Array array;
			if (flag)
			{
				// Example: no checkpoint and end date E give lastModTime E; neither, with 5 rows
				// and a configured time-check column, gives p.
				flag = j.checkpoint != null;
				if (flag)
				{
					((ReplicateStatusRecord)obj).lastModTime = j.checkpoint;
				}
				flag = ((ReplicateStatusRecord)obj).lastModTime == null;
				if (flag)
				{
					flag = j.endDate != null;
					if (flag)
					{
						(obj as ReplicateStatusRecord).lastModTime = j.endDate;
					}
				}
				flag = ((ReplicateStatusRecord)obj).lastModTime == null;
				if (flag)
				{
					array = (this).GetTimeCheckColumns(f);
					flag = ((String[])array).Length > 0 && j.recordCount > 0;
					if (flag)
					{
						((ReplicateStatusRecord)obj).lastModTime = p;
					}
				}
				(obj as ReplicateStatusRecord).status = "S";
				((ReplicateStatusRecord)obj).info = ColumnVisitor.ConcatToString<object, object>("Records affected: ", n, 554, 614);
			}
			else
			{
				((ReplicateStatusRecord)obj).status = "E";
				(obj as ReplicateStatusRecord).info = j.errorMessage;
			}
			(obj as ReplicateStatusRecord).tableName = f.GetName();
			(obj as ReplicateStatusRecord).affectedRowCount = n;
			(obj as ReplicateStatusRecord).lastRunTime = p;
			((ReplicateStatusRecord)obj).Save();
		}

		/// <summary>
		/// Reads the status row for the table named f, the cache table name; with no row every date
		/// stays null.
		/// </summary>
		private ReplicateStatusRecord LoadStatus(SqlTable f)
		{
			object obj = new ReplicateStatusRecord(cacheAccess);
			(obj as ReplicateStatusRecord).tableName = f.GetName();
			((ReplicateStatusRecord)obj).Load();
			return obj as ReplicateStatusRecord;
		}

		/// <summary>
		/// Builds the targets: every table and view for a replicate-all command, each included
		/// table, the cache statement, or the single named table. All are initialized, then
		/// configured skip tables, excluded tables and excluded columns are applied in that order.
		/// </summary>
		private ReplicateTable[] CreateReplicateTables(SqlReplicateStatement f)
		{
			object obj = new TypedList<ReplicateTable>();
			bool flag = f.IsReplicateAllQuery();
			if (flag)
			{
				object n = ConnectionContext.GetTables(null, null, null);
				flag = n as TableInfo[] != null;
				if (flag)
				{
					TableInfo[] array = n as TableInfo[];
					for (int i = 0; i < ((TableInfo[])n).Length; i++)
					{
						object p = array[i];
						object q = new SqlTable(((TableInfo)p).GetCatalogName(), ((TableInfo)p).GetSchemaName(), (p as TableInfo).GetTableName());
						((TypedList<ReplicateTable>)obj).Add(new FullTableReplicate(this, (SqlTable)q));
					}
				}
				Array array2 = ConnectionContext.GetViews(null, null, null);
				flag = (TableInfo[])array2 != null;
				if (flag)
				{
					TableInfo[] array = (array2 as TableInfo[]);
					for (int i = 0; i < ((TableInfo[])array2).Length; i++)
					{
						object p = array[i];
						object q = new SqlTable(((TableInfo)p).GetCatalogName(), ((TableInfo)p).GetSchemaName(), ((TableInfo)p).GetTableName());
						(obj as TypedList<ReplicateTable>).Add(new FullTableReplicate(this, q as SqlTable));
					}
				}
			}
			else
			{
				flag = f.GetIncludedTables().Size() > 0;
				if (flag)
				{
					object q = f.GetIncludedTables().GetEnumerator();
					try
					{
						while (((SqlCollectionEnum<SqlTable>)q).MoveNext())
						{
							object n = ((SqlCollectionEnum<SqlTable>)q).Current;
							((TypedList<ReplicateTable>)obj).Add(new FullTableReplicate(this, n as SqlTable));
						}
					}
					finally
					{
						flag = q as SqlCollectionEnum<SqlTable> != null;
						if (flag)
						{
							(q as SqlCollectionEnum<SqlTable>).Dispose();
						}
					}
				}
				else
				{
					flag = f.GetCacheStatement() != null;
					if (flag)
					{
						(obj as TypedList<ReplicateTable>).Add(new CacheQueryReplicate(this, f.GetTableName(), f.GetCacheStatement()));
					}
					else
					{
						flag = !(f.GetCacheStatement() != null);
						if (flag)
						{
							(obj as TypedList<ReplicateTable>).Add(new FullTableReplicate(this, f.GetTable()));
						}
					}
				}
			}
			// Initialization comes before exclusions because ExcludeColumn edits the column lists
			// Initialize creates.
			object proto = ((TypedList<ReplicateTable>)obj).GetTypedEnumerator();
			try
			{
				while ((proto as TypedEnumerator<ReplicateTable>).MoveNext())
				{
					object n = (proto as TypedEnumerator<ReplicateTable>).Current;
					((ReplicateTable)n).Initialize();
				}
			}
			finally
			{
				bool flag2 = proto as TypedEnumerator<ReplicateTable> != null;
				if (flag2)
				{
					((System.IDisposable)(proto as TypedEnumerator<ReplicateTable>)).Dispose();
				}
			}
			Array diA = ConfigReader.Instance.GetConfigAsStringArray(DbOptions.ReplicationSkipTables);
			flag = (diA is String[] && ((String[])diA).Length > 0);
			if (flag)
			{
				object n = (diA as String[]);
				for (int i = 0; i < ((String[])n).Length; i++)
				{
					object p = (n as String[])[i];
					// Each skip entry is parsed as an identifier whose first three parts become
					// catalog, schema and name.
					Array array = IntParser.ParseIdentifier(new SqlTokenizer(p as string));
					ExcludeTable((obj as TypedList<ReplicateTable>), new SqlTable((array as String[])[0], (array as String[])[1], (array as String[])[2]));
				}
			}
			flag = f.GetExcludedTables().Size() > 0;
			if (flag)
			{
				object q = f.GetExcludedTables().GetEnumerator();
				try
				{
					while (((SqlCollectionEnum<SqlTable>)q).MoveNext())
					{
						object n = ((SqlCollectionEnum<SqlTable>)q).Current;
						ExcludeTable((TypedList<ReplicateTable>)obj, n as SqlTable);
					}
				}
				finally
				{
					flag = (SqlCollectionEnum<SqlTable>)q != null;
					if (flag)
					{
						((SqlCollectionEnum<SqlTable>)q).Dispose();
					}
				}
			}
			flag = f.GetExcludedColumns().Size() > 0;
			if (flag)
			{
				object q = f.GetExcludedColumns().GetEnumerator();
				try
				{
					while (((SqlCollectionEnum<SqlColumn>)q).MoveNext())
					{
						object n = ((SqlCollectionEnum<SqlColumn>)q).Current;
						ISqlElement sqlElement = ((SqlColumn)n).GetTable();
						// Excluded columns must name their table; the column is removed from the
						// matching target, nothing happens when no target matches, and an
						// unqualified column fails the command.
						flag = sqlElement is SqlTable && !StringUtil.IsNullOrEmpty(((SqlTable)sqlElement).GetName());
						if (flag)
						{
							object match = FindTable((TypedList<ReplicateTable>)obj, (object)sqlElement as SqlTable);
							flag = match is ReplicateTable;
							if (flag)
							{
								((ReplicateTable)match).ExcludeColumn(((SqlColumn)n).GetColumnName());
							}
						}
						else
						{
							Exception t = new MIRORELException("ReplicateStatement", StringUtil.Format("The '{0}' column name in include expression MUST contains tableName. Such as Table1.Column1", new string[] { ((SqlColumn)n).GetColumnName() }));
							throw t;
						}
					}
				}
				finally
				{
					flag = q as SqlCollectionEnum<SqlColumn> != null;
					if (flag)
					{
						(q as SqlCollectionEnum<SqlColumn>).Dispose();
					}
				}
			}
			return (obj as TypedList<ReplicateTable>).ToArray();
		}

		/// <summary>
		/// Column metadata for f from the connection's catalog lookup.
		/// </summary>
		private ColumnInfoCollection GetColumnInfos(SqlTable f)
		{
			return new ColumnInfoCollection(ConnectionContext.GetColumns(f.GetCatalog(), f.GetSchema(), f.GetName()));
		}

		private TypedHashtable<string, ColumnInfoCollection> GetStatementColumns(SqlStatement f)
		{
			return ConnectionContext.CollectStatementColumns(f);
		}

		/// <summary>
		/// Looks f up among tables, then views, returning the first match; throws when neither
		/// lists it.
		/// </summary>
		private TableInfo GetTableInfo(SqlTable f)
		{
			Array array = ConnectionContext.GetTables(f.GetCatalog(), f.GetSchema(), f.GetName());
			bool flag = (TableInfo[])array == null || ((array as TableInfo[]).Length <= 0);
			object result;
			if (!flag)
			{
				result = (array as TableInfo[])[0];
			}
			else
			{
				Array array2 = ConnectionContext.GetViews(f.GetCatalog(), f.GetSchema(), f.GetName());
				flag = (TableInfo[])array2 == null || ((TableInfo[])array2).Length <= 0;
				if (!flag)
				{
					result = (array2 as TableInfo[])[0];
				}
				else
				{
					string info = "ListTables";
					object obj = ErrorFactory2.CreateException(info, "A table could not be found that matches {0}.", new object[] { f.GetFullName() });
					throw (System.Exception)obj;
				}
			}
			return (TableInfo) result;
		}

		/// <summary>
		/// Removes the target found by FindTable and logs it; an unmatched name only logs a
		/// warning.
		/// </summary>
		private void ExcludeTable(TypedList<ReplicateTable> f, SqlTable j)
		{
			object obj = FindTable(f, j);
			bool flag = obj is ReplicateTable;
			if (flag)
			{
				f.Remove((ReplicateTable)obj);
				flag = logger != null;
				if (flag)
				{
					logger.Log(4, "", MessageFormatter.Concat("Exclude the table '", j.GetFullName('[', ']'), "'", 'ȭ', 513));
				}
			}
			else
			{
				flag = logger != null;
				if (flag)
				{
					logger.Log(2, "Warning", MessageFormatter.Concat("Unable to exclude the table '", j.GetFullName('[', ']'), "'. No such table included in the current Replication.", 'Ψ', 900));
				}
			}
		}

		/// <summary>
		/// Queries the smallest key value using the function named by ReplicationMinFunction,
		/// giving SELECT MIN([col]) AS [Min] FROM [T] when that option is MIN. Returns null without
		/// a key column, without the option, with no rows, or when the query fails, which is
		/// logged.
		/// </summary>
		private FlexDate GetMinTime(ReplicateTable f)
		{
			SqlExpression sqlExpression = f.GetKeyColumn();
			bool flag = sqlExpression == NoKeyColumn;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				System.IEquatable<string> y2 = ConfigReader.Instance.GetConfigAsString(DbOptions.ReplicationMinFunction, null);
				bool flag2 = StringUtil.IsNullOrEmpty((string)y2);
				if (flag2)
				{
					result = null;
				}
				else
				{
					object proto = new TextBuilder();
					((TextBuilder)proto).Append("SELECT ").Append((string)y2).Append("([").Append(((SqlColumn)sqlExpression).GetColumnName()).Append("]) AS [Min] FROM ");
					(proto as TextBuilder).Append(f.GetStatement().GetTable().GetFullName('[', ']'));
					object obj = null;
					object a = null;
					object value = null;
					try
					{
						obj = new StandardStatement();
						((StandardStatement)obj).Initialize(ConnectionContext, SqlParser.Parse(ValueHelper2.ConvertToString<object>(proto as TextBuilder, 'J', 105)), 1);
						a = ExecuteCacheQuery((BaseDataStatement)obj);
						flag2 = ((IResultSet)a).Next();
						if (flag2)
						{
							value = (FlexDate)((IResultSet)a).GetValue(0, 6);
						}
					}
					catch (System.Exception ex)
					{
						object ex2 = ex;
						flag2 = logger != null;
						if (flag2)
						{
							logger.Log(2, "", StringUtil.GetErrorMessage(ex2 as System.Exception));
						}
					}
					finally
					{
						flag2 = a as IResultSet != null;
						if (flag2)
						{
							try
							{
								((IResultSet)a).Close();
							}
							catch (System.Exception ex)
							{
								System.Exception ex3 = ex;
							}
						}
						flag2 = (StandardStatement)obj != null;
						if (flag2)
						{
							try
							{
								((StandardStatement)obj).CloseResources();
							}
							catch (System.Exception ex)
							{
								System.Exception ex4 = ex;
							}
						}
					}
					result = value as FlexDate;
				}
			}
			return result as FlexDate;
		}

		/// <summary>
		/// True when the target should run: tolerance 0, drop-existing or truncate mode, no
		/// recorded last run, or a gap from f, measured by DiffInterval, of at least
		/// cacheTolerance. Example: tolerance 10 and gap 4 give false; gap 12 gives true. A failed
		/// comparison also counts as due.
		/// </summary>
		private bool IsReplicateDue(FlexDate f)
		{
			bool flag = cacheTolerance == 0;
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				flag = options.DropExistingEnabled || options.WithTruncateEnabled;
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = f == null;
					if (flag)
					{
						result = true;
					}
					else
					{
						try
						{
							long num = FlexDate.Empty().DiffInterval(f, 3);
							flag = num >= cacheTolerance;
							if (!flag)
							{
								result = false;
								return result;
							}
						}
						catch (System.Exception e)
						{
							object ex = e;
						}
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The configured start date applies only to targets with a key column.
		/// </summary>
		private FlexDate GetStartDate(ReplicateTable f)
		{
			object j = f.GetKeyColumn();
			bool flag = j == NoKeyColumn;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = startDateHolder.Payload;
			}
			return (FlexDate)result;
		}

		/// <summary>
		/// End of the interval starting at f: a new FlexDate moved by j through AddHours, or null
		/// when j is not positive, f is null, or the result is not before endDate. Example: j = 6
		/// and f at most six hours before endDate give null, which marks the final batch.
		/// </summary>
		private FlexDate GetIntervalEnd(FlexDate f, int j)
		{
			bool flag = j <= 0 || f == null;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				object n = new FlexDate(f.ToDateTime());
				((FlexDate)n).AddHours(j);
				flag = ((FlexDate)n).CompareTo(endDate) >= 0;
				if (!flag)
				{
					result = n as FlexDate;
				}
				else
				{
					result = null;
				}
			}
			return result as FlexDate;
		}

		/// <summary>
		/// Runs f with cache mode 1 when it is cacheable and with no parameters, logging the query
		/// and its time; errors are logged and rethrown. The caller closes the result set.
		/// </summary>
		private IResultSet ExecuteCacheQuery(BaseDataStatement f)
		{
			long d;
			object obj;
			object ex;
			bool flag;
			try
			{
				flag = logger != null;
				if (flag)
				{
					ILogger iLogger = logger;
					int level = 1;
					String info = "";
					object obj2 = TraceMessages.FormatMessage("Executing cache query: [{0}]", new object[] { f.GetQuery().GetOriginal() });
					(iLogger).Log(level, info, (string)obj2);
				}
				d = Clock.GetMilliseconds();
				flag = f is CacheableStatement;
				if (flag)
				{
					((CacheableStatement)f).SetCacheMode(1);
				}
				obj = f.ExecuteQuery2(new QueryParameterCollection());
				flag = logger != null;
				if (flag)
				{
					ILogger iLogger = logger;
					int level = 1;
					String info = "";
					object obj2 = TraceMessages.FormatMessage("Success: ({0} ms).", new object[] { Clock.GetMilliseconds() - d });
					(iLogger).Log(level, info, (string)obj2);
				}
			}
			catch (System.Exception ex2)
			{
				ex = ex2;
				flag = logger != null;
				if (flag)
				{
					ILogger iLogger = logger;
					int level = 1;
					String info = "";
					object obj2 = TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.GetErrorMessage((System.Exception)ex) });
					(iLogger).Log(level, info, (string)obj2);
				}
				throw ex as System.Exception;
			}
			return obj as IResultSet;
		}

		/// <summary>
		/// Runs the deleted-row request with batching off and returns the deleted-row count from
		/// the summary row. A failure is logged and rethrown unless ReplicateIgnoreDeletedEnabled
		/// is set; then the count read so far is returned, 0 if none. The executor and result set
		/// are always closed.
		/// </summary>
		private int ReplicateDeleted(string f, ReplicateRequest j)
		{
			object obj = CreateExecutor();
			((CacheExecutor)obj).Initialize(ConnectionContext, j.parser, 1);
			((CacheExecutor)obj).BatchSettings.Enabled = false;
			((CacheExecutor)obj).BatchSettings.CacheKey = f;
			object obj2 = null;
			try
			{
				obj2 = ExecuteCommand((CacheExecutor)obj, j.GetParameters());
				object proto = new ReplicateResultReader((IResultSet)obj2);
				((ReplicateResultReader)proto).ReadResult();
				j.recordCount = ((ReplicateResultReader)proto).affectedRows;
				j.errorMessage = ((ReplicateResultReader)proto).lastError;
			}
			catch (System.Exception ex)
			{
				object ex2 = (ex);
				bool flag = logger != null;
				if (flag)
				{
					logger.Log(1, "", StringUtil.GetErrorMessage((System.Exception)ex2));
				}
				flag = !options.ReplicateIgnoreDeletedEnabled;
				if (flag)
				{
					throw (System.Exception)ex2;
				}
			}
			finally
			{
				bool flag = obj2 as IResultSet != null;
				if (flag)
				{
					try
					{
						(obj2 as IResultSet).Close();
					}
					catch (System.Exception ex)
					{
						object ex3 = ex;
					}
				}
				try
				{
					((CacheExecutor)obj).CloseResources();
				}
				catch (System.Exception ex)
				{
					object ex4 = ex;
				}
			}
			return j.recordCount;
		}

		/// <summary>
		/// Runs one batch on the shared executor and copies checkpoint, row count and error text
		/// into j; the executor is left open for later batches.
		/// </summary>
		private int ExecuteBatch(CacheExecutor f, ReplicateRequest j)
		{
			object obj = null;
			try
			{
				obj = ExecuteCommand(f, j.GetParameters());
				object proto = new ReplicateResultReader((IResultSet)obj);
				((ReplicateResultReader)proto).ReadResult();
				j.checkpoint = ((ReplicateResultReader)proto).lastRecordTime;
				j.recordCount = ((ReplicateResultReader)proto).affectedRows;
				j.errorMessage = ((ReplicateResultReader)proto).lastError;
			}
			catch (System.Exception ex)
			{
				object ex2 = (ex);
				bool flag = logger != null;
				if (flag)
				{
					logger.Log(1, "", StringUtil.GetErrorMessage((System.Exception)ex2));
				}
				throw ex2 as System.Exception;
			}
			finally
			{
				bool flag = (IResultSet)obj != null;
				if (flag)
				{
					try
					{
						(obj as IResultSet).Close();
					}
					catch (System.Exception ex)
					{
						object ex3 = ex;
					}
				}
			}
			return j.recordCount;
		}

		/// <summary>
		/// Waits for an exclusive job named after the cache table's full name, passing
		/// ReplicateWaitTime to Execute, default 1200000.
		/// </summary>
		private ReplicationJob AcquireLock(SqlTable f)
		{
			System.IEquatable<string> j = f.GetFullName();
			object obj = ReplicationJobFactory.CreateJob(j as string, LockMode.Exclusive);
			int num = StringUtil.ToInt32(ConnectionContext.GetConnectionProperty("ReplicateWaitTime"), 1200000);
			((ReplicationJob)obj).Execute(num);
			return (ReplicationJob)obj;
		}

		/// <summary>
		/// Accepts null so CreateResultSet can call it when AcquireLock failed.
		/// </summary>
		private void ReleaseJob(ReplicationJob f)
		{
			bool flag = f != null;
			if (flag)
			{
				f.Reset();
			}
		}

		/// <summary>
		/// New executor bound to sourceAccess when it exists.
		/// </summary>
		private CacheExecutor CreateExecutor()
		{
			object obj = new CacheExecutor();
			bool flag = sourceAccess != null;
			if (flag)
			{
				(obj as CacheExecutor).SetDataAccess(sourceAccess);
			}
			return (CacheExecutor)obj;
		}

		/// <summary>
		/// SQLite connection string: when the schema cache location is a directory the status file
		/// name is appended, then data source=file: is prefixed.
		/// </summary>
		private string GetDefaultConnectionString()
		{
			object proto = ConnectionContext.GetSchemaCache().GetLocation();
			bool flag = NameValidator.IsDirectory<string>(proto as String, 885, '͎');
			if (flag)
			{
				proto = MessageFormatter.Concat((string)proto, FileItem.Separator, StatusFileName, 'ͪ', 838);
			}
			proto = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("data source=file:", proto as string, 215, 'î');
			return (proto as string);
		}

		/// <summary>
		/// Accepts the status store when DDLCapabilities is null or contains INSERT, UPDATE and
		/// DELETE, and DMLCapabilities is null or contains CREATE, both checked on the ToUpper
		/// results.
		/// </summary>
		private static bool SupportsCaching(IDataAccess f)
		{
			object j = f.GetDbOption();
			System.ICloneable n = StringUtil.ToUpper(((DbOption)j).DDLCapabilities);
			bool flag = (string)(object)n == null || DsaSubjectKey.ContainsText<string, string>(n as string, "INSERT", 569, 606) && DsaSubjectKey.ContainsText<string, string>(n as string, "UPDATE", 595, 564) && DsaSubjectKey.ContainsText<string, string>(n as string, "DELETE", 874, 781);
			bool flag2;
			if (flag)
			{
				System.Collections.Generic.IEnumerable<char> q = StringUtil.ToUpper((j as DbOption).DMLCapabilities);
				bool flag3 = !(q is string);
				flag2 = (flag3 || DsaSubjectKey.ContainsText<string, string>(q as string, "CREATE", 114, 21));
			}
			else
			{
				flag2 = false;
			}
			return flag2;
		}

		/// <summary>
		/// True when DMLCapabilities is null or contains both CREATE and ALTER.
		/// </summary>
		private static bool SupportsAlterTable(IDataAccess f)
		{
			object j = f.GetDbOption();
			System.IComparable<string> n = StringUtil.ToUpper(((DbOption)j).DMLCapabilities);
			return !(n is string) || DsaSubjectKey.ContainsText<string, string>((String)n, "CREATE", 290, 325) && DsaSubjectKey.ContainsText<string, string>(n as string, "ALTER", 231, 128);
		}

		/// <summary>
		/// Parses f into entries split by n. An entry with no value names a column for every table;
		/// an entry whose key equals table name j ignoring case adds its value. Example with n as
		/// ';': ModifiedDate;Orders=UpdatedAt gives ModifiedDate and UpdatedAt for Orders, and just
		/// ModifiedDate for other tables.
		/// </summary>
		private static TypedList<string> ParseColumnList(string f, string j, char n)
		{
			object proto = new TypedList<string>();
			object obj = new ConnectionStringParser(f);
			(obj as ConnectionStringParser).SetStrictSyntax(true);
			((ConnectionStringParser)obj).SetSeparator(n);
			object obj2 = (obj as ConnectionStringParser).NextEntry();
			while (obj2 != null)
			{
				bool flag = ((ConnectionStringEntry)obj2).Value == null;
				if (flag)
				{
					(proto as TypedList<string>).Add((obj2 as ConnectionStringEntry).Key);
				}
				else
				{
					flag = StringUtil.EqualsIgnoreCase(j, ((ConnectionStringEntry)obj2).Key);
					if (flag)
					{
						// A value may list several columns separated by commas.
						flag = DsaSubjectKey.ContainsText<string, string>(((ConnectionStringEntry)obj2).Value, ",", 154, 253);
						if (flag)
						{
							object obj3 = StringUtil.Split(((ConnectionStringEntry)obj2).Value, true, ",");
							flag = (String[])obj3 != null;
							if (flag)
							{
								object obj4 = obj3 as String[];
								for (int i = 0; i < ((String[])obj3).Length; i++)
								{
									object text = (obj4 as String[])[i];
									((TypedList<string>)proto).Add(text as string);
								}
							}
						}
						else
						{
							(proto as TypedList<string>).Add(((ConnectionStringEntry)obj2).Value);
						}
					}
				}
				obj2 = (obj as ConnectionStringParser).NextEntry();
			}
			return (TypedList<string>)proto;
		}

		/// <summary>
		/// Returns the first target whose table matches j: catalog and schema are compared only
		/// when j has them, the name always, ignoring case; null when none matches.
		/// </summary>
		private static ReplicateTable FindTable(TypedList<ReplicateTable> f, SqlTable j)
		{
			object obj = f.GetTypedEnumerator();
			ReplicateTable result;
			try
			{
				while (((TypedEnumerator<ReplicateTable>)obj).MoveNext())
				{
					object proto = (obj as TypedEnumerator<ReplicateTable>).Current;
					object obj2 = ((ReplicateTable)proto).table;
					bool flag = (j.GetCatalog() != null && !StringUtil.EqualsIgnoreCase(j.GetCatalog(), (obj2 as SqlTable).GetCatalog()) || j.GetSchema() != null && !StringUtil.EqualsIgnoreCase(j.GetSchema(), (obj2 as SqlTable).GetSchema()) || !StringUtil.EqualsIgnoreCase(j.GetName(), ((SqlTable)obj2).GetName()));
					if (!flag)
					{
						result = (ReplicateTable)proto;
						return result;
					}
				}
			}
			finally
			{
				bool flag2 = obj as TypedEnumerator<ReplicateTable> != null;
				if (flag2)
				{
					((System.IDisposable)(obj as TypedEnumerator<ReplicateTable>)).Dispose();
				}
			}
			result = null;
			return result;
		}
	}
}
