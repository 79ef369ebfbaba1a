/*
 * Rewrites query expressions so that column references carry normalized names. Visit replaces each
 * EFg with a copy named by S, which can strip vowels, keep the name under a length limit and add a
 * numeric suffix when the name collides with another of the same table. Results are cached per
 * table-qualified column. The same cache is the set checked for collisions, so names from earlier
 * visits block later ones. T and f set the limit and the vowel option before visiting.
 */
using System;
using System.Collections;

namespace kwo170n
{
	internal class nHQ : nvg
	{
		public nHQ()
		{
			this.columnNameCache = new nn<string, string>();
		}

		public void T(int maxLength)
		{
			this.options.A = maxLength;
		}

		public void f(bool normalizeCapsVowels)
		{
			this.removeVowels = normalizeCapsVowels;
		}

		protected override ERj Visit(ERj expression)
		{
			ISqlVisitable result;
			if (expression is EFg)
			{
				ICopyable source = expression.no();
				StatementTable table = (StatementTable)dbg.Ws(source is StatementTable ? ((StatementTable)source).f() : null);
				string column = expression.f() as string;
				string key = StringTools.Kb(FL.t<string, string, string, string>(table.L(), "[", column, "]", 755, 'ʧ'));
				string columnName;
				// A cache hit returns the earlier result, so a repeated column is never compared
				// against its own entry.
				if (OrdinalKeyList.b<object, Hashtable>(this.columnNameCache, key, 350, 'Ś'))
				{
					columnName = this.columnNameCache.e(key);
				}
				else
				{
					columnName = nHQ.S(this.columnNameCache, table, column, this.options.A, this.removeVowels);
					this.columnNameCache.t(key, columnName);
				}
				// Only expressions listed by dbg.nt() keep their P() value in the rebuilt node.
				if (dbg.nt().IndexOf(expression) > -1)
				{
					result = new EFg(expression.no(), columnName, expression.P(), expression.nq());
				}
				else
				{
					result = new EFg(expression.no(), columnName, expression.nq());
				}
			}
			else if (expression is EgE)
			{
				EFC query = (EFC)((EgR)expression.nj()).v().nY();
				// A new EgE is built only when O returns true for the subquery, and otherwise the
				// original node is kept.
				if (this.O(new EFX(query)))
				{
					result = new EgE(expression.P(), new EgR(query));
				}
				else
				{
					result = expression;
				}
			}
			else
			{
				result = base.Visit(expression);
			}
			return result as ERj;
		}

		public static string S(nn<string, string> normalizedNames, StatementTable gf, string column, int maxLength, bool normalizeCapsVowels)
		{
			string text = column;
			if (normalizeCapsVowels)
			{
				foreach (string vowel in nHQ.vowels)
				{
					text = jO.G<string, string, string>(text, vowel, "", 173, '²');
				}
			}
			// One character is held back: passing 10 gives a working limit of 9. Passing 0 or 1
			// leaves it non-positive, which disables the cut and gives ResolveConflict unlimited
			// room.
			maxLength--;
			if (maxLength > 0 && aR.h<string>(text, 'ª', 'Ï') > maxLength)
			{
				text = Ek.M(text, 0, maxLength);
			}
			if (nHQ.IsNameConflicting(normalizedNames, gf, text))
			{
				text = nHQ.ResolveConflict(normalizedNames, gf, text, maxLength);
				if (text == null)
				{
					string sourceName = "ColumnNameNormalizer";
					string message = "Can not resolve the conflicted column '{0}'.";
					string[] array = new string[1];
					array[0] = column;
					throw new ua(sourceName, StringTools.RO(message, array));
				}
			}
			return text;
		}

		private static bool IsNameConflicting(nn<string, string> normalizedNames, StatementTable gf, string normName)
		{
			if (normalizedNames != null)
			{
				string prefix = StringTools.Kb(TwoPartConcatProxy.B<string, string>(gf.L(), "[", '\u0003', 19));
				a keys = (a)normalizedNames.c();
				while (keys.l())
				{
					string key = (string)keys.A();
					// A hit needs a cached key that starts with this table's prefix and maps to
					// the same normalized name. A null map never conflicts.
					if (StringTools.Fb(normName, normalizedNames.e(key)) && aR.h<string>(key, 'π', 'Υ') > aR.h<string>(prefix, '͟', '̺'))
					{
						string keyPrefix = Ek.M(key, 0, aR.h<string>(prefix, 'Ĩ', 'ō'));
						if (StringTools.Fb(prefix, keyPrefix))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tries to resolve the given conflicting name into a name that does not conflict with any other
		/// column names of the same table.
		/// </summary>
		/// <returns>A non-conflicting name, or NULL if the given name can not be resolved.</returns>
		private static string ResolveConflict(nn<string, string> normalizedNames, StatementTable gf, string normName, int maxLength)
		{
			if (StringTools.jd(normName))
			{
				return null;
			}
			// Each round drops the last character and then tries suffixes 0, 1, 2 and so on. Once
			// the suffix text no longer fits the room left, it recurses on the shorter stem, until
			// a free name fits or the stem is empty and null comes back.
			string baseName = Ek.M(normName, 0, aR.h<string>(normName, 'Ș', 'ɽ') - 1);
			int available = maxLength > 0 ? maxLength - aR.h<string>(baseName, 'ǯ', 'Ɗ') : int.MaxValue;
			for (int suffix = 0; ; suffix++)
			{
				if (aR.h<string>(ConcatProxy.K<object, object>(suffix, "", 'ʶ', 'ˉ'), 'Ǹ', 'Ɲ') > available)
				{
					return nHQ.ResolveConflict(normalizedNames, gf, baseName, maxLength);
				}
				if (!nHQ.IsNameConflicting(normalizedNames, gf, ConcatProxy.K<object, object>(baseName, suffix, 'Ç', '¸')))
				{
					return string.Concat(baseName, suffix);
				}
			}
		}

		/// <summary>
		/// Both cases are listed, and "y" counts as a vowel.
		/// </summary>
		private static string[] vowels = new string[]
		{
			"a",
			"e",
			"i",
			"o",
			"u",
			"y",
			"A",
			"E",
			"I",
			"O",
			"U",
			"Y"
		};

		private bool removeVowels;

		// Normalized column names, keyed by the table-qualified column name.
		private nn<string, string> columnNameCache;

		private JsonWriterState.q options = new JsonWriterState.q();
	}
}
