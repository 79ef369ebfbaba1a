/*
 * Holds the English error texts used by the SQL function classes and, through GetLocalizedString,
 * their Japanese translations. The static i and f methods format a message or build the value
 * callers throw, passing the shared DefaultMessages instance to MessageLocalizer. Translations are
 * added and looked up by the English text itself, so the constants' values, not their names, are
 * what connect a message to its translation.
 */
using System;
using System.Linq;


namespace kwo170n
{
	/// <summary>
	/// Error messages used by the SQL functions, with their localized translations.
	/// </summary>
	internal class SqlFunctionMessages : ILocalizer
	{

        /// <summary>
        /// Each constant's text also serves as a lookup key in the constructor's translation list.
        /// Changing the wording here changes which translation, if any, the message finds.
        /// </summary>
        public const string M = "At least one parameter is required."; 


        public const string y = "You must set one parameter.";
        public const string don = "You must set at least two parameters.";
        public const string A = "Two parameters are required.";
        public const string S = "You must set two parameters.";
        public const string N = "You can set at most three parameters.";
        public const string W = "You must set three parameters.";
        public const string k = "You must set five parameters.";
        public const string t = "You must set seven parameters.";
        public const string G = "Eight parameters are required.";


        public const string d = "You must provide an integer. Provided [{0}].";
        public const string v = "This argument requires a positive number. Provided: [{0}]."; 
        public const string h = "The value is not a valid datetime. Provided [{0}]."; 
        public const string J = "Invalid date part string [{0}].";
        public const string u = "Year is not a valid value.";
        public const string Q = "Month is not a valid value.";
        public const string yS = "The value for month_to_add must be an integer.";
        public const string L = "Day is not a valid value.";
        public const string yf = "The date part cannot be null.";
        public const string I = "Invalid date-time string.";
        public const string P = "Invalid date-part string.";
        public const string yN = "The datefirst parameter must be an integer from 1 to 7.";
        public const string b = "Precision parameter is not valid.";
        public const string c = "Fraction is not valid.";
        public const string x = "Seconds is not a valid value.";
        public const string r = "Minutes is not a valid value.";
        public const string E = "Hour is not a valid value.";
        public const string o = "Milliseconds are not a valid value.";
        public const string z = "The value for start_date is not a valid date."; 
        public const string yd = "Year is not yet supported.";
        public const string yy = "Quarter is not yet supported.";
        public const string yA = "Month is not yet supported.";
        public const string yW = "Dayofyear is not yet supported.";
        public const string yk = "Week is not yet supported.";
        public const string yt = "Weekday is not yet supported.";
        public const string yG = "Microsecond is not yet supported.";
        public const string yv = "Nanosecond is not yet supported.";
        public const string yM = "TZoffset is not yet supported.";
        public const string yh = "The count value requires a positive number.";
        public const string yJ = "Unable to cast [{0}] to a float."; 
        public const string yu = "Unable to cast [{0}] to an integer.";
        public const string yQ = "Unable to cast [{0}] to number.";
        public const string yL = "No parameters are accepted.";
        public const string yI = "You must provide a positive number for the repeat count.";
        public const string yP = "You must provide a positive number for the characters to count.";
        public const string yb = "You must provide a positive number for the decimal parameter.";
        public const string yc = "You must specify a positive number for the length.";
        public const string yx = "You must provide a number to convert.";
        public const string yr = "You must specify an integer for the start position.";
        public const string yE = "You must specify an integer for the length.";

        /// <summary>
        /// Filled in the constructor with (English text, Japanese text) pairs through t and queried
        /// through e in GetLocalizedString.
        /// </summary>
        private nn<string, string> japaneseTranslations = null;

