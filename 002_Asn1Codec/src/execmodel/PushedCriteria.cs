using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Asn1Codec;

namespace execmodel
{
	/// <summary>
	/// Class for storing push-to-connection critrea information. A set of static constants is provided, 
	/// AlwaysTrue, AlwaysFalse and Unknown. All other constants are created via the Combine function.
	/// Combining Unknown with any other result gives a result of Unknown.
	/// </summary>
	public class PushedCriteria
	{
		private OptionalFlag result = new OptionalFlag();

		internal sealed class OptionalFlag
		{
			internal System.Nullable<bool> Q;
		}
		private string chunk;

		/// <summary>
		/// These three are told apart only by their static result, because Equals compares result.Q
		/// and ignores the text.
		/// </summary>
		public static PushedCriteria AlwaysTrue = new PushedCriteria(null, true);
		public static PushedCriteria AlwaysFalse = new PushedCriteria(null, false);
		public static PushedCriteria Unknown = new PushedCriteria(null, null);

		/// <summary>
		/// Constructor for a PushedCriteria. By default, the staticResult is Unknown.
		/// The staticResult may be set by the source to specify that the criteria chunk is statically true, false or unknown.
		/// If staticResult is true or false, there is no need for Text to be set (Text checks will not be pushed).
		/// </summary>
		/// <param name="criteriaChunk">The criteria to push into the source.</param>
		public PushedCriteria(String criteriaChunk) : this(criteriaChunk, null)
		{
        }

		/// <param name="criteriaChunk">The criteria to push into the source.</param>
		/// <param name="staticResult">If the source can tell staticlly whether the criteria will be true or false, set this
		/// value so there is no need to do a text check.</param>
		public PushedCriteria(String criteriaChunk, System.Nullable<Boolean> staticResult)
		{
			chunk = criteriaChunk;
			result.Q = staticResult;
		}

		public String Chunk()
		{
			return chunk;
		}
		
		/// <summary>
		/// Combine this push-criteria with another criteria.
		/// </summary>
		/// <param name="rightCondition">The criteria to combine with this.</param>
		/// <param name="logicalOperator">The logical operator to use to combine the criteria.</param>
		/// <returns>A new PushedCriteria representing the combination.</returns>
		public PushedCriteria Combine(PushedCriteria rightCondition, SqlLogicalOperator logicalOperator) 
		{
			// AND: true is the identity and false absorbs the other side. Any non-static criteria
			// equals Unknown under Equals, so it falls through to text joining.
			if(logicalOperator == SqlLogicalOperator.And) 
			{
				if(this.Equals(AlwaysTrue)) 
				{
					return rightCondition;
				} 
				else if(rightCondition.Equals(AlwaysTrue)) 
				{
					return this;
				} 
				else if(this.Equals(AlwaysFalse) || rightCondition.Equals(AlwaysFalse)) 
				{
					return AlwaysFalse;
				}
			} 
			else 
			{
				// OR: false is the identity and true absorbs the other side.
				if(this.Equals(AlwaysFalse)) 
				{
					return rightCondition;
				} 
				else if(rightCondition.Equals(AlwaysFalse)) 
				{
					return this;
				} 
				else if(this.Equals(AlwaysTrue) || rightCondition.Equals(AlwaysTrue)) 
				{
					return AlwaysTrue;
				}
			}

			// Text is joined only when both sides have text. For example, a = 1 and b = 2 become
			// (a = 1 AND b = 2). Any operator other than Or is written as AND. If either side
			// lacks text, the result is Unknown.
			if(chunk != null && rightCondition.chunk != null) 
			{
				string op = logicalOperator == SqlLogicalOperator.Or ? "OR" : "AND";                
				return new PushedCriteria("(" + chunk + " " + op + " " + rightCondition.chunk + ")");
			} 
			else 
			{
				return Unknown;
			}
        }
		
		/// <summary>
		/// Negate this criteria.
		/// </summary>
		/// <returns>A negation of this criteria.</returns>
		public PushedCriteria Negate() 
		{
			// A static criteria that also has text keeps that text in negated form and gets the
			// opposite static value.
			String negated = (chunk != null ? "NOT (" + chunk + ")" : null);

			if(this.Equals(AlwaysTrue)) 
			{
				return negated != null ? new PushedCriteria(negated, false) : AlwaysFalse;
			} 
			else if(this.Equals(AlwaysFalse)) 
			{
				return negated != null ? new PushedCriteria(negated, true) : AlwaysTrue;
            }
			    
			// Negating Unknown, which has no text, gives Unknown.
			return chunk != null ? new PushedCriteria(negated) : Unknown;
		}

		/// <summary>
		/// test for equality of these filters
		/// </summary>
		public override bool Equals(object criteria)
		{
			// Equality ignores the text, so two different chunks with the same static result count
			// as equal. GetHashCode is not overridden to match.
			return criteria is PushedCriteria && result.Q == ((PushedCriteria)criteria).result.Q;
		}
	}

