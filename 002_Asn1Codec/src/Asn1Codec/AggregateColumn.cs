/*
 * Evaluates one SQL aggregate call over a stream of rows and keeps each group's running state
 * inside a row slot. Prepare chooses an Accumulator subclass by the aggregate's name. Before rows
 * are fed, SetAccumulator points that accumulator at a row and a slot index, loading the stored
 * state or starting a fresh one. Exec evaluates the operand (or the constant one for a '*'
 * argument) and folds it into that state through AddValue. Finalize reads the state back from the
 * target row and turns it into the final value, and result column metadata is derived from the
 * accumulator's type code once Prepare has run.
 */
using EvdeFen.Functions;
using EvdeFen.Sql;
using execmodel;
using System;

namespace Asn1Codec
{
    sealed class AggregateColumn : BaseOperator, IAggregate, IOperand, IOperator, IProjectedSqlCollection, IValue
    {
        /// <summary>
        /// Base for all per-aggregate folding strategies; the running state is a LongValue whose
        /// value and count are changed in place, and that same object is what AddValue hands back.
        /// </summary>
        private abstract class Accumulator
        {
            /// <summary>
            /// Folds one non-null input into the state and returns the state; each subclass decides
            /// how.
            /// </summary>
            public abstract IValue Accumulate(LongValue p0, IValue p1);

            private EvdeFen.Sql.ColumnInfo columnInfo;

            /// <summary>
            /// Holds the slot index (requestId) and the state object (eventSink) chosen by the last
            /// SetCurrent call; AddValue and GetResult both read it, so SetCurrent must run first.
            /// </summary>
            AdapterManager.CallbackContext current = new AdapterManager.CallbackContext();

            protected Accumulator(ColumnInfo info)
            {
                columnInfo = info;
            }

            /// <summary>
            /// The default result is the state itself, unchanged; the average and variance
            /// subclasses override this to divide.
            /// </summary>
            public virtual IValue ComputeResult(LongValue state)
            {
                Object value_ = state;
                return value_ as IValue;
            }

            /// <summary>
            /// A row shorter than the slot index has no state yet, so a fresh null-valued LongValue
            /// starts the group; otherwise the slot must already hold a LongValue, or the cast
            /// throws.
            /// </summary>
            public virtual LongValue GetState(IRow source, int index, bool flag)
            {
                return (source.Count <= index
                        ? new LongValue(null)
                        : (LongValue)source.Get(index));
            }

            /// <summary>
            /// Null references and SQL nulls are skipped: the current state is returned untouched,
            /// so they neither change the value nor raise any count.
            /// </summary>
            public IValue AddValue(IValue source)
            {
                Object value_;
                if (source == null || source.GetIsNull())
                {
                    value_ = (current.eventSink);
                }
                else
                {
                    value_ = (Accumulate(current.eventSink, source));
                }
                return value_ as IValue;
            }

            /// <summary>
            /// Reads the state from the target row at the slot index set by SetCurrent, not from
            /// the state held in current, so the target row must keep the state at that same
            /// position.
            /// </summary>
            public IValue GetResult(IRow target)
            {
                Object value_ = (LongValue)target.Get(current.requestId);
                value_ = ComputeResult(value_ as LongValue);
                return value_ as IValue;
            }

            /// <summary>
            /// Without column metadata the sentinel -99 is returned.
            /// </summary>
            public virtual int GetDataType()
            {
                return (columnInfo == null
                    ? -99
                    : columnInfo.GetDataType());
            }

            /// <summary>
            /// Called before values are added; the flag is passed on to GetState, where only the
            /// count accumulators use it.
            /// </summary>
            public void SetCurrent(IRow source, int index, bool flag)
            {
                current.requestId = index;
                current.eventSink = GetState(source, index, flag);
            }
        }

        /// <summary>
        /// Fallback for names that match no known aggregate: every input is ignored and the state
        /// passes through unchanged.
        /// </summary>
        private sealed class ValueAccumulator : Accumulator
        {
            public ValueAccumulator(EvdeFen.Sql.ColumnInfo info) : base(info)
            {
            }

            public override IValue Accumulate(LongValue state, IValue newValue)
            {
                Object value_ = state;
                return value_ as IValue;
            }
        }

