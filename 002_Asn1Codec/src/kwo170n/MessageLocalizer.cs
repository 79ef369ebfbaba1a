namespace kwo170n
{
	/// <summary>
	/// The language messages are shown in, and the localized messages and exceptions built from a
	/// message provider.
	/// </summary>
	internal static class MessageLocalizer
	{
		public static string DefaultLanguage = "en";

		public static string y = "jp";

		private static string currentLanguage = DefaultLanguage;

		private static readonly object languageLock = new object();

		public static void SetLanguage(string language)
		{
			lock (languageLock)
			{
				currentLanguage = language;
			}
		}

		public static string S(ILocalizer provider, string key, object[] values)
		{
			string text = key;
			// In the default language the key text itself is the message.
			if (provider != null && currentLanguage != DefaultLanguage)
			{
				text = provider.GetLocalizedString(currentLanguage, text);
			}
			if (values != null && values.Length > 0 && !string.IsNullOrEmpty(text))
			{
				text = string.Format(text, values);
			}
			return text;
		}

		public static ua r(ILocalizer provider, string code, string message, object[] values)
		{
			return new ua(code, S(provider, message, values));
		}
	}
}
