/*
 * Reads a destination table's column layout once, then copies each incoming row's field values
 * into the matching columns and turns them into typed query parameters. The constructor runs
 * LoadSchema, which fills columns from a schema-only query. LoadFromResultSet or LoadFromReader
 * then fills state.Items and a readable summary in state.Position, and GetRowValues reads the
 * stored values back. The field-to-column mapping in columnIndexes is built on the first load and
 * kept for every later load, so later loads must supply fields in the same order.
 */
using MelmeTro;
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace Asn1Codec
{
	//replicate fields metadata in destination table
	public class ColumnMapper
	{
		/// <summary>
		/// Holds one column's name, type code, size, CLR type name and DbType in an
		/// AlgorithmNameRegex.P instance, plus the value from the last load; the accessors only
		/// read and write those fields.
		/// </summary>
		public class ColumnInfo2
		{
			public string GetDisplayName()
			{
				return this.info.D;
			}

			public void SetDisplayName(string displayName)
			{
				this.info.D = displayName;
			}

			public DbType GetDbType()
			{
				return this.info.W;
			}

			public void SetDbType(DbType dbType)
			{
				this.info.W = dbType;
			}

			public string GetName()
			{
				return this.info.y;
			}

			public void SetName(string name)
			{
				this.info.y = name;
			}

			public int GetTypeCode()
			{
				return this.info.f;
			}

			public void SetTypeCode(int typeCode)
			{
				this.info.f = typeCode;
			}

			public int GetSize()
			{
				return this.info.J;
			}

			public void SetSize(int size)
			{
				this.info.J = size;
			}

			public object GetValue()
			{
				return this.value;
			}

			public void SetValue(object value)
			{
				this.value = value;
			}

			private AlgorithmNameRegex.P info = new AlgorithmNameRegex.P();

			private object value;

			/// <summary>
			/// Display name and DbType are left unset here; LoadSchema sets both right after
			/// construction.
			/// </summary>
			public ColumnInfo2(string name, int typeCode, int size, object value)
			{
				this.info.y = name;
				this.info.f = typeCode;
				this.info.J = size;
				this.value = value;
			}
		}

		private TypedList<ColumnMapper.ColumnInfo2> columns;

		private EvdeFen.Functions.HOUR.HourState state;

		private CacheDataAccess cache;

		private EvdeFen.Sql.SqlTable table;

		private int[] columnIndexes;

		private bool truncateValues;

		private bool replaceInvalidDates;

		/// <summary>
		/// Keyed by column name, so the oversize warning in FitValue is logged once per column for
		/// the life of this mapper.
		/// </summary>
		private TypedHashtable<string, int> warnedColumns = null;

		public ColumnMapper(CacheDataAccess cache, EvdeFen.Sql.SqlTable table)
		{
			this.truncateValues = cache.GetOptions().drf;
			this.replaceInvalidDates = cache.GetOptions().dro || AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ReplicationReplaceInvalidDatesWithNull);
			this.cache = cache;
			this.table = table;
			this.warnedColumns = new TypedHashtable<string, int>();
			this.LoadSchema();
		}

		private void LoadSchema()
		{
			this.columns = new TypedList<ColumnMapper.ColumnInfo2>();
			bool wasClosed = false;
			this.state.Items = new TypedList<QueryParameter2>();
			// With no table given, the cache's current table is used instead.
			bool flag2 = this.table == null;
			if (flag2)
			{
				this.table = this.cache.GetCurrentTable();
			}
			flag2 = (this.cache == null || this.table == null);
			if (!flag2)
			{
				IDataRecord dataRecord = null;
				try
				{
					// The closed state is remembered so that the finally block disposes only a
					// connection this method opened itself.
					wasClosed = this.cache.GetConnection().IsClosed();
					if (wasClosed)
					{
						this.cache.GetConnection().Open();
					}
					// The WHERE 0=1 filter matches no rows, and with CommandBehavior.SchemaOnly
					// only the column metadata comes back.
					string query = "SELECT * FROM " + this.cache.GetConnection().GetTableName(this.table) + " WHERE 0=1";
					dataRecord = this.cache.ExecuteReaderWithFlags(query, CommandBehavior.SchemaOnly, null, 4);
					int fieldCount = (dataRecord as IDataReader).FieldCount;
					DataTable schemaTable = ((IDataReader)dataRecord).GetSchemaTable();
					for (int i = 0; i < fieldCount; i++)
					{
						string name = schemaTable.Rows[i]["ColumnName"] as string;
						Type type = (Type)schemaTable.Rows[i]["DataType"];
						// The type code stored for the column is the int value of this DbType, and
						// the display name is the CLR type name, e.g. System.String gives
						// "String".
						DbType dbType = ParameterBinder.M(type);
						string typeName = type.Name;
						int size = (int)schemaTable.Rows[i]["ColumnSize"];
						ColumnMapper.ColumnInfo2 column = new ColumnMapper.ColumnInfo2(name, (int)dbType, size, null);
						column.SetDisplayName(typeName);
						column.SetDbType(dbType);
						this.columns.Add(column);
					}
				}
				finally
				{
					bool flag3 = dataRecord != null;
					if (flag3)
					{
						((IDataReader)dataRecord).Close();
					}
					// Errors from Dispose are swallowed so they cannot replace an exception
					// already thrown in the try block.
					bool flag4 = wasClosed;
					if (flag4)
					{
						try
						{
							this.cache.GetConnection().Dispose();
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}

		public TypedList<QueryParameter2> GetParameters()
		{
			return this.state.Items;
		}

		public ColumnMapper.ColumnInfo2 GetColumn(int index)
		{
			return this.columns.Get(index);
		}

		/// <summary>
		/// Linear scan that returns the first column whose name matches; it returns null when the
		/// schema was never loaded or no name matches.
		/// </summary>
		public ColumnMapper.ColumnInfo2 FindColumn(string name)
		{
			ColumnMapper.ColumnInfo2 result = null;
			bool flag = this.columns == null;
			if (!flag)
			{
				TypedEnumerator<ColumnMapper.ColumnInfo2> enumerator = this.columns.GetTypedEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnMapper.ColumnInfo2 column = enumerator.Current;
						if (MelmeTro.unauth_rst.StringsEqual(MelmeTro.includes.infoModal_rst.GetPathPart(name, 510, 457), MelmeTro.includes.infoModal_rst.GetPathPart(column.GetName(), 634, 589), 505, 388))
						{
							result = column;
							break;
						}
					}
				}
				finally
				{
					flag = enumerator == null;
					if (!flag)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return result;
		}

		public int GetColumnCount()
		{
			return this.columns.GetCount();
		}

		public void LoadFromResultSet(IResultSet resultSet)
		{
			this.LoadValues(resultSet, null);
		}

		public void LoadFromReader(IDataReader reader)
		{
			this.LoadValues(null, reader);
		}

		private void LoadValues(IResultSet resultSet, IDataReader reader)
		{
			// Position is reset on every call, so the summary is empty when no input is given,
			// while Items keeps its earlier content in that case.
			this.state.Position = new TextBuilder();
			checked
			{
				if (resultSet != null || (reader != null && !reader.IsClosed))
				{
					this.state.Items.Clear();
					int count = (resultSet != null) ? ResultSetHelper.GetColumnCount(resultSet) : ColumnMapper.GetFieldCount(reader);
					DbType dbType = DbType.String;
					// The mapping is built only on the first load; later loads reuse it even if
					// their fields are in another order.
					bool flag = this.columnIndexes == null;
					if (flag)
					{
						this.columnIndexes = new int[count];
						int position = 0;
						TypedEnumerator<ColumnMapper.ColumnInfo2> enumerator = this.columns.GetTypedEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								ColumnMapper.ColumnInfo2 column = enumerator.Current;
								// Each schema column, at its schema position, is matched to the
								// first field with the same name, and columnIndexes[field] is set
								// to that position. For example, columns (A,B,C) and fields (C,A)
								// give [2,0]. A field that matches no column keeps the default 0.
								for (int s = 0; s < count; s++)
								{
									// Reader ordinals here are 1-based because GetFieldName
									// subtracts one, while result set metadata is indexed from 0.
									string fieldName = (resultSet == null) ? ColumnMapper.GetFieldName(reader, s + 1) : resultSet.GetMetadata()[s].GetColumnAlias();
									if (MelmeTro.unauth_rst.StringsEqual(MelmeTro.includes.infoModal_rst.GetPathPart(column.GetName(), 104, 95), MelmeTro.includes.infoModal_rst.GetPathPart(fieldName, 643, 692), 260, 377))
									{
										this.columnIndexes[s] = position;
										break;
									}
								}
								position++;
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
					}
					object dialect = this.cache.GetConnection().GetDialect();
					int i = 0;
					while (i < this.columnIndexes.Length)
					{
						ColumnMapper.ColumnInfo2 column = this.columns.Get(this.columnIndexes[i]);
						dbType = column.GetDbType();
						// The array length comes from the first load, so a later source with fewer
						// fields stops the loop at its own field count.
						if (i >= count)
						{
							break;
						}
						object fieldValue = "";
						bool flag3 = resultSet != null;
						if (flag3)
						{
							try
							{
								fieldValue = resultSet.GetValue(i);
								bool flag4 = fieldValue is FlexDate;
								if (flag4)
								{
									// FlexDate values become DateTime before the dialect converts
									// them to the column's DbType.
									fieldValue = ((FlexDate)fieldValue).ToDateTime();
								}
								fieldValue = (dialect as ConnectionProvider).ConvertParameterValue(fieldValue, dbType);
							}
							catch (Exception)
							{
								// If conversion fails, the raw text, the column name and the
								// source type name are logged, and DBNull is used so the rest of
								// the row still loads.
								string message = "The value [{0}] for column [{1}] is not suitable for type: [{2}].";
								string[] array = new string[3];
								array[0] = (string)resultSet.GetValue(i, 16);
								array[1] = column.GetName();
								array[2] = resultSet.GetMetadata()[i].GetDataTypeName();
								this.cache.Log(StringUtil.FM(message, array), 1);
								fieldValue = DBNull.Value;
							}
						}
						// Reader values go in as they are, with no dialect conversion.
						object value = (resultSet != null) ? fieldValue : ColumnMapper.GetFieldValue(reader, i + 1);
						value = this.FitValue(column, value);
						column.SetValue(value);
						// Each parameter takes the destination column's DbType, not the source
						// field's type.
						this.state.Items.Add(new QueryParameter2(dbType, value));
						if (this.state.Position.Length > 0)
						{
							this.state.Position.Append(", ");
						}
						// The DataType part is the integer DbType, e.g. 11 for an Int32 column.
						this.state.Position.Append(TraceMessages.FormatMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[]
						{
						column.GetName(),
						column.GetTypeCode(),
						value
						}));
						i++;
					}
				}
			}
		}

		public string GetParameterSummary()
		{
			return this.state.Position.ToString();
		}

		/// <summary>
		/// Oversized strings are handled only for string DbTypes, non-null values, and dialects
		/// where SupportsSchemas is true. For example, with size 10 and a 14-character value, the
		/// warning reports 14, and when truncateValues is set the value becomes its first 10
		/// characters.
		/// </summary>
		private object FitValue(ColumnMapper.ColumnInfo2 column, object value)
		{
			bool skip = !this.IsStringType(column.GetDbType()) || value == null || !this.cache.GetConnection().GetDialect().SupportsSchemas() || !(value.ToString().Length > column.GetSize());
			if (!skip)
			{
				int dataLength = value.ToString().Length;
				value = this.truncateValues ? value.ToString().Substring(0, column.GetSize()) : value;
				bool warned = this.warnedColumns.ContainsKey(column.GetName());
				if (!warned)
				{
					this.cache.Log(string.Concat(new object[]
					{
						"Warning: The size of data for the column '",
						column.GetName(),
						"' with size '",
						dataLength,
						"' is too large for this column and ",
						this.truncateValues ? "is" : "may be",
						" truncated.'"
					}), 3);
					// Records the length after fitting: 10 in the truncated example, 14 otherwise.
					this.warnedColumns.Put(column.GetName(), value.ToString().Length);
				}
			}
			return value;
		}

		private bool IsStringType(DbType dbType)
		{
			switch (dbType)
			{
			case DbType.AnsiString:
			case DbType.AnsiStringFixedLength:
			case DbType.String:
			case DbType.StringFixedLength:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// The caller owns the returned reader and must close it.
		/// </summary>
		public static DbDataReader ExecuteReader2(DbConnection connection, string commandText)
		{
			IDbCommand dbCommand = connection.CreateCommand();
			((DbCommand)dbCommand).CommandText = commandText;
			return ((DbCommand)dbCommand).ExecuteReader();
		}

		public static bool HasRows(DbDataReader reader)
		{
			return reader.HasRows;
		}

		public object[] GetRowValues()
		{
			return this.GetRowValuesUpTo(-1);
		}

		/// <summary>
		/// A limit of -1 returns every value. With a mapping, values follow the incoming field
		/// order; without one, they follow schema order. A limit larger than the number of values
		/// leaves nulls at the end, e.g. limit 4 with 2 columns gives two values and two nulls.
		/// </summary>
		public object[] GetRowValuesUpTo(int limit)
		{
			object[] result;
			if (this.columns == null)
			{
				result = null;
			}
			else
			{
				// This array holds the schema-order values and is replaced below when a mapping
				// exists.
				object[] array = new object[(limit == -1) ? this.columns.GetCount() : limit];
				int num = 0;
				checked
				{
					if (this.columnIndexes != null)
					{
						array = new object[(limit == -1) ? this.columnIndexes.Length : limit];
						int[] indexes = this.columnIndexes;
						for (int i = 0; i < indexes.Length; i++)
						{
							if (limit != -1 && num >= limit)
							{
								break;
							}
							int index = indexes[i];
							array[num++] = this.columns.Get(index).GetValue();
						}
					}
					else
					{
						TypedEnumerator<ColumnMapper.ColumnInfo2> enumerator = this.columns.GetTypedEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								ColumnMapper.ColumnInfo2 column = enumerator.Current;
								array[num++] = column.GetValue();
								bool flag = limit == -1 || num < limit;
								if (!flag)
								{
									break;
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
					}
				}
				result = array;
			}
			return result;
		}

		/// <summary>
		/// The ordinal helpers take 1-based ordinals and subtract one before calling the reader.
		/// </summary>
		public static object GetFieldValue(IDataReader reader, int ordinal)
		{
			ordinal--;
			return ((IDataRecord)reader)[ordinal];
		}

		public static string GetFieldName(IDataReader reader, int ordinal)
		{
			ordinal--;
			return reader.GetName(ordinal);
		}

		public static int GetFieldCount(IDataReader reader)
		{
			return reader.FieldCount;
		}

		/// <summary>
		/// This reads the runtime type of the current row's value, so the reader must be on a row.
		/// </summary>
		public static DbType GetFieldDbType(IDataReader reader, int ordinal)
		{
			ordinal--;
			return ParameterBinder.M(((IDataRecord)reader)[ordinal].GetType());
		}

		/// <summary>
		/// The schema table is fetched again on every call.
		/// </summary>
		public static int GetFieldMaxLength(IDataReader reader, int ordinal)
		{
			ordinal--;
			return (int)reader.GetSchemaTable().Rows[ordinal]["ColumnSize"];
		}
	}
}
