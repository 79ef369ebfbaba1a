/*
 * Finds the 1-based position where a SQL-style pattern first matches a string by turning the
 * pattern into a .NET regular expression. A leading or trailing % decides the anchoring, and the
 * rest of the pattern is escaped. Each _ then becomes .+, and a match returns its index plus one,
 * while no match returns 0.
 */
using System;
using System.Text.RegularExpressions;
using MelmeTro;
using Asn1Codec;

namespace EvdeFen.Functions
{
	public class PATINDEX : DbFunction
	{
		public PATINDEX() : base("PATINDEX", 11, 1, 2) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null || DbFunction.Converter.GetValueAsString(parameters[0], null).Length <= 0) { return null; }

			IConvertible pattern = DbFunction.Converter.GetValueAsString(parameters[0], null);

			bool beginsWithWildcard = false;
			bool endsWithWildcard = false;

			if (pattern.ToString().StartsWith("%")) {
				beginsWithWildcard = true;
			}

			if (pattern.ToString().EndsWith("%")) {
				endsWithWildcard = true;
			}

			// With % at both ends the pattern can match anywhere: %ab_% becomes ab.+, which
			// matches xxabcd at index 2 and gives 3.
			if (beginsWithWildcard && endsWithWildcard) {
				pattern = Regex.Escape(pattern.ToString().Substring(1, pattern.ToString().Length - 1 - 1));
			} else if (beginsWithWildcard) {
				// With only a leading %, the match is anchored to the end, so %abc becomes abc$.
				pattern = Regex.Escape(pattern.ToString().Substring(pattern.ToString().IndexOf("%") + 1)) + "$";
			} else if (endsWithWildcard) {
				pattern = "^" + Regex.Escape(pattern.ToString().Substring(0, pattern.ToString().LastIndexOf("%")));
			}else {
				// A pattern with no % at either end returns 0 without searching.
				return 0;
			}

			TextBuilder regex = new TextBuilder();

			for (int i = 0; (i < pattern.ToString().Length); i++) {
				char current = pattern.ToString()[i];
				if (current == '_') {
					regex.Append(".+");
				} else {
					regex.Append(current);
				}
			}

			pattern = regex.ToString();

			Regex r = new Regex(pattern as string, RegexOptions.Singleline);
			Match m = r.Match(DbFunction.Converter.GetValueAsString(parameters[1], null));

			if (m.Success) {
				return m.Index + 1;
			} else {
				return 0;
			}
		}
	}
}
