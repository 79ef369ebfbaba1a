/*
 * Computes SQL-style aggregates (COUNT, COUNT_BIG, SUM, AVG, VAR, VARP, STDEV, STDEVP, MIN, MAX)
 * over a single operand. Prepare picks an accumulator subclass by the operator's name.
 * SetAccumulator binds that accumulator to a row and a slot position that hold the running state.
 * Exec evaluates the operand for each input row and folds the value into that state, and Finalize
 * reads the state back from the row and applies the accumulator's completion step. A '*' argument,
 * detected in ReplaceChild, is rewritten to the literal 1 and makes Exec feed a constant one
 * instead of evaluating the operand.
 */
using System;
using execmodel;


namespace kwo170n
{

internal sealed class AggregateOperator : BaseOperator, IAggregate
{
	/// <summary>
	/// Created in Prepare; SetAccumulator, Exec, Finalize and CollectTargetMetaData use it without
	/// a null check, so Prepare must run before any of them.
	/// </summary>
	private Accumulator accumulator;

	private IOperand operand;

	/// <summary>
	/// The row last passed to SetAccumulator, handed out again by GetAggregateContext.
	/// </summary>
	private IRow aggregateContext;

	private FRu.aks info;

	/// <summary>
	/// Base of the per-function folds: the running state lives in a row slot, Initialize loads it
	/// into holder.T, Add folds each non-null value into it, and GetResult reads the slot again and
	/// passes it through Complete.
	/// </summary>
	private abstract class Accumulator
	{
		public abstract IValue Accumulate(EvB current, IValue value);

		protected Accumulator(ColumnDescription metaData)
		{
			this.metaData = metaData;
		}

		/// <summary>
		/// The default completion returns the state unchanged; the averaging classes override it to
		/// divide.
		/// </summary>
		public virtual IValue Complete(EvB current)
		{
			object result = current;
			return result as IValue;
		}

		/// <summary>
		/// Reuses the state already stored at position when the row reaches that far, otherwise
		/// starts a fresh state holding null; with row.Count 3, position 3 gives a new state while
		/// position 2 reuses slot 2.
		/// </summary>
		public virtual EvB CreateState(IRow row, int position, bool enabled)
		{
			execmodel.Value state = row.Count <= position ? new EvB(null) : (EvB)row.Get(position);
			return (EvB)state;
		}

		/// <summary>
		/// Null references and null values leave the state untouched, so Accumulate never sees a
		/// null.
		/// </summary>
		public IValue Add(IValue value)
		{
			object result;
			bool hasValue = value != null && !value.GetIsNull();
			if (!hasValue)
			{
				result = holder.T;
			}
			else
			{
				result = Accumulate(holder.T, value);
			}
			return result as IValue;
		}

		/// <summary>
		/// Reads the slot recorded by Initialize rather than holder.T, so the row must still hold
		/// the state object at that position.
		/// </summary>
		public IValue GetResult(IRow row)
		{
			object current = (EvB)row.Get(position);
			object result = Complete(current as EvB);
			return (IValue)result;
		}

		public virtual int GetResultType()
		{
			// Without metadata the type is -99.
			int type = metaData == null ? -99 : metaData.m();
			return type;
		}

		/// <summary>
		/// Must run before Add and GetResult: it records the slot position GetResult reads and
		/// loads the state that Add folds into.
		/// </summary>
		public void Initialize(IRow row, int position, bool enabled)
		{
			this.position = position;
			Accumulator self = this;
			execmodel.Value state = CreateState(row, position, enabled);
			self.holder.T = (object)state as EvB;
		}

		private ColumnDescription metaData;

		private int position;

		internal bool Enabled;

		/// <summary>
		/// Its T member carries the current state from Initialize through each Add.
		/// </summary>
		private YS.aba holder = new YS.aba();
	}

	/// <summary>
	/// Fallback for names Prepare does not recognise; values pass through Add but the state never
	/// changes.
	/// </summary>
	private sealed class NoOpAccumulator : AggregateOperator.Accumulator
	{
		public NoOpAccumulator(ColumnDescription metaData) : base(metaData)
		{
		}

