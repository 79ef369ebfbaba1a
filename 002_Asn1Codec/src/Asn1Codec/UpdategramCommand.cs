/*
 * Applies the sync blocks of an XML updategram as SQL statements and returns an empty result set
 * carrying the total rows affected. A one-row block runs a single statement. A block with several
 * rows is grouped by MergeStatementBuilder into per-batch statements followed by one merge per
 * group, after which the group's temp table is dropped. Every statement goes through RunStatement,
 * which builds a new statement on the same connection, and this.Parameters is cleared and refilled
 * before each one. When a block fails, its error is recorded and later blocks still run; all
 * errors surface together in one exception at the end.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec {
	internal sealed class UpdategramCommand : BaseDataStatement {
		protected internal override void UpdateTimestamp() {
		}

		protected internal IResultSet WrapResultSet(IResultSet resultSet) {
			object result;
			result = resultSet;
			return (IResultSet)result;
		}

		protected internal override IResultSet CreateResultSet() {
			SqlXmlStatement xml;
			SyncCommandProcessor processor;
			ChangeSet[] blocks;
			int affected;
			TextBuilder errors = new TextBuilder();
			int syncIndex = 1;
			bool failed;
			xml = this.Parser.GetXml();
			processor = new SyncCommandProcessor(xml.GetXmlString());
			blocks = processor.GetBlocks();
			// More than one block is allowed unless the enablemultiplesyncs property turns it off.
			// A single block always passes, and zero blocks return a count of 0.
			failed = blocks.Length > 1 && !this.IsMultipleSyncsEnabled();
			if (failed) {
				throw ErrorFactory2.Y("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new object[0]);
			}
			affected = 0;
			int blockIndex;
			blockIndex = 0;
			while (blockIndex < blocks.Length) {
				ChangeSet block;
				block = blocks[blockIndex];
				try {
					// This check sits inside the try, so a multi-row block without bulk support is
					// recorded as that block's error and does not stop the other blocks.
					failed = block.Count() > 1 && !ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.IsBulkModeSupport);
					if (failed) {
						throw ErrorFactory2.Y("ExecutionException", "Batch operations are not supported.", new object[0]);
					}
					if (block.Count() > 1) {
						TypedList<MergeStatementBuilder> groups;
						int groupIndex;
						groups = MergeStatementBuilder.GroupCommands(block);
						groupIndex = 0;
						while (groupIndex < groups.GetCount()) {
							MergeStatementBuilder group;
							string tempTable;
							int batchIndex;
							string mergeSql;
							group = groups.Get(groupIndex);
							// The temp table is named from the group's table. The merge reads from
							// this table, and it is dropped afterwards.
							tempTable = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(group.TableName, "#Temp", 553, 'Ȑ');
							batchIndex = 0;
							// Batches and Statements are paired by index, so the column values of
							// batch i bind the parameters of statement i.
							while (batchIndex < group.Batches.GetCount()) {
								TypedList<ColumnValue> batch;
								TypedEnumerator<ColumnValue> values;
								string sql;
								batch = group.Batches.Get(batchIndex);
								this.Parameters.Clear();
								values = batch.GetTypedEnumerator();
								try {
									while (values.MoveNext()) {
										ColumnValue value = values.Current;
										this.Parameters.Add(new EvdeFen.Sql.QueryParameter(value.ColumnName, value.Value));
									}
								} finally {
									if (values != null) {
										((System.IDisposable)values).Dispose();
									}
								}
								sql = group.Statements.Get(batchIndex);
								if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false)) {
									sql = BaseDataStatement.CreateBuilder().Build(SqlParser.Parse(sql).GetStatement());
								}
								this.RunStatement(sql, this.Parameters);
								batchIndex++;
							}
							// Parameters are cleared so the merge statement and the later DROP
							// TABLE run with none.
							this.Parameters.Clear();
							mergeSql = group.BuildStatement();
							if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false)) {
								mergeSql = BaseDataStatement.CreateBuilder().Build(SqlParser.Parse(mergeSql).GetStatement());
							}
							affected += this.RunMergeStatement(mergeSql, this.Parameters, tempTable);
							groupIndex++;
						}
					} else {
						// A block with zero rows runs nothing and adds nothing.
						if (block.Count() == 1) {
							RowChange row;
							string sql;
							TypedEnumerator<ColumnValue> values;
							IResultSet result;
							row = block.GetRow(0);
							sql = row.BuildSqlStatement(false);
							if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false)) {
								sql = BaseDataStatement.CreateBuilder().Build(SqlParser.Parse(sql).GetStatement());
							}
							this.Parameters.Clear();
							values = row.parameters.GetTypedEnumerator();
							try {
								while (values.MoveNext()) {
									ColumnValue value = values.Current;
									this.Parameters.Add(new EvdeFen.Sql.QueryParameter(value.ColumnName, value.Value));
								}
							} finally {
								if (values != null) {
									((System.IDisposable)values).Dispose();
								}
							}
							result = this.RunStatement(sql, this.Parameters);
							// Only positive counts are added, so a negative rows-affected value
							// leaves the total unchanged.
							if (result.GetRowsAffected() > 0) {
								affected += result.GetRowsAffected();
							}
						}
					}
				} catch (System.Exception ex) {
					// Each entry reads Sync[n]: followed by the message, with n counting blocks
					// from 1. A separator is appended before every entry after the first.
					object[] parts = new object[4];
					if (errors.Length > 0) {
						errors.Append(MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(153, '¸'));
					}
					parts[0] = "Sync[";
					parts[1] = syncIndex;
					parts[2] = "]: ";
					parts[3] = StringUtil.cP(ex);
					errors.Append(ColumnLookup.a(parts, 'Ō', 325));
				}
				syncIndex++;
				blockIndex++;
			}
			// For example, if blocks 1 and 3 fail, one ExecutionException carries both entries,
			// and the rows counted for block 2 are not returned.
			if (errors.Length > 0) {
				string category;
				string message;
				object[] args;
				category = "ExecutionException";
				message = "Updategrams error: {0}";
				args = new object[1];
				args[0] = ValueHelper2.ConvertToString<object>(errors, 'ß', 252);
				throw ErrorFactory2.Y(category, message, args);
			}
			return new EmptyResultSet(affected) as IResultSet;
		}

		private IResultSet RunStatement(string sql, EvdeFen.Sql.QueryParameterCollection parameters) {
			IDataStatement statement;
			object result;
			// Each call builds a new statement of command type 1 on this connection and runs it
			// with the given parameters.
			statement = new CacheStatementFactory().CreateStatement(this.ConnectionContext, 1, sql);
			result = ((BaseDataStatement)statement).ExecuteQuery2(parameters);
			return (IResultSet)result;
		}

		/// <summary>
		/// The DROP runs in finally, so the temp table is removed whether the merge succeeds or
		/// throws. It is skipped when StringUtil.aR(tempTable) is true. A failing drop is
		/// swallowed, so it never replaces the merge's result or exception.
		/// </summary>
		private int RunMergeStatement(string sql, EvdeFen.Sql.QueryParameterCollection parameters, string tempTable) {
			IResultSet result;
			try {
				result = this.RunStatement(sql, parameters);
				if (result.GetRowsAffected() > 0) {
					return result.GetRowsAffected();
				} else {
					return 0;
				}
			} finally {
				try {
					if (!StringUtil.aR(tempTable)) {
						this.RunStatement(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("DROP TABLE ", tempTable, 931, 'Κ'), parameters);
					}
				} catch (System.Exception) {
				}
			}
		}

		private bool IsMultipleSyncsEnabled() {
			string value;
			bool enabled;
			value = this.ConnectionContext.GetConnectionProperty("enablemultiplesyncs");
			enabled = true;
			// A missing or empty property leaves the default of true. Any other value is decided
			// by StringUtil.rg.
			if (value != null && ValueHelper.MeasureStringLength<string>(value, 62, 43) > 0) {
				enabled = StringUtil.rg(value, false);
			}
			return enabled;
		}
	}
}
