/*
 * Reads rows from an IResultCursor and exposes them through the DbDataReader API. A shared
 * ReaderState tracks the cursor, whether rows exist, whether the first row was already fetched,
 * end of data, the per-column type codes and a name-to-ordinal table. LoadResult must run for each
 * result before reading: it fetches the first row ahead to set HasRows, adds to the affected-row
 * total and rebuilds the column tables. Read then hands out that prefetched row before it calls
 * the cursor's Next again. Close raises closedHandler, calls the owner, then closes and drops the
 * cursor, and a null cursor is what marks the reader as closed.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace kwo170n
{
	public abstract class ProviderDataReader : System.Data.Common.DbDataReader
	{
		#region Fields

		/// <summary>
		/// Running total over the results loaded so far. LoadResult can also set it to a negative
		/// value taken from the cursor.
		/// </summary>
		private int recordsAffected;

		private string sourceName;

		/// <summary>
		/// Close invokes this handler once and then clears it, so a second Close does not raise it
		/// again.
		/// </summary>
		internal System.EventHandler closedHandler;

		internal event System.EventHandler ResultOpened
		{
			// Both accessors are synchronized on the instance, so adding and removing handlers
			// from several threads cannot interleave.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				resultOpened = (System.EventHandler)(object)kwo170n.BL.f<System.Delegate, System.Delegate>(resultOpened, value, '\u01d9', 428);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				resultOpened = (System.EventHandler)(object)kwo170n.RR.K<System.Delegate, System.Delegate>(resultOpened, value, 762, '\u02bc');
			}
		}

		private System.EventHandler resultOpened;

		private kwo170n.ProviderEventArgs.ReaderState state;

		#endregion

		#region Constructors and Destructors

		internal ProviderDataReader(kwo170n.IResultCursor cursor, string sourceName)
		{
			// HasRows, the column type codes and the ordinal table stay unset until LoadResult
			// runs, so it must be called before any row is read.
			state = new kwo170n.ProviderEventArgs.ReaderState();
			state.EndOfData = false;
			recordsAffected=0;
			state.RowsAffectedUnknown = false;
			state.HasRows = false;
			state.FirstRowPending = true;
			state.Owner = null;
			state.Cursor = cursor;
			this.sourceName=sourceName;
		}

		~ProviderDataReader()
		{
			kwo170n.FkM.G<System.Data.Common.DbDataReader>(this, 730, '\u029b');
		}

		#endregion

		#region Methods

		public override void Close()
		{
			// The handler is cleared after it runs. The cursor is nulled last, which makes
			// GetIsClosed true and makes later Read calls fail with code 300.
			if(null!=closedHandler)
			{
				kwo170n.nRk.G<System.EventHandler,object,
					System.EventArgs>(closedHandler,this,
					System.EventArgs.Empty,933, 957);
				closedHandler=null;
			}
			if(null!=state.Owner)
			{
				state.Owner.O();
			}
			if(null!=state.Cursor)
			{
				state.Cursor.Close();
				state.Cursor=null;
			}
		}

		public override bool NextResult()
		{
			if (GetIsClosed())
			{
				throw DataProviderErrors.f(500,"Invalid attempt to call NextResult when reader is closed.", new object[0]);
			}
			bool hasResult;
			// Only an nYg cursor can move on to another result, and any other cursor reports no
			// more results. On success, LoadResult refreshes the rows, counts and column tables
			// for the new result.
			if (state.Cursor is kwo170n.nYg)
			{
				kwo170n.nYg results=(kwo170n.nYg)(object)state.Cursor;
				if (results.NextResult())
				{
					LoadResult();
					hasResult=true;
				}
				else
				{
					hasResult=false;
				}
			}
			else
			{
				hasResult=false;
			}
			return hasResult;
		}

		public override bool Read()
		{
			if(null==state.Cursor)
			{
				throw DataProviderErrors.f(300, (string)null, (object[])null);
			}
			if(state.Cursor is kwo170n.nYd &&
				 ((kwo170n.nYd)(object)state.Cursor).K() is kwo170n.nBB)
			{
				kwo170n.Evv.H<System.Data.Common.DbDataReader>(this, '\u0096', 148);
			}
			bool hasRow;
			if(state.EndOfData)
			{
				hasRow=false;
			}
			else
			{
				// LoadResult has already moved the cursor onto the first row, so the first Read
				// takes that row instead of calling Next. A two-row result gives true
				// (prefetched), true (Next), then false (Next fails). After that, every call
				// returns false from EndOfData without touching the cursor.
				if(state.HasRows &&
					state.FirstRowPending)
				{
					state.FirstRowPending=false;
					state.EndOfData=false;
				}
				else
				{
					state.EndOfData=!state.Cursor.Next();
				}
				hasRow=!state.EndOfData;
			}
			return hasRow;
		}

		public override System.Collections.IEnumerator GetEnumerator()
		{
			object enumerator=new System.Data.Common.DbEnumerator((System.Data.IDataReader)this);
			return enumerator as System.Collections.IEnumerator;
		}

		public override string GetName(int ordinal)
		{
			System.IComparable<string> name;
			// Without metadata, every ordinal gives an empty string instead of an exception.
			if(null==state.Cursor.GetMetadata())
			{
				name=string.Empty;
			}
			else
			{
				name=state.Cursor.GetMetadata()[ordinal].r();
			}
			return name as string;
		}

		public override int GetOrdinal(string name)
		{
			// The key is made with the same Http2ConnectionState.T call that LoadResult uses to
			// fill the table, so lookups match the stored keys.
			System.IEquatable<string> key=kwo170n.Http2ConnectionState.T<string>(name, 576, '\u0267');
			if(null==state.Ordinals)
			{
				// With no table loaded this returns -1, while an unknown name in a loaded table
				// throws.
				return-1;
			}
			if(kwo170n.OrdinalKeyList.b<object,System.Collections.Hashtable>(state.Ordinals, key as string, 727,
			                                                      '\u02d3'))
			{
				return(int)kwo170n.Log10Formatter.S<System.Collections.Hashtable,object>(state.Ordinals, key as string,
				'\u0262', 596);
			}
			else
			{
				throw kwo170n.ProviderMessages.T("DataException","The column [{0}] does not exist",
					new object[]{ name });
			}
		}

		public override System.Data.DataTable GetSchemaTable()
		{
			object table;
			try
			{
				table=kwo170n.nSY.et(state.Cursor.GetMetadata(), sourceName);
			}
			catch(System.Exception ex)
			{
				// Any failure while building the table is rethrown as code 400, carrying text
				// taken from the original exception.
				throw DataProviderErrors.f(400,kwo170n.EYR.T<System.Exception>(ex, 131, '\u00e3'), (object[])null);
			}
			return table as System.Data.DataTable;
		}

		public override object GetValue(int ordinal)
		{
			this.EnsureReadable();
			object value=state.Cursor.GetValue(ordinal);
			// A null from the cursor becomes DBNull. Other values go through a conversion chosen
			// by the column's type code: 5 and 6 use the same nSY.B as GetDateTime, 17 uses the
			// same nSY.O as GetTimeSpan, and 9 uses nSY.E. All other codes return the value
			// unchanged.
			if(value==null)
			{
				return System.DBNull.Value;
			}
			else
			{
				int columnType=state.ColumnTypes[ordinal];
				switch(columnType)
				{
					case 5:
					case 6:
					{
						value=kwo170n.nSY.B(value);
						break;
					}
					case 17:
					{
						value=kwo170n.nSY.O(value);
						break;
					}
					case 9:
					{
						value=kwo170n.nSY.E(value);
						break;
					}
					case 7:
					{
						break;
					}
					case 8:
					{
						break;
					}
					default:
						break;
				}
				return(value);
			}
		}

		public override int GetValues(object[] values)
		{
			// The null check comes before EnsureReadable, so a null array fails even on a closed
			// reader.
			if(null==values)
			{
				throw new System.ArgumentNullException(kwo170n.ProviderMessages.f(
					"DataReader values are null.", new object[0]));
			}
			this.EnsureReadable();
			int count=kwo170n.MathMinProxy.j(values.Length, kwo170n.Cj.m<System.Data.Common.DbDataReader>(this, '\u0164', 317), 480,
			                  402);
			for(int i=0; i<count; i++)
			{
				values[i]=kwo170n.nOu.N<System.Data.Common.DbDataReader>(this, i, 'g', 46);
			}
			return count;
		}

		public override bool IsDBNull(int ordinal)
		{
			return kwo170n.nOu.N<System.Data.Common.DbDataReader>(this, ordinal, '\u00be', 247) is System.DBNull;
		}

		public override System.Type GetFieldType(int ordinal)
		{
			System.Reflection.IReflect type=kwo170n.nSY.T(state.ColumnTypes[ordinal]);
			return type as System.Type;
		}

		public override string GetDataTypeName(int ordinal)
		{
			System.Reflection.IReflect type=kwo170n.Zp.a<System.Data.Common.DbDataReader>(this, ordinal, 897, '\u0385');
			System.IComparable<string> typeName;
			if((type as System.Type)==null)
			{
				typeName=null;
			}
			else
			{
				typeName=kwo170n.nui.R<System.Type>(type as System.Type, 256, 383);
			}
			return typeName as string;
		}

		public override bool GetBoolean(int ordinal)
		{
			// Each typed getter asks the cursor for the value with a fixed type code and then
			// casts it directly. A null raises code 401, and a value of a different runtime type
			// raises InvalidCastException.
			object value=state.Cursor.GetValue(ordinal,3);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(bool)value;
		}

		public override byte GetByte(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,2);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(byte)value;
		}

		public override char GetChar(int ordinal)
		{
			// Uses the same type code as GetByte and converts through byte, so only characters 0
			// to 255 can come back.
			object value=state.Cursor.GetValue(ordinal,2);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(char)(byte)value;
		}

		public override System.DateTime GetDateTime(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,6);
			if(value==null)
			{
				ThrowNullValue();
			}
			return kwo170n.nSY.B(value);
		}

		public override decimal GetDecimal(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,7);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(decimal)value;
		}

		public override double GetDouble(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,8);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(double)value;
		}

		public override float GetFloat(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,15);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(float)value;
		}

		public override System.Guid GetGuid(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,16);
			if(value==null)
			{
				ThrowNullValue();
			}
			// The value is read with the same code as GetString and parsed as text. A failed parse
			// is reported as code 401, just like a null. The Guid.Empty return is never reached,
			// because ThrowNullValue always throws.
			try
			{
				object text=(string)value;
				return new System.Guid(text as string);
			}
			catch(System.Exception)
			{
				ThrowNullValue();
				return System.Guid.Empty;
			}
		}

		public override short GetInt16(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,10);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(short)value;
		}

		public override int GetInt32(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,11);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(int)value;
		}

		public override long GetInt64(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,12);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(long)value;
		}

		public override string GetString(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,16);
			if(value==null)
			{
				ThrowNullValue();
			}
			return(string)value;
		}

		public override long GetBytes(int ordinal,long dataOffset,
		                              byte[] buffer,int bufferOffset,int length)
		{
			object data=(byte[])state.Cursor.GetValue(ordinal,1);
			if((data as byte[])==null)
			{
				ThrowNullValue();
			}
			long result;
			// With a null buffer nothing is copied, and the full data length is returned.
			if(buffer==null)
			{
				result=((byte[])data).Length;
			}
			else
			{
				if(bufferOffset>=buffer.Length || bufferOffset<0)
				{
					throw new System.IndexOutOfRangeException("bufferOffset");
				}
				if(buffer.Length<bufferOffset+length)
				{
					throw new System.IndexOutOfRangeException("bufferOffset");
				}
				// Empty data allows dataOffset 0, because the upper bound is checked only when the
				// data is non-empty.
				if(dataOffset<0 || (dataOffset>=(data as byte[]).Length &&
				           ((byte[])data).Length>0))
				{
					throw new System.IndexOutOfRangeException("dataOffset");
				}
				// Reads past the end are shortened: with 10 bytes, dataOffset 8 and length 5,
				// length becomes 2 before FnE.I runs, and 2 is returned.
				if((data as byte[]).Length<dataOffset+length)
				{
					length=(int)(((byte[])data).Length-dataOffset);
				}
				kwo170n.FnE.I<System.Array,System.Array>(data as byte[], (int)dataOffset, buffer, bufferOffset, length, 195,
				                                         199);
				result=length;
			}
			return result;
		}

		public override long GetChars(int ordinal,long dataOffset,
		                              char[] buffer,int bufferOffset,int length)
		{
			// Unlike GetBytes, a null buffer here is an error rather than a length query.
			if(buffer==null)
			{
				throw new System.ArgumentNullException(kwo170n.ProviderMessages.f(
					"DataReader buffer is null.", new object[0]));
			}
			object text=kwo170n.RZj.Y<System.Data.Common.DbDataReader>(this, ordinal, 81, 78);
			if(kwo170n.MemoryStreamWrapper.R<string>(text as string, 191,
			                         227))
			{
				return 0L;
			}
			int textLength=kwo170n.aR.h<string>(text as string, '\u0091', '\u00f4'),
				count=kwo170n.MathMinProxy.j(textLength-(int)dataOffset, buffer.Length-bufferOffset,
				                534, 612);
			count=kwo170n.MathMinProxy.j(count, length, 769, 883);
			for(int i=0; i<count; i++)
			{
				// Characters are taken from dataOffset onward in the text and written from
				// bufferOffset onward in the buffer.
				buffer[i+bufferOffset]=kwo170n.RBg.m<string>(text as string, i+(int)dataOffset, '\u013d',
				                             '\u0131');
			}
			return count;
		}

		internal System.TimeSpan GetTimeSpan(int ordinal)
		{
			object value=state.Cursor.GetValue(ordinal,17);
			if(value==null)
			{
				ThrowNullValue();
			}
			return kwo170n.nSY.O(value);
		}

		private void EnsureReadable()
		{
			// Throws code 300 once the cursor is gone, and code 302 after Read has reported the
			// end.
			if(null==state.Cursor)
			{
				throw DataProviderErrors.f(300, (string)null, (object[])null);
			}
			if(state.EndOfData)
			{
				throw DataProviderErrors.f(302, (string)null, (object[])null);
			}
		}

		internal int GetFieldCount()
		{
			// Reports 0 columns when the cursor has no metadata.
			if(null==state.Cursor.GetMetadata())
			{
				return 0;
			}
			return state.Cursor.GetMetadata().Length;
		}

		internal int GetRecordsAffected()
		{
			int affected = recordsAffected;
			return affected;
		}

		internal int GetDepth()
		{
			// Nesting is not tracked, so every reader reports depth 0.
			int depth = 0;
			return depth;
		}

		internal bool GetHasRows()
		{
			bool hasRows = state.HasRows;
			return hasRows;
		}

		internal bool GetIsClosed()
		{
			bool closed = state.Cursor==null;
			return closed;
		}

		private void ThrowNullValue()
		{
			throw DataProviderErrors.f(401, (string)null, (object[])null);
		}

		internal void LoadResult()
		{
			if(null==state.Cursor)
			{
				state.HasRows=false;
				return;
			}
			if(state.Cursor.Next())
			{
				state.HasRows=true;
				state.FirstRowPending=true;
			}
			else
			{
				state.HasRows=false;
			}
			// A previous result whose count was unknown resets the total before this result is
			// counted.
			if(state.RowsAffectedUnknown)
			{
				recordsAffected=0;
			}
			int affected=0;
			if(null!=state.Cursor)
			{
				affected=state.Cursor.GetRowsAffected();
			}
			// A negative count marks the count as unknown. Counts 3 then 2 give 5. A count of -1
			// first gives -1; a following 4 then resets the total to 0 and adds 4.
			state.RowsAffectedUnknown=affected<0;
			if(state.RowsAffectedUnknown &&
				recordsAffected<=0)
			{
				recordsAffected=affected;
			}
			else
			{
				if(!state.RowsAffectedUnknown)
				{
					recordsAffected += affected;
				}
			}
			state.EndOfData=false;
			object metadata=state.Cursor.GetMetadata();
			if((metadata as System.Array)==null)
			{
				state.ColumnTypes=null;
				state.Ordinals=null;
			}
			else
			{
				// Type codes and ordinals are rebuilt for every result, so they always describe
				// the current result only.
				state.ColumnTypes=new int[((ColumnDescription[])metadata).Length];
				state.Ordinals=new System.Collections.Hashtable();
				for(int i=0; i<((ColumnDescription[])metadata).Length; i++)
				{
					state.ColumnTypes[i]=((ColumnDescription[])metadata)[i].m();
					object key=kwo170n.Http2ConnectionState.T<string>(((ColumnDescription[])metadata)[i].r(),
					                                501, '\u01d2');
					// When two columns produce the same key, the first ordinal is kept.
					if(!kwo170n.OrdinalKeyList.b<object,System.Collections.Hashtable>(state.Ordinals, key as string,
					                                                       314,
					                                                       '\u013e'))
					{
						kwo170n.nTB.F<object,System.Collections.Hashtable,
							object>(state.Ordinals, key as string, i, 36, 52);
					}
				}
			}
			// ResultOpened fires only for ESL cursors and passes the cursor as the sender.
			if(null!=resultOpened)
			{
				if(state.Cursor is ESL)
				{
					resultOpened(state.Cursor, new System.EventArgs());
				}
			}
		}

		#endregion
	}
}