		public override IValue Accumulate(EvB current, IValue value)
		{
			object result = current;
			return result as IValue;
		}
	}

	private class SumAccumulator : AggregateOperator.Accumulator
	{
		public SumAccumulator(ColumnDescription metaData) : base(metaData)
		{
		}

		/// <summary>
		/// The first non-null value seeds the state directly, with integer and short values widened
		/// to long and byte values to int; later values are added with BaseValue.DoPlus.
		/// </summary>
		public override IValue Accumulate(EvB current, IValue value)
		{
			bool isEmpty = current.GetIsNull();
			object first, result;
			bool skip = !isEmpty;
			if (!skip)
			{
				first = value.GetValue();
				skip = !(value.SystemType() == BaseValue.InternalType.TInteger.Rank());
				if (!skip)
				{
					first = (long)(int)first;
				}
				else
				{
					skip = !(value.SystemType() == BaseValue.InternalType.TShort.Rank());
					if (!skip)
					{
						first = (long)(short)first;
					}
					else
					{
						skip = !(value.SystemType() == BaseValue.InternalType.TByte.Rank());
						if (!skip)
						{
							first = (int)(byte)first;
						}
					}
				}
				current.SetValue(first);
			}
			else
			{
				current.SetValue(BaseValue.DoPlus(current, value).GetValue());
			}
			current.u();
			result = current;
			return (IValue)result;
		}

		/// <summary>
		/// Widens the sum type to match SumFunction.eU: 2 becomes 11 and 10 or 11
		/// become 12.
		/// </summary>
		public override int GetResultType()
		{
			int baseType = base.GetResultType();
			int type;
			switch (baseType)
			{
			case 2:
				type = 11;
				break;
			case 10:
			case 11:
				type = 12;
				break;
			default:
				type = baseType;
				break;
			}
			return type;
		}
	}

	/// <summary>
	/// Inherits Sum's folding, so the state holds the running total; Complete then divides it.
	/// </summary>
	private class AverageAccumulator : AggregateOperator.SumAccumulator
	{
		public AverageAccumulator(ColumnDescription metaData) : base(metaData)
		{
			this.resultType = new JsonWriterState.q();
			// -99 in resultType.A marks the type as not yet resolved; GetResultType fills it on
			// its first call.
			int unknown = -99;
			this.resultType.A = unknown;
		}

		/// <summary>
		/// Divisor is current.E(); the sample-variance classes use one less.
		/// </summary>
		protected virtual long GetDivisor(EvB current)
		{
			long count = current.E();
			return count;
		}

		protected virtual object ConvertQuotient(IValue quotient)
		{
			object result = quotient.GetValue();
			return result;
		}

		/// <summary>
		/// A null state, meaning no non-null input arrived, is returned as is; otherwise the state
		/// is replaced by ConvertQuotient of the state divided by GetDivisor.
		/// </summary>
		public override IValue Complete(EvB current)
		{
			object quotient, result;
			bool hasValue = current != null && !current.GetIsNull();
			if (!hasValue)
			{
				result = current;
			}
			else
			{
				quotient = BaseValue.DoDivideBy(current, GetDivisor(current));
				current.SetValue(this.ConvertQuotient((IValue)quotient));
				result = current;
			}
			return result as IValue;
		}

		public override int GetResultType()
		{
			int baseType, type;
			// True when nothing has been resolved yet, despite the name; any other stored value is
			// returned directly.
			bool cached = this.resultType.A == -99;
			if (!cached)
			{
				type = this.resultType.A;
			}
			else
			{
				baseType = base.GetResultType();
				AverageAccumulator self = this;
				// Type 7 is kept and every other input type yields 8, matching
				// AverageFunction.eU.
				int resolved = baseType == 7 ? 7 : 8;
				self.resultType.A = resolved;
				type = this.resultType.A;
			}
			return type;
		}

		private JsonWriterState.q resultType;
	}

