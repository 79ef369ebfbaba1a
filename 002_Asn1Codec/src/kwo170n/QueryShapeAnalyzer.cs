/*
 * Static checks on the shape of a query, used to decide whether it can be handled. CollectFields
 * flattens a query, or each part of a multi-part EFZ, into a list of StatementTable fields by
 * following J() for yW fields and S().Q() for yt fields. IsSupportedSelect screens the select
 * items. IsComplete, IsWhereChainValid, AreFieldsLinked and their helpers check that conditions
 * compare EFg or ERj columns and tie neighbouring fields together. No state is shared besides the
 * NO_TABLE constant.
 */
using System;

namespace kwo170n
{
    internal sealed class QueryShapeAnalyzer
    {
        /// <summary>
        /// `NO_TABLE`查询的表名
        /// </summary>
        protected internal const string NoTableQueryTable = "NO_TABLE_QUERY_TABLE";

        /// <summary>
        /// Returns the first candidate accepted for column, or null when none is accepted or the
        /// list is empty. If column is an Egi, the first candidate is taken with no comparison;
        /// otherwise a candidate is taken when StringTools.Fg holds between column.f() and the
        /// candidate's P().
        /// </summary>
        protected internal static ERj FindMatchingColumn(ERj column, CloneableList<ERj> candidates)
        {
            SqlExpressionNode found = null;
            var enumerator = candidates.g();
            try
            {
                while (enumerator.MoveNext())
                {
                    var candidate = enumerator.i;
                    if (column is Egi)
                    {
                        found = (ERj)candidate;
                        break;
                    }
                    else if (StringTools.Fg(column.f(), ((ERj)candidate).P()))
                    {
                        found = (ERj)candidate;
                        break;
                    }
                }
            }
            finally
            {
                if (enumerator != null) ((IDisposable)enumerator).Dispose();
            }
            return found as ERj;
        }

        /// <summary>
        /// Appends field and the fields reachable from it, depth first; a null field adds nothing.
        /// A yA field goes in as it is. A yW field goes in as it is only when yG also holds, and
        /// the walk then recurses into J(). Any other field is added as a new StatementTable built
        /// from f(), plus N() when yG holds. Finally, when yt holds, the walk goes on into S().Q().
        /// </summary>
        protected internal static void CollectFields(CloneableList<StatementTable> fields, StatementTable field)
        {
            if (field == null) return;

            if (field.yA())
            {
                fields.Add(field);
            }
            else if (field.yW())
            {
                if (field.yG())
                {
                    fields.Add(field);
                }
                // The J() chain is visited before the yt branch below, so those inner fields come
                // ahead of the S().Q() fields in the list.
                CollectFields(fields, field.J());
            }
            else if (field.yG())
            {
                // A new object is added here, so the list does not hold field itself in this case.
                fields.Add(new StatementTable(field.f(), field.N()));
            }
            else
            {
                fields.Add(new StatementTable(field.f()));
            }
            if (field.yt())
            {
                CollectFields(fields, field.S().Q());
            }
        }