        /// <summary>
        /// Keeps a running total in the state value and one increment per folded input, so
        /// AverageAccumulator can reuse that count as its divisor.
        /// </summary>
        private class SumAccumulator : Accumulator
        {
            public SumAccumulator(EvdeFen.Sql.ColumnInfo info) : base(info)
            {
            }

            public override IValue Accumulate(LongValue state, IValue newValue)
            {
                Object value_;
                // The first value seeds the total; int and short inputs are widened to long and
                // byte to int before being stored, so later additions start from the wider type.
                if (state.GetIsNull())
                {
                    Object value__ = newValue.GetValue();
                    if (newValue.SystemType() ==
                         BaseValue.InternalType.TInteger.Rank())
                    {
                        value__ = (long)(int)value__;
                    }
                    else if (newValue.SystemType() ==
                            BaseValue.InternalType.TShort.Rank())
                    {
                        value__ = (long)(short)value__;
                    }
                    else if (newValue.SystemType() ==
                         BaseValue.InternalType.TByte.Rank())
                    {
                        value__ = (int)(byte)value__;
                    }
                    state.SetValue(value__);
                }
                else
                {
                    // Later values are added with BaseValue.DoPlus, and only the raw resulting
                    // value is written back into the state.
                    state.SetValue(
                         BaseValue.DoPlus(state, newValue).GetValue());
                }
                // Counts folded values; ReadCount later returns this total.
                state.Increment();
                value_ = (state);
                return value_ as IValue;
            }

            /// <summary>
            /// Widens the result type code for sums: 2 becomes 11, 10 and 11 become 12, and any
            /// other code is kept as is.
            /// </summary>
            public override int GetDataType()
            {
                int value_ = base.GetDataType();
                int value__;
                switch (value_)
                {
                    case 2:
                        value__ = 11;
                        break;
                    case 10:
                    case 11:
                        value__ = 12;
                        break;
                    default:
                        value__ = value_;
                        break;
                }
                return value__;
            }
        }

        /// <summary>
        /// Divides the running total by a divisor at the end; subclasses change the divisor and the
        /// final conversion.
        /// </summary>
        private class AverageAccumulator : SumAccumulator
        {
            /// <summary>
            /// Caches the result type code; -99 means it has not been computed yet.
            /// </summary>
            private int dataType = -99;

            public AverageAccumulator(ColumnInfo info) : base(info)
            {
            }
            /// <summary>
            /// The divisor is the number of folded values: for inputs 2, 4 and 9 the count is 3 and
            /// the total 15, giving 5.
            /// </summary>
            protected virtual long GetDivisor(LongValue state)
            {
                return state.ReadCount();
            }

            protected virtual Object ConvertResult(IValue result)
            {
                return result.GetValue();
            }

            public override IValue ComputeResult(LongValue state)
            {
                Object value_;
                // A null state, meaning no non-null input arrived, is returned as it is instead of
                // being divided.
                if (state == null || state.GetIsNull())
                {
                    value_ = (state);
                }
                else
                {
                    // The quotient overwrites the total inside the same state object, which is
                    // then returned.
                    Object quotient = BaseValue.DoDivideBy(state, GetDivisor(state));
                    state.SetValue(ConvertResult(quotient as IValue));
                    value_ = (state);
                }
                return value_ as IValue;
            }

            public override int GetDataType()
            {
                int value_, value__;
                if (dataType != -99)
                {
                    value__ = dataType;
                }
                else
                {
                    value_ = base.GetDataType();
                    // Code 7 is kept and every other code, including the -99 sentinel, becomes 8;
                    // the code examined is SumAccumulator's widened one.
                    dataType = (value_
                        == 7
                        ? 7
                        : 8);
                    value__ = dataType;
                }
                return value__;
            }
        }

