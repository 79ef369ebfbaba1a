/*
 * Parses SQL column definitions from an EgS token stream and formats them back into text. In this
 * code S() consumes and returns the next token, while g() only looks at it. Parsing reads the
 * column name, then the type name through ej with an optional parameter list of size and scale,
 * then an optional PRIMARY KEY. L and eb go the other way and render a ColumnDeclaration as text.
 */
using System.Collections;
using kwo170n;

namespace kwo170n
{
	/// <summary>
	/// Various database type parsers
	/// </summary>
	internal sealed class nTB
	{
		/// <summary>
		/// Splits the typeDefinition string into Size and Scale parameters
		/// </summary>
		public static ParsedTypeName ej(EgS tokens,string[] knownTypes)
		{
			object token = tokens.S();
			string typeName = null;
			// Without a list of known types, the first token's text is taken as the type name as
			// is.
			if (null == knownTypes)
			{
				typeName = ((Egd)token).G;
			}
			else
			{
				object next = tokens.g();
				string singleMatch = null;
				string compoundMatch = null;
				for (int n = 0; n < knownTypes.Length; n++)
				{
					string candidate = knownTypes[n];
					// Candidates that pass the space test are compound names. They are compared
					// with the current token and the peeked next token joined around a space. On a
					// match the next token is consumed and the search stops.
					if (MelmeTro.OdataOps.DeleteTable.t<string, string>(candidate, " ", 508, 438) > 0)
					{
						if (StringTools.Fb(candidate, RvB.J<string, string, string>(((Egd)token).G, " ", ((Egd)next).G, 'ź', 332)))
						{
							compoundMatch = candidate;
							tokens.S();
							break;
						}
					}
					else if (StringTools.Fb(((Egd)token).G, candidate))
					{
						singleMatch = candidate;
					}
				}
				// A compound match wins over a single-word match. The single match keeps the last
				// matching candidate in the list.
				typeName = (compoundMatch != null) ? compoundMatch : singleMatch;
			}
			if (typeName == null)
			{
				// Reached when no known type matched the token.
				throw new ua("DialectUtilities", "Invalid data type formatter.");
			}
			token = tokens.g();
			ng<string> values = new ng<string>();
			// A peeked "(" opens the parameter list. Every token up to ")" becomes a parameter and
			// commas are skipped, so "(10, 2)" yields ["10", "2"].
			if (EwT.t<object, object>(token as Egd, "(", 9, 52))
			{
				tokens.S();
				// The loop also stops when tokens.v() is true, keeping the values read so far.
				while (!tokens.v())
				{
					token = tokens.S();
					// A token of kind Edk.j inside the list is rejected with the same error.
					if (((Egd)token).F == Edk.j)
					{
						throw new ua("DialectUtilities", "Invalid data type formatter.");
					}
					// A comma is skipped by reading the token after it, so a ")" right after a
					// comma still ends the list.
					if (EwT.t<object, object>((Egd)token, ",", 876, 849))
					{
						token = tokens.S();
					}
					if (EwT.t<object, object>((Egd)token, ")", 692, 649))
					{
						break;
					}
					values.Add((token as Egd).G);
				}
			}
			// S reads the Length of this array to choose the size and scale.
			return new ParsedTypeName(typeName, (string[])values.p(typeof(string)));
		}

		/// <summary>
		/// Combines Name, Size, and Scale strings into a type definition.
		/// </summary>
		public static string L(string sqlType,string size,string scale)
		{
			object result;
			// If StringTools.jd holds for size, the bare type is returned and any scale is
			// ignored. Otherwise the pieces are joined, so ("DECIMAL","10","") gives "DECIMAL(10)"
			// and ("DECIMAL","10","2") gives "DECIMAL(10,2)".
			if (StringTools.jd(size))
			{
				result = sqlType;
			}
			else if (StringTools.jd(scale))
			{
				result = FL.t<string, string, string, string>(sqlType, "(", size, ")", 224, '´');
			}
			else
			{
				result = EkR.f(new string[] { sqlType, "(", size, ",", scale, ")" }, 'ɴ', 594);
			}
			return (string)result;
		}

		/// <summary>
		/// Returns a valid SQL version of this specified column
		/// </summary>
		public static string eb(ColumnDeclaration column,EEi emitter)
		{
			EF builder = new EF();
			// The column name is decorated by Edg.P and then the emitter's r, and each part is
			// preceded by a space.
			builder.l(" ").l(emitter.r(Edg.P(column.R, emitter)));
			builder.l(" ").l(nTB.L(column.p, column.v, column.n));
			// PRIMARY KEY is written only when H is set, which matches what S reads back.
			if (column.H)
			{
				builder.l(" PRIMARY KEY");
			}
			object result = nXk.Y<object>(builder, 815, '͢');
			return result as string;
		}

		/// <summary>
		/// Parses the specified column object into the class structure
		/// </summary>
		public static ColumnDeclaration S(EgS tokens,string[] knownTypes,njv dialect)
		{
			// The first token is the column name, unquoted through es.
			object token = tokens.S();
			object column = new ColumnDeclaration();
			((ColumnDeclaration)column).R = nTB.es(token as Egd, dialect);
			object type = nTB.ej(tokens, knownTypes);
			((ColumnDeclaration)column).p = ((ParsedTypeName)type).UG();
			// The first type parameter becomes the size v and the second the scale n; any further
			// parameters are ignored.
			if (((ParsedTypeName)type).Ud().Length >= 1)
			{
				(column as ColumnDeclaration).v = ((ParsedTypeName)type).Ud()[0];
			}
			if (((ParsedTypeName)type).Ud().Length >= 2)
			{
				(column as ColumnDeclaration).n = ((ParsedTypeName)type).Ud()[1];
			}
			token = tokens.g();
			// After a peeked PRIMARY, that token is consumed and tokens.u is called with "KEY"
			// before the column is flagged.
			if (EwT.t<object, object>((Egd)token, "PRIMARY", 796, 801))
			{
				tokens.S();
				tokens.u("KEY");
				(column as ColumnDeclaration).H = true;
			}
			return (ColumnDeclaration)column;
		}

		/// <summary>
		/// Parses the column name and return non quoted string.
		/// </summary>
		public static string es(Egd columnName,njv dialect)
		{
			object unquoted = null;
			if (dialect != null)
			{
				// With no dialect, or when StringTools.jd holds for the dialect's UI result, the
				// raw token text is used instead.
				unquoted = dialect.UI(columnName);
			}
			object result;
			if (StringTools.jd(unquoted as string))
			{
				result = columnName.G;
			}
			else
			{
				result = (string)unquoted;
			}
			return (string)result;
		}

		/// <summary>
		/// Decorates a column within a Group by statement.
		/// </summary>
		public static string eh(string columnName,EEi emitter)
		{
			// Applies the same name decoration that eb uses for column names.
			object result = emitter.r(Edg.P(columnName, emitter));
			return (string)result;
		}

		/// <summary>
		/// Hashtable.Add throws on a duplicate key.
		/// </summary>
		internal static void F<T0,T1,T2>(T1 table,T0 key,T2 value,short keyA,short keyB) where T1 : System.Collections.Hashtable
		{
			table.Add((object)key, (object)value);
		}
	}
}
