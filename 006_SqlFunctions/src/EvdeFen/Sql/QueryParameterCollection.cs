/*
 * Collection of query parameters whose Clone returns a new collection holding a clone of each
 * parameter, in enumeration order.
 */
namespace EvdeFen.Sql
{

    public sealed class QueryParameterCollection : SqlCollection<QueryParameter>
    {
        public object Clone()
        {
            QueryParameterCollection result = new QueryParameterCollection();
            
            foreach (QueryParameter item in this)
            {
                result.Add((QueryParameter) item.Clone());
            }

            return result;
        }
    }
}