	/// <summary>
	/// Keeps its state in an EvO instead of a plain EvB so Accumulate can read and update extra
	/// members on it.
	/// </summary>
	private class PopulationVarianceAccumulator : AggregateOperator.AverageAccumulator
	{
		public PopulationVarianceAccumulator(ColumnDescription metaData) : base(metaData)
		{
		}

		public override EvB CreateState(IRow row, int position, bool enabled)
		{
			object state = row.Count <= position ? new EvO(null) : (EvB)row.Get(position);
			return (EvB)state;
		}

		/// <summary>
		/// Takes count as E() plus one, moves the stored m() by (value minus m()) divided by count
		/// and saves it with f, then combines the old and new differences through Qw.e and adds
		/// that into the state value, seeding the value when it is still null.
		/// </summary>
		public override IValue Accumulate(EvB current, IValue value)
		{
			object state = (EvO)current;
			long count = (state as EvO).E();
			count++;
			object mean = ((EvO)state).m();
			object delta = BaseValue.DoMinus(value, (IValue)mean);
			mean = BaseValue.DoPlus((IValue)mean, BaseValue.DoDivideBy(delta as IValue, count));
			(state as EvO).f((IValue)mean);
			object newDelta = BaseValue.DoMinus(value, (IValue)mean);
			object deltaValue = (delta as IValue).GetValue();
			object newDeltaValue = (newDelta as IValue).GetValue();
			object product = new execmodel.Value((object)Qw.e((decimal)deltaValue, (decimal)newDeltaValue, 848, 844));
			current.SetValue(current.GetIsNull() ? ((IValue)product).GetValue() : BaseValue.DoPlus(current, product as IValue).GetValue());
			current.u();
			object result = current;
			return result as IValue;
		}

		/// <summary>
		/// After the base division, a result type of 8 turns the non-null decimal into a double
		/// through MelmeTro.FileOps.Read.j, while type 7 keeps the decimal.
		/// </summary>
		public override IValue Complete(EvB current)
		{
			base.Complete(current);
			int type = GetResultType();
			object result;
			bool keep = type != 8 || current.GetIsNull();
			if (!keep)
			{
				current.SetValue((object)(double)MelmeTro.FileOps.Read.j((decimal)current.GetValue(), 764, 709));
			}
			result = current;
			return result as IValue;
		}

		/// <summary>
		/// Returns the quotient as is; the StdDev subclasses override this to pass the variance
		/// through SquareRootProxy.g.
		/// </summary>
		protected override object ConvertQuotient(IValue quotient)
		{
			object result = quotient.GetValue();
			return result;
		}
	}

	private class SampleVarianceAccumulator : AggregateOperator.PopulationVarianceAccumulator
	{
		public SampleVarianceAccumulator(ColumnDescription metaData) : base(metaData)
		{
		}

		/// <summary>
		/// One less than E(): with E() of 5 the accumulated state is divided by 4.
		/// </summary>
		protected override long GetDivisor(EvB current)
		{
			long count = current.E() - 1L;
			return count;
		}
	}

	private sealed class SampleStdDevAccumulator : AggregateOperator.SampleVarianceAccumulator
	{
		public SampleStdDevAccumulator(ColumnDescription metaData) : base(metaData)
		{
		}

		/// <summary>
		/// A null quotient becomes null; otherwise the decimal goes to double through Read.j, then
		/// through SquareRootProxy.g, and is cast back to decimal.
		/// </summary>
		protected override object ConvertQuotient(IValue quotient)
		{
			decimal variance;
			object result;
			bool hasValue = !quotient.GetIsNull();
			if (!hasValue)
			{
				result = null;
			}
			else
			{
				variance = (decimal)quotient.GetValue();
				result = (decimal)(double)SquareRootProxy.g((double)MelmeTro.FileOps.Read.j(variance, 605, 612), 910, 'Ϫ');
			}
			return result;
		}
	}

	private sealed class PopulationStdDevAccumulator : AggregateOperator.PopulationVarianceAccumulator
	{
		public PopulationStdDevAccumulator(ColumnDescription metaData) : base(metaData)
		{
		}