        /// <summary>
        /// Variance by a running-mean update: the state's main value holds the sum of squared
        /// deviations from the mean, and its second value (Value2) holds the running mean.
        /// </summary>
        private class PopulationVarianceAccumulator : AverageAccumulator
        {
            /// <summary>
            /// A SignatureCheck is used as the fresh state because Accumulate needs its second
            /// value; a slot taken from an existing row must hold one as well, or the cast in
            /// Accumulate throws.
            /// </summary>
            public override LongValue GetState(IRow source, int index, bool flag)
            {
                return source.Count <= index
                             ? new SignatureCheck(null)
                             : (LongValue)source.Get(index);
            }

            public PopulationVarianceAccumulator(EvdeFen.Sql.ColumnInfo info) : base(info)
            {
            }

            public override IValue Accumulate(LongValue value_, IValue newValue)
            {
                SignatureCheck tmpValue_ =
                    (SignatureCheck)value_;
                // n counts the new value too, because Increment only runs at the end of this
                // method.
                long n = tmpValue_.ReadCount();
                n++;
                Object x =
                  tmpValue_.GetValue2();
                // Worked step: with a mean of 2 after one value and a new value 4, n=2, delta=2,
                // the mean becomes 3, delta2=1, and 2 is added to the running sum; VarP then gives
                // 2/2=1 and Var gives 2/1=2.
                Object delta =
                   BaseValue.DoMinus(
                       newValue,
                       (IValue)x);
                x = BaseValue.DoPlus(
                   (IValue)x,
                   BaseValue.DoDivideBy(
                       (IValue)delta,
                       n));
                tmpValue_.SetValue2(x as IValue);
                Object delta2 =
                  BaseValue.DoMinus(
                      newValue,
                      x as IValue);
                Object o =
                 ((IValue)delta).GetValue();
                Object delta2_tmp =
                 ((IValue)delta2).GetValue();
                // The product is taken in decimal, so both deltas must hold Decimal values or the
                // casts throw.
                Object value =
                 new Value(
                     Decimal.Multiply((Decimal)o,
                      (Decimal)delta2_tmp));
                // The first product seeds the sum, and later products are added to it.
                if (value_.GetIsNull())
                {
                    value_.SetValue(((IValue)value).GetValue());
                }
                else
                {
                    value_.SetValue(
                        BaseValue.DoPlus(value_,
                          ((IValue)value)).GetValue());
                }
                value_.Increment();
                Object value__ = value_;
                return (IValue)value__;
            }

            public override IValue ComputeResult(LongValue value_)
            {
                // AverageAccumulator.ComputeResult divides the sum in place by GetDivisor and
                // applies ConvertResult; its return value is not needed because the same state
                // object is changed.
                base.ComputeResult(value_);
                int value__ = this.GetDataType();
                // When the result type code is 8, the decimal result is turned into a double; a
                // null state is left as it is.
                if (value__ == 8
                      && !value_.GetIsNull())
                {
                    value_.SetValue(
                            (Double)(Decimal)value_.GetValue());
                }
                return (IValue)value_;
            }

            protected override Object ConvertResult(IValue result)
            {
                return result.GetValue();
            }
        }

        /// <summary>
        /// Sample variance: it keeps the same sums, but the divisor is the count minus one.
        /// </summary>
        private class VarianceAccumulator : PopulationVarianceAccumulator
        {
            public VarianceAccumulator(ColumnInfo info) : base(info)
            {
            }

            protected override long GetDivisor(LongValue state)
            {
                // With a single value this divisor is 0.
                return state.ReadCount() - 1;
            }
        }

        /// <summary>
        /// Square root of the sample variance, taken through double and turned back into decimal; a
        /// null quotient stays null.
        /// </summary>
        private sealed class StandardDeviationAccumulator : VarianceAccumulator
        {
            public StandardDeviationAccumulator(ColumnInfo info) : base(info)
            {
            }

            protected override object ConvertResult(IValue result)
            {
                object value_;
                if (result.GetIsNull())
                {
                    value_ = (null);
                }
                else
                {
                    Decimal dd = (decimal)result.GetValue();
                    value_ = ((Decimal)Math.Sqrt((Double)dd));
                }
                return value_;
            }
        }

        /// <summary>
        /// Square root of the population variance, computed through double and returned as decimal.
        /// </summary>
        private sealed class PopulationStandardDeviationAccumulator : PopulationVarianceAccumulator
        {
            public PopulationStandardDeviationAccumulator(ColumnInfo info) : base(info)
            {
            }

