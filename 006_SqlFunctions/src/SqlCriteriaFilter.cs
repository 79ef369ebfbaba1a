/*
 * Evaluates one SQL comparison criterion with three-valued logic and can also render it back to
 * SQL text. The constructor picks one ComparisonMatcher subclass from the criterion's operator, or
 * InSelectMatcher for an IN-subquery condition. Prepare must run before Apply: it lets the matcher
 * configure itself (LIKE compiles its pattern there) and decides whether the matcher
 * short-circuits to True. Apply and ApplyToRows both hand the two operand values to the matcher's
 * Evaluate. BuildCondition produces SQL text, with a special path for a scalar subquery on the
 * right of IN.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SqlCriteriaFilter : ColumnNodeBase, ColumnSource, IQueryMember
	{
		/// <summary>
		/// Base for all matchers: Evaluate fixes the order of checks, and subclasses change only
		/// the null rule and the comparison itself.
		/// </summary>
		private abstract class ComparisonMatcher
		{
			/// <summary>
			/// Default SQL rule: a null on either side makes the comparison Unknown. Subclasses
			/// override this to let nulls reach CompareValues.
			/// </summary>
			protected virtual bool EitherIsNull (DynamicValue c, DynamicValue e) {
				bool i = c.IsNull () || e.IsNull ();
				return i;
			}

			/// <summary>
			/// Order matters: the alwaysTrue flag wins over nulls, and the null check runs before
			/// any comparison. For example, 5 &gt; null gives Unknown without calling Compare.
			/// </summary>
			public ConstantValue Evaluate (DynamicValue c, DynamicValue e) {
				ConstantValue i;
				bool m = !this.alwaysTrue;
				if (!m) {
					i = TruthValue.True;
				} else {
					m = !this.EitherIsNull (c, e);
					if (!m) {
						i = TruthValue.Unknown;
					} else {
						i = this.CompareValues (c, e);
					}

				}

				return i;
			}

			protected abstract TruthValue CompareValues (DynamicValue p0, DynamicValue p1);
			/// <summary>
			/// Configure runs first, then alwaysTrue is set. It is set only when either operand is
			/// a pseudo-column and the node c is neither sorted nor grouped. SqlCriteriaFilter
			/// passes itself as c, so having a table alias alone rules out the shortcut.
			/// </summary>
			public void Prepare (Expression c, ParameterSource e, Expression i, Expression m) {
				this.Configure (e, i, m);
				this.alwaysTrue = (i.IsPseudoColumn () || m.IsPseudoColumn ()) && (!c.IsSorted () && !c.IsGrouped ());
			}

			/// <summary>
			/// Hook for matchers that need the parameter source or operand expressions at prepare
			/// time; only LikeMatcher uses it.
			/// </summary>
			public virtual void Configure (ParameterSource c, Expression e, Expression i) {
			}

			/// <summary>
			/// Stays false until Prepare sets it.
			/// </summary>
			private bool alwaysTrue = false;

			protected ComparisonMatcher () {
			}
		}

		private sealed class GreaterThanMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = c.Compare (e) > 0 ? TruthValue.True : TruthValue.False;
				return i;
			}

			public GreaterThanMatcher () {
			}

		}

		private sealed class GreaterOrEqualMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = c.Compare (e) >= 0 ? TruthValue.True : TruthValue.False;
				return i;
			}

			public GreaterOrEqualMatcher () {
			}

		}

		private class EqualMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = c.Compare (e) == 0 ? TruthValue.True : TruthValue.False;
				return i;
			}

			public EqualMatcher () {
			}

		}

		private sealed class NotEqualMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = c.Compare (e) == 0 ? TruthValue.False : TruthValue.True;
				return i;
			}

			public NotEqualMatcher () {
			}

		}

		private sealed class LessThanMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = c.Compare (e) < 0 ? TruthValue.True : TruthValue.False;
				return i;
			}

			public LessThanMatcher () {
			}

		}

		private sealed class LessOrEqualMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = c.Compare (e) <= 0 ? TruthValue.True : TruthValue.False;
				return i;
			}

			public LessOrEqualMatcher () {
			}

		}

		/// <summary>
		/// Reuses equality but never short-circuits on null. Both operands, null or not, reach
		/// Compare, so the result rests on how Compare treats nulls.
		/// </summary>
		private sealed class IsNullMatcher : SqlCriteriaFilter.EqualMatcher
		{
			protected override bool EitherIsNull (DynamicValue c, DynamicValue e) {
				bool i = false;
				return i;
			}

			public IsNullMatcher () {
			}

		}

		/// <summary>
		/// Looks only at the left value: null gives False, anything else True, and the result is
		/// never Unknown.
		/// </summary>
		private sealed class IsNotNullMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override bool EitherIsNull (DynamicValue c, DynamicValue e) {
				bool i = false;
				return i;
			}

			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = c.IsNull () ? TruthValue.False : TruthValue.True;
				return i;
			}

			public IsNotNullMatcher () {
			}

		}

		private sealed class LikeMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			/// <summary>
			/// Puts a backslash before each metacharacter in specialChars, so "a.b" becomes "a\.b".
			/// The characters % and _ are not in that set, so they survive for ToRegex.
			/// </summary>
			private string EscapeRegex (string c) {
				string e = SqlCriteriaFilter.specialChars.Replace (c, "\\$0");
				return e;
			}

			/// <summary>
			/// Escaping runs first, then the wildcards are mapped, then [, ] and ^ get their regex
			/// meaning back so bracket classes work. Trace: "a[bc]%" escapes to "a\[bc\]%", becomes
			/// "a\[bc\].*", then "a[bc].*", and finally "^a[bc].*$".
			/// </summary>
			private string ToRegex (string c) {
				c = this.EscapeRegex (c);
				c = c.Replace ("%", ".*");
				c = c.Replace ("_", ".");
				c = c.Replace (SqlCriteriaFilter.escapeChar + "[", "[");
				c = c.Replace (SqlCriteriaFilter.escapeChar + "]", "]");
				c = c.Replace (SqlCriteriaFilter.escapeChar + "^", "^");
				string e = "^" + c + "$";
				return e;
			}

			/// <summary>
			/// The right operand must be present and non-null, otherwise this throws. Its value is
			/// read once here, so the pattern stays fixed for later rows. Singleline lets ".*" from
			/// % span newlines.
			/// </summary>
			public override void Configure (ParameterSource c, Expression e, Expression i) {
				bool m = i.HasExpression () && !i.IsNull ();
				if (!m) {
					throw new Exception ("Absent LIKE pattern");
				}

				string p = i.GetValue ().ToString ();
				string u = this.ToRegex (p);
				this.pattern = new Regex (u, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}

			/// <summary>
			/// Only a null left value gives Unknown; the right side was already used in Configure.
			/// </summary>
			protected override bool EitherIsNull (DynamicValue c, DynamicValue e) {
				bool i = c.IsNull ();
				return i;
			}

			/// <summary>
			/// The left value's string form must match the whole anchored pattern, ignoring case.
			/// </summary>
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = this.pattern.IsMatch (c.GetValue ().ToString ()) ? TruthValue.True : TruthValue.False;
				return i;
			}

			private Regex pattern;

			public LikeMatcher () {
			}
		}

		/// <summary>
		/// Nulls never give Unknown here; a null left value makes CompareValues return False.
		/// </summary>
		private class InMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override bool EitherIsNull (DynamicValue c, DynamicValue e) {
				bool i = false;
				return i;
			}

			/// <summary>
			/// The right value must be an ExpressionGroup, otherwise the result is false. The scan
			/// stops at the first member that compares equal, and the finally block disposes the
			/// cursor even on that early return.
			/// </summary>
			protected virtual bool ContainsValue (DynamicValue c, DynamicValue e) {
				if (!(e is ExpressionGroup)) {
					return false;
				}

				ItemEnumerator<DynamicValue> v = ((ExpressionGroup) e).GetCursor ();
				try {
					while (v.MoveNext ()) {
						DynamicValue i = v.Current;
						if (i.Compare (c) == 0) {
							return true;
						}
					}

				} finally {
					if (v != null) {
						((System.IDisposable) v).Dispose ();
					}

				}

				return false;
			}

			/// <summary>
			/// For example, 3 IN (1, 3) gives True, and null IN (1, 3) gives False.
			/// </summary>
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = (c.IsNull () || !this.ContainsValue (c, e)) ? TruthValue.False : TruthValue.True;
				return i;
			}

			public InMatcher () {
			}

		}

		/// <summary>
		/// Unknown arises only when the subquery result itself is null. Membership goes to
		/// ValueSet, and the cast assumes the right value is one.
		/// </summary>
		private sealed class InSelectMatcher : SqlCriteriaFilter.InMatcher
		{
			protected override bool EitherIsNull (DynamicValue c, DynamicValue e) {
				bool i = e.IsNull ();
				return i;
			}

			protected override bool ContainsValue (DynamicValue c, DynamicValue e) {
				bool i = ((ValueSet) e).ContainsValue (c);
				return i;
			}

			public InSelectMatcher () {
			}

		}

		/// <summary>
		/// Reverses membership, but a null left value still gives False. A right value that is not
		/// a group contains nothing, so the result is True.
		/// </summary>
		private sealed class NotInMatcher : SqlCriteriaFilter.InMatcher
		{
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				TruthValue i = (c.IsNull () || this.ContainsValue (c, e)) ? TruthValue.False : TruthValue.True;
				return i;
			}

			public NotInMatcher () {
			}

		}

		/// <summary>
		/// Fallback for operators not mapped in the constructor: every non-shortcut evaluation
		/// yields Unknown, whether or not the operands are null.
		/// </summary>
		private sealed class AlwaysMatcher : SqlCriteriaFilter.ComparisonMatcher
		{
			protected override TruthValue CompareValues (DynamicValue c, DynamicValue e) {
				return TruthValue.Unknown;
			}

			public AlwaysMatcher () {
			}

		}

		private EvdeFen.Sql.SqlCriteria criteria;
		private SqlCriteriaFilter.ComparisonMatcher matcher;
		/// <summary>
		/// Alias of the joined table, null when there is no join or the join has no table; feeds
		/// IsSorted and GetSourceName.
		/// </summary>
		private string tableAlias;
		/// <summary>
		/// Grouping flag given by the creator and ORed into IsGrouped.
		/// </summary>
		private bool grouped;
		private static char escapeChar = '\\';
		/// <summary>
		/// Matches a single regex metacharacter: backslash, braces, parentheses, square brackets,
		/// dot, plus, star, question mark, caret, dollar or pipe.
		/// </summary>
		private static Regex specialChars = new Regex ("[\\\\\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");
		/// <summary>
		/// The IN-subquery check comes before the operator switch, so it overrides the operator.
		/// EQUAL and CONTAINS share exact equality.
		/// </summary>
		public SqlCriteriaFilter (SqlCriteria c, ColumnSource e, SqlJoin i, bool m) : base (c.GetOperatorAsString (), e) {
			this.criteria = c;
			this.AddReference (c);
			SqlTable p = (i == null) ? null : i.GetTable ();
			this.tableAlias = (p == null) ? null : p.GetAlias ();
			this.grouped = m;
			if (this.IsInSelect ()) {
				this.matcher = new SqlCriteriaFilter.InSelectMatcher ();
			} else {
				ComparisonType u = this.criteria.GetOperator ();
				if (u.Equals (ComparisonType.EQUAL) || u.Equals (ComparisonType.CONTAINS)) {
					this.matcher = new SqlCriteriaFilter.EqualMatcher ();
				} else if (u.Equals (ComparisonType.BIGGER)) {
					this.matcher = new SqlCriteriaFilter.GreaterThanMatcher ();
				} else if (u.Equals (ComparisonType.BIGGER_EQUAL)) {
					this.matcher = new SqlCriteriaFilter.GreaterOrEqualMatcher ();
				} else if (u.Equals (ComparisonType.SMALLER)) {
					this.matcher = new SqlCriteriaFilter.LessThanMatcher ();
				} else if (u.Equals (ComparisonType.SMALLER_EQUAL)) {
					this.matcher = new SqlCriteriaFilter.LessOrEqualMatcher ();
				} else if (u.Equals (ComparisonType.NOT_EQUAL)) {
					this.matcher = new SqlCriteriaFilter.NotEqualMatcher ();
				} else if (u.Equals (ComparisonType.IS)) {
					this.matcher = new SqlCriteriaFilter.IsNullMatcher ();
				} else if (u.Equals (ComparisonType.IS_NOT)) {
					this.matcher = new SqlCriteriaFilter.IsNotNullMatcher ();
				} else if (u.Equals (ComparisonType.LIKE)) {
					this.matcher = new SqlCriteriaFilter.LikeMatcher ();
				} else if (u.Equals (ComparisonType.IN)) {
					this.matcher = new SqlCriteriaFilter.InMatcher ();
				} else if (u.Equals (ComparisonType.NOT_IN)) {
					this.matcher = new SqlCriteriaFilter.NotInMatcher ();
				} else {
					this.matcher = new SqlCriteriaFilter.AlwaysMatcher ();
				}
			}
		}

		public ComparisonType GetOperator () {
			ComparisonType c = this.criteria.GetOperator ();
			return c;
		}

		public bool IsInSelect () {
			bool c = this.criteria is SqlConditionInSelect;
			return c;
		}

		/// <summary>
		/// Base preparation runs first, then the matcher. Passing this lets the matcher read this
		/// node's IsSorted and IsGrouped.
		/// </summary>
		public override void Prepare (IBindingSource c) {
			base.Prepare (c);
			this.matcher.Prepare (this, c.GetParameterSource (), this.GetLeft (), this.GetRight ());
		}

		public override bool HasNoRows () {
			bool c = true;
			return c;
		}

		public override bool IsGrouped () {
			bool c = base.IsGrouped () || this.grouped;
			return c;
		}

		/// <summary>
		/// A table alias alone counts as sorted, which in turn disables the matcher's alwaysTrue
		/// shortcut.
		/// </summary>
		public override bool IsSorted () {
			bool c = (this.tableAlias != null) || base.IsSorted ();
			return c;
		}

		public override string GetSourceName () {
			string c = this.tableAlias;
			return c;
		}

		/// <summary>
		/// For IN with a scalar subquery, the subquery's own SQL follows the left expression. If
		/// the subquery yields no SQL, "IN (NULL)" is used and the truth value is fixed to false;
		/// otherwise it stays null. Every other case builds the whole criterion with SqlBuilder.
		/// </summary>
		internal TriStateCondition BuildCondition (QueryPlanner c) {
			Expression e;
			bool? i;
			string m;
			TextBuilder p;
			SqlBuilder u;
			if (this.IsInSelect ()) {
				e = this.GetRight ();
				if (e is ScalarSubquery) {
					i = default (bool?);
					m = ((ScalarSubquery) e).GetSql (c);
					if (m == null) {
						i = new bool ? (false);
						m = "IN (NULL)";
					}

					p = new TextBuilder ();
					u = SqlBuilder.CreateBuilder ();
					p.Append (u.BuildExpr (this.criteria.GetLeft ()));
					p.Append (" ").Append (m);
					return new TriStateCondition (p.ToString (), i);
				}
			}

			return new TriStateCondition (SqlBuilder.CreateBuilder ().BuildCriteria (this.criteria));
		}

		protected override DynamicValue Apply (DynamicValue c, DynamicValue e) {
			DynamicValue i = this.matcher.Evaluate (c, e);
			return i;
		}

		/// <summary>
		/// Row-wise evaluation is identical to Apply, so both paths give the same truth values.
		/// </summary>
		protected override DynamicValue ApplyToRows (DynamicValue c, DynamicValue e) {
			DynamicValue i = this.Apply (c, e);
			return i;
		}

	}
}
