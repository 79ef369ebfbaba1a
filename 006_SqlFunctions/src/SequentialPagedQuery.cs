using System;
using System.Text;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions {
      /// <summary>
      /// Fetches one page at a time on the calling thread, carrying the last row's "rows@next"
      /// token forward.
      /// </summary>
      internal sealed class SequentialPagedQuery : PagedQueryBase {
    
    private string nextToken;
    private string lastToken;

    /// <summary>
    /// Initializes a new instance of the <see cref="SequentialPagedQuery"/> class.
    /// </summary>
    /// <param name="factory">Data access used to create the requests.</param>
    /// <param name="connection">Connection.</param>
    /// <param name="options">Statement.</param>
    /// <param name="query">The SQL query.</param>
    /// <param name="parameters">Parameters.</param>
    /// <param name="mode">Mode flags.</param>
    /// <param name="context">Context.</param>
    /// <param name="timeout">Timeout.</param>
    /// <param name="listener">Execute mode.</param>
    /// <param name="arguments">Additional arguments.</param>
    public SequentialPagedQuery(DataAccessBase factory, CacheDataConnection connection, StatementBase options, SQLQuery query, QueryParameterCollection parameters, int mode, object context, int timeout, ExecuteMode listener, ExtraInfoMap arguments) : base (factory, connection, options, query, parameters, mode, context, timeout, listener, arguments) {
    }
    
    protected internal override ExpressionList<Binding> FetchPage(){
        ExtraInfoMap pageArguments;
        QueryRequestBase request;
        Binding lastRow;
        
        // Returns the same page until IsEmpty clears CachedRows.
        if (this.CachedRows != null) {
            return this.CachedRows;
        }
        
        // Get the next set of data.
        if (!Utilities.IsNullOrEmpty(this.nextToken) && !Utilities.EqualsIgnoreCase(this.nextToken, this.lastToken)) {
        
            // Each token is sent once. A repeated token falls back to the original arguments,
            // which re-runs the first page.
            pageArguments = PagedQueryBase.CloneArguments(this.Arguments);
            pageArguments.Put("rows@next", this.nextToken);
            
            this.lastToken = this.nextToken;
        }
        else {
            pageArguments = this.Arguments;
        }

        // Record the start time of the first page.
        if (this.StartTicks == 0) {
            this.StartTicks = SystemHelper.NowUnixMillis();
        }

        // Cleared before the request, so a throwing request leaves no stale token for IsEmpty.
        this.nextToken = null;

        request = this.Factory.CreateContext(this.Query, this.Parameters, this.Timeout, this.Mode, this.Context, pageArguments, this.Listener);

        PagedQueryBase.ThrowIfError(request);
        CachedRows = request.GetRows();


        if (CachedRows.GetCount() > 0) {
            lastRow = CachedRows.GetAt(CachedRows.GetCount() - 1);
            this.nextToken = this.GetNextToken(lastRow);
        }

        this.LogPage(this.nextToken, CachedRows.GetCount());

        // Restarts the timer so the next page's timing excludes this one.
        StartTicks = SystemHelper.NowUnixMillis();
        return CachedRows;
    }
    
    public override bool IsEmpty() {
        // Schema-only and first-row modes never fetch a second page.
        if (CacheFlags.HasBitTwo(this.Mode) || CacheFlags.HasBitEight(this.Mode)) {
            return false;
        }

        // We don't need to requery if there are no more results.
        // Also don't requery if the token was already used.
        if (Utilities.IsNullOrEmpty(this.nextToken) || Utilities.EqualsIgnoreCase(this.nextToken, this.lastToken)) {
            
            return false;
        }
        
        this.CachedRows = null;
        return true;
    }
    

    /// <summary>
    /// Retrieves the nextpage token, if available.
    /// </summary>
    private string GetNextToken(Binding row) {
        string token = row.GetString("rows@next");
        // A token equal to the previous one is dropped, which stops a server that repeats its
        // token from looping.
        return (!Utilities.IsNullOrEmpty(token)) && (!token.Equals(this.nextToken)) ? token : null;
    }
    

    private void LogPage(string token, int count) {
        // An empty token marks the final page, when the total and the query summary are logged.
        if (Utilities.IsNullOrEmpty(token) && base.PagingOptions != null) {
            SchemaHelper.LogPageSuccess(this.Connection, token, count, this.StartTicks);
            SchemaHelper.LogQueryExecution(this.Connection, this.Query.GetQuery(), 0, this.RowsReturned + count, base.PagingOptions.StartTime);
        }
        else {
            this.RowsReturned += count;
            SchemaHelper.LogPageSuccess(this.Connection, token, count, this.StartTicks);
        }
    }
}
}
