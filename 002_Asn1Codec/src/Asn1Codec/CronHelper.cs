/*
 * String helpers for the cron code: an emptiness test, a split that normalizes the whole string
 * and then each piece, and an integer parse in a throwing and a non-throwing form.
 */
namespace Asn1Codec {
using System;
using MelmeTro.help.odata;

internal sealed class CronHelper {
	/**
	 * Returns true if the string is null or empty.
	 */
	public static bool IsEmpty(string str) {
		return (str == null || ValueHelper.MeasureStringLength<string>(str, 776, 797) <= 0);
	}
	public static string[] SplitValues(string s, bool r, string space) {
		// A null input gives null rather than an empty array, and when r is true empty pieces are
		// dropped from the result.
		if (s == null) return null;

		s = IfHelpPage.NormalizeValue<string>(s, 895, '̝');
		string[] res = UsageStats.SplitText(s, new string[]{space}, (r ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None), 287, 350);
		for (int i=0; i<res.Length; ++i) {
			res[i] = IfHelpPage.NormalizeValue<string>(res[i], 343, 'ĵ');
		}
		return res;
	}
	public static int ParseInt(string str) {
		try {
			return IntParser.A<string>(str, 'ʳ', 652);
		} catch(Exception nfe) {
			// Any failure is rethrown as a plain Exception whose message names the offending
			// input.
			throw new Exception("The value " + str + " is not a valid integer.");
		}
	}
  public static bool IsInteger(string str) {
    try {
      IntParser.A<string>(str, 'ɵ', 586);
      return true;
    } catch(Exception nfe) {
      return false;
    }
  }
}
}