            protected override object ConvertResult(IValue result)
            {
                Decimal variance = (decimal)result.GetValue();
                return (Decimal)Math.Sqrt((Double)variance);
            }
        }

        /// <summary>
        /// Counts folded values; after each input the state value is set to the count itself, so
        /// the stored value and ReadCount agree.
        /// </summary>
        private class CountAccumulator : Accumulator
        {
            /// <summary>
            /// Holds the flag from the latest GetState call; while it is set, Accumulate leaves the
            /// counter unchanged.
            /// </summary>
            private Debug.AssertState state = new Debug.AssertState();

            public CountAccumulator() : base(null)
            {
            }

            protected virtual object GetCountValue(LongValue counter)
            {
                return (int)counter.ReadCount();

            }

            /// <summary>
            /// A fresh group starts at 0 rather than null, so a group with no counted input yields
            /// 0.
            /// </summary>
            public override LongValue GetState(IRow source, int index, bool flag)
            {
                this.state.IsEnabled = flag;
                return (source.Count <= index
                        ? new LongValue((object)0)
                        : (LongValue)source.Get(index));
            }

            public override IValue Accumulate(LongValue counter, IValue newValue)
            {
                Object value_;
                if (state.IsEnabled)
                {
                    value_ = (counter);
                }
                else
                {
                    counter.Increment();
                    // The count is stored as an int here; LongCountAccumulator stores the long
                    // count instead.
                    counter.SetValue(this.GetCountValue(counter));
                    value_ = (counter);
                }
                return (IValue)value_;
            }

            /// <summary>
            /// A fixed type code of 11, whatever the operand's type.
            /// </summary>
            public override int GetDataType()
            {
                return 11;
            }
        }

        /// <summary>
        /// Counts the same way as CountAccumulator, but the stored value is a long and the type
        /// code is 12.
        /// </summary>
        private sealed class LongCountAccumulator : CountAccumulator
        {
            protected override object GetCountValue(LongValue counter)
            {
                return counter.ReadCount();
            }

            public override int GetDataType()
            {
                return 12;
            }
        }

        /// <summary>
        /// Keeps the smallest value seen; the first non-null input is taken as it is.
        /// </summary>
        private sealed class MinAccumulator : Accumulator
        {
            public MinAccumulator(EvdeFen.Sql.ColumnInfo info) : base(info)
            {
            }

            public override IValue Accumulate(LongValue state, IValue newValue)
            {
                // CompareTo greater than zero means the stored value is larger, so the input
                // replaces it, while ties keep the stored value: with state 5, input 3 gives 3,
                // and input 5 keeps 5.
                Object value = state.GetIsNull()
                             ? newValue
                             : state.CompareTo(newValue) > 0
                             ? newValue
                             : state;
                // Only the raw value is written into the existing state object, so the state keeps
                // its count and its identity in the row.
                state.SetValue(((IValue)value).GetValue());
                Object value_ = state;
                return (IValue)value_;
            }
        }

        /// <summary>
        /// Keeps the largest value seen, mirroring MinAccumulator with the comparison reversed.
        /// </summary>
        private sealed class MaxAccumulator : Accumulator
        {
            public MaxAccumulator(EvdeFen.Sql.ColumnInfo info) : base(info)
            {
            }

            public override IValue Accumulate(LongValue state, IValue newValue
)
            {
                Object value = state.GetIsNull()
                             ? newValue
                             : state.CompareTo(newValue
) < 0
                             ? newValue
                             : state;
                state.SetValue((value as IValue).GetValue());
                Object value_ = state;
                return (IValue)value_;
            }
        }

        /// <summary>
        /// Set by ReplaceChild when the argument is '*'; from then on Exec feeds the constant one
        /// and further child replacements are ignored.
        /// </summary>
        private bool hasStarArgument = false;
        /// <summary>
        /// Chosen by Prepare and null until then, so Exec, Finalize and CollectTargetMetaData need
        /// Prepare to have run.
        /// </summary>
        private Accumulator accumulator;

