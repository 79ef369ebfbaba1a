/*
 * Builds ua messages from a token. The token is passed through the ILocalizer only when the
 * current language differs from the default "en", and its placeholders are then filled by
 * string.Format. SetLanguage changes the static language that every later call reads.
 */
using System;

namespace kwo170n
{
	internal class MessageFactory
	{
		public static void SetLanguage(string language)
		{
			lock (MessageFactory.currentLanguage)
			{
				MessageFactory.currentLanguage = language;
			}
		}

		private static string Format(string format, object[] args)
		{
			string result = "";
			// A format for which StringTools.jd is true yields an empty string and never reaches
			// string.Format.
			if (!StringTools.jd(format))
			{
				result = string.Format(format, args);
			}
			return result;
		}

		public static string GetLocalizedString(ILocalizer localizer, string token, object[] args)
		{
			string text = token;
			// The comparison ignores case, so "EN" also skips localization; a null localizer
			// leaves the token unchanged.
			if (localizer != null && string.Compare(MessageFactory.currentLanguage, MessageFactory.DefaultLanguage, StringComparison.CurrentCultureIgnoreCase) != 0)
			{
				text = localizer.GetLocalizedString(MessageFactory.currentLanguage, text);
			}
			// Example: token "Size {0}" with args {3} becomes "Size 3"; with an empty array,
			// braces stay as written.
			if (args.Length > 0)
			{
				text = MessageFactory.Format(text, args);
			}
			return text;
		}

		public static ua CreateMessage(ILocalizer localizer, string code, string token, object[] args)
		{
			return MessageFactory.CreateMessage(localizer, code, token, null, args);
		}

		public static ua CreateMessage(ILocalizer localizer, string code, string token, Exception exception, object[] args)
		{
			string localizedString = MessageFactory.GetLocalizedString(localizer, token, args);
			// With an exception, the text from StringTools.Fj is also passed to S on the result.
			ua result = new ua(code, localizedString, exception);
			if (exception != null)
			{
				result.S(StringTools.Fj(exception));
			}
			return result;
		}

		public static string DefaultLanguage = "en";

		public static string JapaneseLanguage = "jp";

		private static string currentLanguage = MessageFactory.DefaultLanguage;
	}
}
