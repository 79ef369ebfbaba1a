/*
 * Orders MIRORELItem objects for non-generic IComparer sorting, by one or more attribute keys,
 * each with its own direction and comparison kind. The constructor stores three parallel arrays;
 * Compare passes to DoCompare, which tries the keys in order and lets the first one that is not a
 * tie decide.
 */
using System;

namespace MelmeTro.FeedOps
{
	/// <summary>
	/// Comaprator class that can sort MIRORELItems.
	/// </summary>
	public partial class MIRORELItemSorter : System.Collections.IComparer {

		/// <summary>
		/// Codes used in the type array; a code matching none of these leaves that key as a tie.
		/// </summary>
		public const int DATE = 1;
		public const int TEXT_CASE_SENSITIVE = 2;
		public const int TEXT_CASE_INSENSITIVE = 3;
		public const int NUMBER = 4;

		/// <summary>
		/// Parallel to sortAscending and comparisonType: index i of each describes the same key, so
		/// those arrays need at least this array's length.
		/// </summary>
		private String[] sortelement;
		private bool[] sortAscending;
		private int[] comparisonType;

		public MIRORELItemSorter(String[] elem, bool[] sortAscending, int[] type) {

			this.sortelement = elem;
			this.sortAscending = sortAscending;
			this.comparisonType = type;
		}

		public int Compare(Object x, Object y) {

			try {
				return DoCompare(x, y);
			} catch (MIRORELException) {
				return -1;
			}
		}

		private int DoCompare(Object x, Object y) {

			if (x != null && y != null) {

				int res = 0;
				// res is always 0 when a pass begins, because any nonzero result breaks out. With
				// keys {"date","title"}, two items with equal dates are ordered by title.
				for (int i = 0; i < sortelement.Length; i++)  {

					String k = ((MIRORELItem)x).GetAttr(sortelement[i]);
					String l = ((MIRORELItem)y).GetAttr(sortelement[i]);

					if (k != null && l != null) {

						switch (comparisonType[i]) {

							case DATE:
								DateTime kdt = default(DateTime);
								bool kdtError = !MIRORELHttpModule.TryParseDate<string>(k, ref kdt, 236, 'é');
								DateTime ldt = default(DateTime);
								bool ldtError = !MIRORELHttpModule.TryParseDate<string>(l, ref ldt, 526, 'ȋ');
								// A value that fails to parse sorts before one that parses; two
								// failures tie.
								if (!kdtError && !ldtError) {
									res = Ciphers.Pkcs12AttributeSet.CompareDates(kdt, ldt, '̏', 832);
								} else if (kdtError && ldtError) {
									res = 0;
								} else {
									res = kdtError ? -1 : 1;
								}
								break;

							case TEXT_CASE_SENSITIVE:
								res = Ciphers.CatchKeyword.CompareText<string, string>(k, l, 667, 686);
								break;

							case TEXT_CASE_INSENSITIVE:
								res = Ciphers.CatchKeyword.CompareText<string, string>(Ciphers.CsvWriter.TransformValue<string>(k, 555, 561), Ciphers.CsvWriter.TransformValue<string>(l, 305, 299), 173, 152);
								break;

							case NUMBER:
								float kf = default(float);
								bool kfError = !Ciphers.DsaRawKey.TryParseFloat<string>(k, ref kf, 388, 386);
								float lf = default(float);
								bool lfError = !Ciphers.DsaRawKey.TryParseFloat<string>(l, ref lf, 1023, 1017);
								if (!kfError && !lfError) {
									if (kf > lf) {
										res =  1;
									} else if (kf == lf) {
										res =  0;
									} else {
										res = -1;
									}
								} else if (kfError && lfError) {
									res = 0;
								} else {
									res = kfError ? -1 : 1;
								}
								break;
						}
					} else if (k == null) {
						res = l == null ? 0 : -1;
					} else {
						res = 1;
					}
						
					// Negating after the null and parse handling means missing or unparseable
					// values come last in descending order.
					if (!sortAscending[i]) {
						res = res * -1;
					}
					if (res != 0) {
						break;
					}
				}
				return res;
			}

			// Null items sort before non-null items.
			if (x == null) {
				return y == null ? 0 : -1;
			} else {
				return 1;
			}
		}


		internal static int CompareStrings<T0, T1>(T1 first, T0 second, System.StringComparison comparison, short key1, int key2) where T0 : class where T1 : class {
			// Casts both arguments through object to string, then uses the given StringComparison.
			return string.Compare((string)(object)first, (string)(object)second, comparison);
		}

		internal static decimal ConvertToDecimal<T0>(T0 value, int key1, short key2) {
			return Convert.ToDecimal(value);
		}
	}
}
