/*
 * Evaluates a subquery test that yields TrueValue when the subquery cursor has at least one row
 * and FalseValue otherwise. Prepare stores target metadata for each correlated column in R. Exec
 * later evaluates those columns on the current row, wraps each value in an SqlLiteral typed from
 * that metadata, and records it in the correlation map dug. OnPrepareSubQuery hands dug back in
 * place of the base result, so Prepare must run before Exec.
 */
namespace execmodel {
    using System;

    public partial class ExistsExecutor : SubQueryExecutor {
        #region IOperator Methods


        /// <summary>
        /// Only an IPlugOperand replacement is accepted, and anything else is ignored. The old
        /// child is looked up by reference in R first and then in S, and only the first match is
        /// replaced.
        /// </summary>
        public override void ReplaceChild(IOperand oldChild, IOperand newChild) {
            if (!(newChild is IPlugOperand)) {
                return;
            }

            for (int index = 0; index < R.h(); index++) {
                if ((object)oldChild == (object)R.Get(index)) {
                    R.x(index, newChild);
                    return;
                }
            }

            if (S != null) {
                for (int index = 0; index < S.h(); index++) {
                    if ((object)oldChild == (object)S.Get(index)) {
                        S.x(index, newChild);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reports R when it holds any operands and S otherwise; the as cast yields null when the
        /// chosen list is not an ng&lt;IOperand&gt;.
        /// </summary>
        public override kwo170n.ng<IOperand> Children() {
            object children = R.h() > 0 ? R : S;

            return children as kwo170n.ng<IOperand>;
        }



        /// <summary>
        /// The new instance receives R's operands, each cast to IPlugOperand, in a list of its own
        /// rather than R itself; a null R gives an empty list.
        /// </summary>
        protected override SourceColumn CreateNewInstance(kwo170n.EgR wrappedSql, string levelMappingAlias, IOperator parent,
          IDataAccessExt queryExecutor, kwo170n.IConnectionInfo connection) {
            kwo170n.ng<IPlugOperand> correlatedColumns = new kwo170n.ng<IPlugOperand>();

            if (R != null) {
                kwo170n.nS<IOperand> operands = (kwo170n.nS<IOperand>)R.x();

                try {
                    while (operands.MoveNext()) {
                        correlatedColumns.Add((IPlugOperand)operands.i);
                    }
                }
                finally {
                    if (operands != null) {
                        ((IDisposable)operands).Dispose();
                    }
                }
            }

            return new ExistsExecutor(j, wrappedSql, correlatedColumns, levelMappingAlias, parent, queryExecutor, connection);
        }

        #endregion

        #region IOperand Members

        public override bool IsCriteria() {
            return true;
        }

        public override void Prepare(ICompilationResult queryCompilationResult) {
            base.Prepare(queryCompilationResult);

            // Each correlated column's target metadata is stored at its index in f.e, and Exec
            // reads it back from that index as a ColumnDescription, so the order of R must not
            // change between the two calls.
            for (int index = 0; index < R.h(); index++) {
                IOperator column = (IOperator)R.Get(index);
                f.e[index] = column.GetTargetMetaData(-1);

                string columnName = column.TargetName();
                string recordsetName = column.TargetRecordset();

                bool found = true;

                kwo170n.nS<IPlugOperand> plugs = (kwo170n.nS<IPlugOperand>)queryCompilationResult.GetQueryContext().GetPushedSelectPlugs(null).x();

                try {
                    while (plugs.MoveNext()) {
                        IPlugOperand plug = plugs.i;
                        string plugName = plug.TargetName();
                        string plugRecordset = plug.TargetRecordset();

                        if (kwo170n.Ek.p(columnName, plugName) && kwo170n.Ek.p(recordsetName, plugRecordset)) {
                            found = true;
                            f.e[index] = column.GetTargetMetaData(-1);
                            break;
                        }
                    }
                }
                finally {
                    if (plugs != null) {
                        ((IDisposable)plugs).Dispose();
                    }
                }

                if (!found) {
                    string[] parts = new string[5];

                    parts[0] = "Unknown correlated column '";
                    parts[1] = recordsetName;
                    parts[2] = ".";
                    parts[3] = columnName;
                    parts[4] = "'";

                    throw new Exception(kwo170n.EkR.f(parts, '8', 30));
                }
            }
        }

        public override IValue Exec(IRow sourceRow) {
            if (R != null) {
                // The map is created once and reused; entries for the same columns are set again
                // for each source row.
                if (dug == null) {
                    dug = new CorrelationMap();
                }

                for (int index = 0; index < R.h(); index++) {
                    IOperator column = (IOperator)R.Get(index);
                    IValue value = column.Exec(sourceRow);
                    kwo170n.ColumnDescription metaData = (kwo170n.ColumnDescription)f.e[index];
                    // The literal's type comes from the metadata that Prepare stored, and its
                    // value comes from the evaluated column.
                    kwo170n.SqlLiteral correlationValue = new kwo170n.SqlLiteral(metaData.m(), value.GetValue(), (string)null);

                    dug.SetDataCorrelationValue(column, correlationValue);
                }
            }

            return base.Exec(sourceRow);
        }

        protected override CorrelationMap OnPrepareSubQuery(kwo170n.EFC query, kwo170n.StatementParameterList prms) {
            base.OnPrepareSubQuery(query, prms);

            return dug;
        }

        /// <summary>
        /// Any non-null cursor is accepted, even one that has no rows.
        /// </summary>
        protected override bool OnValidateQueryResult(kwo170n.IResultCursor subQueryResult) {
            return subQueryResult != null;
        }

        /// <summary>
        /// Only the first row is read: one row is enough for TrueValue, and an empty cursor gives
        /// FalseValue.
        /// </summary>
        protected override IValue OnAcceptQueryResult(kwo170n.IResultCursor subQueryResult) {
            if (subQueryResult.Next()) {
                return BooleanValue.TrueValue;
            }

            return BooleanValue.FalseValue;
        }

        #endregion

    }
}
