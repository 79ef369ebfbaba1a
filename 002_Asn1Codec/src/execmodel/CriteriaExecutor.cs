/*
 * Evaluates one SQL comparison (equality, ordering, IS, LIKE, IN lists and IN subqueries) as a
 * node of the execution tree, and can render it back to SQL text for pushing down to a source. The
 * constructor picks one private matcher from the criterion's operator. Prepare must run before any
 * evaluation, because there the matcher builds per-query state such as the LIKE regex and decides
 * whether to short-circuit. At evaluation time CalcFunction passes both operand values to the
 * matcher, whose Evaluate applies the shared null handling and then the operator-specific
 * comparison.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace execmodel {
  public class CriteriaExecutor : LogicalOperator, IOperator, IProjectedSqlCollection {
    /// <summary>
    /// Chosen once in the constructor and never replaced; all preparation and evaluation go through
    /// it.
    /// </summary>
    private ComparisonMatcher backEndCriteria;

    /// <summary>
    /// Alias of the joined table, and a non-null value marks this as join criteria.
    /// </summary>
    private string _targetRecordset;

    public CriteriaExecutor(SqlCriteria wrappedNode, IOperator parentOperator, SqlJoin join, bool isHavingCriteria)
      : base(wrappedNode.GetOperatorAsString(), parentOperator) {
      Criteria = wrappedNode;
      AddSqlElement(wrappedNode);
      object table = join == null ? null : join.GetTable();
      // Only a SqlTable supplies an alias; any other table kind, or no join at all, leaves it
      // null.
      _targetRecordset = !(table is SqlTable) ? (string) null : (table as SqlTable).GetAlias();
      // The inherited IsEnabled flag carries the HAVING marker here, and IsHavingCriteria reads it
      // back.
      IsEnabled = isHavingCriteria;
      // An IN over a subquery is checked before the operator, so it gets the set-based matcher
      // whatever operator it reports.
      if (IsInSelect()) {
        backEndCriteria = new CriteriaExecutor.InSubqueryMatcher();
      } else {
        // Any operator not matched in this chain falls through to NullMatcher, which yields the
        // unknown boolean for every row.
        var @operator = Criteria.GetOperator();
        // EQUAL and CONTAINS share one matcher, so CONTAINS is evaluated as plain equality of the
        // two values.
        if (@operator == ComparisonType.EQUAL || @operator == ComparisonType.CONTAINS) {
          backEndCriteria = new CriteriaExecutor.EqualMatcher();
        } else if (@operator == ComparisonType.BIGGER) {
          backEndCriteria = new CriteriaExecutor.GreaterThanMatcher();
        } else if (@operator == ComparisonType.BIGGER_EQUAL) {
          backEndCriteria = new CriteriaExecutor.GreaterOrEqualMatcher();
        } else if (@operator == ComparisonType.SMALLER) {
          backEndCriteria = new CriteriaExecutor.LessThanMatcher();
        } else if (@operator == ComparisonType.SMALLER_EQUAL) {
          backEndCriteria = new CriteriaExecutor.LessOrEqualMatcher();
        } else if (@operator == ComparisonType.NOT_EQUAL) {
          backEndCriteria = new CriteriaExecutor.NotEqualMatcher();
        } else if (@operator == ComparisonType.IS) {
          // IS uses the equality matcher with the null short-circuit turned off, so the result
          // comes straight from CompareTo even when an operand is null.
          backEndCriteria = new CriteriaExecutor.IsNullMatcher();
        } else if (@operator == ComparisonType.IS_NOT) {
          backEndCriteria = new CriteriaExecutor.IsNotNullMatcher();
        } else if (@operator == ComparisonType.LIKE) {
          backEndCriteria = new CriteriaExecutor.LikeMatcher();
        } else if (@operator.Equals(ComparisonType.IN)) {
          backEndCriteria = new CriteriaExecutor.InListMatcher();
        } else if (@operator.Equals(ComparisonType.NOT_IN))
          backEndCriteria = new CriteriaExecutor.NotInListMatcher();
        else
          backEndCriteria = new CriteriaExecutor.NullMatcher();
      }
    }

    public EvdeFen.Sql.ComparisonType GetComparisonType() {
      var operator1 = Criteria.GetOperator();
      return operator1;
    }

    public bool IsInSelect() {
      var result = Criteria is SqlConditionInSelect;
      return result;
    }

    /// <summary>
    /// The base preparation runs before the matcher's. This must happen before evaluation:
    /// LikeMatcher compiles its regex here, and the pseudo-source short-circuit is decided here.
    /// </summary>
    public override void Prepare(ICompilationResult queryCompilationResult) {
      base.Prepare(queryCompilationResult);
      backEndCriteria.Prepare2(this, queryCompilationResult.GetQueryContext(), GetLeft(), GetRight());
    }

    public override bool IsCriteria() {
      var result = true;
      return result;
    }

    public override bool IsHavingCriteria() {
      var result = base.IsHavingCriteria() || IsEnabled;
      return result;
    }

    public override bool IsJoinCriteria() {
      var result = _targetRecordset != null || base.IsJoinCriteria();
      return result;
    }

    public override string TargetRecordset() {
      return _targetRecordset;
    }

    /// <summary>
    /// For an IN over a scalar list subquery, the SQL is assembled as the left expression followed
    /// by the subquery's own pushed clause. Every other criterion is rendered whole by SqlBuilder.
    /// </summary>
    internal PushedCriteria CreatePushedCriteria(PushOptimizationContext aOptContext) {
      if (IsInSelect()) {
        var right = GetRight();
        if (right is ScalarListSubQuery) {
          bool? nullable1 = null;
          IComparable<string> label = (right as ScalarListSubQuery).CreatePushedSqlClause(aOptContext);
          // When the subquery yields no clause, the text ends in IN (NULL) and the flag given to
          // PushedCriteria is false instead of null. For example, a left expression rendered as x
          // yields x IN (NULL).
          if (label == null) {
            nullable1 = new bool?(false);
            label = "IN (NULL)";
          }

          var builder1 = new StringBuilder();
          var builder3 = SqlBuilder.CreateBuilder();
          builder1.Append(builder3.BuildExpr(Criteria.GetLeft()));
          builder1.Append(" ").Append(label as string);
          return new PushedCriteria(builder1.ToString(), nullable1);
        }
      }

      return new PushedCriteria(SqlBuilder.CreateBuilder().BuildCriteria(Criteria));
    }

    /// <summary>
    /// Row-level and finalize evaluation both end here, so every comparison result comes from the
    /// matcher chosen in the constructor.
    /// </summary>
    protected override IValue CalcFunction(IValue leftArg, IValue rightArg) {
      return (IValue)backEndCriteria.Evaluate(leftArg, rightArg);
    }

    protected override IValue CalcFinalizeFunction(IValue leftArg, IValue rightArg) {
      return CalcFunction(leftArg, rightArg);
    }

    /// <summary>
    /// Applied after regex escaping to strip the backslash back off brackets and carets, so those
    /// characters keep their regex meaning in LIKE patterns.
    /// </summary>
    private static char LIKE_ESCAPE_CHAR = '\\';

    /// <summary>
    /// Matches the regex metacharacters that LIKE escapes; % and _ are not among them, because
    /// ConvertToRegEx rewrites those separately.
    /// </summary>
    private static Regex SPEC_CHARS = new Regex("[\\\\\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

    /// <summary>
    /// Shared evaluation order: first the pseudo-source short-circuit, then null handling, then the
    /// operator-specific MatchValues.
    /// </summary>
    private abstract class ComparisonMatcher {
      /// <summary>
      /// Flag set by Prepare2; while it is on, Evaluate returns true without comparing.
      /// </summary>
      private Debug.AssertState _container;

      /// <summary>
      /// Only LikeMatcher assigns this, in PrepareQuery.
      /// </summary>
      internal Regex regex;

      protected abstract BooleanValue MatchValues(IValue leftArg, IValue rightArg);

      /// <summary>
      /// Default three-valued rule: a null on either side makes the result unknown. Subclasses
      /// override this to let nulls reach MatchValues.
      /// </summary>
      protected virtual bool HasNullOperand(IValue leftArg, IValue rightArg) {
        return leftArg.GetIsNull() || rightArg.GetIsNull();
      }

      /// <summary>
      /// For example, with GreaterThanMatcher the values 5 and 3 give true, and 5 with null gives
      /// the unknown boolean. Once the short-circuit is set, any pair gives true.
      /// </summary>
      public Constant Evaluate(IValue leftArg, IValue rightArg) {
        Value value;
        if (_container.IsEnabled)
          value = BooleanValue.TrueValue;
        else if (HasNullOperand(leftArg, rightArg))
          value = BooleanValue.NullBoolean;
        else
          value = MatchValues(leftArg, rightArg);

        return value as Constant;
      }

      public void Prepare2(
        IOperand myExec, IQueryContext queryContext, IOperand leftBackend, IOperand rightBackend) {
        PrepareQuery(queryContext, leftBackend, rightBackend);
        // The short-circuit turns on only when an operand is a pseudo source and this criterion is
        // neither join nor HAVING criteria. PrepareQuery runs first, so a bad LIKE pattern still
        // throws.
        _container.IsEnabled = (leftBackend.IsPseudoSrc() || rightBackend.IsPseudoSrc()) && !myExec.IsJoinCriteria() &&
                               !myExec.IsHavingCriteria();
      }

      /// <summary>
      /// Hook for matchers that need per-query state; only LikeMatcher overrides it.
      /// </summary>
      public virtual void PrepareQuery(
        IQueryContext queryContext, IOperand leftBackend, IOperand rightBackend) {
      }

      /// <summary>
      /// The short-circuit starts off, so a matcher that was never prepared compares normally.
      /// </summary>
      protected ComparisonMatcher() {
        _container = new Debug.AssertState();
        _container.IsEnabled = false;
      }
    }

    private sealed class GreaterThanMatcher : ComparisonMatcher {
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        var result = leftArg.CompareTo(rightArg) > 0 ? BooleanValue.TrueValue : BooleanValue.FalseValue;
        return result;
      }
    }

    private sealed class GreaterOrEqualMatcher : ComparisonMatcher {
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        var result = leftArg.CompareTo(rightArg) >= 0 ? BooleanValue.TrueValue : BooleanValue.FalseValue;
        return result;
      }
    }

    private class EqualMatcher : ComparisonMatcher {
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        return (BooleanValue)(leftArg.CompareTo(rightArg) == 0 ? BooleanValue.TrueValue : (Constant) BooleanValue.FalseValue);
      }
    }

    private sealed class NotEqualMatcher : ComparisonMatcher {
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        var result = leftArg.CompareTo(rightArg) == 0 ? BooleanValue.FalseValue : BooleanValue.TrueValue;
        return result;
      }
    }

    private sealed class LessThanMatcher : ComparisonMatcher {
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        return leftArg.CompareTo(rightArg) < 0 ? BooleanValue.TrueValue : BooleanValue.FalseValue;
      }
    }

    private sealed class LessOrEqualMatcher : ComparisonMatcher {
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        return leftArg.CompareTo(rightArg) <= 0 ? BooleanValue.TrueValue : BooleanValue.FalseValue;
      }
    }

    /// <summary>
    /// Inherits equality but never short-circuits on null, so a null operand is passed on to
    /// CompareTo.
    /// </summary>
    private sealed class IsNullMatcher : EqualMatcher {
      protected override bool HasNullOperand(IValue leftArg, IValue rightArg) {
        return false;
      }
    }

    /// <summary>
    /// Never unknown: true unless the left value is null, and the right operand is ignored.
    /// </summary>
    private sealed class NotNullMatcher : ComparisonMatcher {
      protected override bool HasNullOperand(IValue leftArg, IValue rightArg) {
        return false;
      }

      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        return leftArg.GetIsNull() ? BooleanValue.FalseValue : BooleanValue.TrueValue;
      }
    }

    private sealed class LikeMatcher : ComparisonMatcher {
      /// <summary>
      /// Puts a backslash before each SPEC_CHARS match; for example a.b becomes a\.b.
      /// </summary>
      private string EscapeSpecSymbols(string search) {
        var result = SPEC_CHARS.Replace(search, "\\$0");
        return result;
      }

      /// <summary>
      /// For example, a%b_c.d becomes ^a.*b.c\.d$. A set such as [^a-c] is first escaped to
      /// \[\^a-c\] and then unescaped back, so it stays a regex character class. The anchors make
      /// the match cover the whole value.
      /// </summary>
      private string ConvertToRegEx(string sqlStyleLike) {
        sqlStyleLike = EscapeSpecSymbols(sqlStyleLike);
        sqlStyleLike = sqlStyleLike.Replace("%", ".*");
        sqlStyleLike = sqlStyleLike.Replace("_", ".");
        sqlStyleLike = sqlStyleLike.Replace(CriteriaExecutor.LIKE_ESCAPE_CHAR + "[", "[");
        sqlStyleLike = sqlStyleLike.Replace(CriteriaExecutor.LIKE_ESCAPE_CHAR + "]", "]");
        sqlStyleLike = sqlStyleLike.Replace(CriteriaExecutor.LIKE_ESCAPE_CHAR + "^", "^");
        var result = "^" + sqlStyleLike + "$";
        return result;
      }

      public override void PrepareQuery(IQueryContext queryContext, IOperand leftBackend, IOperand rightBackend) {
        // The pattern must be a non-null static value known at prepare time; anything else throws
        // here.
        if (!rightBackend.IsStaticValue() || rightBackend.GetIsNull())
          throw new Exception("Absent LIKE pattern");
        var pattern = Convert.ToString(rightBackend.GetValue());
        var like = ConvertToRegEx(pattern);
        // Case is ignored, and Singleline lets . match newlines, so % and _ can match across line
        // breaks.
        regex = new Regex(like, RegexOptions.IgnoreCase | RegexOptions.Singleline);
      }

      /// <summary>
      /// Only a null left value gives unknown, since PrepareQuery has already rejected a null
      /// pattern.
      /// </summary>
      protected override bool HasNullOperand(IValue leftArg, IValue rightArg) {
        var result = leftArg.GetIsNull();
        return result;
      }

      /// <summary>
      /// The left value is converted to a string, so a number is matched by its text.
      /// </summary>
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        Constant constant = regex.IsMatch(Convert.ToString(leftArg.GetValue())) ? BooleanValue.TrueValue : BooleanValue.FalseValue;
        return (BooleanValue) constant;
      }
    }

    /// <summary>
    /// Never unknown: false for a null left value, true otherwise, and the right operand is
    /// ignored.
    /// </summary>
    private sealed class IsNotNullMatcher : ComparisonMatcher {
      protected override bool HasNullOperand(IValue leftArg, IValue rightArg) {
        return false;
      }

      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        var result = leftArg.GetIsNull() ? BooleanValue.FalseValue : BooleanValue.TrueValue;
        return result;
      }
    }

    /// <summary>
    /// Nulls never short-circuit here: MatchValues itself returns false for a null left value.
    /// </summary>
    private class InListMatcher : ComparisonMatcher {
      protected override bool HasNullOperand(IValue leftArg, IValue rightArg) {
        return false;
      }

      /// <summary>
      /// Linear scan of a ColumnList using CompareTo; any other right-hand value counts as no
      /// match. For example, 2 against the list 1, 2, 3 stops at the second item and returns true.
      /// </summary>
      protected virtual bool ContainsValue(IValue leftArg, IValue rightArg) {
        if (!(rightArg is ColumnList))
          return false;

        System.Collections.Generic.IEnumerator<IValue> enumerator = (rightArg as ColumnList).GetEnumerator();
        try {
          while (enumerator.MoveNext()) {
            if (enumerator.Current.CompareTo(leftArg) == 0)
              return true;
          }
        } finally {
          // The enumerator is disposed even when the scan returns early.
          if (enumerator != null)
            ((IDisposable) enumerator).Dispose();
        }

        return false;
      }

      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        BooleanValue result;
        if (leftArg.GetIsNull() || !ContainsValue(leftArg, rightArg))
          result = BooleanValue.FalseValue;
        else
          result = BooleanValue.TrueValue;

        return result;
      }
    }

    /// <summary>
    /// A null subquery result gives unknown, and membership is asked of the value set instead of
    /// scanned.
    /// </summary>
    private sealed class InSubqueryMatcher : InListMatcher {
      protected override bool HasNullOperand(IValue leftArg, IValue rightArg) {
        var result = rightArg.GetIsNull();
        return result;
      }

      protected override bool ContainsValue(IValue leftArg, IValue rightArg) {
        // The right operand must be a DistinctValueSet; any other type makes this cast throw.
        var result = ((Asn1Codec.DistinctValueSet) rightArg).ContainsValue(leftArg);
        return result;
      }
    }

    private sealed class NotInListMatcher : InListMatcher {
      /// <summary>
      /// Inverts membership but keeps a null left value false, so neither IN nor NOT IN is true for
      /// it. A right value that is not a ColumnList contains nothing, so NOT IN is then true.
      /// </summary>
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        BooleanValue result;
        if (leftArg.GetIsNull() || ContainsValue(leftArg, rightArg))
          result = BooleanValue.FalseValue;
        else
          result = BooleanValue.TrueValue;

        return result;
      }
    }

    /// <summary>
    /// Fallback for operators the constructor does not recognise.
    /// </summary>
    private sealed class NullMatcher : ComparisonMatcher {
      protected override BooleanValue MatchValues(IValue leftArg, IValue rightArg) {
        return BooleanValue.NullBoolean;
      }
    }
  }
}