		/// <summary>
		/// Converts the decimal to double via Read.j, runs SquareRootProxy.g and casts the result
		/// back to decimal.
		/// </summary>
		protected override object ConvertQuotient(IValue quotient)
		{
			decimal variance = (decimal)quotient.GetValue();
			object result = (decimal)(double)SquareRootProxy.g((double)MelmeTro.FileOps.Read.j(variance, 257, 312), 2, 'f');
			return result;
		}
	}

	/// <summary>
	/// Starts from 0 rather than null and has no metadata, so its result type is fixed at 11
	/// instead of coming from the operand.
	/// </summary>
	private class CountAccumulator : AggregateOperator.Accumulator
	{
		public CountAccumulator() : base(null)
		{
		}

		/// <summary>
		/// Truncates E() to int; CountBigAccumulator keeps the long.
		/// </summary>
		protected virtual object GetCount(EvB current)
		{
			object count = (int)current.E();
			return count;
		}

		/// <summary>
		/// Stores the flag passed through SetAccumulator before loading or creating the state.
		/// </summary>
		public override EvB CreateState(IRow row, int position, bool enabled)
		{
			Enabled = enabled;
			execmodel.Value state = row.Count <= position ? new EvB((object)0) : (EvB)row.Get(position);
			return (object)state as EvB;
		}

		public override IValue Accumulate(EvB current, IValue value)
		{
			object result;
			bool skip = !Enabled;
			if (!skip)
			{
				result = current;
			}
			else
			{
				current.u();
				current.SetValue(this.GetCount(current));
				result = current;
			}
			return result as IValue;
		}

		public override int GetResultType()
		{
			int type = 11;
			return type;
		}
	}

	/// <summary>
	/// Same counting, but with a long result and a fixed type of 12.
	/// </summary>
	private sealed class CountBigAccumulator : AggregateOperator.CountAccumulator
	{
		protected override object GetCount(EvB current)
		{
			object count = current.E();
			return count;
		}

		public override int GetResultType()
		{
			int type = 12;
			return type;
		}
	}

	private sealed class MinAccumulator : AggregateOperator.Accumulator
	{
		public MinAccumulator(ColumnDescription metaData) : base(metaData)
		{
		}

		/// <summary>
		/// A null state takes the first value; after that a value replaces the state only when the
		/// state compares greater, so state 5 with value 3 becomes 3 and with value 7 stays 5.
		/// </summary>
		public override IValue Accumulate(EvB current, IValue value)
		{
			object smaller = current.GetIsNull() ? value : current.CompareTo(value) > 0 ? value : current;
			current.SetValue(((IValue)smaller).GetValue());
			object result = current;
			return result as IValue;
		}
	}

	private sealed class MaxAccumulator : AggregateOperator.Accumulator
	{
		public MaxAccumulator(ColumnDescription metaData) : base(metaData)
		{
		}

		/// <summary>
		/// Mirror of MinAccumulator: replaces the state when it compares less than the value.
		/// </summary>
		public override IValue Accumulate(EvB current, IValue value)
		{
			object larger = current.GetIsNull() ? value : current.CompareTo(value) < 0 ? value : current;
			current.SetValue((larger as IValue).GetValue());
			object result = current;
			return result as IValue;
		}
	}

	/// <summary>
	/// Must follow Prepare, which creates the accumulator that this call initialises.
	/// </summary>
	public void SetAccumulator(IRow row, int position, bool enabled)
	{
		this.accumulator.Initialize(row, position, enabled);
		aggregateContext = row;
	}

