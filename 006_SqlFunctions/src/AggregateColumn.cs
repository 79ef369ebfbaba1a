/*
 * Computes one aggregate over a formula column's operand. The function is picked by matching the
 * column name, ignoring case, against the AggregateFunction name constants. ReplaceOperand
 * installs the operand first and turns a '*' argument into the constant 1. Prepare then chooses an
 * Accumulator subclass. For each row or group, SetRow binds that accumulator to a RowCounter cell
 * at a given index of a row, Aggregate feeds it one input value, and GetResult reads the cell back
 * and applies any final step such as division by the count. The accumulator also decides the
 * result type that BuildColumnInfo reports, so Prepare must run before column info is requested.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Represents a column whose value is computed by an aggregate function
	/// over the value of an SQL formula.
	/// </summary>
	internal sealed class AggregateColumn : ColumnExpressionBase, IAggregate, Expression, ColumnSource, IQueryMember, DynamicValue
	{
		#region Constructors

		/// <remarks>
		/// Constructs a new aggregate column.
		/// </remarks>
		/// 
		/// <param name="colFormula">A column whose value is an SQL formula; never null.</param>
		/// <param name="pred">The SQL predicate in which this column is participating; never null.</param>
		public AggregateColumn(EvdeFen.Sql.SqlFormulaColumn colFormula, ColumnSource pred)
			: base(colFormula.GetColumnName(), pred)
		{
			// The base receives the formula column's name, which Prepare later matches against the
			// aggregate names. The formula column is also registered so that ContainsReference
			// finds it.
			this.formulaColumn = colFormula;
			this.AddReference(colFormula);
		}

		#endregion

		#region Shared Variables

		/// <summary>
		/// Stays null until Prepare runs, yet SetRow, Aggregate, GetResult and BuildColumnInfo all
		/// dereference it.
		/// </summary>
		private AggregateColumn.Accumulator accumulator;			// Calculates the value of this function.
		#endregion

		#region Variables

		private EvdeFen.Sql.SqlFormulaColumn formulaColumn;
		/// <summary>
		/// Set by ReplaceOperand; Prepare asserts that it is present.
		/// </summary>
		private Expression operand;			// The value this function is acting upon.
		/// <summary>
		/// Width and limit only hold what SetWidth and SetLimit stored, and both are 0 until set.
		/// </summary>
		private int width;
		private int limit;
		/// <summary>
		/// Cache for BuildColumnInfo, filled on its first call.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo columnInfo;
		/// <summary>
		/// Becomes true once ReplaceOperand sees a '*' operand. After that, ReplaceOperand ignores
		/// further replacements and Aggregate feeds the constant 1 instead of evaluating the
		/// operand.
		/// </summary>
		private bool isAsterisk = false;
		#endregion

		/// <summary>
		/// Must run before Aggregate or GetResult for each row or group, because the accumulator
		/// gets its current cell and index only from Bind.
		/// </summary>
		public void SetRow(DataRow2 row, int index, bool passThrough)
		{
			this.accumulator.Bind(row, index, passThrough);
		}

		#region Overridden Functions

		public override void Prepare(IBindingSource columns)
		{
			// The operand is prepared before the accumulator is chosen, so that
			// operand.GetColumnInfo can supply the input type from which each accumulator derives
			// its result type.
			Assertions.W(operand != null);

			operand.Prepare(columns);

			// The two count accumulators take no column info and are chosen before the asterisk
			// check. As a result, '*' is accepted only for CountName and CountBigName, and any
			// other function with '*' throws.
			if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.CountName))
				accumulator = new CountAccumulator();
			else if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.CountBigName))
				accumulator = new LongCountAccumulator();
			else 
			{
				if (isAsterisk)
					throw new Exception("Aggregate function " + GetName().ToUpper() +
						" cannot contain '*' argument");

				// Names are tested in order. A name that matches none of them falls through to
				// IdentityAccumulator, which never stores a value, so the cell keeps its initial
				// state.
				if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.AvgName))
					accumulator = new RunningAccumulator(operand.GetColumnInfo(-1));
				else if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.VarName))
					accumulator = new SampleVarianceAccumulator(operand.GetColumnInfo(-1));
				else if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.VarpName))
					accumulator = new VarianceAccumulator(operand.GetColumnInfo(-1));
				else if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.StdevName))
					accumulator = new SampleStdDevAccumulator(operand.GetColumnInfo(-1));
				else if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.StdevpName))
					accumulator = new PopulationStdDevAccumulator(operand.GetColumnInfo(-1));
				else if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.MinName))
					accumulator = new MinAccumulator(operand.GetColumnInfo(-1));
				else if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.MaxName))
					accumulator = new MaxAccumulator(operand.GetColumnInfo(-1));
				else if (StringHelpers.AreEqualIgnoreCase(GetName(), AggregateFunction.SumName))
					accumulator = new WidenAccumulator(operand.GetColumnInfo(-1));
				else
					accumulator = new IdentityAccumulator(operand.GetColumnInfo(-1));
			}
		}

		public override DynamicValue Aggregate(DataRow2 row)
		{
			// With '*', every row contributes the non-null ConstantValue.One. Otherwise a null
			// operand value is skipped inside Accumulate.
			DynamicValue value = isAsterisk ? ConstantValue.One : operand.Aggregate(row);
			DynamicValue result = accumulator.Accumulate(value);

			return result;
		}

		public override DynamicValue GetResult(DataRow2 row)
		{
			// Reads the cell at the index from the last SetRow; for running accumulators this is
			// where the sum is divided by the count.
			DynamicValue result = accumulator.Evaluate(row);
			return result;
		}

		public override void ReplaceOperand(Expression operand1, Expression operand2)
		{
			// operand1 is not compared: operand2 simply becomes the single operand, unless a '*'
			// was already seen.
			if (!isAsterisk)
			{
				if (operand2 is BaseQueryNode &&
					StringHelpers.AreEqualIgnoreCase(((BaseQueryNode)operand2).GetName2(), "*"))
				{
					isAsterisk = true;
					// The '*' node is replaced by a numeric constant node with value 1, whose
					// source is this column.
					operand2 = new ConstantNode(new EvdeFen.Sql.SqlValueExpression(
								   EvdeFen.Sql.SqlValueType.NUMBER, "1"), (ColumnSource)this, GetName());
				}
				operand = operand2;
			}
		}

		public override ExpressionList<Expression> GetOperands()
		{
			ExpressionList<Expression> list;

			// Returns null rather than an empty list when no operand is set. AreEquivalent treats
			// two nulls as equivalent and a single null as different.
			if (operand == null)
				list = null;
			else
			{
				list = new ExpressionList<Expression>();
				list.Add(operand);
			}

			return list;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool HasAggregate()
		{
			// True only when the operand itself contains an aggregate; false when there is no
			// operand.
			return operand != null && operand.HasAggregate();
		}

		public override bool HasNoRows()
		{
			// Overrides the base's delegation to the source and always answers false.
			return false;
		}

		public override bool IsAggregateColumn()
		{
			return true;
		}

		public override string GetSourceName()
		{
			// Needs ReplaceOperand to have set the operand first.
			return operand.GetSourceName();
		}

		public bool UsesRunningAccumulator()
		{
			// False before Prepare. Afterwards it is true for the accumulators chosen for AvgName,
			// VarName, VarpName, StdevName and StdevpName, since each derives from
			// RunningAccumulator.
			return this.accumulator != null && this.accumulator is RunningAccumulator;
		}

		public bool IsCountFunction()
		{
			// Compares against the literal "COUNT", ignoring case.
			return StringHelpers.AreEqualIgnoreCase(GetName(), "COUNT");
		}

		public override string GetAlias()
		{
			string alias = formulaColumn.GetAlias();
			// Uses the formula column's alias when it is non-empty; otherwise it uses a name built
			// from the formula column.
			string name = StringHelpers.IsNullOrEmpty(alias) ?
						SchemaHelper.BuildFormulaColumnName(formulaColumn) : alias;
			return name;
		}

		public override int GetWidth()
		{
			return width;
		}

		public override void SetWidth(int precision)
		{
			width = precision;
		}

		public override int GetLimit()
		{
			return limit;
		}

		public override void SetLimit(int scale)
		{
			limit = scale;
		}

		public override ColumnSource[] GetSourceColumns()
		{
			ColumnSource[] references = { this };
			return references;
		}

		protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo()
		{
			// Built once and cached. It needs Prepare to have set the accumulator, whose type code
			// drives length, scale, precision and type name.
			if (columnInfo == null)
			{
				int castDataType = accumulator.GetDataType();
				int length = SchemaHelper2.GetDefaultLength(castDataType);
				int scale = SchemaHelper2.GetDefaultScale(castDataType);
				// Precision is derived from the scale, so the scale must be computed first.
				int precision = SchemaHelper2.GetPrecision(castDataType, scale);
				string typeName = "UNKNOWN";
				// If converting the type code to a name throws, the exception is swallowed and the
				// name stays "UNKNOWN".
				try
				{
					typeName = SchemaHelper2.ToSqlTypeName(castDataType, "");
				}
				catch (Exception) { }

				// ColumnExpressionBase.GetColumnInfo later builds a new ColumnInfo from this one
				// plus the requested position, so the -1 here is not what callers receive.
				columnInfo =
					new EvdeFen.Sql.ColumnInfo(
													-1,
													"",
													"",
													"",
													"",
													"",
													GetName(),
													GetAlias(),
													castDataType,
													length,
													precision,
													scale,
													typeName,
													false,
													false,
													false,
													true,
													true,
													false,
													false,
													(string)null,
													(string)null,
													(ExtraInfoMap)null
												 );
			}
			return columnInfo;
		}

		public bool IsWindowed()
		{
			return false;
		}

		public bool IsDistinctAggregate()
		{
			return false;
		}
		#endregion

		#region Local Private Classes - Accumulators

		/// <summary>
		/// Base for the per-function accumulators. State lives in a RowCounter cell stored in the
		/// row at a fixed index, so one accumulator serves many groups: Bind loads the cell,
		/// Accumulate updates it through Combine, and Evaluate reads it back through PrepareCell.
		/// </summary>
		private abstract class Accumulator
		{
			/// <summary>
			/// Returned by GetDataType when no column info was given. RunningAccumulator also uses
			/// it to mark its type as not yet resolved.
			/// </summary>
			public const int UNKNOWN = -99;

			private EvdeFen.Sql.ColumnInfo columnInfo;
			private RowCounter current;
			private int index;

			public abstract DynamicValue Combine(RowCounter counter, DynamicValue value);

			protected Accumulator(EvdeFen.Sql.ColumnInfo colInfo)
			{
				this.columnInfo = colInfo;
			}

			public virtual DynamicValue PrepareCell(RowCounter counter)
			{
				DynamicValue returnValue = counter;
				return returnValue;
			}

			public virtual RowCounter LoadCell(DataRow2 row, int index, bool passThrough)
			{
				// When the row has no cell at the index yet (count <= index), a fresh counter with
				// a null value is created. It is not added to the row here.
				RowCounter counter = row.GetCount() <= index ?
					new RowCounter(null) : (RowCounter)row.GetAt(index);
				return counter;
			}

			public DynamicValue Accumulate(DynamicValue value)
			{
				DynamicValue result;
				// Null inputs leave the cell untouched, so they are neither counted, summed nor
				// compared.
				if (value == null || value.IsNull())
				{
					result = this.current;
				}
				else
				{
					result = this.Combine(this.current, value);
				}

				return result;
			}

			public DynamicValue Evaluate(DataRow2 row)
			{
				// Uses the index stored by the last Bind, so Bind must precede Evaluate.
				RowCounter counter = (RowCounter)row.GetAt(this.index);
				DynamicValue returnValue = this.PrepareCell(counter);
				return returnValue;
			}

			public virtual int GetDataType()
			{
				int returnValue = this.columnInfo == null ? AggregateColumn.Accumulator.UNKNOWN :
					this.columnInfo.GetDataType();
				return returnValue;
			}

			public void Bind(DataRow2 row, int index, bool passThrough)
			{
				// The index is stored because Evaluate reads it later.
				this.index = index;
				this.current = this.LoadCell(row, index, passThrough);
			}
		}

		/// <summary>
		/// Used for names that match no aggregate. Combine returns the cell without storing the
		/// value or counting it.
		/// </summary>
		private sealed class IdentityAccumulator : AggregateColumn.Accumulator
		{
			public IdentityAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			public override DynamicValue Combine(RowCounter counter, DynamicValue value)
			{
				DynamicValue returnValue = counter;
				return returnValue;
			}
		}

		private class WidenAccumulator : AggregateColumn.Accumulator
		{
			public WidenAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			/// <summary>
			/// The first non-null value seeds the cell, widening Int and Short to long and Byte to
			/// int. Each later value is added with ValueBase.Add. Example: Int inputs 3, 4, 5 give
			/// 3L, then 7, then 12, with the count at 3.
			/// </summary>
			public override DynamicValue Combine(RowCounter counter, DynamicValue value)
			{
				if (counter.IsNull())
				{
					object first = value.GetValue();
					if (value.GetKindIndex() == ValueBase.ValueKind.Int.GetOrdinal())
						first = (long)(int)first;
					else if (value.GetKindIndex() == ValueBase.ValueKind.Short.GetOrdinal())
						first = (long)(short)first;
					else if (value.GetKindIndex() == ValueBase.ValueKind.Byte.GetOrdinal())
						first = (int)(byte)first;
					counter.SetValue(first);
				}
				else
				{
					counter.SetValue(ValueBase.Add(counter, value).GetValue());
				}

				counter.Increment();
				return counter;
			}

			/// <summary>
			/// Widens the result type code the same way: 2 becomes 11, 10 and 11 become 12, and any
			/// other code is kept.
			/// </summary>
			public override int GetDataType()
			{
				int returnValue = base.GetDataType();
				int returnValue2;
				switch (returnValue)
				{
					case 2:
						returnValue2 = 11;
						break;
					case 10:
					case 11:
						returnValue2 = 12;
						break;
					default:
						returnValue2 = returnValue;
						break;
				}

				return returnValue2;
			}
		}

		/// <summary>
		/// Reuses the widening sum and count from WidenAccumulator and divides by the count in
		/// PrepareCell. The variance subclasses replace Combine but keep this final division.
		/// </summary>
		private class RunningAccumulator : AggregateColumn.WidenAccumulator
		{
			private int resolvedType = AggregateColumn.Accumulator.UNKNOWN;

			public RunningAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			/// <summary>
			/// Divisor hook; SampleVarianceAccumulator overrides it to subtract one.
			/// </summary>
			protected virtual long ReadNumber(RowCounter counter)
			{
				long returnValue = counter.GetCount();
				return returnValue;
			}

			protected virtual object ReadObject(DynamicValue value)
			{
				object returnValue = value.GetValue();
				return returnValue;
			}

			public override DynamicValue PrepareCell(RowCounter counter)
			{
				// An empty group, with a null cell or null value, is returned unchanged without
				// dividing.
				if (counter == null || counter.IsNull())
					return counter;

				// Example: a sum of 12 over 3 counted values is divided by 3. The quotient
				// replaces the sum in the cell itself, so each further Evaluate on the same cell
				// divides the stored value again.
				DynamicValue computed = ValueBase.Divide(counter, this.ReadNumber(counter));
				counter.SetValue(this.ReadObject(computed));
				return counter;
			}

			public override int GetDataType()
			{
				// Resolved once and cached. A code of 7 from the widened base stays 7, and every
				// other code becomes 8.
				if (resolvedType == AggregateColumn.Accumulator.UNKNOWN)
				{
					int typ = base.GetDataType();
					resolvedType = typ == 7 ? 7 : 8;
				}

				return resolvedType;
			}
		}

		/// <summary>
		/// Keeps a running mean and a running sum of products of deviations per cell (Welford's
		/// method). RunningAccumulator.PrepareCell then divides that sum by ReadNumber.
		/// </summary>
		private class VarianceAccumulator : AggregateColumn.RunningAccumulator
		{
			public VarianceAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			public override RowCounter LoadCell(DataRow2 row, int index, bool passThrough)
			{
				// Creates an AggregateCounter cell, since Combine casts to that type to keep the
				// running mean.
				RowCounter counter = row.GetCount() <= index ? new AggregateCounter(null) :
					(RowCounter)row.GetAt(index);
				return counter;
			}

			public override DynamicValue Combine(RowCounter counter, DynamicValue value)
			{
				AggregateCounter aggregate = (AggregateCounter)counter;
				// valueCount includes the new value, because Increment runs only at the end.
				long valueCount = aggregate.GetCount();
				valueCount++;

				DynamicValue mean = aggregate.GetCurrentValue();
				DynamicValue deltaBefore = ValueBase.Subtract(value, mean);
				// Example: once the mean is 2 after a first value, the value 4 gives deltaBefore
				// 2, mean 3, deltaAfter 1, adding 2. Then 6 gives deltaBefore 3, mean 4,
				// deltaAfter 2, adding 6, so the stored sum is 8.
				mean = ValueBase.Add(mean, ValueBase.Divide(deltaBefore, valueCount));
				aggregate.SetCurrentValue(mean);
				DynamicValue deltaAfter = ValueBase.Subtract(value, mean);

				object before = deltaBefore.GetValue();
				object after = deltaAfter.GetValue();

				// The unboxing casts require both deltas to be boxed decimals.
				DynamicValue computed = new ValueWrapper((object)((decimal)before * (decimal)after));

				counter.SetValue(counter.IsNull() ? computed.GetValue() :
					ValueBase.Add(counter, computed).GetValue());
				counter.Increment();
				return counter;
			}

			public override DynamicValue PrepareCell(RowCounter counter)
			{
				base.PrepareCell(counter);
				// After the division, a result type code of 8 converts the decimal value to
				// double.
				int prec = this.GetDataType();

				if (prec == 8 && !counter.IsNull())
				{
					counter.SetValue((double)(decimal)counter.GetValue());
				}

				return counter;
			}

			protected override object ReadObject(DynamicValue value)
			{
				object returnValue = value.GetValue();
				return returnValue;
			}
		}

		private class SampleVarianceAccumulator : AggregateColumn.VarianceAccumulator
		{
			public SampleVarianceAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			/// <summary>
			/// Divides by count minus one. For the values 2, 4, 6, the sum 8 becomes 8/2 = 4,
			/// whereas VarianceAccumulator gives 8/3.
			/// </summary>
			protected override long ReadNumber(RowCounter counter)
			{
				long returnValue = counter.GetCount() - 1L;
				return returnValue;
			}
		}

		private sealed class SampleStdDevAccumulator : AggregateColumn.SampleVarianceAccumulator
		{
			public SampleStdDevAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			/// <summary>
			/// Takes the square root of the divided value through double and returns null for a
			/// null quotient; a sample variance of 4 gives 2.
			/// </summary>
			protected override object ReadObject(DynamicValue value)
			{
				object returnValue;
				if (value.IsNull())
				{
					returnValue = null;
				}
				else
				{
					decimal val = (decimal)value.GetValue();
					returnValue = (decimal)Math.Sqrt((double)val);
				}
				return returnValue;
			}
		}

		private sealed class PopulationStdDevAccumulator : AggregateColumn.VarianceAccumulator
		{
			public PopulationStdDevAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			/// <summary>
			/// Same square root, but without a null check.
			/// </summary>
			protected override object ReadObject(DynamicValue value)
			{
				decimal val = (decimal)value.GetValue();
				object returnValue = (decimal)Math.Sqrt((double)val);
				return returnValue;
			}
		}

		/// <summary>
		/// The cell starts at value 0 and only its count grows. Combine runs only for non-null
		/// inputs, so this counts non-null values, or every row when the operand is '*'.
		/// </summary>
		private class CountAccumulator : AggregateColumn.Accumulator
		{
			/// <summary>
			/// Copied from the latest LoadCell; when it is set, Combine leaves the cell unchanged.
			/// </summary>
			private bool passThrough;

			public CountAccumulator()
				: base(null)
			{
			}

			protected virtual object ReadCount(RowCounter counter)
			{
				// Narrows the count to int; LongCountAccumulator stores it without this cast.
				object returnValue = (int)counter.GetCount();
				return returnValue;
			}

			public override RowCounter LoadCell(DataRow2 row, int index, bool passThrough)
			{
				this.passThrough = passThrough;
				RowCounter counter = row.GetCount() <= index ?
					new RowCounter((object)0) : (RowCounter)row.GetAt(index);
				return counter;
			}

			public override DynamicValue Combine(RowCounter counter, DynamicValue value)
			{
				DynamicValue result;

				if (passThrough)
					result = counter;
				else
				{
					counter.Increment();
					counter.SetValue(this.ReadCount(counter));
					result = counter;
				}

				return result;
			}

			public override int GetDataType()
			{
				// Fixed type code, independent of the operand.
				int returnValue = 11;
				return returnValue;
			}
		}

		private sealed class LongCountAccumulator : AggregateColumn.CountAccumulator
		{
			public LongCountAccumulator()
			{
			}

			protected override object ReadCount(RowCounter counter)
			{
				object returnValue = counter.GetCount();
				return returnValue;
			}

			public override int GetDataType()
			{
				// Fixed type code, independent of the operand.
				int returnValue = 12;
				return returnValue;
			}
		}

		private sealed class MinAccumulator : AggregateColumn.Accumulator
		{
			public MinAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			public override DynamicValue Combine(RowCounter counter, DynamicValue value)
			{
				// The first non-null value seeds the cell, and afterwards a smaller value replaces
				// it. Example: cell 5, input 3 gives Compare > 0, so the cell becomes 3.
				DynamicValue returnValue = counter.IsNull() ? value :
					(counter.Compare(value) > 0 ? value : counter);
				counter.SetValue(returnValue.GetValue());
				return counter;
			}
		}

		private sealed class MaxAccumulator : AggregateColumn.Accumulator
		{
			public MaxAccumulator(EvdeFen.Sql.ColumnInfo colInfo)
				: base(colInfo)
			{
			}

			public override DynamicValue Combine(RowCounter counter, DynamicValue value)
			{
				// Mirror of MinAccumulator: with cell 5, input 7 replaces it, while input 2 keeps
				// 5.
				DynamicValue returnValue = counter.IsNull() ? value :
					(counter.Compare(value) < 0 ? value : counter);
				counter.SetValue(returnValue.GetValue());
				return counter;
			}
		}
		#endregion
	}
}
