/*
 * Holds an English-to-Japanese table for the error messages raised by the SQL function classes,
 * and exposes a shared Default instance. The static Format and CreateException helpers pass
 * Default, together with the message and its arguments, to Localizer. Localize swaps in the
 * Japanese text only when the culture is the Japanese one and the exact English message is a key;
 * otherwise it returns the message as given.
 */
using System;
using System.Collections.Generic;
namespace SqlFunctions
{
	internal class ErrorMessages2 : ITranslator
	{
		/// <summary>
		/// Keys are the exact English message text, with placeholders such as [{0}] included. A
		/// lookup must match character for character, so a reworded message in a function class
		/// falls back to English.
		/// </summary>
		private Dictionary<string, string> translations = null;
		protected internal ErrorMessages2()
		{
			// Entries are added with the indexer, so a key written twice keeps its last value
			// instead of throwing. For example, the second assignment for "You must set at least
			// two parameters." replaces the first.
			this.translations = new Dictionary<string, string>();
			this.translations["You must set one parameter."] = "1つのパラメータを設定する必要があります。";
			this.translations["You must provide an integer. Provided [{0}]."] = "整数を設定する必要があります。[{0}]が提供されています。";
			this.translations["The value is not a valid datetime. Provided [{0}]."] = "値は有効な日時文字列ではありません。[{0}]が提供されています。";
			this.translations["Invalid date part string [{0}]."] = "datepartの文字列が無効です。[{0}]。";
			this.translations["At least one parameter is required."] = "少なくとも1つのパラメータを設定する必要があります。";
			this.translations["You must set three parameters."] = "3つのパラメータを設定する必要があります。";
			this.translations["The value is not a valid datetime. Provided [{0}]."] = "値は有効な日時ではありません。[{0}]が提供されています。";
			this.translations["Year is not yet supported."] = "年はまだサポートされていません。";
			this.translations["Quarter is not yet supported."] = "四半期はまだサポートされていません。";
			this.translations["Month is not yet supported."] = "月はまだサポートされていません。";
			this.translations["Dayofyear is not yet supported."] = "年間積算日はまだサポートされていません。";
			this.translations["Week is not yet supported."] = "週はまだサポートされていません。";
			this.translations["Weekday is not yet supported."] = "曜日はまだサポートされていません。";
			this.translations["Microsecond is not yet supported."] = "マイクロ秒はまだサポートされていません。";
			this.translations["Nanosecond is not yet supported."] = "ナノ秒はまだサポートされていません。";
			this.translations["Year is not a valid value."] = "年の値が無効です。";
			this.translations["Month is not a valid value."] = "月の値が無効です。";
			this.translations["Day is not a valid value."] = "日付の値が無効です。";
			this.translations["TZoffset is not yet supported."] = "TZoffsetはまだサポートされていません。";
			this.translations["The date part cannot be null."] = "datepartの値をnullにすることはできません。";
			this.translations["Two parameters are required."] = "2つのパラメータを設定する必要があります。";
			this.translations["Invalid date-time string."] = "値は有効な日時文字列ではありません！";
			this.translations["Invalid date-part string."] = "datepartの文字列が無効です！";
			this.translations["You must set at least two parameters."] = "少なくとも2つのパラメータを設定する必要があります。";
			this.translations["You can set at most three parameters."] = "最大で3つのパラメータを設定することができます。";
			this.translations["The datefirst parameter must be an integer from 1 to 7."] = "datefirstパラメータの値は、1～7間の整数値である必要があります。";
			this.translations["Precision parameter is not valid."] = "有効桁数の値が無効です。";
			this.translations["Fraction is not valid."] = "小数部分の値が無効です。";
			this.translations["Seconds is not a valid value."] = "秒の値が無効です。";
			this.translations["Minutes is not a valid value."] = "分の値が無効です。";
			this.translations["Hour is not a valid value."] = "時間の値が無効です。";
			this.translations["Eight parameters are required."] = "8つのパラメータを設定する必要があります。";
			this.translations["Milliseconds are not a valid value."] = "ミリ秒の値が無効です！";
			this.translations["You must set seven parameters."] = "7つのパラメータを設定する必要があります。";
			this.translations["The value for month_to_add must be an integer."] = "month_to_addは整数値である必要があります。";
			this.translations["tart_date is not a valid date."] = "tart_dateは有効な日付ではありません。";
			this.translations["The value for start_date is not a valid date."] = "start_dateは有効な日付ではありません。";
			this.translations["You must set two parameters."] = "最大で2つのパラメータを設定することができます。";
			this.translations["The count value requires a positive number."] = "集計する値に正数を設定する必要があります。";
			this.translations["Unable to cast [{0}] to a float."] = "[{0}]を浮動小数点数にキャストできません。";
			this.translations["Unable to cast [{0}] to an integer."] = "[{0}]を整数にキャストできません。";
			this.translations["Unable to cast [{0}] to number."] = "[{0}]を数値にキャストできません。";
			this.translations["This argument requires a positive number. Provided: [{0}]."] = "この引数に正数を設定する必要があります。[{0}]が提供されています。";
			this.translations["You must provide a positive number for the repeat count."] = "繰り返して集計するために正数を設定する必要があります。";
			this.translations["You must provide a positive number for the characters to count."] = "集計する文字の値に正数を設定する必要があります。";
			this.translations["You must set five parameters."] = "5つのパラメータを設定する必要があります。";
			this.translations["You must provide a positive number for the decimal parameter."] = "小数のパラメータの値に正数を設定する必要があります。";
			this.translations["You must specify a positive number for the length."] = "長さの値に正数を設定する必要があります。";
			this.translations["You must provide a number to convert."] = "変換する数値を設定する必要があります。";
			this.translations["You must specify an integer for the start position."] = "開始位置の値に整数を指定する必要があります。";
			this.translations["You must specify an integer for the length."] = "長さの値に整数を指定する必要があります。";
			this.translations["You must specify a positive number for the length."] = "長さの値に正数を指定する必要があります。";
			this.translations["No parameters are accepted."] = "引数はありません。";
			this.translations["You must set at least two parameters."] = "2つのパラメータを設定することができます。";
			this.translations["Two parameters are required."] = "2つのパラメータを設定する必要があります。";
		}
		/// <summary>
		/// Explicit ITranslator member that forwards to Localize with the same culture and text.
		/// </summary>
		string ITranslator.v(string culture, string text) { return Localize(culture, text); }
		public string Localize(string culture, string message)
		{
			string result = message;
			// culture must not be null, because Equals is called on it. Any culture other than
			// Localizer.JapaneseCulture returns the message untouched.
			bool flag = culture.Equals(Localizer.JapaneseCulture);
			if (flag)
			{
				string text;
				// On a miss TryGetValue leaves text null, so messages with no entry, such as "You
				// must set at least one parameter.", stay in English.
				this.translations.TryGetValue(message, out text);
				flag = (text != null);
				if (flag)
				{
					result = text;
				}
			}
			return result;
		}
		/// <summary>
		/// Formats message with args through Localizer.Translate, using the shared Default instance
		/// as the translator.
		/// </summary>
		public static string Format(string message, params object[] args)
		{
			return Localizer.Translate(ErrorMessages2.Default, message, args);
		}
		/// <summary>
		/// Builds the NamedException but does not throw it; callers write throw
		/// ErrorMessages2.CreateException(...), and the name tags which function failed.
		/// </summary>
		public static NamedException CreateException(string name, string message, params object[] args)
		{
			return Localizer.CreateError(ErrorMessages2.Default, name, message, args);
		}
		/// <summary>
		/// Single shared instance, built once when the type is initialized. The static helpers use
		/// it, so the table is filled only once.
		/// </summary>
		public static ErrorMessages2 Default = new ErrorMessages2();
	}
}