		// Constructor
		protected internal SqlFunctionMessages()
		{
			
            // The pairs are added once, when the instance is created; nothing in this class adds
            // pairs later.
            japaneseTranslations = new nn<string, string>();
												
			// Many keys get an empty translation. GetLocalizedString falls back to the English
			// text only when e returns null, so any empty string that e returns for a key becomes
			// the localized message.
			japaneseTranslations.t (y, "");
			// Keys given as literals must equal a constant's text exactly; this literal matches d.
			japaneseTranslations.t ("You must provide an integer. Provided [{0}].", "整数を設定する必要があります。[{0}]が提供されています。");
			japaneseTranslations.t (h, "");
			japaneseTranslations.t (J, "");
                        
			japaneseTranslations.t(M, "少なくとも1つのパラメータを設定する必要があります。");
            
			japaneseTranslations.t (W, "");
			// h is added a second time here. yc, A's text and don's text are also added twice, and
			// one repeat of don's text carries a different translation, so which entry takes
			// effect depends on how t handles a repeated key.
			japaneseTranslations.t (h, "");
			japaneseTranslations.t (yd, "");
			japaneseTranslations.t (yy, "");
			japaneseTranslations.t (yA, "");
			japaneseTranslations.t (yW, "");
			japaneseTranslations.t (yk, "");
			japaneseTranslations.t (yt, "");
			japaneseTranslations.t (yG, "");
			japaneseTranslations.t (yv, "");
			japaneseTranslations.t (u, "");
			japaneseTranslations.t (Q, "");
  			japaneseTranslations.t (L, "日付の値が無効です。");
			japaneseTranslations.t (yM, "");
			japaneseTranslations.t (yf, "");                        
			japaneseTranslations.t ("Two parameters are required.", "2つのパラメータを設定する必要があります。");
			japaneseTranslations.t (I, "");
			japaneseTranslations.t (P, "");                        
			japaneseTranslations.t ("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
			japaneseTranslations.t (N, "");
			japaneseTranslations.t (yN, "");
			japaneseTranslations.t (b, "");
			japaneseTranslations.t (c, "");
			japaneseTranslations.t (x, "");
			japaneseTranslations.t (r, "");
  			japaneseTranslations.t (E, "時間の値が無効です。");
			japaneseTranslations.t (G, "");
			japaneseTranslations.t (o, "");
			japaneseTranslations.t (t, "");
			japaneseTranslations.t (yS, "");
			japaneseTranslations.t ("tart_date is not a valid date.", "tart_dateは有効な日付ではありません。");
			japaneseTranslations.t (z, "");
			japaneseTranslations.t (S, "");
			japaneseTranslations.t (yh, "");
			japaneseTranslations.t (yJ, "");
			japaneseTranslations.t (yu, "");
			japaneseTranslations.t (yQ, "");
			japaneseTranslations.t (v, "");
			japaneseTranslations.t (yI, "");
			japaneseTranslations.t (yP, "");
   			japaneseTranslations.t (k, "5つのパラメータを設定する必要があります。");
			japaneseTranslations.t (yb, "");
			japaneseTranslations.t (yc, "");
			japaneseTranslations.t (yx, "");
			japaneseTranslations.t (yr, "");
			japaneseTranslations.t (yE, "");
			japaneseTranslations.t (yc, "");
			japaneseTranslations.t (yL, "");
			// Uses the same key as don's text, added earlier, but with a different translation;
			// the kept value depends on t's handling of duplicates.
			japaneseTranslations.t ("You must set at least two parameters.", "2つのパラメータを設定することができます。");
			japaneseTranslations.t ("Two parameters are required.", "2つのパラメータを設定する必要があります。");
		}

		/// <summary>
		/// Translates only when key equals MessageLocalizer.y, as decided by StringEqualsProxy.Q.
		/// The lookup uses def, the English text, not key. When the keys differ, or e returns null,
		/// def itself is returned.
		/// </summary>
		public string GetLocalizedString(string key, string def)
		{
			object value_1 = def;
                        object local;
                        System.IConvertible cast;
                        // cgr is true when the keys differ, so the negated test below runs the
                        // lookup only on a match.
                        bool cgr = !StringEqualsProxy.Q<string, string>(key, MessageLocalizer.y, 784, 810);
                        
                        if (!cgr)
                        {
                                local = japaneseTranslations.e(def);
                                cgr = (string)local == null;
                                if (!cgr)
                                {
                                        value_1 = (string)local;
                                }
                        }
                        
                        cast = ((string)value_1);
                        return (cast as string);
				
		}

		/// <summary>
		/// Formats the message for key with values through MessageLocalizer.S, using
		/// DefaultMessages as the localizer.
		/// </summary>
		public static string i(string key, params object[] values)
		{
			return MessageLocalizer.S(DefaultMessages, key, values);
		}

		/// <summary>
		/// Callers throw the value this returns. They pass the function name as key and the English
		/// message text as innerExceptionMessage, for example f("isnull", "Two parameters are
		/// required.").
		/// </summary>
		public static ua f(string key, string innerExceptionMessage, params object[] values)
		{
			return MessageLocalizer.r(DefaultMessages, key, innerExceptionMessage, values);
		}

		/// <summary>
		/// Created when the type is initialized, so the translation list is built once, and i and f
		/// share this one instance.
		/// </summary>
		public static SqlFunctionMessages DefaultMessages = new SqlFunctionMessages();
	}
}
