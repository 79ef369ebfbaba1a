/*
 * Copies a parameter collection by adding the result of each parameter's Clone, in enumeration
 * order, to a new collection.
 */
using System.Runtime.CompilerServices;

namespace EvdeFen.Sql
{
	public sealed class QueryParameterCollection : SqlCollection<QueryParameter>
	{
		public object Clone()
		{
			SqlCollection<QueryParameter> queryParams = new QueryParameterCollection();
			foreach (QueryParameter sourceQueryParam in this)
			{
				queryParams.Add((QueryParameter) sourceQueryParam.Clone());
			}
			return queryParams as QueryParameterCollection;
		}
	}
}