        /// <summary>
        /// For an EFZ with more than one part, every part is collected in order. A part that is not
        /// a StatementTable becomes null through the as cast and is skipped by the null check.
        /// Otherwise only query.nk() is collected. The list is new and may be empty.
        /// </summary>
        protected internal static CloneableList<StatementTable> CollectFields(EFC query)
        {
            var fields = new CloneableList<StatementTable>();
            if (IsUnion(query))
            {
                var parts = ((EFZ)query).r();
                var enumerator = parts.g();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CollectFields(fields, enumerator.i as StatementTable);
                    }
                }
                finally
                {
                    if (enumerator != null) ((IDisposable)enumerator).Dispose();
                }
            }
            else
            {
                CollectFields(fields, query.nk());
            }
            return fields as CloneableList<StatementTable>;
        }

        /// <summary>
        /// True only for an EFZ whose r().v() is above 1. An EFZ with a single part counts as a
        /// plain query, so CollectFields reads its nk() instead.
        /// </summary>
        protected internal static bool IsUnion(EFC query)
        {
            bool isUnion = false;
            bool result;
            if (query is EFZ)
            {
                var union = (EFZ)query;
                if (union.r().v() > 1)
                {
                    isUnion = true;
                }
            }
            result = isUnion;
            return result;
        }

        /// <summary>
        /// Returns false at once when query.nz().v() is above 0. Otherwise every item of nt() is
        /// screened, and one unsupported item is enough to make the result false.
        /// </summary>
        protected internal static bool IsSupportedSelect(EFC query)
        {
            bool supported, unsupported;
            if (query.nz().v() <= 0)
            {
                // Both flags start false, so an empty list, or one holding only neutral items
                // (other calls, or an ERi on a real table), returns false.
                supported = unsupported = false;
                var items = query.nt();
                var enumerator = items.g();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var item = enumerator.i;
                        if (item is EFR)
                        {
                            var call = (EFR)item;
                            var name = call.f();
                            // A SUM, COUNT or COUNT_BIG call, checked on the name after
                            // StringTools.Kr, rejects the whole query immediately, even if other
                            // items were supported.
                            if (StringTools.Fb("SUM", StringTools.Kr(name)) || StringTools.Fb("COUNT", StringTools.Kr(name)) || StringTools.Fb("COUNT_BIG", StringTools.Kr(name as string)))
                            {
                                return false;
                            }
                            else if (Egp.m(name as string))
                            {
                                // A call whose name passes Egp.m counts as supported only when its
                                // first argument is an EgM.
                                var arguments = call.K();
                                if (arguments.u(0) is EgM) supported = true;
                                else unsupported = true;
                            }
                        }
                        else if (item is ERi)
                        {
                            // Supported when nk() is null or Fb holds for NoTableQueryTable and
                            // E(). The ERE cast runs only when nk() is non-null, because && stops
                            // early; otherwise the ERi sets neither flag.
                            if (!(query.nk() != null && !StringTools.Fb(NoTableQueryTable, ((ERE)query).E()))) supported = true;
                        }
                        else unsupported = true;
                    }
                }
                finally
                {
                    if (enumerator != null) ((IDisposable)enumerator).Dispose();
                }
                // Example: items [an Egp.m call with an EgM argument, an ERi with nk() null] leave
                // supported true and unsupported false, so the result is true; adding any other
                // item type makes it false.
                return unsupported ? false : supported;
            }
            else return false;
        }

        /// <summary>
        /// True when field, or any field reached by following S().Q() while yt holds, has yW; the
        /// walk stops at the first yW field.
        /// </summary>
        protected internal static bool ContainsFunction(StatementTable field)
        {
            bool contains = false;
            if (field.yW()) contains = true;
            else if (field.yt()) { var source = field.S(); contains = ContainsFunction(source.Q()); }
            return contains;
        }

        /// <summary>
        /// A yW field needs J() to be complete first. A yt field then needs source.w() to be null
        /// or accepted by MatchesJoinCondition, and the innermost argument of source.Q() must
        /// itself be complete. A field with neither flag is complete.
        /// </summary>
        protected internal static bool IsComplete(StatementTable field)
        {
            bool complete = false;
            if (field.yW())
            {
                complete = IsComplete(field.J());
            }
            else complete = true;
            if (complete)
            {
                if (field.yt())
                {
                    var source = field.S();
                    var target = field;
                    // For a yW field, the condition is checked against the end of the yt chain
                    // under J(), not against field itself.
                    if (field.yW()) target = GetInnermost(field.J());
                    var argument = GetInnerFunctionArgument(source.Q());
                    // MatchesJoinCondition gives false for anything that is not an ERX, null
                    // included, so the next line allows a missing condition separately.
                    var matches = MatchesJoinCondition(source.w(), target as StatementTable, argument);
                    complete = (source.w() == null || matches);
                    if (complete)
                    {
                        complete = IsComplete(argument);
                    }
                }
                else complete = true;
            }
            return complete;
        }

        /// <summary>
        /// Accepts only an ERX with EFg on both sides that ties left to one side and right to the
        /// other, in either order. The tie is made either by P() against the sides' D(), or by N()
        /// against the N() of the sides' no(). Example: left.P() Fb first.D() and right.P() Fb
        /// second.D() gives true.
        /// </summary>
        protected internal static bool MatchesJoinCondition(ERQ condition, StatementTable left, StatementTable right)
        {
            bool matches = false;
            if (condition is ERX)
            {
                if (IsColumnComparison(condition))
                {
                    var first = (EFg)((ERX)condition).Q();
                    var second = (EFg)((ERX)condition).J();
                    var byNameForward = (StringTools.Fb(left.P(), ((EFg)first).D()) && StringTools.Fb(right.P(), ((EFg)second).D()));
                    var byNameBackward = (StringTools.Fb(left.P(), ((EFg)second).D()) && StringTools.Fb(right.P(), ((EFg)first).D()));
                    var byFieldForward = (StringTools.Fb(left.N(), ((EFg)first).no().N()) && StringTools.Fb(right.N(), ((EFg)second).no().N()));
                    var byFieldBackward = (StringTools.Fb(left.N(), ((EFg)second).no().N()) && StringTools.Fb(right.N(), ((EFg)first).no().N()));
                    if (byNameForward || byNameBackward || byFieldForward || byFieldBackward)
                    {
                        matches = true;
                    }
                }
                return matches;
            }
            else return matches;
        }

        /// <summary>
        /// Walks source, then source.Q().S(), and so on until null, requiring IsColumnComparison on
        /// each w(). A null source is valid, and the walk stops at the first failure.
        /// </summary>
        protected internal static bool IsWhereChainValid(EFL source)
        {
            bool valid = true;
            if (source != null) { valid = IsColumnComparison(source.w()); if (valid) valid = IsWhereChainValid(source.Q().S()); }
            return valid;
        }

        /// <summary>
        /// An ERX passes only with EFg on both sides. An ERB with operator M passes without its
        /// operands being checked; any other ERB needs both v() and X() to pass. Any other
        /// condition, null included, passes.
        /// </summary>
        protected internal static bool IsColumnComparison(ERQ condition)
        {
            bool valid = true;
            if (condition is ERX)
            {
                var comparison = (ERX)condition;
                var first = comparison.Q();
                var second = comparison.J();
                if (!((first as SqlExpressionNode) is EFg && second is EFg))
                {
                    valid = false;
                }
            }
            else if (condition is ERB)
            {
                var logical = (ERB)condition;
                if (BooleanOperator.M == logical.T()) return true;
                valid = IsColumnComparison((ERQ)logical.v());
                if (valid) valid = IsColumnComparison((ERQ)logical.X());
            }
            return valid;
        }

        /// <summary>
        /// Checks the neighbouring pairs (0,1), (1,2), and so on with AreLinked, stopping at the
        /// first failure. Fewer than two fields means no pair is checked and the result is true.
        /// </summary>
        protected internal static bool AreFieldsLinked(ERQ condition, CloneableList<StatementTable> fields)
        {
            int index = 0;
            var linked = true;
            while (index + 1 < fields.v())
            {
                var left = fields.u(index);
                // ++index moves the window by one, so each field after the first is the right side
                // of one pair and the left side of the next.
                var right = fields.u(++index);
                linked = AreLinked(condition, left, right);
                if (!linked) break;
            }
            return linked;
        }

        /// <summary>
        /// For an ERB with operator t, the first operand is tried, then the second only if the
        /// first failed; each must be an ERQ passing IsColumnComparison. Any other ERB operator
        /// gives false. For an ERX column comparison, the outcome depends on which sides pass
        /// Egp.C, as the branches below show. Anything else gives false.
        /// </summary>
        protected internal static bool AreLinked(ERQ condition, StatementTable left, StatementTable right)
        {
            bool linked = false;
            if (condition is ERB)
            {
                var logical = (ERB)condition;
                if (BooleanOperator.t == logical.T())
                {
                    var first = logical.v();
                    var second = logical.X();
                    if (first is ERQ && IsColumnComparison((ERQ)first))
                    {
                        linked = AreLinked((ERQ)first, left, right);
                    }
                    if ((!linked) && second is ERQ && IsColumnComparison((ERQ)second))
                    {
                        linked = AreLinked((ERQ)second, left, right);
                    }
                }
            }
            else if (condition is ERX && IsColumnComparison(condition))
            {
                // Both sides pass Egp.C, so their N() values must match the comparison's columns.
                if (Egp.C(left) && Egp.C(right))
                {
                    linked = MatchesColumns((ERX)condition, left.N(), right.N());
                }
                else if (Egp.C(left))
                {
                    // Only one side passes Egp.C, so the other side must have yA; if neither
                    // passes, both need yA.
                    if (right.yA())
                    {
                        linked = true;
                    }
                }
                else if (Egp.C(right))
                {
                    if (left.yA())
                    {
                        linked = true;
                    }
                }
                else
                {
                    if (left.yA() && right.yA()) linked = true;
                }
            }
            return linked;
        }

        /// <summary>
        /// Both sides are cast to ERj, so a non-ERj side throws InvalidCastException. The result is
        /// true when StringTools.Fg accepts leftName against one side's D() and rightName against
        /// the other's, in either order.
        /// </summary>
        protected internal static bool MatchesColumns(ERX comparison, string leftName, string rightName)
        {
            bool matches = false;
            var first = (ERj)comparison.Q();
            var second = (ERj)comparison.J();
            if (StringTools.Fg(leftName, first.D()) && StringTools.Fg(rightName, second.D()))
            {
                matches = true;
            }
            else if (StringTools.Fg(leftName, second.D()) && StringTools.Fg(rightName, first.D()))
            {
                matches = true;
            }
            return matches;
        }

        /// <summary>
        /// Follows S().Q() while yt holds and returns the last field reached; a field without yt
        /// comes back unchanged.
        /// </summary>
        private static StatementTable GetInnermost(StatementTable field)
        {
            object current = field;
            if (field.yt())
            {
                var source = field.S();
                var inner = source.Q();
                current = GetInnermost(inner as StatementTable);
            }
            return (StatementTable)current;
        }

        /// <summary>
        /// Follows J() while yW holds and returns the first field without yW.
        /// </summary>
        private static StatementTable GetInnerFunctionArgument(StatementTable field)
        {
            object current = field;
            if (field.yW())
            {
                var argument = field.J();
                current = GetInnerFunctionArgument(argument);
            }
            return (StatementTable)current;
        }
    }
}
