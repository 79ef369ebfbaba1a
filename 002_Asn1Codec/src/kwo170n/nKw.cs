/*
 * Turns a query object tree into SQL text fragments (select lists, conditions, ordering, grouping,
 * limit, offset, parameter lists and column lists), and lets derived classes prepare an operation
 * context bound to a connection. nLY is stateless. Its public methods test the runtime subtype of
 * the ERE argument and return empty text, "false" or null when the subtype or a needed part is
 * absent. Condition and select-list output comes from private recursive helpers that walk nested
 * AND/OR nodes and nested EFR arrays. Whole-query translation always goes through TranslateQuery,
 * which wraps any failure in ua. nLQ keeps one engine in G that it creates once and resets on each
 * later call to v.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace kwo170n {
	///<summary>Builds SQL clauses from a query object.</summary>
	class nLY {
		/// <summary>
		/// String keys naming query parts; each value is the plain part name, and nothing in nLY
		/// itself reads them.
		/// </summary>
		public const string Y = "Table";
		public const string v = "JoinTable";
		public const string dcl = "TempSelectTable";
		public const string T = "Query";
		public const string b = "InsertSelect";
		public const string s = "UpsertSelect";
		public const string n = "UpdateSelect";
		public const string o = "DeleteSelect";
		public const string dcm = "AliasedQuery";
		public const string k = "MSQuery";
		public const string R = "Criteria";
		public const string dcn = "Criteriaq";
		public const string e = "CriteriaTempDB";
		public const string dco = "OrderBy";
		public const string h = "OrderByq";
		public const string dcp = "GroupBy";
		public const string dcq = "GroupByq";
		public const string dcr = "Limit";
		public const string dcs = "Offset";
		public const string g = "SelectColumns";
		public const string M = "ParameterNames";
		public const string dct = "ParameterValues";
		public const string C = "ParameterDataTypes";
		public const string dcu = "IsJoin";
		public const string dcv = "IsSchemaOnly";
		public const string z = "NullUpdates";
		public const string vY = "BulkOperationColumns";
		public const string vv = "TempTableColumns";

		public string P(ERE query) {
			// Translates the query held by D() only for an EFv; u, L and i repeat this for EgH,
			// EgL and ERZ, and each returns null for any other subtype or a missing inner query.
			if (query is EFv && ((EFv)query).D() != null)
				return TranslateQuery(((EFv)query).D());
			return null;
		}

		public string u(ERE query) {
			if (query is EgH && ((EgH)query).D() != null)
				return TranslateQuery(((EgH)query).D());
			return null;
		}

		public string L(ERE query) {
			if (query is EgL && ((EgL)query).K() != null)
				return TranslateQuery(((EgL)query).K());
			return null;
		}

		public string i(ERE query) {
			if (query is ERZ && ((ERZ)query).K() != null)
				return TranslateQuery(((ERZ)query).K());
			return null;
		}

		/// <summary>
		/// Returns E() of the inner query, testing EFv, ERZ, EgL and EgH in that order, so the
		/// first matching subtype decides; stays an empty string if none match.
		/// </summary>
		public string r(ERE query) {
			string name = "";
			if (query is EFv && ((EFv)query).D() != null)
				name = ((EFv)query).D().E();
			else if (query is ERZ && ((ERZ)query).K() != null)
				name = ((ERZ)query).K().E();
			else if (query is EgL && ((EgL)query).K() != null)
				name = ((EgL)query).K().E();
			else if (query is EgH && ((EgH)query).D() != null)
				name = ((EgH)query).D().E();
			return name;
		}

		public string Q(ERE query) {
			return TranslateQuery(query);
		}

		/// <summary>
		/// Reformats text by parsing it with EFX.m and writing it back out with nij.j.Wp; any
		/// exception in either step returns the input unchanged rather than failing.
		/// </summary>
		public string y(string text) {
			try {
				var parsed = EFX.m(text);
				return nij.j.Wp(parsed);
			}
			catch (Exception) {
				return text;
			}
		}

		public string L(njg provider, ERE c) {
			// Builds the select list. ERi items are skipped. EFR items become either a function
			// call or their flattened columns, depending on provider.ep for this query's E() and
			// the array's f(). Other items are written by f(), comma-separated.
			var listToTranverse = new EF();

			if (c is EFZ && c.nt() != null) {
				var parserNameTrackerCollection = new nF();
				var enumerator = c.nt().g();
				try {
					while (enumerator.MoveNext()) {
						var InputObj = enumerator.i;
						if (InputObj is ERi)
							continue;
						if (InputObj is EFR) {
							var array = (EFR)InputObj;
							if (provider.ep(c.E(), array.f()))
								AppendArrayFunction(array, listToTranverse);
							else
								AppendArrayColumns(array, listToTranverse, parserNameTrackerCollection);
						}
						else {
							// parserNameTrackerCollection is shared with AppendArrayColumns, so a
							// name recorded in either place affects whether the RXu.K check skips
							// later items from both plain columns and flattened arrays.
							if (RXu.K<ArrayList, object>(parserNameTrackerCollection, InputObj.f(), 'ϱ', 967))
								continue;

							ListAddProxy.R<object, ArrayList>(parserNameTrackerCollection, InputObj.f(), 417, 450);
							if (listToTranverse.x > 0)
								listToTranverse.l(",");
							listToTranverse.l(InputObj.f());
						}
					}
				}
				finally {
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}
			}

			// Nothing was appended (no EFZ, no column list, or every item skipped), so the list
			// falls back to "*".
			if (listToTranverse.x == 0)
				listToTranverse.l("*");

			return listToTranverse.ToString();
		}

		/// <summary>
		/// Writes the condition tree through AppendCondition; enclosedInBrackets reaches it as
		/// pInfoIsFunction and decides whether column names are wrapped in [ ].
		/// </summary>
		public string K(ERE query, npw metaData, bool enclosedInBrackets) {
			var stringBuilder = new EF();
			if (query is EFZ && query.nU() != null)
				AppendCondition(query.nU(), stringBuilder, metaData, query.nt(), enclosedInBrackets);
			string s = nXk.Y<object>(stringBuilder, 759, 'ʺ');
			// AppendCondition opens and closes every node with parentheses, so once the text
			// measured by aR.h is longer than 2, Ek.M cuts it starting at position 1 and ending
			// one before the measured length.
			if (aR.h<string>(s, '\u0005', '`') > 2)
				s = Ek.M(s, 1, aR.h<string>(s, '̳', '͖') - 1);
			return s;
		}

		/// <summary>
		/// Same walk as K, but through AppendTypedCondition, which formats each operand according
		/// to the column data type from metaData and the dialect from nij.dmt.nA().
		/// </summary>
		public string S(ERE query, npw metaData) {
			var stringBuilder = new EF();
			if (query is EFZ && query.nU() != null)
				AppendTypedCondition(query.nU(), stringBuilder, nij.dmt.nA(), query.nt(), metaData);
			return nXk.Y<object>(stringBuilder, 198, '\u008B');
		}

		///<summary>Order By clause separated by comma.</summary>
		public string X(ERE query, bool enclosedInBrackets) {
			var sql = new EF();
			if (query is EFC) {
				var ordered = (EFC)query;
				if (ordered.nM() != null) {
					var seeder = 0;
					var enumerator = ordered.nM().g();
					try {
						while (enumerator.MoveNext()) {
							EFB column = enumerator.i;
							// seeder is zero only for the first column, so the separator goes
							// between entries and never in front, e.g. "[a] ASC, [b] DESC" with
							// brackets on.
							if (seeder++ != 0)
								sql.l(", ");
							if (enclosedInBrackets)
								sql.l(RvB.J<string, string, string>("[", column.S(), "]", 'ã', 213));
							else
								sql.l(column.S());
							// A D() value of 0 gives ASC; every other value gives DESC.
							sql.l(TwoPartConcatProxy.B<string, string>(" ", (int)column.D() == 0 ? "ASC" : "DESC", 'Ȼ', 555));
						}
					}
					finally {
						if (enumerator != null)
							((IDisposable)enumerator).Dispose();
					}
				}
			}

			return sql.ToString();
		}

		///<summary>Group By clause separated by comma.</summary>
		public string m(ERE query, bool enclosedInBrackets) {
			var sql = new EF();
			if (query is EFZ) {
				var grouped = (EFZ)query;
				if (grouped.nz() != null) {
					var seeder = 0;
					var enumerator = grouped.nz().g();
					try {
						while (enumerator.MoveNext()) {
							SqlExpressionNode item = enumerator.i;
							// Only ERj entries are written; other grouping nodes are skipped, and
							// because seeder is counted inside this branch a skipped node adds no
							// separator.
							if (item is ERj) {
								if (seeder++ != 0)
									sql.l(", ");
								if (enclosedInBrackets)
									sql.l(RvB.J<string, string, string>("[", ((ERj)item).f(), "]", 'ǣ', 469));
								else
									sql.l(((ERj)item).f());
							}
						}
					}
					finally {
						if (enumerator != null)
							((IDisposable)enumerator).Dispose();
					}
				}
			}

			return nXk.Y<object>(sql, 103, '*');
		}

		///<summary>Translate limit from the query object into an SQL clause.</summary>
		public string f(ERE query) {
			var ol = String.Empty;
			if (query is EFC) {
				// The query must be both EFC and EFZ; a negative v() (for example -1) leaves the
				// result empty, while 0 or more becomes its decimal text.
				if (query is EFZ && ((EFC)query).v() >= 0)
					ol = ConcatProxy.K<object, object>(String.Empty, ((EFC)query).v(), '\u0099', 'æ');
			}

			return ol;
		}

		///<summary>Translate offset from the query object into an SQL clause.</summary>
		public string H(ERE query) {
			var obj = String.Empty;
			if (query is EFC) {
				// Same rule as f, using w(): negative values give an empty string.
				if (query is EFZ && ((EFC)query).w() >= 0)
					obj = ConcatProxy.K<object, object>(String.Empty, ((EFC)query).w(), 'Ȏ', 'ɱ');
			}

			return obj;
		}

		/// <summary>
		/// Comma-joins S() of each parameter in list order; a null list gives an empty string and
		/// an empty list gives the same.
		/// </summary>
		public string E(StatementParameterList parameters) {
			var names = String.Empty;
			if (parameters == null)
				return names;
			for (var index = 0; index < parameters.v(); index++) {
				if (index > 0)
					names = TwoPartConcatProxy.B<string, string>(names, ",", '#', 51);
				var parameter = parameters.u(index);
				names = TwoPartConcatProxy.B<string, string>(names, ((StatementParameter)parameter).S(), 'ǀ', 464);
			}
			return names;
		}

		/// <summary>
		/// Collects a() of each parameter into an array of the list's size and joins it with
		/// StringTools.Kl.
		/// </summary>
		public string a(StatementParameterList parameters) {
			if (parameters == null)
				return String.Empty;
			var count = parameters.v();
			var values = new string[count];
			for (var index = 0; index < count; index++) {
				var parameter = parameters.u(index);
				values[index] = ((StatementParameter)parameter).a();
			}
			return StringTools.Kl(",", values, true);
		}

		/// <summary>
		/// Comma-joins the type text nwZ.T produces from each parameter's B(), in list order.
		/// </summary>
		public string w(StatementParameterList parameters) {
			var types = String.Empty;
			if (parameters == null)
				return types;
			for (var index = 0; index < parameters.v(); index++) {
				if (index > 0)
					types = TwoPartConcatProxy.B<string, string>(types, ",", '\u001D', 13);
				var parameter = parameters.u(index);
				types = TwoPartConcatProxy.B<string, string>(types, nwZ.T(((StatementParameter)parameter).B()), '̘', 776);
			}
			return types;
		}

		public string tj(ERE query) {
			// Only these six subtypes return their E(); anything else returns an empty string.
			if (query is EFZ || query is EFv || query is EgH || query is ERZ || query is EgL || query is EFd)
				return query.E();
			return String.Empty;
		}

		public string tt(ERE query) {
			var result = "false";
			// "true" only when nV() exists and holds at least one entry.
			if (query is EFZ && ((EFZ)query).nV() != null && ((EFZ)query).nV().v() > 0)
				result = "true";
			return result;
		}

		public string tM(ERE query) {
			var result = "false";
			// With no nV() entries the result is the literal "false"; otherwise it is the
			// comma-joined v() of each entry, so callers receive one of two different kinds of
			// text.
			if (query is EFZ && ((EFZ)query).nV() != null && ((EFZ)query).nV().v() > 0) {
				result = String.Empty;
				var enumerator = ((EFZ)query).nV().g();
				try {
					while (enumerator.MoveNext()) {
						EFL item = enumerator.i;
						// A comma goes in only after the result text already has content as
						// measured by aR.h.
						if (aR.h<string>(result, 'ɸ', 'ȝ') > 0)
							result = TwoPartConcatProxy.B<string, string>(result, ",", '̎', 798);
						result = TwoPartConcatProxy.B<string, string>(result, item.v(), '̎', 798);
					}
				}
				finally {
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		public string tx(ERE query) {
			var columns = new EF(200);
			if (query is EgL) {
				var table = (EgL)query;
				var enumerator = table.nt().g();
				try {
					while (enumerator.MoveNext()) {
						ERj column = enumerator.i;
						var include = false;
						// A column is listed when nd() is true, or when nG() is true and it has no
						// default value or a default whose v() is null. The cast to EgM throws if
						// nq() returns some other non-null node.
						if (column.nd()) {
							include = true;
						}
						else if (column.nG()) {
							var defaultValue = (EgM)column.nq();
							if (defaultValue == null || defaultValue.v() == null)
								include = true;
						}
						if (include) {
							if (columns.x > 0)
								columns.l(",");
							columns.l(column.f());
						}
					}
				}
				finally {
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}
			}
			return nXk.Y<object>(columns, 598, 'ț');
		}

		public string tP(ERE query) {
			CloneableList<string> names = null;
			// For EFv, EgL and EgH the names come from the outer query's L(), but for ERZ from the
			// inner K().L(); tu below uses the inner query in every case.
			if (query is EFv && ((EFv)query).D() != null)
				names = ((EFv)query).L();
			else if (query is EgL && ((EgL)query).K() != null)
				names = ((EgL)query).L();
			else if (query is EgH && ((EgH)query).D() != null)
				names = ((EgH)query).L();
			else if (query is ERZ && ((ERZ)query).K() != null)
				names = ((ERZ)query).K().L();
			if (names == null)
				return String.Empty;

			var columns = new EF();
			var enumerator = names.g();
			try {
				while (enumerator.MoveNext()) {
					string name = enumerator.i;
					if (columns.x > 0)
						columns.l(",");
					// Each name is wrapped in [ ] and joined with commas, e.g. a and b give
					// "[a],[b]".
					columns.l(RvB.J<string, string, string>("[", name, "]", '̴', 770));
				}
			}
			finally {
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}
			return nXk.Y<object>(columns, 673, 'ˬ');
		}

		public string tu(ERE query) {
			CloneableList<string> names = null;
			if (query is EFv && ((EFv)query).D() != null)
				names = ((EFv)query).D().L();
			else if (query is EgL && ((EgL)query).K() != null)
				names = ((EgL)query).K().L();
			else if (query is EgH && ((EgH)query).D() != null)
				names = ((EgH)query).D().L();
			else if (query is ERZ && ((ERZ)query).K() != null)
				names = ((ERZ)query).K().L();
			if (names == null)
				return String.Empty;

			var columns = new EF();
			var enumerator = names.g();
			try {
				while (enumerator.MoveNext()) {
					string name = enumerator.i;
					if (columns.x > 0)
						columns.l(",");
					columns.l(RvB.J<string, string, string>("[", name, "]", '\u0090', 166));
				}
			}
			finally {
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}
			return nXk.Y<object>(columns, 788, '͙');
		}

		/// <summary>
		/// Flattens an EFR into plain column names, recursing into nested EFR entries. Only ERj
		/// entries count, and each name is written only when the RXu.K check on the shared tracker
		/// is false, after which it is passed to the tracker.
		/// </summary>
		private void AppendArrayColumns(EFR originalArray, EF consolidatedColumns, nF arrayElementsTracker) {
			var enumerator = originalArray.K().g();
			try {
				while (enumerator.MoveNext()) {
					SqlExpressionNode item = enumerator.i;
					if (item is ERj) {
						var originalColumn = (ERj)item;
						if (originalColumn is EFR) {
							AppendArrayColumns((EFR)originalColumn, consolidatedColumns, arrayElementsTracker);
						}
						else if (!RXu.K<ArrayList, object>(arrayElementsTracker, originalColumn.f(), '˯', 729)) {
							ListAddProxy.R<object, ArrayList>(arrayElementsTracker, originalColumn.f(), 666, 761);
							if (consolidatedColumns.x > 0)
								consolidatedColumns.l(",");
							consolidatedColumns.l(originalColumn.f());
						}
					}
				}
			}
			finally {
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}
		}

		/// <summary>
		/// Writes the array as a call: a leading comma if the list already has content, then f()
		/// with "(", the comma-separated names of its ERj entries, and a closing ")".
		/// </summary>
		private void AppendArrayFunction(EFR inputCollection, EF selectCondition) {
			if (selectCondition.x > 0)
				selectCondition.l(",");
			var flag = true;
			selectCondition.l(TwoPartConcatProxy.B<string, string>(inputCollection.f(), "(", 'ȣ', 563));
			var enumerator = inputCollection.K().g();
			try {
				while (enumerator.MoveNext()) {
					SqlExpressionNode current = enumerator.i;
					if (current is ERj) {
						var column = (ERj)current;
						if (column is EFR) {
							selectCondition.l(TwoPartConcatProxy.B<string, string>(((EFR)column).f(), "(", 'ɒ', 578));
							AppendArrayFunction((EFR)column, selectCondition);
							selectCondition.l(")");
						}
						else {
							// flag is true only until the first plain column is written, so commas
							// go between arguments, e.g. entries b and c give "b,c".
							if (!flag)
								selectCondition.l(",");
							else
								flag = false;
							selectCondition.l(column.f());
						}
					}
				}
			}
			finally {
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}

			selectCondition.l(")");
		}

		private void AppendCondition(SqlExpressionNode expression, EF sqlBuilder, npw pInfo,
		                             CloneableList<ERj> sortAttributeList, bool pInfoIsFunction) {
			// ERB nodes become "(left AND right)" or "(left OR right)" through recursion on v()
			// and X(); for any other BooleanOperator value nothing is written between the
			// operands.
			if (expression is ERB) {
				var expressionAnd = (ERB)expression;
				sqlBuilder.l("(");
				AppendCondition(expressionAnd.v(), sqlBuilder, pInfo, sortAttributeList, pInfoIsFunction);
				sqlBuilder.l(" ");
				switch (expressionAnd.T()) {
					case BooleanOperator.t:
						sqlBuilder.l("AND ");
						break;
					case BooleanOperator.M:
						sqlBuilder.l("OR ");
						break;
				}

				AppendCondition(expressionAnd.X(), sqlBuilder, pInfo, sortAttributeList, pInfoIsFunction);
				sqlBuilder.l(")");
			}
			else {
				// Every non-ERB node must be an ERX; any other node type throws an
				// InvalidCastException here.
				var expressionGroup = (ERX)expression;
				string name = expressionGroup.O();
				var enumerator = sortAttributeList.g();
				try {
					// Swaps the condition's name for f() of each non-array column whose P() equals
					// it; the loop does not stop at a match, so a later match can replace an
					// earlier one.
					while (enumerator.MoveNext()) {
						ERj object0 = enumerator.i;
						if (!(object0 is EFR))
							if (StringEqualsProxy.Q<string, string>(object0.P(), name, 67, 121))
								name = object0.f();
					}
				}
				finally {
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}

				sqlBuilder.l("(");
				if (pInfoIsFunction)
					sqlBuilder.l(RvB.J<string, string, string>("[", name, "]", 'ˆ', 752));
				else
					sqlBuilder.l(name);
				// The operator text comes from WJ() through ResultColumn.F, with a space on each
				// side.
				sqlBuilder.l(" ").l(ResultColumn.F<string>(expressionGroup.WJ(), 357, 'Ř')).l(" ");
				SqlExpressionNode comparisonValue = expressionGroup.J();
				// When v() is set and the literal has a value, the literal is rebuilt with kind k,
				// or kind s when the metadata gives this column a SystemDataType other than
				// "string".
				if (expressionGroup.v()) {
					var object2 = (EgM)expressionGroup.J();
					if (object2 != null && object2.v() != null) {
						var type = SqlLiteralKind.k;
						var mappedColumnTypeName = "string";
						if (pInfo.v(name))
							mappedColumnTypeName = Http2ConnectionState.T<string>(pInfo.eq(name, "SystemDataType"), 530, 'ȵ');
						if (!StringEqualsProxy.Q<string, string>(mappedColumnTypeName, "string", 401, 427))
							type = SqlLiteralKind.s;
						comparisonValue = new EgM(type, object2.N());
					}
				}

				// Edd.m picks the EgM's own Q() text; every other value is converted with nn() and
				// formatted by EgS.Q, and a failure there becomes a ua.
				if (Edd.m(comparisonValue)) {
					sqlBuilder.l(((EgM)comparisonValue).Q());
				}
				else {
					try {
						sqlBuilder.l(EgS.Q(comparisonValue.nn()));
					}
					catch (Exception ex) {
						throw new ua("", vk.L(ex));
					}
				}

				sqlBuilder.l(")");
			}
		}

		private void AppendTypedCondition(SqlExpressionNode expression, EF sqlBuilder, EEi pInfo, CloneableList<ERj> sortAttributeList, npw metaData) {
			if (expression is ERB) {
				var expressionAnd = (ERB)expression;
				sqlBuilder.l("(");
				AppendTypedCondition(expressionAnd.v(), sqlBuilder, pInfo, sortAttributeList, metaData);
				sqlBuilder.l(" ");
				switch (expressionAnd.T()) {
					case BooleanOperator.t:
						sqlBuilder.l("AND ");
						break;
					case BooleanOperator.M:
						sqlBuilder.l("OR ");
						break;
				}

				AppendTypedCondition(expressionAnd.X(), sqlBuilder, pInfo, sortAttributeList, metaData);
				sqlBuilder.l(")");
			}
			else {
				var expressionGroup = (ERX)expression;
				// Q() must be an ERj; its f() is then mapped through sortAttributeList as in
				// AppendCondition, but only while the name is not null.
				string infoWithMetaData = ((ERj)expressionGroup.Q()).f();
				var enumerator = sortAttributeList.g();
				try {
					while (enumerator.MoveNext()) {
						ERj object0 = enumerator.i;
						if (!(object0 is EFR) && infoWithMetaData != null &&
						    StringEqualsProxy.Q<string, string>(infoWithMetaData, object0.P(), 170, 144))
							infoWithMetaData = object0.f();
					}
				}
				finally {
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}

				// Type code 16 is used unless metaData knows the column, in which case jG supplies
				// the code that decides operand formatting.
				var binaryDataType = 16;
				if (metaData.v(infoWithMetaData))
					binaryDataType = metaData.jG(infoWithMetaData);
				sqlBuilder.l("(");
				AppendLeftOperand(expressionGroup, sqlBuilder, pInfo, binaryDataType);
				// The operator and right operand are written only when WJ() is present and aR.h
				// gives more than zero for it; otherwise the group holds only the left operand.
				if (expressionGroup.WJ() != null && aR.h<string>(expressionGroup.WJ(), 'ȹ', 'ɜ') > 0) {
					sqlBuilder.l(" ").l(ResultColumn.F<string>(expressionGroup.WJ(), 357, 'Ř')).l(" ");
					AppendRightOperand(expressionGroup, sqlBuilder, expressionGroup.J(), pInfo, binaryDataType);
				}

				sqlBuilder.l(")");
			}
		}

		private void AppendLeftOperand(ERX expression, EF container, EEi dialect, int dataType) {
			// An EFR operand is rendered by a fresh nTw from nTw.P(): qx receives the node and L()
			// gives the text. Failures in either step become ua.
			if (expression.Q() is EFR) {
				nTw builder = null;
				try {
					builder = nTw.P();
					builder.qx(expression.Q());
				}
				catch (Exception ex) {
					throw new ua("", vk.L(ex));
				}

				try {
					container.l(builder.L());
				}
				catch (Exception ex) {
					throw new ua("", vk.L(ex));
				}
				return;
			}

			if (expression.i()) {
				container.l(((EgM)expression.Q()).S(dialect));
				return;
			}

			ICopyable eEa = null;
			try {
				eEa = expression.Q().nn();
			}
			catch (Exception ex) {
				throw new ua("", vk.L(ex));
			}

			// With type code 17, the left side is wrapped in time(...) unless v() is set or the
			// right side is an EFR.
			if (dataType == 17 && !expression.v() && !(expression.J() is EFR)) {
				container.l(RvB.J<string, string, string>("time(", EgS.g(eEa as SqlLiteral, dialect), ")", 'ȵ', 515));
				return;
			}

			container.l(EgS.g((SqlLiteral)eEa, dialect));
		}

		private void AppendRightOperand(ERX expression, EF container, SqlExpressionNode value, EEi dialect, int dataType) {
			// An EFR right side is rendered by a fresh nTw, and the result of qx is appended
			// directly.
			if (expression.J() is EFR) {
				nTw builder = null;
				try {
					builder = nTw.P();
					container.l(builder.qx(expression.J()));
					return;
				}
				catch (Exception ex) {
					throw new ua("", vk.L(ex));
				}
			}

			if (Edd.m(value)) {
				container.l(((EgM)value).S(dialect));
			}
			else {
				ICopyable eEa = null;
				try {
					eEa = value.nn();
				}
				catch (Exception ex) {
					throw new ua("", vk.L(ex));
				}

				var eXMaybe = eEa as SqlLiteral;
				switch (dataType) {
					// Type code 3 turns the literal into the quoted text 'true' or 'false'
					// according to S(false), written with T("").
					case 3: {
						try {
							eXMaybe = new SqlLiteral(SqlLiteralKind.F, ((SqlLiteral)eEa).S(false) ? "'true'" : "'false'");
						}
						catch (Exception ex) {
							throw new ua("", vk.L(ex));
						}

						container.l(eXMaybe.T(""));

						break;
					}
					case 6:
					case 5:
					// Codes 5, 6 and 17 parse the literal text with EHa.f. Code 17 is reformatted
					// with the pattern yyyy-MM-dd'T'HH:mm:ss inside time('...'), and the others
					// with lv("") through EgS.g.
					case 17: {
						var xT = EHa.f((eEa as SqlLiteral).T(""));
						if (dataType == 17) {
							eXMaybe = new SqlLiteral(SqlLiteralKind.k, ((EHa)xT).lv("yyyy-MM-dd'T'HH:mm:ss"));
							container.l(RvB.J<string, string, string>("time('", eXMaybe.T(""), "')", 'B', 116));
							break;
						}

						eXMaybe = new SqlLiteral(SqlLiteralKind.k, ((EHa)xT).lv(""));
						container.l(EgS.g(eXMaybe, dialect));
						break;
					}
					default:
						container.l(EgS.g(eEa as SqlLiteral, dialect));
						break;
				}
			}
		}

		/// <summary>
		/// Every whole-query translation goes through an nTw built with the FQ option from
		/// ProcessOptions.A; any exception is rethrown as ua carrying the vk.L result of the
		/// original.
		/// </summary>
		private string TranslateQuery(ERE query) {
			string sql;
			try {
				sql = nTw.K(ProcessOptions.A.Q(OptionKey.FQ)).qf(query);
			}
			catch (Exception ex) {
				throw new ua("", vk.L(ex));
			}

			return sql;
		}
	}

	abstract class nLQ : nLa {
		/// <summary>
		/// Engine shared by every call to v on this instance: it is created from the first
		/// connection passed in and only reset after that.
		/// </summary>
		protected internal MelmeTro.MIRORELEngine G;

		/// <summary>
		/// Derived classes produce an Eg from a connection, a column description and a script item.
		/// </summary>
		public abstract Eg lz(nvL connection, ColumnDescription input, IScriptItem output);

		/// <summary>
		/// Creates the engine on first use and resets it on later calls, so each returned context
		/// starts from a reset engine. The connection b is stored under "connection" and also
		/// wrapped in the single nvY special item; a later call replaces both while keeping the
		/// engine first built from the earlier connection.
		/// </summary>
		protected internal IOperationContext v(nvL b) {
			if (G == null) {
				G = nTv.i(b);
			}
			else {
				G.Reset();
			}

			var o = G.GetContext();
			(o as IOperationContext).O().cty.i = true;
			(o as IOperationContext).O().cty.W = true;
			(o as IOperationContext).xe("connection", b);
			var array = new nRQ[1];
			array[0] = new nvY(b);
			G.SetSpecialItems(array);
			var cntxt = (IOperationContext)o;

			return cntxt;
		}
	}
}