	/// <summary>
	/// Names match ignoring case. COUNT and COUNT_BIG are tested before the '*' check, so they
	/// alone accept a '*' argument, and every other name throws once ReplaceChild has seen '*'; an
	/// unrecognised name gets NoOpAccumulator.
	/// </summary>
	public override void Prepare(ICompilationResult compilation)
	{
		Debug.Assert(!(operand == null));
		operand.Prepare(compilation);
		bool other = !Utilities.EqualsIgnoreCase__(Name(), nLk.Count);
		if (!other)
		{
			this.accumulator = new AggregateOperator.CountAccumulator();
		}
		else
		{
			other = !Utilities.EqualsIgnoreCase__(Name(), nLk.CountBig);
			if (!other)
			{
				this.accumulator = new AggregateOperator.CountBigAccumulator();
			}
			else
			{
				other = !this.info.N;
				if (!other)
				{
					throw new Exception(RvB.J<string, string, string>("Aggregate function ", ResultColumn.F<string>(Name(), 1020, 'ρ'), " cannot contain '*' argument", '«', 157));
				}
				other = !Utilities.EqualsIgnoreCase__(Name(), nLk.Avg);
				if (!other)
				{
					this.accumulator = new AggregateOperator.AverageAccumulator(operand.GetTargetMetaData(-1));
				}
				else
				{
					other = !Utilities.EqualsIgnoreCase__(Name(), nLk.Var);
					if (!other)
					{
						this.accumulator = new AggregateOperator.SampleVarianceAccumulator(operand.GetTargetMetaData(-1));
					}
					else
					{
						other = !Utilities.EqualsIgnoreCase__(Name(), nLk.VarP);
						if (!other)
						{
							this.accumulator = new AggregateOperator.PopulationVarianceAccumulator(operand.GetTargetMetaData(-1));
						}
						else
						{
							other = !Utilities.EqualsIgnoreCase__(Name(), nLk.StDev);
							if (!other)
							{
								this.accumulator = new AggregateOperator.SampleStdDevAccumulator(operand.GetTargetMetaData(-1));
							}
							else
							{
								other = !Utilities.EqualsIgnoreCase__(Name(), nLk.StDevP);
								if (!other)
								{
									this.accumulator = new AggregateOperator.PopulationStdDevAccumulator(operand.GetTargetMetaData(-1));
								}
								else
								{
									other = !Utilities.EqualsIgnoreCase__(Name(), nLk.Min);
									if (!other)
									{
										this.accumulator = new AggregateOperator.MinAccumulator(operand.GetTargetMetaData(-1));
									}
									else
									{
										other = !Utilities.EqualsIgnoreCase__(Name(), nLk.Max);
										if (!other)
										{
											this.accumulator = new AggregateOperator.MaxAccumulator(operand.GetTargetMetaData(-1));
										}
										else
										{
											other = !Utilities.EqualsIgnoreCase__(Name(), nLk.Sum);
											if (!other)
											{
												this.accumulator = new AggregateOperator.SumAccumulator(operand.GetTargetMetaData(-1));
											}
											else
											{
												this.accumulator = new AggregateOperator.NoOpAccumulator(operand.GetTargetMetaData(-1));
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// With a '*' argument the constant one is folded instead of the operand, so no operand is
	/// evaluated and Add never skips the row as null.
	/// </summary>
	public override IValue Exec(IRow row)
	{
		object value = this.info.N ? Constant.PositiveOne : operand.Exec(row);
		object result = this.accumulator.Add(value as IValue);
		return (IValue)result;
	}

	/// <summary>
	/// Reads the finished value from the state slot of the given row.
	/// </summary>
	public override IValue Finalize(IRow row)
	{
		object result = this.accumulator.GetResult(row);
		return (IValue)result;
	}

	/// <summary>
	/// Once a '*' has been seen, later replacements are ignored. A plug operand whose source column
	/// is '*' sets that flag and is swapped for an expression column over the literal 1; any other
	/// child is stored as given.
	/// </summary>
	public override void ReplaceChild(IOperand oldChild, IOperand newChild)
	{
		bool replace = !this.info.N;
		if (!replace)
		{
		}
		else
		{
			bool notPlug = newChild == null || !(newChild is IPlugOperand);
			if (!notPlug)
			{
				bool notStar = !Utilities.EqualsIgnoreCase__(((IPlugOperand)newChild).SourcColumn(), "*");
				if (!notStar)
				{
					AggregateOperator self = this;
					bool countAll = true;
					self.info.N = countAll;
					newChild = new ExpressionSourceColumn(new EgM(SqlLiteralKind.s, "1"), this, Name());
				}
			}
			operand = newChild;
		}
	}

	/// <summary>
	/// Null rather than an empty list when there is no operand.
	/// </summary>
	public override ng<IOperand> Children()
	{
		object children, result;
		bool hasOperand = !(operand == null);
		if (!hasOperand)
		{
			result = null;
		}
		else
		{
			children = new ng<IOperand>();
			((ng<IOperand>)children).Add(operand);
			result = children as ng<IOperand>;
		}
		return result as ng<IOperand>;
	}

	public override int GetHashCode()
	{
		int hash = base.GetHashCode();
		return hash;
	}

	/// <summary>
	/// False when no operand is set.
	/// </summary>
	public override bool IsStaticValue()
	{
		bool isStatic = operand != null && operand.IsStaticValue();
		return isStatic;
	}

	public override bool IsCriteria()
	{
		bool isCriteria = false;
		return isCriteria;
	}

	public override bool IsAggregatable()
	{
		bool isAggregatable = true;
		return isAggregatable;
	}

	public override string TargetRecordset()
	{
		System.IComparable recordset = operand.TargetRecordset();
		return (string)(object)recordset;
	}

	/// <summary>
	/// Also true for the variance and standard deviation accumulators, because they all derive from
	/// AverageAccumulator.
	/// </summary>
	public bool IsAvg()
	{
		bool isAvg = this.accumulator != null && this.accumulator is AverageAccumulator;
		return isAvg;
	}

	/// <summary>
	/// Matches only the literal COUNT, so COUNT_BIG gives false here.
	/// </summary>
	public bool IsCount()
	{
		bool isCount = Utilities.EqualsIgnoreCase__(Name(), "COUNT");
		return isCount;
	}

	public override string TargetName()
	{
		System.IEquatable<string> alias = F.P();
		System.IConvertible name = Utilities.IsNullOrEmpty__((object)alias as string) ? nLj.vY(F) : (object)alias as string;
		return (object)name as string;
	}

	public override int GetTargetPosition()
	{
		int position = this.info.y;
		return position;
	}

	public override void SetTargetPosition(int position)
	{
		AggregateOperator self = this;
		int value = position;
		self.info.y = value;
	}

	public override int GetTargetRank()
	{
		int rank = u;
		return rank;
	}

	public override void SetTargetRank(int rank)
	{
		u = rank;
	}

	public override IOperator[] GetResultDimensions()
	{
		object result;
		System.Array dimensions = new IOperator[1];
		((object)dimensions as IOperator[])[0] = this;
		result = (IOperator[])dimensions;
		return (IOperator[])result;
	}

	/// <summary>
	/// Built once from the accumulator's result type, so Prepare must have run; later calls return
	/// the stored G.
	/// </summary>
	protected override ColumnDescription CollectTargetMetaData()
	{
		int type, length, scale, precision;
		System.ICloneable typeName;
		object result;
		bool collect = G == null;
		if (!collect)
		{
			result = G;
		}
		else
		{
			type = this.accumulator.GetResultType();
			length = nSY.N(type);
			scale = nSY.H(type);
			precision = nSY.eU(type, scale);
			// Kept when nSY.ep throws, so metadata is still produced for types it cannot name.
			typeName = "UNKNOWN";
			try
			{
				typeName = nSY.ep(type, "");
			}
			catch (Exception)
			{
			}
			G = new ColumnDescription(-1, "", "", "", "", "", Name(), TargetName(), type, length, precision, scale, (object)typeName as string, false, false, false, true, true, false, false, (string)null, (string)null, (nk)null);
			result = G;
		}
		return result as ColumnDescription;
	}

	public bool IsPseudoSrc()
	{
		bool isPseudo = false;
		return isPseudo;
	}

	public bool IsServerFunc()
	{
		bool isServerFunc = false;
		return isServerFunc;
	}

	/// <summary>
	/// The row given to the latest SetAccumulator call, or null before the first call.
	/// </summary>
	public IRow GetAggregateContext()
	{
		System.Collections.Generic.IList<IValue> context = aggregateContext;
		return (IRow)context;
	}
}
}