	/// <summary>
	/// Stores the job of an object implementing push-down optimization interface. This object was shipped
	/// to optimizer to answer some simple question, for example whether the given SQL has root device
	/// to push-to (e.i. root-level union does not have it), or whether the given operator can be pushed
	/// to this device. The interface of this object in turn defines interaction between the engine core
	/// and device which has limited optimization capabilities (produces so-called 'non-supported list').
	/// </summary>
	public class PushOptimizationContext
	{
		/// <summary>
		/// The order of these members matters: a smaller value is a lower rank, and
		/// ProcessFeatureCollection keeps the smallest rank it sees.
		/// </summary>
		public enum OperationalRank
		{
			// <summary>
			// FROM is mandatory.
			// Meaning: since  it is mandatory - we can't talk about it.
			// </summary>
			From,

			// <summary>
			// WHERE is cache-needed
			// Meaning:
			//    ConditionOperator - device containes some logics on top of simple
			//    criteria provided in logics like 'and', 'or', 'not' and brackets. such
			//    device typically check the every single criteria within the logics.
			//
			//    Criteria - device capable generating response from query having "column operator value"
			//    form within query WHERE clauses. Such criteria may  also be given within JOIN clause. The
			//    distinction between criteria which are allowed in WHERE and JOIN on levels above full-sql
			//    support are quite enough. The core will automatically interpret those join-sides which can
			//    not be pushed as criteria (case of stored procedures for example), and pass-down given criteria
			//    as a single-normal form for post-processing.
			// </summary>
			Where,

			// JOINS  are cache-neither caching-needed or a caching-possible.
			// Meaning:
			// Join device does not support push-down on some complex join's criteria. This will
			// imply source-device to lose some part of original JOIN criteria all over the join chain.
			// In other cases it could be the case, that given device theoretically can not apply accumulated
			// criteria. These cases the meaning of the column has the same semantic as WhereS.
			Join,

			// <summary>
			// Scan-Records is mandatory push-to otherwise query (that do not have join) fails.
			// Meaning:
			// In this case query will not be executed correctly. This rank is used for strict-sql mode
			// something like:
			//   'SELECT * from a,b,c' will now work since no common ways to join the tables (no join-criteria) provided.
			// </summary>
			WhereS,

			// <summary>
			// FORMULA is cache-needed
			// Meaning:
			//  is not self notions since each formula is some kind of a composite column or function invocation,
			//  which come in the deep hierarchical form of "operation and operands" thereby translation of the
			//  original query on certain device (for example: third-party relational components like mysql/Microsoft sql)
			//  could end up in quite complex construct having several level of nested groups. In such cases support-list
			//  should point to topmost composite column, as well as the support-option as well as the support-group-option
			//  for will  expect to see.
			// </summary>
			Formula,

			// <summary>
			// GROUPBY is cache-needed
			// Meaning:
			//  in case of device does not support group by - the cache will be turned on and native group by
			//  will be implemented by the core. In case of device supports WHERE filtering on group by columns
			//  the core will extend support-list in the way when cached / filtered / sorted streaming anywhere
			//  been enough to satisfy all processing (also it will push-down all order by and filter clauses).
			//  The  FORMULA-GROUPBY kind of interaction looks a little like in that column rank collection.
			//  It is enough to say that GROUPBY is always at the same level as ORDERBY but they have different
			//  restriction on formula-operations, so typically ORDER BY is a bit more then GROUPBY syntax capabilities.
			// </summary>
			GroupBy,

			// <summary>
			// HAVING
			//  is similar to WHERE
			// Meaning:
			//  is exactly similar to WHERE since the having also provide a kind of filter on results,
			//  except the having is evaluated after grouping-by operation. HAVING is typically used in
			//  relational databases with aggregate functions, providing filtering criteria on those columns.
			//  Name of column is substiitude with aggregate values columns. Core does not have any specific
			//  distinctions between WHERE and HAVING. Device capable determining them byself should  handle
			//  the proper operation.
			// </summary>
			Having,

			// <summary>
			// ORDERBY is the last cache-needed column
			// Meaning:
			//  is identical to the group by rank
			// </summary>
			OrderBy,

			// <summary>
			// OFFSET
			//  is similar to ORDER BY
			// Meaning:
			//   is identical to the ORDER BY rank just coming next after it.
			// </summary>
			Offset,

			// <summary>
			// LIMIT
			//  is similar to OFFSET
			// Meaning:
			//   is identical to OFFSET - but produces less number of records
			// </summary>
			Limit,

			// <summary>
			// SELECT
			//  is similar to OFFSET
			// Meaning:
			//   is identical to OFFSET - but selection way be any (we do not distinguish actually).
			// </summary>
			Select,

			// <summary>
			// UNION
			//  is cache-neither
			// Meaning:
			//   looks absolutely identically to JOIN - but on a whole query.
			// </summary>
			Union,

            /// <summary>
            /// Starting value, meaning nothing is unsupported. It must stay the last member so that
            /// every other rank compares lower.
            /// </summary>
            FullSupport,
		}