        /// <summary>
        /// Stores the row last given to SetAccumulator, which GetAggregateContext returns, and the
        /// target rank.
        /// </summary>
        MelmeTro.help.odata.CalviLia_p_Views_rst.L aggregateState = new MelmeTro.help.odata.CalviLia_p_Views_rst.L();

        /// <summary>
        /// The operator name is the formula column's name, which Prepare matches against aggregate
        /// names; the column is also recorded as one of this operator's SQL elements.
        /// </summary>
        public AggregateColumn(SqlFormulaColumn column, IOperator parent) : base(
            column.GetColumnName(), parent)
        {
            FormulaColumn = column;
            this.AddSqlElement(column);
        }

        /// <summary>
        /// Must be called before Exec or Finalize for each group, so the accumulator points at the
        /// right row slot.
        /// </summary>
        public void SetAccumulator(
            IRow row, int index, bool flag)
        {
            accumulator.SetCurrent(row, index, flag);
            aggregateState.m = row;
        }

        public override void Prepare(
            ICompilationResult compilationResult)
        {
            Debug.Assert(this.Operand != null);
            Operand.Prepare(compilationResult);
            // Names are compared case-insensitively; Count and CountBig are tested before the star
            // check, so only those two accept a '*' argument.
            if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.Count))
            {
                this.accumulator = new CountAccumulator();
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.CountBig))
            {
                this.accumulator = new LongCountAccumulator();
            }
            else if (this.hasStarArgument)
            {
                // Any other aggregate that has a '*' argument is rejected when it is prepared.
                throw new Exception("Aggregate function "
                    + Name() + " cannot contain "
                    + "'*' argument");
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.Avg))
            {
                // Each typed accumulator gets the operand's result metadata, which its GetDataType
                // uses to derive the result type.
                this.accumulator = new AverageAccumulator(
                        Operand
                            .GetTargetMetaData(
                                -1));
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.Var))
            {
                this.accumulator = new VarianceAccumulator(
                    Operand.GetTargetMetaData(-1));
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.VarP))
            {
                this.accumulator = new PopulationVarianceAccumulator(
                    Operand.GetTargetMetaData(-1));
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.Stdev))
            {
                this.accumulator = new StandardDeviationAccumulator(
                    Operand.GetTargetMetaData(-1));
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.StdevP))
            {
                this.accumulator = new PopulationStandardDeviationAccumulator(
                    Operand.GetTargetMetaData(-1));
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.Min))
            {
                this.accumulator = new MinAccumulator(
                    Operand.GetTargetMetaData(-1));
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.Max))
            {
                this.accumulator = new MaxAccumulator(
                    Operand.GetTargetMetaData(-1));
            }
            else if (Utilities.EqualsIgnoreCase__(Name(), DummyAggregate.Sum))
            {
                this.accumulator = new SumAccumulator(
                    Operand.GetTargetMetaData(-1));
            }
            else
            {
                // Names that match none of the known aggregates fall back to ValueAccumulator.
                this.accumulator = new ValueAccumulator(
                    Operand.GetTargetMetaData(-1));
            }
        }

        public override IValue Exec(
            IRow source)
        {
            // For a '*' argument every row contributes the constant one, so no row is skipped as
            // null.
            object argument = (this.hasStarArgument
                        ? Constant.PositiveOne
                        : Operand.Exec(source));
            // Returns the updated running state, not the final value; Finalize produces that.
            return accumulator.AddValue((IValue)argument);
        }

        public override IValue Finalize(
            IRow target)
        {
            return accumulator.GetResult(target);
        }

        /// <summary>
        /// oldChild is not consulted; the new child simply becomes the operand.
        /// </summary>
        public override void ReplaceChild(IOperand oldChild,
            IOperand newChild)
        {
            if (hasStarArgument)
            {
                return;
            }
            if (newChild != null)
            {
                if (newChild is IPlugOperand)
                {
                    // A plug operand whose source column is '*' is swapped for an expression
                    // column holding the numeric literal 1, and the star flag is set.
                    if (Utilities.EqualsIgnoreCase__(
                        ((IPlugOperand)newChild).SourcColumn(), "*"))
                    {
                        hasStarArgument = true;
                        newChild = new ExpressionSourceColumn(
                            new SqlValueExpression(
                            SqlValueType.NUMBER, "1"),
                            this, Name());
                    }
                }
            }
            Operand = newChild;
        }

        /// <summary>
        /// Returns null rather than an empty list when there is no operand; IsSameStructure treats
        /// a null list and a non-null list as different.
        /// </summary>
        public override TypedList<IOperand> Children()
        {
            Object value_;
            if (Operand == null)
            {
                value_ = (null);
            }
            else
            {
                TypedList<IOperand> value__ = new TypedList<IOperand>();
                value__.Add(Operand);
                value_ = (value__);
            }
            return value_ as TypedList<IOperand>;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Static only when an operand exists and is itself static.
        /// </summary>
        public override bool IsStaticValue()
        {
            return this.Operand != null
                && this.Operand.IsStaticValue();
        }

        public override bool IsCriteria()
        {
            return false;
        }

        public override bool IsAggregatable()
        {
            return true;
        }

        public override String TargetRecordset()
        {
            return Operand.TargetRecordset();
        }

        public bool IsAvg()
        {
            // Also true for the variance and standard deviation accumulators, because they derive
            // from AverageAccumulator.
            return accumulator != null && accumulator is AverageAccumulator;
        }

        public bool IsCount()
        {
            // Checks the name against the literal "COUNT", ignoring case, and so works even before
            // Prepare.
            return Utilities.EqualsIgnoreCase__(
                Name(), "COUNT");
        }

        public override String TargetName()
        {
            // An alias that is null or empty falls back to the formula column's name.
            Object value_ = FormulaColumn.GetAlias();
            value_ = Utilities.IsNullOrEmpty__(value_
                as String) ? FormulaColumn
                    .GetColumnName() : (String)value_;
            return (String)value_;
        }

        public override int GetTargetPosition()
        {
            return TargetPosition;
        }

        public override void SetTargetPosition(int value_)
        {
            this.TargetPosition = value_;
        }

        /// <summary>
        /// The rank is kept in aggregateState rather than in a base-class field.
        /// </summary>
        public override int GetTargetRank()
        {
            return aggregateState.K;
        }

        public override void SetTargetRank(int value_)
        {
            this.aggregateState.K = value_;
        }

        /// <summary>
        /// The aggregate is its own and only result dimension.
        /// </summary>
        public override IOperator[] GetResultDimensions()
        {
            Object value_;
            IOperator[] value__ = new IOperator[] { this };
            value_ = value__;
            return (IOperator[])value_;
        }

        protected override ColumnInfo CollectTargetMetaData()
        {
            Object value_;
            // Metadata built once is kept in TargetColumn and returned on later calls.
            if (TargetColumn != null)
            {
                value_ = TargetColumn;
            }
            else
            {
                // Size, scale and precision are all derived from the accumulator's type code, so
                // Prepare must have set the accumulator first.
                int type = accumulator.GetDataType();
                int size = SchemaInfo2.GetDefaultSize(type);
                int scale = SchemaInfo2.GetScaleOf(type);
                int precision = SchemaInfo2.GetPrecisionOf(
                    type, scale);
                Object typeName = "UNKNOWN";
                // If looking up the SQL type name throws, the exception is swallowed and "UNKNOWN"
                // is used.
                try
                {
                    typeName = SchemaInfo2.GetSqlTypeName(
                            type, "");
                }
                catch (Exception)
                {
                }
                // Built with ordinal -1, the aggregate's name and TargetName, the derived type,
                // size, precision and scale, and the same fixed flags for every aggregate result.
                TargetColumn = new ColumnInfo(-1,
                    "",
                    "",
                    "",
                    "",
                    "",
                    Name(),
                    TargetName(),
                    type,
                    size,
                    precision,
                    scale,
                    (String)typeName,
                    false,
                    false,
                    false,
                    true,
                    true,
                    false,
                    false,
                    null,
                    null,
                    null);
                value_ = TargetColumn;
            }
            return (ColumnInfo)value_;
        }

        public bool IsPseudoSrc()
        {
            return false;
        }

        public bool IsServerFunc()
        {
            return false;
        }

        public IRow GetAggregateContext()
        {
            return aggregateState.m;
        }
    }
}
