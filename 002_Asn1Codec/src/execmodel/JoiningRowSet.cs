/*
 * Runs one stage of a chain of join stages. Each stage reads a right-hand source of type T0
 * through the abstract hooks, joins its rows onto rows from earlier stages, and passes the results
 * to the next stage attached with JoinRowset. The NONE-typed stage drives the chain.
 * FetchNext(bool) applies LIMIT and OFFSET; FetchNext(list) pulls rows, runs them through later
 * stages, and then applies projection, grouping, HAVING and ordering. Outer-join stages record
 * which rows matched in hash indexes, and GetMissed later pads the unmatched rows with nulls.
 * Calls must go in this order: JoinRowset, Initialize, Prepare, then fetches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using EvdeFen.Sql;
using Asn1Codec;

namespace execmodel {
    public abstract class JoiningRowSet<T0> : IRowSet, IQueriedRowset {
        #region static fields
        /// <summary>
        /// Shared placeholder stored as the value in the merging-index dictionaries, where only the
        /// presence of a key matters.
        /// </summary>
        static private object NOT_NULL = new Object();
        /// <summary>
        /// Counter bumped by every BlockSizeEstimator as it is built, so each estimator gets its
        /// own number to print in its log lines.
        /// </summary>
        static private int J_COUNTER = 0;

        /// <summary>
        /// Adapts the number of source pages read per cached block. It compares the time per row
        /// across successive cycles and grows the block while that cost trend improves, shrinking
        /// it while the trend worsens.
        /// </summary>
        private sealed class BlockSizeEstimator {
            float d;
            int jm;
            int dw;
            float Pn() { return pn[1]; }
            float TimePerRow() { return tm[1]; }
            float delta() { return d; }
            int RowDelta() { return sv; }
            long[] time = new long[2];
            float[] tm = new float[2];
            float[] pn = new float[2];
            int dv = 0;
            int sv = 0;
            /// <summary>
            /// The assignment expression yields the incremented value, so the first estimator gets
            /// 1, the next 2, and so on.
            /// </summary>
            int sa = J_COUNTER = J_COUNTER + 1;
            static int GROW_FACTOR = 2;
            /// <summary>
            /// sv becomes the change from the previous count and dv the new count. For example,
            /// calls with 300 and then 500 leave sv=200 and dv=500.
            /// </summary>
            public void SetTreatedRows(int a) { sv = a - dv; dv = a;}
            /// <summary>
            /// Stamps the start of a cycle, so the next UpdateTimings measures the time since this
            /// probe. It also counts the cycle in dw and stores the block size.
            /// </summary>
            public void RecordCycle(int a) { time[1] = DateTime.Now.Ticks; dw++; jm = a; }
            public void SetBlockSize(int a) { jm = a; }
            
            /// <summary>
            /// Shifts the current samples into the previous slots, then derives new ones. tm[1] is
            /// elapsed ticks per treated row, pn[1] is the change in tm per row of change, and d is
            /// the change in pn, flipped in sign when the row count fell. A zero divisor is
            /// replaced by 1000000 so no division by zero occurs. Example: 2,000,000 ticks over
            /// dv=500 gives tm[1]=4000.
            /// </summary>
            public void UpdateTimings() {
                time[0] = time[1];
                time[1] = DateTime.Now.Ticks;
                tm[0] = tm[1];
                tm[1] = (float)(time[1] - time[0]) / (dv == 0 ? 1000000 : dv);
                pn[0] = pn[1];
                pn[1] = (tm[1] - tm[0]) / (sv == 0 ? 1000000 : sv);
                d = (pn[1] - pn[0]) * (sv < 0 ? -1 : 1);
            }

            /// <summary>
            /// Grows the block by GROW_FACTOR*2 when d is negative, or when d is positive while pn
            /// is negative. It shrinks by GROW_FACTOR when both are positive, and leaves the size
            /// unchanged when d is zero. Examples: jm=10 with d&lt;0 gives 14; jm=10 with d&gt;0
            /// and pn&gt;0 gives 8; jm=2 stays 2, because the size only shrinks while above
            /// GROW_FACTOR.
            /// </summary>
            public int ComputeNextBlockSize() {
                int a = jm;
                float Pn_ = Pn();
                float delta_ = delta();
                if (delta_ < 0f || (delta_ > 0f && Pn_ < 0f)) {
                    a += GROW_FACTOR * 2;
                } else if (delta_ > 0f && Pn_ > 0f) {
                    if (a > GROW_FACTOR) a -= GROW_FACTOR;
                }
                // Only builds the diagnostic message when a logger is present.
                if (QueryContext.IsLoggerAvailable()) {
                    var m = String.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", new object[] { sa, dw, TimePerRow(), dv, a });
                    QueryContext.Logout("Joining:" + m);
                }
                return a;
            }
        }
        
        #endregion

        #region constructor

        /// <summary>
        /// m_jType must be set before the capability check, because only deep-caching join types
        /// get an estimator. _DoProbeQuery uses the estimator without a null check and is reached
        /// only through the same capability test.
        /// </summary>
        protected JoiningRowSet(SqlTable sqlSourceTable, JoinType jType) {
            m_nSourceBufferIndex = 0;
            m_sourceReturnInfo = default(T0);
            m_sqlLeftSourceTable = null;
			m_nOptimizationMaxbuffersize = 100;
            m_bForceCachingNextBlock = false;
            m_bFetchingMissedResults = false;
            m_dwLimit = Int32.MaxValue;
            m_nFetchingLimit = -1;
            m_nFetchingOffset = -1;
            m_sqlLeftSourceTable = sqlSourceTable;
            m_jType = jType;
            if ( _IsDeepCachingCapable() ) {
                joiner = new BlockSizeEstimator();
            }
		}
        #endregion

        #region abstract methods

        /// <summary>
        /// The returned array's length becomes this stage's right-source width and the column count
        /// added by this stage.
        /// </summary>
        protected abstract ColumnInfo[] OnAcceptSourceMetaData(T0 sourceQueryResult, IQueryContext queryContext);

		protected abstract void OnClose(T0 table);

		/// <summary>
		/// fullCaching is true for every join type except NONE. A non-null result also marks the
		/// source as freshly opened and not yet read.
		/// </summary>
		protected abstract T0 OnAcceptSource(ICompilationResult compilation, SqlTable sqlSourceTable, ColumnInfo[] leftSourceMetaData, bool fullCaching);
        protected abstract void OnGoSourceTop(T0 table);
        /// <summary>
        /// Fills and returns the given row, or returns null at the end; every read loop in this
        /// class stops on null.
        /// </summary>
        protected abstract IRow OnNextSourceRow(T0 table, IRow newRowInstance);
        /// <summary>
        /// Returns the size of the page now positioned, or a non-positive value when none.
        /// _DoProbeQuery keeps reading only while this is positive.
        /// </summary>
        protected abstract int OnRewindToFirstSourcePage(T0 sourceTable);
        protected abstract int OnRewindToNextSourcePage(T0 sourceTable);

        protected abstract void OnAddNextPageWatcher(T0 table, INextPageWatcher watcher);

		#endregion

        #region private methods

        /// <summary>
        /// m_dwLimit counts down the rows still allowed, including OFFSET rows; zero means the
        /// budget is used up.
        /// </summary>
        private bool _IsLimited() { return m_dwLimit == 0; }
        /// <summary>
        /// Spends one unit of the row budget, unless the row is still headed into grouping or
        /// ordering buckets and will be counted when emitted. JoinAggregatedRows passes (true,
        /// true), so it counts only when neither listener exists.
        /// </summary>
        private void _notifyTreated(bool grouped, bool ordered) {
			if ( m_groupListener != null && grouped ) {
				return;
			}
            if ( m_orderListener != null && ordered ) {
                return;
            }
            if ( m_dwLimit > 0 ) {
                m_dwLimit--;
            }
        }
 
		/// <summary>
		/// Aggregate queries use Int32.MaxValue as the threshold, so they never count as warmed up
		/// and consume the whole source before groups are emitted.
		/// </summary>
		private bool _IsWarmedUp() {
			return Rows().Count >= ( m_bIsAggregateOperation ? Int32.MaxValue : m_dwFetchSizeHint );
		}

        /// <summary>
        /// In a NONE stage there is no left row: one right row is wrapped in a single-row list, and
        /// a null right row returns null, which ends the caller's loop. Otherwise, the given right
        /// row and every remaining one are joined with leftRow and filtered by the join criterion,
        /// and matches are recorded.
        /// </summary>
        private TypedList<IRow> _JoinRowsheetOneByOne(IRow leftRow, IRow rightRow) {
			Debug.Assert( m_jType == JoinType.NONE || leftRow != null );
			if( m_jType == JoinType.NONE ) {
				if( rightRow == null ) {
					return null;
				} else {
					TypedList<IRow> newRowset = new TypedList<IRow>();
					newRowset.Add(rightRow);
					return newRowset;
				}
			}
			
			TypedList<IRow> 
            tRowset = new TypedList<IRow>();

            while(rightRow != null) {
                IRow rowInstance = 
                    _JoinRows(leftRow, rightRow);

                // A pair is kept when there is no join criterion, giving every combination, or
                // when the criterion evaluates to exactly TrueValue.
                bool bLimit = this.m_jcOperator == null || this.m_jcOperator.Exec(rowInstance) == BooleanValue.TrueValue;
                if( bLimit ) {
                    tRowset.Add(rowInstance);
                    _NoticeIfJoined(leftRow, rightRow);
                }
                rightRow = OnNextSourceRow();
			}//wend

			// A left row that matched nothing in this scan becomes a candidate for outer-join
			// padding; _NoticeIfNotJoined skips it if it matched before.
			if( tRowset.Count == 0 ) {
				_NoticeIfNotJoined(leftRow);
			}
            return tRowset;
		}

        /// <summary>
        /// Builds the result from Copy() of a row rather than the row passed in. A missing right
        /// row appends m_nRightSourceWidth nulls, and a missing left row prepends
        /// m_nLeftSourceWidth nulls, so columns keep the left-then-right layout. Example: with
        /// widths 3 and 2, right row [a,b] becomes [null,null,null,a,b].
        /// </summary>
        private IRow _JoinRows(IRow leftRow, IRow rightRow) {
            int i;
            if( rightRow == null ) {
                leftRow = leftRow.Copy();
                for( i=0; i<m_nRightSourceWidth; i++ ) {
                    leftRow.Append( Constant.NullValue );
                }
            } else if( leftRow == null ) {
                leftRow = rightRow.Copy();
                for( i=0; i<m_nLeftSourceWidth; i++ ) {
                    leftRow.AppendHead( Constant.NullValue );
                }
            } else {
                leftRow = leftRow.Copy();
                leftRow.Join( rightRow );                
            }
            return leftRow;
        }

        /// <summary>
        /// With a cache installed, only the cache is rewound. Otherwise the source is reopened when
        /// needed, repositioned, and the row numbering restarts, so the next row gets id 1.
        /// </summary>
        private void _GoSourceTop(IRow rightRow) {
            try {
                if( m_queryResultCache != null ) {
                    m_queryResultCache.GoTop(rightRow);
                    return;
                } else {
                    if( _IsReacceptRequired() ) {
                        _acceptSource();
                    }

                    OnGoSourceTop(m_sourceReturnInfo);
                    m_nSourceBufferIndex = 0;
                }
            } catch(System.Exception e) {
                throw e;
            }            
        }

        /// <summary>
        /// Reads from the cache when one is installed; otherwise it reads from the source into a
        /// new BaseRow with the next id. Clearing m_bProbe records that the source has been read,
        /// so a later rewind may have to reopen it.
        /// </summary>
        private IRow OnNextSourceRow() {
            try {
                if( m_queryResultCache != null ) {
                    return m_queryResultCache.NextRow();
                } else {
                    m_bProbe = false;
                    return OnNextSourceRow(m_sourceReturnInfo, new BaseRow(++m_nSourceBufferIndex));
                }
            } catch( System.Exception e ) {
                throw e;
            }
        }

        private bool _IsPagingSupportContract() { return m_sourceReturnInfo is IPageResult && ((IPageResult)m_sourceReturnInfo).IsPagingSupport(); }
        /// <summary>
        /// No reopen is needed right after opening, before any read. A source without paging must
        /// always be reopened, while a paging source is reopened only when MoveToFirstPage returns
        /// false.
        /// </summary>
        private bool _IsReacceptRequired() {
            if( m_bProbe ) {
                return false;
            }
            if( !_IsPagingSupportContract() ) {
                return true;
            }
            return !((IPageResult)m_sourceReturnInfo).MoveToFirstPage();
        }
        /// <summary>
        /// Starts block sizing from the paging source's current cache size, or from 1 when the
        /// source has no paging or the size is not positive.
        /// </summary>
        private int _OnProbeSource() {
            int c = 0;
            if( _IsPagingSupportContract()) {
                c = ((IPageResult)m_sourceReturnInfo).GetCacheSize();
                if (c > 0) { 
                    return c; 
                }
            }
            return 1;
        }
        private void _SetProbeSize(int a) {
            if( _IsPagingSupportContract() ) {
                ((IPageResult)m_sourceReturnInfo).SetCacheSize(a);
            }
        }

        /// <summary>
        /// Returns -1 for sources without paging. _DoProbeQuery then ignores the page size and
        /// reads fixed-size passes.
        /// </summary>
        private int OnRewindToFirstSourcePage() {
            try{
                if( !_IsPagingSupportContract() ) {
                    return -1;
                }
                return OnRewindToFirstSourcePage(m_sourceReturnInfo);
            } catch( System.Exception e ) {
                throw e;
            }
        }

        private int OnRewindToNextSourcePage() {
            try{
                if( !_IsPagingSupportContract()) {
                    return -1;
                }
                return OnRewindToNextSourcePage(m_sourceReturnInfo);
            } catch( System.Exception e ) {
                throw e;
            }
        }

        /// <summary>
        /// Rewinding first lets one left row scan the whole right source or the start of a new
        /// block. The joined rows then go through the next stage, if any, and its output is
        /// returned. A null or empty result is passed back as is, so callers can stop or skip.
        /// </summary>
        private TypedList<IRow> JoinAllRows(IRow leftRow, bool cachingNextSourceBlock) {
            if (cachingNextSourceBlock) {
                _GoSourceTop(leftRow);
            }
            IRow rightRow = OnNextSourceRow();
            TypedList<IRow> rowset = _JoinRowsheetOneByOne(leftRow, rightRow);
            if( rowset == null || rowset.Count == 0 ) {
                return rowset;
            }
            TypedList<IRow> newRowset = new TypedList<IRow>();
            newRowset.AddRange(
                (m_joinedRowset == null) ? rowset : m_joinedRowset.FetchNext(rowset)
            );
            return newRowset;
        }

        /// <summary>
        /// With no target operators, the rows pass through unchanged. For each row, the operators
        /// after the projection are evaluated from last to first: GROUP BY and ORDER BY operators
        /// yield the key columns, and the rest act as filters. A row that passes becomes a new row
        /// built from the projection, ORDER BY extras and GROUP BY extras. Processing stops once
        /// the budget is spent.
        /// </summary>
        private TypedList<IRow> JoinAggregatedRows(TypedList<IRow> rowset, bool bUseAccumulator) {
            if( m_orAggregation.Count == 0 ) {
                return rowset;
            }
            
            TypedList<IRow> aggregatedRows = new TypedList<IRow>();
            using (TypedEnumerator<IRow> rows = rowset.GetTypedEnumerator()) {
                while( rows.MoveNext() ) {
                    IRow row = rows.Current;
                    if ( _IsLimited() ) {
                        break;
                    }
                    ColumnList aggregatedColumns = null;

                    bool bPass = true;
                    // The loop ends at the first failing filter. bUseAccumulator forces every
                    // filter to pass, so the all-null pseudo row from _SelectIfGrouped still
                    // reaches the accumulators.
                    for( int i = m_orAggregation.Count - 1; i >= m_nAggregationLength && bPass ; i-- ) {
                        IOperator op = m_orAggregation[i];
                        if( op.IsJoinCriteria() ) {
                            continue;
                        }
                        object wasWhat = op.Exec(row);
                        
                        if( op.IsGroupBy() || op.IsOrderBy() ) {
                            aggregatedColumns = (ColumnList)wasWhat;
                        } else {
                            Debug.Assert( wasWhat is BooleanValue );
                            bPass = bUseAccumulator || (IValue)wasWhat == BooleanValue.TrueValue;
                        }
                    }//next
                    
                    if( !bPass ) {
                        continue;
                    }

                    // The new row keeps the source row's id. Its columns are appended in the order
                    // of the target positions that _Prepare assigns.
                    BaseRow aggregatedRow = new BaseRow( row.Id() );
                    if (m_groupListener != null) {
                        m_groupListener.SetAccumulatingRow(aggregatedColumns, aggregatedRow);
                    }
                    _record(row, aggregatedRow, m_orAggregation, m_nAggregationLength, 0, m_groupListener, aggregatedColumns, bUseAccumulator);
                    _record(row, aggregatedRow, m_orAggreOrder, m_orAggreOrder.Count, m_nAggregationLength, m_groupListener, aggregatedColumns, bUseAccumulator);
                    _record(row, aggregatedRow, m_orGroupby, m_orGroupby.Count, m_nAggregationLength + m_orAggreOrder.Count, m_groupListener, aggregatedColumns, bUseAccumulator);
                    
                    aggregatedRows.Add(aggregatedRow);

                    _notifyTreated(true, true);
                }//wend
            }
            return aggregatedRows;
        }

        /// <summary>
        /// Appends the results of the first numberOfOps operators. Before evaluation, each
        /// aggregate operator is pointed at this key's accumulating row and at slot i+appendOffset.
        /// An aggregate operator means _Prepare created the group listener, so groupListener is not
        /// null on that path.
        /// </summary>
        private void _record(IRow row, BaseRow aggregatedRow, TypedList<IOperator> orAggregation, int numberOfOps, int appendOffset, Groups groupListener, ColumnList aggregatedColumns, bool bUseAccumulator) {
            for( int i=0; i<numberOfOps; i++ ) {
                IOperator op = orAggregation[i];
                if( op.IsAggregatable() ) {
                    ((IAggregate)op).SetAccumulator(groupListener.GetAccumulatingRow(aggregatedColumns), i + appendOffset, bUseAccumulator );
                }
                aggregatedRow.Append((IValue)op.Exec(row));
            }
        }
        
        /// <summary>
        /// Prepare reads limit and offset, so this must run before it. The next stage receives -1
        /// for both, so only this stage enforces LIMIT and OFFSET, while fetch size and cache size
        /// propagate down the chain.
        /// </summary>
        public void Initialize(int limit, int offset, int fetchSize, int optimizationCacheSize) {
            m_nFetchingLimit = limit;
			m_nFetchingOffset = offset;
			m_dwFetchSizeHint = fetchSize;
            m_nOptimizationMaxbuffersize = optimizationCacheSize;
            Debug.Assert( m_dwFetchSizeHint >= 10 );
           
            if( m_joinedRowset != null ) {
                m_joinedRowset.Initialize(-1, -1, fetchSize, optimizationCacheSize);
            }
        }

		/// <summary>
		/// Rows() is one shared buffer that is cleared on every call, so callers must use the
		/// returned list before fetching again. A non-NONE stage joins each given left row against
		/// its whole right source, rewinding for each one.
		/// </summary>
		public TypedList<IRow> FetchNext(TypedList<IRow> leftRows) {
			Rows().Clear();
			if (_IsLimited()) {
				return Rows();
            }
			else if( m_jType == JoinType.NONE ) {               
				bool bCaching = m_bForceCachingNextBlock;
				// m_bFetchingMissedResults marks that the last call stopped mid-block on the limit
				// or warm-up. In that case reading continues in the current block without caching
				// a new one.
				if ( m_bIsDeepCachingSupport && ! m_bFetchingMissedResults ) {
					bCaching = CacheNextSourceBlock(m_bForceCachingNextBlock);
				}
				m_bFetchingMissedResults = false;

				// The inner loop handles one source row per JoinAllRows call, through the later
				// stages. The outer loop caches further blocks until the batch is warm, the budget
				// is spent, or no block remains.
				do {
					TypedList<IRow> jrs_ = JoinAllRows(null, bCaching);
					while( jrs_ != null ) {
						Rows().AddRange( JoinAggregatedRows(jrs_, false) );
						// A NONE stage is never deep-caching capable, so it stops as soon as one
						// batch is full and resumes there on the next call.
						if( _IsLimited() || ( !_IsDeepCachingCapable() && _IsWarmedUp() ) ) {
							m_bFetchingMissedResults = true;
							break;
						}
						jrs_ =  JoinAllRows(null, false);
					}
					bCaching = true;
				} while (m_bIsDeepCachingSupport && !_IsWarmedUp() && !_IsLimited() && CacheNextSourceBlock(false));

				// Outer-join leftovers are added only when no regular rows came out, or for
				// aggregates, which must see every row before grouping.
				if( Rows().Count == 0 || m_bIsAggregateOperation ) {
					Rows().AddRange( JoinAggregatedRows(GetMissed(), false) );
				}
				// Grouping runs before ordering because ordering sorts the grouped output.
				_SelectIfGrouped();
				_SelectIfOrdered();
			}
			else{
				//select * from @leftsource left join @rightsource on cond
                using (TypedEnumerator<IRow> rows = leftRows.GetTypedEnumerator()) {
                    while (rows.MoveNext()) {
                        Rows().AddRange(JoinAllRows(rows.Current, true));
                    }
                }
			}
			
			return Rows();
		}
        
        /// <summary>
        /// Collects left rows padded with right nulls, then right rows padded with left nulls. With
        /// a next stage, it feeds them through that stage, block by block when caching applies, and
        /// appends that stage's own leftovers. The indexes are dropped once read, so a second call
        /// yields nothing from this stage.
        /// </summary>
        public TypedList<IRow> GetMissed() {
            TypedList<IRow> listOfResults = new TypedList<IRow>();
            
            listOfResults.AddRange(_getMissedInLeftJoin());
            listOfResults.AddRange(_getMissedInRightJoin());
           
            if( m_joinedRowset != null ) {                
                TypedList<IRow> jrs = new TypedList<IRow>();
                bool bCaching = _IsDeepCachingCapable() && m_joinedRowset.CacheNextSourceBlock(true);

                do { 
                    jrs.AddRange(m_joinedRowset.FetchNext(listOfResults));
                } while (bCaching && m_joinedRowset.CacheNextSourceBlock(false));

                jrs.AddRange(m_joinedRowset.GetMissed());
                listOfResults = jrs;
            }
            
            return listOfResults;
        }

		/// <summary>
		/// Widens pseudoRow with one null per right column at each stage down the chain, giving an
		/// all-null row as wide as the whole join.
		/// </summary>
		public IRow CreateEmptySource(IRow pseudoRow) {
			for(int j=0; j<m_nRightSourceWidth; j++) {
				pseudoRow.Append(new Value((object)null));
            }
			return m_joinedRowset == null ? pseudoRow : m_joinedRowset.CreateEmptySource(pseudoRow);
		}

        /// <summary>
        /// Prepares every target operator and counts aggregates, GROUP BY and ORDER BY operators;
        /// any of them turns on aggregate mode and the group listener. Target positions continue
        /// after the projection: first the ORDER BY extras, then the HAVING group extras. Example:
        /// 3 projected columns and 2 order keys give positions 3 and 4, and group extras start at
        /// 5.
        /// </summary>
        private void _Prepare() {
            int numberOfOps = 0, numberOfGroupByOps = 0, numberOfOrderByOps = 0;

            using (TypedEnumerator<IOperator> ops = m_orAggregation.GetTypedEnumerator()) {
                while (ops.MoveNext()) {
                    IOperator op = ops.Current;
                    op.Prepare(m_compilationInfo);
                    if( op.IsAggregatable() ) {
                        ++numberOfOps;
                        m_bUsingAvg = m_bUsingAvg || ((IAggregate)op).IsAvg();
                    }
                    if( op.IsGroupBy() ) {
                        ++numberOfGroupByOps;
                    }
                    if( op.IsOrderBy() ) {
                        ++numberOfOrderByOps;
                    }
                }
            }
            if( numberOfOps > 0 || numberOfGroupByOps > 0 || numberOfOrderByOps > 0 ) {
                m_bIsAggregateOperation = true;
                m_groupListener = new Groups();
            }
            
            int i = m_nAggregationLength;
            if( m_orderbyOperattor != null ) {
                m_orderListener = new Groups();
                using (TypedEnumerator<IOperator> ops = m_orAggreOrder.GetTypedEnumerator()) {
                    while (ops.MoveNext()) {
                        ops.Current.SetTargetPosition(i++);
                    }
                }
                m_orderbyOperattor.Prepare(m_compilationInfo);
            }

            if( m_havingOperator != null ) {
                using (TypedEnumerator<IOperator> ops = m_orGroupby.GetTypedEnumerator()) {
                    while (ops.MoveNext()) {
                        ops.Current.SetTargetPosition(i++);
                    }
                }
                m_havingOperator.Prepare(m_compilationInfo);
            }
            // Aggregates without GROUP BY must still produce exactly one row even when no input
            // row arrives.
            m_bOptimizedSelectOnly = 0 < numberOfOps && numberOfGroupByOps == 0;
        }

        /// <summary>
        /// RIGHT and FULL joins track matched right rows. LEFT and FULL joins track matched left
        /// rows and keep unmatched left candidates. INNER and CROSS joins track nothing.
        /// </summary>
        private void _prepareForOuterJoin() {
            if( m_jType == JoinType.RIGHT || m_jType == JoinType.LEFT || m_jType == JoinType.FULL ) {
                if( m_jType != JoinType.LEFT ) {
                    m_rightMergingIndex = new Dictionary<int, object>();
                }
                if( m_jType != JoinType.RIGHT ) {
                    m_missedli = new JoiningRowCache();
                    m_leftMergingIndex = new Dictionary<int, object>();
                }
            }
        }

		/// <summary>
		/// When no groups formed in an aggregate-only query, one all-null pseudo row is
		/// accumulated, so the aggregates still produce a row. The group rows then replace Rows().
		/// Without AVG, HAVING or ORDER BY they are emitted as they are; otherwise aggregates are
		/// finalized, HAVING is applied, and the trailing extras are removed. The groups are
		/// cleared in every case.
		/// </summary>
		private void _SelectIfGrouped() {
            if( m_groupListener == null || m_groupListener.Count == 0 ) {
                if( !m_bOptimizedSelectOnly ) {
                    return;
                }
                IRow emptyRow = CreateEmptySource(new BaseRow(0));
                TypedList<IRow> emptyRowset = new TypedList<IRow>();
                emptyRowset.Add(emptyRow);
                JoinAggregatedRows(emptyRowset, true);
            }
            m_bOptimizedSelectOnly = false;
            Rows().Clear();
            try {
                if( !m_bUsingAvg && m_havingOperator == null && m_orderbyOperattor == null ) {
                    foreach(IRow row in m_groupListener.Values) {
                        if( _IsLimited() ) return;
                        Rows().Add(row);
                        _notifyTreated(false, true);
                    }
                    return;
                }

                foreach(IRow row in m_groupListener.Values) {
                    if( _IsLimited() ) break;

                    for(int i=0; i<m_nAggregationLength; i++) {
                        IOperator op = m_orAggregation[i];
                        if( op.IsAggregatable() ) {
                            ((IAggregate)op).Finalize(row);
                        }
                    }

                    if (m_havingOperator == null) {
                        Rows().Add(row);
                        _notifyTreated(false, true);
                    }

                    else if( m_havingOperator.Finalize(row) == BooleanValue.TrueValue ) {

                        // Removes the last m_orGroupby.Count columns, the HAVING-only values
                        // appended by _record. Example: a row of 5 columns with 2 extras loses
                        // indices 4 and 3.
                        for(int i=row.Count-1, n=m_orGroupby.Count; i>= 0 && n>0; i--, n--) {
                            row.RemoveAt(i);
                        }                  
                        Rows().Add(row);
                        _notifyTreated(false, true);
                    }
                }
            } finally {
                m_groupListener.Clear();
            }
		}

		/// <summary>
		/// Computes each row's sort key, strips the trailing ORDER BY extra columns, and files the
		/// row in the order listener under that key. Rows() is then refilled in the order the
		/// listener enumerates, and each emitted row counts against the budget.
		/// </summary>
		private void _SelectIfOrdered() {
            if (m_orderbyOperattor == null) {
                return;
            }
            try {
                using (TypedEnumerator<IRow> rows = Rows().GetTypedEnumerator()) {
                    while (rows.MoveNext()) {
                        IRow row = rows.Current;
                        ColumnList aggregatedColumns = (ColumnList)m_orderbyOperattor.Finalize(row);
                        int n = m_orAggreOrder.Count;
                        for (int i = row.Count - 1; i >= 0 && n > 0; i--, n--) {
                            row.RemoveAt(i);
                        }

                        m_orderListener.Replace(aggregatedColumns, row);
                    }
                }
                Rows().Clear();
                foreach (IRow row in m_orderListener.Values) {
                    if (_IsLimited())
                        break;
                    Rows().Add(row);
                    _notifyTreated(false, false);
                }
            } finally {
                m_orderListener.Clear();
            }
		}

		/// <summary>
		/// Rows are identified only by JoinedHashCode, so two rows with equal hashes count as one.
		/// A left row that matches is dropped from the unmatched cache, even if an earlier scan had
		/// added it.
		/// </summary>
		private void _NoticeIfJoined(IRow leftRow, IRow rightRow) {
            int hash;
            if (m_rightMergingIndex != null) {
                hash = rightRow.JoinedHashCode();
                if (!m_rightMergingIndex.ContainsKey(hash)){
                    m_rightMergingIndex.Add(hash, NOT_NULL);
                }
            }
            
            if (m_leftMergingIndex != null) {
                hash = leftRow.JoinedHashCode();
                if (!m_leftMergingIndex.ContainsKey(hash)) {
                    m_leftMergingIndex.Add(hash, NOT_NULL);
                }
            
                if(m_missedli != null) {
                    m_missedli.Remove(hash);
                }
            }	
		}

        /// <summary>
        /// m_leftMergingIndex is created and cleared together with m_missedli, so it is present
        /// whenever this check reaches it.
        /// </summary>
        private void _NoticeIfNotJoined(IRow leftRow) {
            if( m_missedli == null || m_leftMergingIndex.ContainsKey(leftRow.JoinedHashCode())) {
				return;
			}
			m_missedli.AddRow(leftRow.JoinedHashCode(), leftRow);
		}

		/// <summary>
		/// Rescans the whole right source with the cache detached, so reads go to the source
		/// itself. When a cache had been in use, the scan rewinds with a page size of 1 and steps
		/// page by page. Rows whose hash never matched come out padded with left nulls. The cache
		/// is restored afterwards, and the index is dropped so later calls return nothing.
		/// </summary>
		private TypedList<IRow> _getMissedInRightJoin() {
            TypedList<IRow> result = new TypedList<IRow>();

            if( m_rightMergingIndex == null ) {
                return result;
            }

            RowCache cache = m_queryResultCache;
            m_queryResultCache = null;

            try {
                _GoSourceTop(null);
                if( cache != null ) {
                    _SetProbeSize(1);
                    OnRewindToFirstSourcePage();
                }

                do {
                    IRow rightRow = OnNextSourceRow();
                    while( rightRow != null ) {
                        if( !m_rightMergingIndex.ContainsKey(rightRow.JoinedHashCode()) ) {
                            result.Add( _JoinRows(null, rightRow) );
                        }
                        
                        rightRow = OnNextSourceRow();
                    }
                } while( cache != null && OnRewindToNextSourcePage() > 0 );
                
            } finally {
                m_queryResultCache = cache;
            }
            m_rightMergingIndex = null;
            return result;			
		}

        /// <summary>
        /// Pads every stored unmatched left row with right nulls, then drops both left structures
        /// so later calls return nothing.
        /// </summary>
        private TypedList<IRow> _getMissedInLeftJoin() {
            TypedList<IRow> result = new TypedList<IRow>();

            if( m_missedli == null ) {
                return result;
            }

            using (TypedEnumerator<IRow> rows = m_missedli.GetAllRows().GetTypedEnumerator()) {
                while (rows.MoveNext()) {
                    result.Add(_JoinRows(rows.Current, null));
                }
            }
            
            m_missedli = null;
            m_leftMergingIndex = null;
            return result;
        }

        public TypedList<IRow> Rows() {
			return m_rlReturning;
		}

        public IRowSet DataSet() {
            return this;
        }
          
        public int AffectedRows() {
			return m_rlReturning.Count;
		}
        
        /// <summary>
        /// sourceBufferOffset is the number of columns produced by earlier stages. The source is
        /// opened and its metadata read, and the next stage is prepared with the left metadata
        /// followed by this stage's, so widths add up along the chain. The NONE stage sets up
        /// projection, HAVING and ordering; the other stages set up outer-join tracking and probe
        /// executors.
        /// </summary>
        public void Prepare(ICompilationResult compilation, int sourceBufferOffset, ColumnInfo[] leftSourceMetaData) {
			Debug.Assert(sourceBufferOffset >= 0);

            m_compilationInfo = compilation;
            m_sourceMetaData = leftSourceMetaData;

            m_nLeftSourceWidth = sourceBufferOffset;
            // Passes the limit only when there is no positive offset. For example, LIMIT 10 with
            // no offset passes 10, while LIMIT 10 OFFSET 5 passes -1.
            m_compilationInfo.ActivateOptimization(m_nFetchingOffset <= 0 ? m_nFetchingLimit : -1, -1);

            _acceptSource();

            Debug.Assert(m_sourceReturnInfo != null);
            
            IQueryContext queryContext = m_compilationInfo.GetQueryContext();
            m_rightMetaData = _AcceptSourceMetaData(queryContext);
            m_nRightSourceWidth = m_rightMetaData.Length;
            _ActivateSourcePlugs();

            if( m_joinedRowset != null ) {
                // Example: L=2 and R=3 give a 5-entry array, with the left columns at 0 and 1 and
                // the right ones at 2 to 4.
                int L = m_sourceMetaData == null ? 0 : m_sourceMetaData.Length, 
                R = m_rightMetaData.Length;
                Array DualMeta = new ColumnInfo[ L + R ];

                for(int i=0; i<L; i++) ((ColumnInfo[])DualMeta)[i] = m_sourceMetaData[i];                
                for(int i=0; i<R; i++) ((ColumnInfo[])DualMeta)[L + i] = m_rightMetaData[i];
                
                m_joinedRowset.Prepare(m_compilationInfo, m_nLeftSourceWidth + m_nRightSourceWidth, (ColumnInfo[])DualMeta);
            }
            
            if( m_jType == JoinType.NONE ) {                
                m_orAggregation = m_compilationInfo.TargetOperators();
                _ActivateCorrelatedData();                

                m_nAggregationLength = m_compilationInfo.ProjectionLength();
                // The first HAVING entry becomes the HAVING operator and the rest go into
                // m_orGroupby; ORDER BY is split the same way into m_orAggreOrder.
                m_havingOperator = _FetchOneAndRemain(m_compilationInfo.HavingProjection(), m_orGroupby);
                m_orderbyOperattor = _FetchOneAndRemain(m_compilationInfo.OrderingProjection(), m_orAggreOrder);
                
                _RebindSourceColumns(m_orAggregation);
                _Prepare();
                // Block caching in the driving stage needs a next stage whose whole chain supports
                // it.
                m_bIsDeepCachingSupport = m_joinedRowset != null && m_joinedRowset.IsBlockOptimizationPossible();
            }
            else {
                _prepareForOuterJoin();
                m_sourceProbe = m_compilationInfo.GetOptimizationExecutors(m_sqlLeftSourceTable, m_nLeftSourceWidth);
            }
            
            _PrepareJoinCriteria();
        }

        /// <summary>
        /// Closes only this stage's source before reopening it, leaving later stages alone.
        /// </summary>
        private void _acceptSource() {
            T0 t;
            if( m_sourceReturnInfo != null ) {
                this.Close(false);
            }
            t = OnAcceptSource(m_compilationInfo, m_sqlLeftSourceTable, m_sourceMetaData, _IsFullCaching());
            m_bProbe = t != null;
            m_sourceReturnInfo = t;
        }

        /// <summary>
        /// Uses the first join-criteria operator whose target record set matches this table's
        /// alias, compared without regard to case.
        /// </summary>
        private void _PrepareJoinCriteria() {
            using (TypedEnumerator<IOperator> ops = m_compilationInfo.TargetOperators().GetTypedEnumerator()) {
                while (ops.MoveNext()) {
                    IOperator op = ops.Current;
                    if( op.IsJoinCriteria() && Utilities.CompareToIgnoreCase__(op.TargetRecordset(), m_sqlLeftSourceTable.GetAlias()) == 0 ) {
                        m_jcOperator = op;
                        op.Prepare(m_compilationInfo);
                        break;
                    }
                }
            }
        }
		
		/// <summary>
		/// Example: [h, g1, g2] returns h and leaves b=[g1, g2]; an empty list returns null and
		/// leaves b empty.
		/// </summary>
		private IOperator _FetchOneAndRemain(TypedList<IOperator> a, TypedList<IOperator> b) {
			b.Clear();
			// if a == null, this never work.
            for(int i=1; i<a.Count; i++) {
                b.Add( a.Get(i) );
            }
			return a.Count > 0 ? a.Get(0) : (IOperator)null;
		}

        private bool _IsFullCaching() { return m_jType != JoinType.NONE; }
        private ColumnInfo[] _AcceptSourceMetaData(IQueryContext ctx) {
            return OnAcceptSourceMetaData(m_sourceReturnInfo, ctx);
        }

        private void _ActivateSourcePlugs() {
            OnActivateSourcePlugs(m_sqlLeftSourceTable, m_compilationInfo, m_rightMetaData);
        }

        private void _ActivateCorrelatedData() {
            CorrelationMap correlationMap = m_compilationInfo.GetCorrelationMap();
            if( correlationMap == null || !correlationMap.IsActive() ) {
                return;
            }
            
            OnActivateCorrelatedData(correlationMap, m_orAggregation);
        }       

		/// <summary>
		/// Climbs each operator's chain of IOperator parents to the topmost one and, if that is a
		/// source column expression, binds it to this table.
		/// </summary>
		private void _RebindSourceColumns(TypedList<IOperator> ops) {
            using (TypedEnumerator<IOperator> it = ops.GetTypedEnumerator()) {
                while (it.MoveNext()) {
                    IProjectedSqlCollection parent, current = it.Current;
                    while ((parent = ((IOperator)current).Parent()) is IOperator ) {
                        current = (IOperator)parent;
                    }
                    if( current is ExpressionSourceColumn ) {
                        ((ExpressionSourceColumn)current).SetSourceTable(m_sqlLeftSourceTable);
                    }
                }
            }
		}

        /// <summary>
        /// Attach the next stage before Initialize and Prepare, since both pass settings on to it.
        /// </summary>
        public void JoinRowset(IQueriedRowset join) {
			m_joinedRowset = join;
		}

		/// <summary>
		/// From the beginning, the budget becomes limit plus offset, and offset rows are then
		/// dropped. Example: LIMIT 10 OFFSET 5 gives 15, leaving 10 after the skip. newRows is the
		/// shared Rows() buffer, so the nested FetchNext(false) refills the same list the loop
		/// keeps checking.
		/// </summary>
		public bool FetchNext(bool fromBeginning) {
			m_bForceCachingNextBlock = fromBeginning;
            int olset = 0;
			if ( fromBeginning ) {
				m_dwLimit = Int32.MaxValue;
				if( m_nFetchingLimit >= 0) {
					m_dwLimit = m_nFetchingLimit;
					if( m_nFetchingOffset >= 0 ) {
						m_dwLimit += m_nFetchingOffset;
                    }
                }
				if( m_nFetchingOffset >= 0 ) {
					olset = m_nFetchingOffset;
                }
            }
			TypedList<IRow> newRows = FetchNext((TypedList<IRow>)null);
            
            while( olset > 0 && newRows != null && newRows.Count > 0 ) {
                for(; olset > 0 && newRows.Count > 0; olset--) {
				    newRows.RemoveAt(0);
                }

                if( newRows.Count > 0 ) {
                    return true;
                }
                FetchNext(false);
            }
            
            return newRows != null && newRows.Count > 0;
        }

		public	bool IsBlockOptimizationPossible() {
			return _IsDeepCachingCapable() && (m_joinedRowset == null || m_joinedRowset.IsBlockOptimizationPossible());
		}

		/// <summary>
		/// The last stage advances first. When it runs out, this stage probes its own next block
		/// and the later stages restart from their top. Top caching fails if any later stage cannot
		/// load; otherwise a deep-caching stage reports success. A stage without deep caching
		/// reports the later stage's result, which is false when there is none.
		/// </summary>
		public bool CacheNextSourceBlock(bool topCaching) {
			bool loaded = false;
            if( m_joinedRowset != null ) {
	 			loaded = m_joinedRowset.CacheNextSourceBlock(topCaching);
				if( !loaded ) {
					if( topCaching ) {
						return false; // can't do topCaching
                    }             

					return _IsDeepCachingCapable() && _DoProbeQuery(false) && m_joinedRowset.CacheNextSourceBlock(true);
				}
				if( !topCaching ) {
					return true; // success
				}
			}

			return !_IsDeepCachingCapable() ? loaded : _DoProbeQuery(topCaching) || topCaching;
		}

		// capability of deep CacheNextBlock
		bool _IsDeepCachingCapable() {
			// Every join type listed here, that is all except NONE, gets block caching.
			return  
				m_jType == JoinType.INNER ||
				m_jType == JoinType.RIGHT ||
				m_jType == JoinType.LEFT  ||
				m_jType == JoinType.FULL ||
				m_jType.Equals(JoinType.CROSS)
			;
		}

		/// <summary>
		/// Reuses and clears the current cache or builds a new one, and detaches it while reading
		/// so reads hit the source. A top probe rewinds to the first page; a later probe asks the
		/// estimator for a page count and sets the page size. The cache is filled one packet at a
		/// time, and a short packet means the source has ended. The page size is then reset to 1
		/// and the cache installed.
		/// </summary>
		private bool _DoProbeQuery(bool topCaching) {
			RowCache cache = m_queryResultCache;
			if( cache != null ) {
				cache.Clear(); // clears all
            }
			else {
				cache = new RowCache(m_sourceProbe, m_rightMetaData, m_sourceMetaData);
            }
			
			m_queryResultCache = null;
            int probeSize = -1, gotcha = _OnProbeSource();
			
            bool bRewindable = _IsPagingSupportContract();

            if (topCaching) {
                _GoSourceTop(null);
                probeSize = OnRewindToFirstSourcePage();
            }
            else {
                joiner.UpdateTimings();
                gotcha = joiner.ComputeNextBlockSize();
                _SetProbeSize(gotcha);
                probeSize = OnRewindToNextSourcePage();
            }
			
			int size = gotcha;
            joiner.RecordCycle(size);
			int hinted = gotcha;
			for( ; hinted > 0 && ( !bRewindable || probeSize > 0);) {                
                // Rewindable sources read one page of probeSize rows per pass; others read passes
                // of m_nOptimizationMaxbuffersize rows.
                int packetSize = bRewindable ? probeSize : m_nOptimizationMaxbuffersize;
				// The max size is raised by exactly one packet before reading, and a pass that
				// adds fewer rows than that is taken as the end of the source.
				cache.SetMaxSize( cache.GetCurrentSize() + packetSize);
                int spaceFirst = cache.GetCurrentSize();
                while ( cache.AddRow(OnNextSourceRow()) ) {}

                if (cache.GetCurrentSize() - spaceFirst < packetSize) {
                    break;
                }

				--hinted;
				if ( hinted > 0 ) {
					probeSize = OnRewindToNextSourcePage();
				}
				else {
					// A top probe keeps adding pages while the cache is below the buffer size.
					// Example: a count of 1, 20-row pages and a buffer of 100 read five pages, and
					// size grows to 5.
					if ( topCaching ) {
						if( cache.GetCurrentSize() < m_nOptimizationMaxbuffersize ) {
							hinted = gotcha;
							size = size + gotcha;
							probeSize = OnRewindToNextSourcePage();
					    }
				    }
				}
			}

            joiner.SetBlockSize(size);
            _SetProbeSize(1);
            int cached = cache.GetCurrentSize(); 

			m_queryResultCache = cache;
            joiner.SetTreatedRows(cached);
            
			return (cached > 0);
		}

        
		/// <summary>
		/// Resets the handle to default, so a later accept sees no open source; closeNext also
		/// closes the rest of the chain.
		/// </summary>
		public void Close(bool closeNext) {
			OnClose(m_sourceReturnInfo);
			m_sourceReturnInfo = default(T0);
			if ( closeNext && m_joinedRowset != null ) {
				m_joinedRowset.Close(closeNext);
			}
		}

        public int GetColumnCount() { return MetaData().Length; }
        /// <summary>
        /// Built once and then cached. Each projected operator contributes one column per result
        /// dimension, numbered consecutively. A non-NONE stage keeps m_nAggregationLength at -1, so
        /// it yields an empty array.
        /// </summary>
        public ColumnInfo[] MetaData() {
            if( m_smQueriedRowsetCollection != null) return m_smQueriedRowsetCollection;
            
            TypedList<ColumnInfo> collection = new TypedList<ColumnInfo>();
            int i = 0;

            for (int n = 0; n < m_nAggregationLength; n++) {
                IOperator op = m_orAggregation.Get(n);
                IOperator[] dims = op.GetResultDimensions();
                for( int j =0; j < dims.Length; j++) {
                    IOperator opr = dims[j];
                    object x = opr.GetTargetMetaData(i);
                    Debug.Assert(x is ColumnInfo);
                    collection.Add(x as ColumnInfo);
                    i++;
                }
            }
            return (m_smQueriedRowsetCollection = collection.ToArrayOf(typeof(ColumnInfo)));
        }

        public void AddNextPageWatcher(INextPageWatcher watcher) {
            OnAddNextPageWatcher(m_sourceReturnInfo, watcher);
            if( m_joinedRowset != null ) {
                m_joinedRowset.AddNextPageWatcher(watcher);
            }
        }

		/// <summary>
		/// Keys columns by alias for subquery sources, by "name::tableAlias" for nested joins, and
		/// by plain column name otherwise. For example, column id of nested alias t becomes
		/// "id::t". The left width is passed so positions allow for earlier columns.
		/// </summary>
		protected virtual void OnActivateSourcePlugs(
            SqlTable sqlTable, ICompilationResult compilation,
            ColumnInfo[] sourceMetaData) {
            bool selected = sqlTable.GetQuery() != null, nested = sqlTable.GetNestedJoin() != null;
            TypedHashtable<string, ColumnInfo> dict = new TypedHashtable<string, ColumnInfo>();
            foreach (ColumnInfo ci in sourceMetaData) {
                object key = selected ? ci.GetColumnAlias() : 
                    nested ? ci.GetColumnName() + "::" + ci.GetTableAlias() : ci.GetColumnName();
                dict.Put(key as String, ci);
            }
            var nested_sources = SelectStatement.ExtractNestedSources(sqlTable);
            compilation.ActivateSourceAccess(selected, nested, nested_sources, dict, sourceMetaData, m_nLeftSourceWidth);
		}

        protected virtual void OnActivateCorrelatedData(CorrelationMap correlationMap, TypedList<IOperator> targets) {
            using (TypedEnumerator<IOperator> ops = targets.GetTypedEnumerator()) {
                while (ops.MoveNext()) {
                    _ActivateCorrelatedOperator(correlationMap, ops.Current);
                }
            }
		}

        /// <summary>
        /// Recurses through operators with a children list. At a leaf, if the correlation map gives
        /// a value, the leaf is replaced in its parent by a source column expression wrapping that
        /// value, under the same target name.
        /// </summary>
        private void _ActivateCorrelatedOperator(CorrelationMap correlationMap, IOperator op) {
            if (op.Children() != null) { 
                using (TypedEnumerator<IOperand> children = op.Children().GetTypedEnumerator()) {
                    while (children.MoveNext()) {
                        _ActivateCorrelatedOperator(correlationMap, children.Current as IOperator);
                    }
                }
            }
			else {
				SqlValue mark = correlationMap.GetDataCorrelationValue(op);
				if( mark != null ) {
					op.Parent().ReplaceChild((IOperand)op, new ExpressionSourceColumn(new SqlValueExpression(mark), op.Parent(), op.TargetName()));
				}
			}
		}

        #endregion


        #region members
        
        /// <summary>
        /// The open source handle; it holds default(T0) after Close.
        /// </summary>
        private T0 m_sourceReturnInfo = default(T0);
        private SqlTable m_sqlLeftSourceTable = null;

        private int m_nOptimizationMaxbuffersize;
		/// <summary>
		/// Id given to the last row read from the source; it restarts at 0 on each rewind.
		/// </summary>
		private int m_nSourceBufferIndex = 0;
		private bool m_bForceCachingNextBlock = false;
		private bool m_bFetchingMissedResults = false;

		/// <summary>
		/// Rows still allowed; Int32.MaxValue means no limit.
		/// </summary>
		private int m_dwLimit = Int32.MaxValue;

        private JoinType m_jType = JoinType.NONE;
        private IOperator m_jcOperator = null;
        /// <summary>
        /// Hashes of left rows that matched at least once; present only for LEFT and FULL joins.
        /// </summary>
        private Dictionary<int, object> m_leftMergingIndex = null;
        /// <summary>
        /// Hashes of right rows that matched at least once; present only for RIGHT and FULL joins.
        /// </summary>
        private Dictionary<int, object> m_rightMergingIndex = null;

		/// <summary>
		/// While set, every right-source read is served from this block cache.
		/// </summary>
		private RowCache m_queryResultCache = null;

		private int m_nFetchingLimit = -1;	// LIMIT
		private int m_nFetchingOffset = -1;	// OFFSET
		
		private int m_dwFetchSizeHint;

		private bool m_bIsAggregateOperation = false;
		private bool m_bUsingAvg = false;
		private bool m_bOptimizedSelectOnly = false;

		/// <summary>
		/// Number of projected columns; it stays -1 unless this is the NONE stage.
		/// </summary>
		private int m_nAggregationLength = -1;

        /// <summary>
        /// Left rows that have not matched yet, keyed by hash.
        /// </summary>
        private JoiningRowCache m_missedli = null;
        private TypedList<IOperator> m_orAggregation = null;
        private IOperator m_havingOperator = null;
        private TypedList<IOperator> m_orAggreOrder = new TypedList<IOperator>();
        private TypedList<IOperator> m_orGroupby = new TypedList<IOperator>();
        private IOperator m_orderbyOperattor = null;
        private Groups m_groupListener = null;
        private Groups m_orderListener = null;

        private IQueriedRowset m_joinedRowset = null;

        private ColumnInfo[] m_smQueriedRowsetCollection;
        private DefaultSortedMap<IPlugOperand, ScopeList> m_sourceProbe;
        /// <summary>
        /// True between opening the source and the first read, which lets the first rewind skip
        /// reopening.
        /// </summary>
        private bool m_bProbe;
        private BlockSizeEstimator joiner;
        private ICompilationResult m_compilationInfo;
        /// <summary>
        /// The shared result buffer that Rows() returns and each fetch clears.
        /// </summary>
        private TypedList<IRow> m_rlReturning = new TypedList<IRow>();
        private ColumnInfo[] m_rightMetaData = null, m_sourceMetaData = null;
        private bool m_bIsDeepCachingSupport;
        /// <summary>
        /// Column count from earlier stages, used for left null padding.
        /// </summary>
        private int m_nLeftSourceWidth;
        private int m_nRightSourceWidth;
        #endregion

    }
}