		/// <summary>
		/// highest rank of operations which can be handled
		/// </summary>
		private OperationalRank highestRank;

        /// <summary>
        /// list of  non-supported features
        /// </summary>
        private TypedHashtable<OperationalRank, TypedList<object>> nonSupported;

        /// <summary>
        /// result type information for query
        /// </summary>
        private EvdeFen.Sql.ResultInfo resultInfo;

        /// <summary>
        /// original and current query statements
        /// </summary>
        private StatementPair statements;

        internal sealed class StatementPair
        {
            internal EvdeFen.Sql.SqlStatement First;
            internal EvdeFen.Sql.SqlStatement Second;
        }

		/// <summary>
		/// Create the context. In the constructor - it provides back-reference to formula
		/// context which is also used for the query preparation (e.g. as iterator). Normally
		/// rules should be same on both queries, althrough it could be some logical exceptions(will be exposed as issues).
		/// </summary>
		public PushOptimizationContext(SqlStatement customQuery)
		{
            statements = new StatementPair();
            this.highestRank = OperationalRank.FullSupport;
            this.nonSupported = new TypedHashtable<OperationalRank, TypedList<object>>();
            this.resultInfo = EvdeFen.Sql.ResultInfo.None;
            EvdeFen.Sql.ISqlCloneable selecter = customQuery;
			// Both the original and current statement start as the same query, until
			// ApplyOperations replaces the current one with a subquery's statement.
			statements.First = (EvdeFen.Sql.SqlStatement)selecter;

            EvdeFen.Sql.ISqlElement query = customQuery;
            statements.Second = (EvdeFen.Sql.SqlStatement)query;
		}

        internal void ApplyOperations(TypedList<object> lst, EvdeFen.Sql.SQLQuery subquery, EvdeFen.Sql.ResultInfo result_info)
        {
            // Unsupported features are added to what was recorded before; they are never cleared.
            ProcessFeatureCollection(lst);
            this.resultInfo = result_info;
            if (subquery != null)
            {
                statements.Second = subquery.GetQuery().GetStatement();
            }
        }

		/// <summary>
		/// Records, analyzes, given feature lists from connection.
		/// This function is very simple, counting the highest rank of formula node we can get. Please
		/// note the highest-the-smallest rule below: qe provide syntax capabilities hierarchically,
		/// thereby providing just syntax-rank index, we also collect those columns (which cannot be
		/// evaluated) in order to perform a post-processing as they will not be required on a first-pass.
		/// </summary>
		private void ProcessFeatureCollection(TypedList<object> lst)
		{
			if (lst == null)
				return;

            using (TypedEnumerator<object> elements = lst.GetTypedEnumerator())
            {
                while (elements.MoveNext())
                {
                    object element = elements.Current;
				    // Any element with an unrecognised type is ranked FullSupport. It is still
				    // listed as unsupported, so IsFullHandling becomes false.
				    OperationalRank rank = GetFormulaRank(element);

				    // get the non-supported list for this rank
				    TypedList<object> noSupportList= GetNonSupportedList(rank);

				    // construct if none exits
				    if (noSupportList==null)
				    {
					    noSupportList = new TypedList<object>();
					    nonSupported.Put(rank, noSupportList);
				    }

				    // record column which falls into current category
				    noSupportList.Add(element);

				    // now find the highest rank of formula we are able to get
				    if (highestRank.CompareTo(rank) > 0)
					    highestRank = rank;
                }
			}
		}

		/// <summary>
		/// Determine the rank of the (non) supported object
		/// </summary>
		private OperationalRank GetFormulaRank(object nsObject)
		{
			if (nsObject is SqlCriteria || nsObject is SqlCondition)
				// capable of performing criteria runs
				return OperationalRank.Where;

			if (nsObject is SqlFormulaColumn)
				// capable
				return OperationalRank.Formula;

			if (nsObject is SqlJoin)
				return OperationalRank.Join;

			if (nsObject is SqlOrderSpec)
				return OperationalRank.OrderBy;
			
			// if we are here, then we have a column placed on this level and capable of evaluating
			// on enhanced-where-supported-level
			return OperationalRank.FullSupport;			
		}

		/// <summary>
		/// returns true if we able to handle whole query
		/// </summary>
		public bool IsFullHandling()
		{
            // This is true only when no feature has been recorded, even one ranked FullSupport.
            return this.nonSupported.GetCount() == 0;
		}

		/// <summary>
		/// Ask for specific rank and obtain sequence of sql elements which will cannot be pushed/handled on current level
		/// </summary>
		public TypedList<object> GetNonSupportedList(OperationalRank rank)
		{
            return this.nonSupported.ContainsKey(rank) ? this.nonSupported.Get2(rank) : null;
		}

        /// <summary>
        /// return type information for the query
        /// </summary>
        public EvdeFen.Sql.ResultInfo GetOpsResultInfo()
        {
            return this.resultInfo;
        }
	}
}
