/*
 * Orders IScriptItem objects by several columns in turn. Each column has its own direction and
 * sort type: 1 compares dates, 2 compares with HY.f, 3 compares with HY.f after both values pass
 * through Http2ConnectionState.T, and 4 compares floats. The first column giving a non-zero result
 * decides the order. Compare turns a ua thrown during comparison into -1.
 */
using System;
using System.Collections;
namespace kwo170n
{
	public partial class ngL : IComparer
	{
		/// <summary>
		/// The three arrays are indexed together by column position, so ascending and h must be at
		/// least as long as c.
		/// </summary>
		public ngL(string[] c, bool[] e, int[] h)
		{
			this.columns = c;
			this.ascending = e;
			this.sortTypes.K = h;
		}

		public int Compare(object c, object e)
		{
			int num;
			try
			{
				num = this.CompareItems(c, e);
			}
			catch (ua)
			{
				num = -1;
			}
			return num;
		}

		private int CompareItems(object c, object e)
		{
			int result = 0;
			// Null items sort before non-null items, and two nulls are equal.
			if (c != null && e != null)
			{
				int i = 0;
				while (i < this.columns.Length)
				{
					IComparable left = ((IScriptItem)c).YY(this.columns[i]);
					IComparable right = ((IScriptItem)e).YY(this.columns[i]);
					// Both values must be present to compare by type. A sort type other than 1 to
					// 4 leaves result at 0, so the next column decides.
					if (left is string && (string)right != null)
					{
						int sortType = this.sortTypes.K[i];
						switch (sortType)
						{
						case 1:
						{
							DateTime leftDate = default(DateTime);
							DateTime rightDate = default(DateTime);
							bool leftParsed = nnY.F<string>((string)left, ref leftDate, 1004, 983);
							bool rightParsed = nnY.F<string>((string)right, ref rightDate, 344, 355);
							if (leftParsed && rightParsed)
							{
								result = Rjd.x(leftDate, rightDate, 'Ĕ', 275);
							}
							else if (leftParsed || rightParsed)
							{
								// A value that parses sorts after one that does not. For example,
								// with type 1, a valid date against "n/a" gives 1.
								result = leftParsed ? 1 : -1;
							}
							else
							{
								result = 0;
							}
							break;
						}
						case 2:
							result = HY.f<string, string>((string)left, (string)right, 176, '\u008A');
							break;
						case 3:
							result = HY.f<string, string>(Http2ConnectionState.T<string>((string)left, 794, '̽'), Http2ConnectionState.T<string>((string)right, 329, 'Ů'), 788, '̮');
							break;
						case 4:
						{
							float leftNumber = 0f;
							float rightNumber = 0f;
							bool leftParsed = LY.R<string>((string)left, ref leftNumber, 225, '\u0089');
							bool rightParsed = LY.R<string>((string)right, ref rightNumber, 573, 'ɕ');
							if (leftParsed && rightParsed)
							{
								if (leftNumber > rightNumber)
								{
									result = 1;
								}
								else if (leftNumber == rightNumber)
								{
									result = 0;
								}
								else
								{
									result = -1;
								}
							}
							else if (leftParsed || rightParsed)
							{
								result = leftParsed ? 1 : -1;
							}
							else
							{
								result = 0;
							}
							break;
						}
						}
					}
					else if (left is string || (string)right != null)
					{
						result = ((string)left == null) ? -1 : 1;
					}
					else
					{
						result = 0;
					}
					// Descending columns flip the sign, including the missing-value results above.
					if (!this.ascending[i])
					{
						result *= -1;
					}
					if (result != 0)
					{
						break;
					}
					i++;
				}
			}
			else if (c != null || e != null)
			{
				result = (c == null) ? -1 : 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// These constants are the sort-type codes handled by the switch in CompareItems.
		/// </summary>
		public const int w = 1;

		public const int F = 2;

		public const int R = 3;

		public const int Q = 4;

		private string[] columns;

		private bool[] ascending;

		private RRH.j sortTypes = new RRH.j();
	}
}
