/*
 * Runs an array of queries in order behind one row queue. An iterator for each query is created
 * through the factory only when the previous one is exhausted. GetCompleted, GetInfo and Enqueue
 * act on the current query only.
 */
using System.Security;

using EvdeFen.Sql;

namespace SqlFunctions {
      /// <summary>
    /// Runs several queries one after the other.
    /// </summary>
    internal sealed class QueryChain : IRowQueue {
    private int index = 0;
    private EvdeFen.Sql.SQLQuery[] queries = null;
    private IRowQueue current = null;
    
    private DataAccessBase factory;
    private QueryParameterCollection parameters;
    private int timeout;
    private int mode;
    private string context;
    private ExtraInfoMap arguments;
    public QueryChain(DataAccessBase factory, SQLQuery[] queries, QueryParameterCollection parameters, int timeout, int mode, string context, ExtraInfoMap arguments) {
        this.index = 0;
        this.context = context;
        this.queries = queries;
        this.factory = factory;
        this.timeout = timeout;
        this.mode = mode;
        this.arguments = arguments;
        this.parameters = parameters;
        // The first iterator is created here, so the query array must contain at least one entry.
        current = this.factory.CreateIterator(this.queries[this.index], this.parameters, this.timeout, this.mode, this.context, this.arguments);
    }

    public ExpressionList<Binding> GetPending() {
        ExpressionList<Binding> rows = current.GetPending();

        // Keeps fetching while the page is null or empty and IsEmpty reports more work, skipping
        // over queries that produce no rows.
        while ((rows == null || rows.GetCount() == 0) && IsEmpty()) {
            rows = current.GetPending();
        }
        return rows;
    }

    public ExpressionList<Binding> GetCompleted() {
        ExpressionList<Binding> rows = current.GetCompleted();
        return rows;
    }

    public ColumnInfoCollection GetInfo() {
        ColumnInfoCollection info = current.GetInfo();
        return info;
    }
    
    
    /// <summary>
    /// Returns true when the current iterator has another page, or after switching to the next
    /// query; returns false only once the last query is exhausted.
    /// </summary>
    public bool IsEmpty() {
        if (current.IsEmpty()) {
            return true;
        }
        
        if (index + 1 >= queries.Length) {
            return false;
        }
        
        index ++;
        EvdeFen.Sql.SQLQuery next = queries[index];
        current = factory.CreateIterator(next, parameters, timeout, mode, context, arguments);
        return true;
    }
    
    public void Enqueue() {
        current.Enqueue();
    }
}
}
