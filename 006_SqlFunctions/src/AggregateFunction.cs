/*
 * Declares the server-side aggregate functions COUNT, COUNT_BIG, AVG, STDEV, STDEVP, VAR, VARP,
 * SUM, MIN and MAX as function objects that a connection registers. None of them computes a value
 * locally: Evaluate returns null and IsEvaluatedOnServer reports true. Their real work is choosing
 * a result type. GetReturnType tries the formula column's own metadata, then a literal argument's
 * type, then a referenced column's type, and finally the declared return type. SUM remaps some
 * column types, and the AVG family turns every result except type 7 into type 8.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class AggregateFunction : ValidatedFunctionBase
    {
        /// <summary>
        /// Each subclass below passes one of these names to the base constructor, so a function's
        /// name is whatever the field holds when the instance is built.
        /// </summary>
        public static string AvgName = "AVG";

        public static string StdevName = "STDEV";

        public static string StdevpName = "STDEVP";

        public static string VarName = "VAR";

        public static string VarpName = "VARP";

        public static string SumName = "SUM";

        public static string MaxName = "MAX";

        public static string MinName = "MIN";

        public static string CountName = "COUNT";

        public static string CountBigName = "COUNT_BIG";

        protected AggregateFunction(string name, int returnType) : base(name, returnType, 1, 1)
        {
        }

        /// <summary>
        /// Passes -99 as the declared return type. GetReturnType treats -99 read from column
        /// metadata as unknown and keeps looking.
        /// </summary>
        protected AggregateFunction(string name) : base(name, -99, 1, 1)
        {
        }

        public override bool IsAggregate()
        {
            return true;
        }

        /// <summary>
        /// Always returns null, whatever the arguments; the aggregate itself is left to the server.
        /// </summary>
        public override object Evaluate(object[] args)
        {
            return null;
        }

        public override bool IsEvaluatedOnServer()
        {
            return true;
        }

        /// <summary>
        /// Resolves in a fixed order and stops at the first hit. Example: if the formula column's
        /// metadata reports type 4, that is the result even when the argument is a literal. If the
        /// metadata reports -99 or has no info, a literal argument's evaluated type wins, then a
        /// plain column argument's metadata type, and otherwise GetReturnDataType.
        /// </summary>
        public virtual int GetReturnType(SqlFormulaColumn column, SqlExpression expression)
        {
            SqlColumnMeta sqlColumnMeta = column.GetMetadata();
            int result;
            if (sqlColumnMeta != null && sqlColumnMeta.GetInfo() != null)
            {
                int dataType = sqlColumnMeta.GetInfo().GetDataType();
                if (dataType != -99)
                {
                    result = dataType;
                    return result;
                }
            }
            if (expression is SqlValueExpression)
            {
                SqlValue sqlValue = ((SqlValueExpression)expression).Evaluate();
                result = sqlValue.GetDataType();
            }
            else
            {
                // An argument that is neither a literal nor a plain column falls back to the
                // declared return type.
                if (!(expression is SqlGeneralColumn))
                {
                    result = this.GetReturnDataType();
                    return result;
                }
                sqlColumnMeta = ((SqlGeneralColumn)expression).GetMetadata();
                if (sqlColumnMeta == null || sqlColumnMeta.GetInfo() == null)
                {
                    result = this.GetReturnDataType();
                    return result;
                }
                result = sqlColumnMeta.GetInfo().GetDataType();
            }
            return result;
        }
    }

    /// <summary>
    /// COUNT declares type 11 but inherits GetReturnType, so 11 is used only when no metadata or
    /// argument type is found first.
    /// </summary>
    internal sealed class CountFunction : AggregateFunction
    {
        public CountFunction() : base(AggregateFunction.CountName, 11)
        {
        }
    }

    internal sealed class CountBigFunction : AggregateFunction
    {
        public CountBigFunction() : base(AggregateFunction.CountBigName, 12)
        {
        }
    }

    internal sealed class SumFunction : AggregateFunction
    {
        public SumFunction() : base(AggregateFunction.SumName)
        {
        }

        /// <summary>
        /// Uses the same lookup as the base, except that a plain column argument's type is
        /// remapped: 2 becomes 11, 10 and 11 become 12, and any other type passes through
        /// unchanged. A literal argument's type is not remapped.
        /// </summary>
        public override int GetReturnType(SqlFormulaColumn column, SqlExpression expression)
        {
            SqlColumnMeta sqlColumnMeta = column.GetMetadata();
            int result;
            if (sqlColumnMeta != null && sqlColumnMeta.GetInfo() != null)
            {
                int dataType = sqlColumnMeta.GetInfo().GetDataType();
                if (dataType != -99)
                {
                    result = dataType;
                    return result;
                }
            }
            if (expression is SqlValueExpression)
            {
                SqlValue sqlValue = ((SqlValueExpression)expression).Evaluate();
                result = sqlValue.GetDataType();
            }
            else
            {
                if (!(expression is SqlGeneralColumn))
                {
                    result = this.GetReturnDataType();
                    return result;
                }
                sqlColumnMeta = ((SqlGeneralColumn)expression).GetMetadata();
                if (sqlColumnMeta == null || sqlColumnMeta.GetInfo() == null)
                {
                    result = this.GetReturnDataType();
                    return result;
                }
                int dataType = sqlColumnMeta.GetInfo().GetDataType();
                switch (dataType)
                {
                    case 2:
                        result = 11;
                        return result;
                    case 10:
                    case 11:
                        result = 12;
                        return result;
                    default:
                        result = dataType;
                        return result;
                }
            }
            return result;
        }
    }

    internal class AverageFunction : AggregateFunction
    {
        public AverageFunction() : base(AggregateFunction.AvgName)
        {
        }

        protected AverageFunction(string name) : base(name)
        {
        }

        /// <summary>
        /// Keeps the base result only when it is 7; anything else, including -99, becomes 8.
        /// Example: averaging a column whose type is 11 yields 8, while a column of type 7 yields
        /// 7.
        /// </summary>
        public override int GetReturnType(SqlFormulaColumn column, SqlExpression expression)
        {
            int num = base.GetReturnType(column, expression);
            if (num != 7)
            {
                num = 8;
            }
            return num;
        }
    }

    /// <summary>
    /// STDEV, STDEVP, VAR and VARP differ from AVG only in name, so all four share its 7-or-8
    /// return type rule.
    /// </summary>
    internal sealed class StdevFunction : AverageFunction
    {
        public StdevFunction() : base(AggregateFunction.StdevName)
        {
        }
    }

    internal sealed class StdevpFunction : AverageFunction
    {
        public StdevpFunction() : base(AggregateFunction.StdevpName)
        {
        }
    }

    internal sealed class VarFunction : AverageFunction
    {
        public VarFunction() : base(AggregateFunction.VarName)
        {
        }
    }

    internal sealed class VarpFunction : AverageFunction
    {
        public VarpFunction() : base(AggregateFunction.VarpName)
        {
        }
    }

    internal sealed class MinFunction : AggregateFunction
    {
        public MinFunction() : base(AggregateFunction.MinName)
        {
        }
    }

    internal sealed class MaxFunction : AggregateFunction
    {
        public MaxFunction() : base(AggregateFunction.MaxName)
        {
        }
    }
}
