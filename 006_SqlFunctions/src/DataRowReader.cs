/*
 * Buffers a query result or an existing DataTable in memory and exposes it as a forward cursor
 * with typed getters that fall back to a default. A caller advances with MoveNext and then reads
 * columns of the current row by name. Each getter resolves the name against the column list
 * captured at construction. It tries an exact match first, then Utilities.EqualsIgnoreCase2, and
 * returns the supplied default when no column matches. Conversion of the cell is left to
 * DataAccessBase3 helpers.
 */
namespace SqlFunctions
{
    using System.Data;
    using System.Data.Common;

    internal class DataRowReader
    {
    private DataTable table = null;
    private ExpressionList<string> columnNames = null;
    /// <summary>
    /// Starts before the first row, and the getters index Rows with it, so MoveNext must have
    /// returned true before any read.
    /// </summary>
    private int rowIndex = -1;

    /// <summary>
    /// Loads every row from the reader into the table, then closes and disposes it, so the caller
    /// must not use the reader afterwards.
    /// </summary>
    public DataRowReader(DbDataReader c)
    {
        table = new DataTable(); 
        table.Load(c);
        LoadColumnNames();
        c.Close();
        c.Dispose();
    }

    public DataRowReader(DataTable c)
    {
        table = c;
        LoadColumnNames();
    }

    private void LoadColumnNames()
    {
        columnNames = new ExpressionList<string>();
        foreach (DataColumn c in table.Columns)
        {
            columnNames.Add(c.ColumnName);
        }
    }

    /// <summary>
    /// Advances even past the end: with 3 rows, the fourth call sets the index to 3 and returns
    /// false.
    /// </summary>
    public bool MoveNext()
    {
        rowIndex++;
        bool c = rowIndex < table.Rows.Count;
        return c;
    }

    public void Release()
    {
    }

    public string GetString(string c)
    {
        string e = this.GetStringOrDefault(c, null);
        return e;
    }

    public string GetStringOrDefault(string c, string e)
    {
        // An unknown or empty column name resolves to null, which sends the read to the default
        // instead of throwing.
        c = ResolveColumnName(c);
        string result;

        // if null, return alternate. 
        bool nullOrWhitespace = Utilities.IsNullOrEmpty(c);
        if(nullOrWhitespace)
        {
            result = e;
        }
        else
        {
            result = DataAccessBase3.ToStringOrDefault(table.Rows[rowIndex][c], e);
        }

        return result;
    }
    
    public bool GetBoolOrFalse(string c)
    {
        bool b = GetBoolOrDefault(c, false);
        return b;
    }

    public bool GetBoolOrDefault(string c, bool b)
    {
        c = ResolveColumnName(c);
        bool result;
        
        // if null, return alternate. 
        bool nullOrWhitespace = Utilities.IsNullOrEmpty(c);
        if(nullOrWhitespace)
        {
            result = b;
        }
        else
        {
            result = DataAccessBase3.ToBoolOrDefault(table.Rows[rowIndex][c], b);
        }
        return result;
    }

    /// <summary>
    /// Gives -1 both for a missing column and for any cell that DataAccessBase3.ToInt32OrDefault
    /// turns into the default.
    /// </summary>
    public int GetInt(string c)
    {
        int num = this.GetIntOrDefault(c, -1);
        return num;
    }

    public int GetIntOrDefault(string c, int num)
    {
        c = ResolveColumnName(c);
        int result;
        
        // if null, return alternate. 
        bool nullOrWhitespace = Utilities.IsNullOrEmpty(c);
        if(nullOrWhitespace)
        {
            result = num;
        }
        else
        {
            result = DataAccessBase3.ToInt32OrDefault(table.Rows[rowIndex][c], num);
        }

        return result;
    }

    /// <summary>
    /// Returns the name as stored in the table, so a request for "ID" against a column "Id" yields
    /// "Id". Returns null when nothing matches or the column list is null.
    /// </summary>
    private string ResolveColumnName(string columnName)
    {
        int cIndex;

        string result;
        if (columnNames == null || Utilities.IsNullOrEmpty(columnName))
        {
            result = null;
        }
        else
        {
            if(columnNames.Contains(columnName))
            {
                result = columnName;
            }
            else
            {
                result = null;
                for (cIndex=0; cIndex < columnNames.GetCount(); cIndex++)
                {
                    if (Utilities.EqualsIgnoreCase2(columnNames.GetAt(cIndex), columnName))
                    {
                        result = columnNames.GetAt(cIndex);
                        break;
                    }
                }
            }
        }

        return result;
    }
  }
}
