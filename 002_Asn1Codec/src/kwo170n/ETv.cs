/*
 * Copies rows from a result cursor into a database in batches. Each value is normalized against
 * its column metadata and may have its size checked or be truncated; the row is then buffered in a
 * DataTable that a DbDataAdapter flushes every cacheSize rows. Rows can be wrapped in transactions
 * that are ended every transactionSize rows. The latest value of an optional time-check column is
 * tracked along the way. Subclasses supply the statement text through cz and the entry point M. xo
 * builds a command and a matching DataTable of the kind that the row loop in y(command, table,
 * ...) takes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Data.Common;
using MelmeTro;
using dbops;

namespace kwo170n
{
	internal abstract class ETv
	{
		/// <summary>
		/// Set to true by the constructor and changeable through y(bool); while it is true, the row
		/// loop passes cacheSize to the adapter through nQj.Q.
		/// </summary>
		protected bool x;
		protected internal RealDbDataAccess dbDataAccess;
		protected internal IProviderLog providerLog;
		public abstract nid M(IResultCursor p0, StatementTable p1, ColumnDescription[] p2, niS p3);
		/// <summary>
		/// Returns the statement text that xo logs and places on the command it builds.
		/// </summary>
		protected internal abstract string cz(StatementTable p0, ColumnDescription[] p1);

		protected internal ETv(RealDbDataAccess b, IProviderLog c)
		{
			dbDataAccess = b;
			providerLog = c;
			x = true;
		}

		public void y(bool b)
		{
			x = b;
		}

		protected internal nid y(DbCommand command, DataTable table, IResultCursor reader, ColumnDescription[] targetColumns, niS options)
		{
			nid result = new nid();

			// cacheSize sets how many rows are buffered before a flush, and transactionSize how
			// many rows go into each transaction; zero disables the periodic step.
			int cacheSize = options.U;
			int transactionSize = options.W;
			// A positive transaction size smaller than the cache size is raised to it. For
			// example, cache 500 and transaction 200 become 500 and 500.
			if (transactionSize > 0 && transactionSize < cacheSize)
			{
				transactionSize = cacheSize;
			}
			ColumnDescription[] metadata = (ColumnDescription[])reader.GetMetadata();
			// Stays -1 when no time-check column is named, none matches, or the match is not of
			// type 5 or 6.
			int timeCheckIndex = this.a(metadata, options.dlw, options.v);
			bool checkSizes;
			// Size checks need option flag 2, a non-empty target column array and a true result
			// from the factory's pM.
			if (options.f(2) && targetColumns != null && targetColumns.Length > 0)
			{
				checkSizes = dbDataAccess.GetDbFactory().pM();
			}
			else
			{
				checkSizes = false;
			}
			DbTransaction transaction = null;
			object connectionClass = dbDataAccess.GetDbFactory().pe();
			IDbDataAdapter adapter;
			if (StringTools.Fb(connectionClass as string, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"))
			{
				adapter = nZa.V<DbProviderFactory>(Ejj.o, '\u009C', '\u0090');
			}
			else
			{
				adapter = nZa.V<DbProviderFactory>(Fpv.p<string>(connectionClass as string, 'ɴ', 628), 'ʯ', 'ʣ');
			}
			DbDataAdapter dataAdapter = adapter as DbDataAdapter;
			RXQ.W<DbCommand, DbDataAdapter>(dataAdapter, command, 439, 472);
			ROY.v<DbCommand>(ObjectIdentifierElement.x<DbDataAdapter>(dataAdapter, 'Í', 140), options.dlu, 798, 791);
			if (this.x)
			{
				nQj.Q<DbDataAdapter>(dataAdapter, cacheSize, 'Ǯ', 'Ʀ');
			}
			// One array is reused for every row and refilled column by column.
			object[] values = new object[metadata.Length];
			bool[] warnedColumns = null;
			int rowCount = 0;
			try
			{
				try
				{
					while (reader.Next())
					{
						rowCount++;
						bool proceed;
						// On every hundredth row (100, 200, ...) or when dlv is null, the row
						// proceeds without asking. Otherwise nQY.P decides, and false aborts
						// through the handler below.
						if (rowCount % 100 > 0 && options.dlv != null)
						{
							proceed = nQY.P(options.dlv);
						}
						else
						{
							proceed = true;
						}
						if (!proceed)
						{
							throw new Exception("Operation interrupted.");
						}
						if (options.dlz)
						{
							// The transaction starts lazily on the first row and again after each
							// periodic end, because P(ref) resets the reference to null.
							if (transaction == null)
							{
								transaction = this.y();
								if (ObjectIdentifierElement.x<DbDataAdapter>(dataAdapter, 'ż', 317) != null)
								{
									EFH.W<DbTransaction, DbCommand>(ObjectIdentifierElement.x<DbDataAdapter>(dataAdapter, '̪', 875), transaction, 'ē', 284);
								}
								if (this.providerLog != null)
								{
									this.providerLog.xx(RealDbDataAccess.VERBOSITY_INFO, "", RealDbExceptions.LocalizedMessage("Started transaction", new object[0]));
								}
							}
						}
						else if (MetadataCacheNode.p<DbCommand>(ObjectIdentifierElement.x<DbDataAdapter>(dataAdapter, 'ɼ', 573), 929, 'Ξ') == null)
						{
							EFH.W<DbTransaction, DbCommand>(ObjectIdentifierElement.x<DbDataAdapter>(dataAdapter, 'ʅ', 708), this.dbDataAccess.GetDbTransaction(), 'ʇ', 648);
						}
						EF parameterLog = null;
						for (int i = 0; i < metadata.Length; i++)
						{
							ColumnDescription column = metadata[i];
							object value = reader.GetValue(i);
							try
							{
								value = this.L(value, column, options);
							}
							catch (Exception)
							{
								if (this.providerLog != null)
								{
									object[] args = new object[3];
									string text;
									if (value != null)
									{
										text = ConcatProxy.K<object, object>(value, "", '͓', '̬');
									}
									else
									{
										text = "<NULL>";
									}
									args[0] = text;
									args[1] = column.P();
									args[2] = column.ab();
									this.providerLog.xx(RealDbDataAccess.VERBOSITY_ERROR, "", RealDbExceptions.LocalizedMessage("The value [{0}] for column [{1}] is not suitable for type: [{2}].", args));
								}
								value = DBNull.Value;
							}
							bool skipSizeCheck;
							// Only non-null values of type code 16 are checked, and only when the
							// column's af() is false.
							if (checkSizes && value != null && value != DBNull.Value && column.m() == 16)
							{
								skipSizeCheck = column.af();
							}
							else
							{
								skipSizeCheck = true;
							}
							if (!skipSizeCheck)
							{
								ColumnDescription target = targetColumns[i];
								// The value measured by aR.h is compared with the target column's
								// Q(). With option X(2) it is cut to that size; otherwise it is
								// kept and the log says it may be truncated.
								if (aR.h<string>((string)value, '\u0099', 'ü') > target.Q())
								{
									bool truncated;
									if (options.X(2))
									{
										value = Rpj.t<string>((string)value, 0, target.Q(), 422, 'ƾ');
										truncated = true;
									}
									else
									{
										truncated = false;
									}
									if (this.providerLog != null)
									{
										// The warning is logged once per column index per call,
										// not once per row.
										if (warnedColumns == null)
										{
											warnedColumns = new bool[metadata.Length];
										}
										if (!warnedColumns[i])
										{
											warnedColumns[i] = true;
											object[] parts = new object[7];
											parts[0] = "Warning: The size of data for the column '";
											parts[1] = target.P();
											parts[2] = "' with size '";
											parts[3] = aR.h<string>(nXk.Y<object>(value, 325, 'Ĉ'), 'Σ', 'φ');
											parts[4] = "' is too large for this column and ";
											parts[5] = truncated ? "is" : "may be";
											parts[6] = " truncated.'";
											this.providerLog.xx(3, "", SystemCertificateStore.B(parts, '϶', 978));
										}
									}
								}
							}
							if (this.providerLog != null)
							{
								// Builds one log line per row, with the parameter entries
								// separated by ", ".
								if (parameterLog == null)
								{
									parameterLog = new EF();
								}
								else
								{
									parameterLog.l(", ");
								}
								object[] args = new object[3];
								args[0] = column.r();
								args[1] = column.m();
								args[2] = value;
								parameterLog.l(RealDbExceptions.LocalizedMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", args));
							}
							values[i] = value;
						}
						this.y(table, metadata, values);
						if (timeCheckIndex > -1)
						{
							object timeValue = reader.GetValue(timeCheckIndex);
							EHa timestamp = null;
							if (timeValue is EHa)
							{
								timestamp = (EHa)timeValue;
							}
							else if (timeValue is DateTime)
							{
								timestamp = new EHa((DateTime)timeValue);
							}
							if (timestamp == null && timeValue != null)
							{
								if (this.providerLog != null)
								{
									this.providerLog.xx(RealDbDataAccess.VERBOSITY_INFO, "", "Can not collect the max time value from the invalid time check column.");
								}
							}
							// The first row sets K even when its timestamp is null; after that, K
							// changes only when lE reports a later value.
							if (result.K == null)
							{
								result.K = timestamp;
							}
							else if (timestamp != null && timestamp.lE(result.K) > 0)
							{
								result.K = timestamp;
							}
						}
						if (options.dlv != null)
						{
							nQY.i(options.dlv, 1L);
						}
						if (this.providerLog != null)
						{
							object[] args = new object[1];
							args[0] = nXk.Y<object>(parameterLog, 19, '^');
							this.providerLog.xx(RealDbDataAccess.VERBOSITY_INFO, "", RealDbExceptions.LocalizedMessage("Prepared Parameters: {0}.", args));
						}
						// With cacheSize 100, flushes happen after rows 100, 200 and so on, and
						// leftover rows go out after the loop. With cacheSize 0, everything is
						// sent at the end.
						if (cacheSize > 0 && rowCount % cacheSize == 0)
						{
							result.v(this.P(dataAdapter, table, options.Y));
						}
						// Transaction boundaries are counted in rows; any rows still pending are
						// sent before each commit.
						if (options.dlz && transactionSize > 0 && rowCount % transactionSize == 0)
						{
							if (table.Rows.Count > 0)
							{
								result.v(this.P(dataAdapter, table, options.Y));
							}
							this.P(ref transaction);
							if (this.providerLog != null)
							{
								this.providerLog.xx(RealDbDataAccess.VERBOSITY_INFO, "", RealDbExceptions.LocalizedMessage("Ended transaction", new object[0]));
							}
						}
					}
					// The final flush and the transaction end run only when the loop finishes
					// normally. A batch error kept in tolerant mode is rethrown here and reaches
					// the handler below.
					nid lastBatch = this.P(dataAdapter, table, options.Y);
					result.v(lastBatch);
					if (options.dlz)
					{
						this.P(ref transaction);
					}
					if (lastBatch.Q != null)
					{
						throw lastBatch.Q;
					}
				}
				catch (Exception ex)
				{
					// The wrapped message records how many rows had been read, counting the
					// failing one.
					EF message = new EF();
					message.l("Failed to cache row [").l((object)rowCount).l("] ").l(StringTools.FK(ex)).l(" ");
					result.Q = new Exception(nXk.Y<object>(message, 391, 'Ǌ'), ex);
					if (this.providerLog != null)
					{
						this.providerLog.xx(0, "", message.ToString());
					}
					// When failures are tolerated, the error is kept in the result; the open
					// transaction is rolled back either way.
					if (options.dlz)
					{
						// When the error comes from the final batch, the transaction reference is
						// already null, so this call does nothing.
						this.a(ref transaction);
					}
					if (!options.Y)
					{
						throw result.Q;
					}
				}
			}
			finally
			{
				// The caller's DataTable and the adapter are disposed on every exit, so neither
				// can be used after this call.
				table.Dispose();
				((DbDataAdapter)adapter).Dispose();
			}
			return result;
		}

		/// <summary>
		/// Adds one parameter and one object-typed DataTable column per description, in array
		/// order, so position i in the row values lines up with parameter i.
		/// </summary>
		protected internal virtual DbCommand xo(StatementTable b, ColumnDescription[] c, out DataTable e)
		{
			string statement = this.cz(b, c);

			if (this.providerLog != null)
			{
				this.providerLog.xx(4, "", RvB.J<string, string, string>("Preparing statement: [", statement, "].", 'ď', 313));
			}
			object rebuildOptions = this.dbDataAccess.GetRebuildOptions();
			DbCommand command = RMw.K<DbConnection>(this.dbDataAccess.GetDbConnection(), 147, 238) as DbCommand;
			MelmeTro.OdataOps.ListSchemaColumns.R<DbCommand, string>(command, statement, 80, 120);
			nEv.b<DbCommand>(command, UpdateRowSource.None, '͟', 849);
			e = new DataTable();
			for (int i = 0; i < c.Length; i++)
			{
				ColumnDescription column = c[i];
				DbParameter parameter = FaY.v<DbCommand>(command, 74, '/') as DbParameter;
				nuO.D<string, DbParameter>(parameter, column.r(), 485, 451);
				// Parameter names come from "@p" plus the 1-based position, e.g. the third column
				// gives "@p3", and EgM.S then applies the rebuild options.
				FaB.K<string, DbParameter>(parameter, new EgM(ConcatProxy.K<object, object>("@p", (object)(i + 1), '6', 'I')).S((EEi)rebuildOptions), 699, 754);
				nvX.v<DbParameterCollection, object>(nCn.b<DbCommand>(command, 890, 895), parameter, 663, 677);
				e.Columns.Add(new DataColumn(column.r(), typeof(object)));
			}
			return command;
		}

		protected internal void y(DataTable b, ColumnDescription[] c, object[] e)
		{
			RTj.p<DataTable>(b, '̈', 816).Add(e);
		}

		/// <summary>
		/// Runs one adapter update for the buffered rows and stores the count in R or the exception
		/// in Q. It rethrows unless e is true. The finally step on the table's rows runs whether or
		/// not the update succeeded.
		/// </summary>
		protected internal nid P(DbDataAdapter b, DataTable c, bool e)
		{
			nid ee = new nid();

			try
			{
				ee.R = Yw.j<DataTable, DbDataAdapter>(b, c, 824, 824);
			}
			catch (Exception ex)
			{
				ee.Q = ex;
				if (!e)
				{
					throw ex;
				}
			}
			finally
			{
				HS.D<DataRowCollection>(RTj.p<DataTable>(c, 'ʁ', 697), 54, 's');
			}
			return ee;
		}

		protected internal DbTransaction y()
		{
			return (DbTransaction)ELF.x<DbConnection>(this.dbDataAccess.GetDbConnection(), 340, 307);
		}

		/// <summary>
		/// Ends the transaction through two helper calls after each transactionSize rows and after
		/// the loop. It accepts null and always clears the reference, so the next row opens a new
		/// transaction.
		/// </summary>
		protected internal void P(ref DbTransaction b)
		{
			if (b != null)
			{
				naj.f<DbTransaction>(b, '\u0082', '½');
				uO.m<DbTransaction>(b, 'ȷ', 525);
			}
			b = null;
		}

		/// <summary>
		/// The failure-path counterpart of P(ref), with the same null handling and reset.
		/// </summary>
		protected internal void a(ref DbTransaction b)
		{
			if (b != null)
			{
				Evw.f<DbTransaction>(b, 170, 244);
				uO.m<DbTransaction>(b, 'ǚ', 480);
			}
			b = null;
		}

		/// <summary>
		/// Looks the column named c up with ETa.P, passing e through. Any match whose type code is
		/// not 5 or 6 is logged as a warning and rejected with -1.
		/// </summary>
		protected internal int a(ColumnDescription[] b, string c, bool e)
		{
			int index = -1;
			if (c != null)
			{
				index = ETa.P(b, c, e);
				if (index > -1)
				{
					int dataType = b[index].m();
					if (dataType != 6 && dataType != 5)
					{
						if (this.providerLog != null)
						{
							this.providerLog.xx(RealDbDataAccess.VERBOSITY_WARNING, "", RvB.J<string, string, string>("Unable to check timestamp value of the '", c, "' column. It is not a valid datetime field.", '̈', 830));
						}
						index = -1;
					}
				}
			}
			return index;
		}

		/// <summary>
		/// Option flag 4 asks NormalizeValue to replace invalid dates with null; otherwise mode 0
		/// is passed along with the column's type code.
		/// </summary>
		protected internal object L(object b, ColumnDescription c, niS e)
		{
			int num = 0;
			if (e.X(4))
			{
				num = RealDbDataAccess.NV_REPLACE_INVALID_DATES_WITH_NULL;
			}
			return this.dbDataAccess.NormalizeValue(b, c.m(), num);
		}

		internal static void N<T0, T1>(T0 list, int index, T1 value, int key1, int key2) where T0 : ArrayList
		{
			// The ArrayList indexer throws ArgumentOutOfRangeException when index is outside 0 to
			// Count-1.
			list[index] = value;
		}

		internal static NameValueCollection u(char key1, char key2)
		{
			return ConfigurationSettings.AppSettings;
		}
	}
}
