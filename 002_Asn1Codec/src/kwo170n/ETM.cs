using System.Collections;
using kwo170n;

namespace kwo170n
{
	/// <summary>
	/// Represents a tabular result with column names and rows.
	/// </summary>
	public class ETM
	{
		/// <summary>
		/// The rows of the result.
		/// </summary>
		private T<T<string>> rows;

		/// <summary>
		/// The column names, header flag and current row index.
		/// </summary>
		private TextReaderReadProxy.K state;
		
		/// <summary>
	    /// Creates a new instance of this object.
	    /// </summary>
		/// <param name="input_a"></param>
		/// <param name="input_b"></param>
		/// <param name="turn_all_setting_on"></param>
		public ETM(T<T<string>> input_a, T<string> input_b, bool turn_all_setting_on) 
		{
			// The header flag and row index are set here and set again below from the arguments.
			this.state = new TextReaderReadProxy.K();
			this.state.y = true;
			this.state.k = 0;
			this.rows = input_a;
			this.state.x = input_b;
			this.state.y = turn_all_setting_on;
			// The current row starts at 1 when the first row holds the header, otherwise at 0.
			this.state.k = this.u();
		}

		/// <summary>
	    /// Gets the row count.
	    /// </summary>
	    public int v()
		{
			int result= this.rows!=null?this.rows.x():0;
			return result;
		}

		/// <summary>
	    /// Gets the column count.
	    /// </summary>
	    public int O()
		{
			int result= this.state.x!=null?this.state.x.x():0;
			return result;
		}

	    public bool g()
		{
			return this.state.y;
		}

		/// <summary>
		/// Gets the first row index of the enumerator.
		/// </summary>
		/// <returns></returns>
		public int u()
		{
			// With a header the data starts at row 1, so a header plus two data rows is read from
			// rows 1 and 2.
			int result=(this.state.y?1:0);
			return result;
		}

		/// <summary>
		/// Sets the index of the enumerator.
		/// </summary>
		/// <param name="index"></param>
		public void f(int index)
		{
			ETM local2=this;
			int tmp_indx=index;
			local2.state.k=tmp_indx;
		}

		/// <summary>
		/// Gets the index of the given column.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public int P(string name)
		{
			int result = 0;
			if(name!=null)
			{
				name=Http2ConnectionState.T<string>(name, 152, '¿');
			}
			int columnIndex = ListIndexOfProxy.w<object,System.Collections.ArrayList>(this.state.x, name, 927, 'ϑ');
			if(columnIndex!=-1)
			{
				result=columnIndex;
			}
			else
			{
				// An unknown column throws instead of returning -1, so callers need no index
				// check.
				throw new ua("getColumnIndex","The column name "+ name + " could not be found in the data. ");
			}
			return result;
		}
	
		/// <summary>
		/// Gets the column value at this index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string D(int index)
		{
			object result;
			// Only the column index is checked; the current row index set through f is used as
			// given.
			if(index >= 0 && index < this.state.x.x())
			{
				result=this.rows.p(this.state.k).p(index);
			} 
			else
			{
				throw new ua("getColumnValue", "Invalid column index ("+ index +") value.");
			}
			return result as string;
		}
	
		/// <summary>
		/// Gets the column name at this index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string E(int index)
		{
			object result;
			if(index >= 0 && index < this.state.x.x())
			{
				result=this.state.x.p(index);
			} 
			else
			{
				throw new ua("getColumnName", "Invalid column index ("+ index +") value.");
			}
			return result as string;
		}
	}
}
