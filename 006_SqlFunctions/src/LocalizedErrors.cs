/*
 * Supplies the translations used when building localized exceptions: CreateException passes the
 * shared Instance to Localizer.CreateError. Only the Japanese culture is translated, using a
 * single-entry table; other cultures and unlisted messages come back unchanged.
 */
using System;

namespace SqlFunctions
{
	internal class LocalizedErrors : ITranslator
	{
		protected internal LocalizedErrors()
		{
			this.translations = new TypedHashtable<string, string>();
			this.translations.Replace("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
		}

		string ITranslator.v(string culture, string text) { return Localize(culture, text); }
		public string Localize(string culture, string message)
		{
			string result = message;
			// culture must not be null, because Equals is called on it.
			bool otherCulture = !culture.Equals(Localizer.JapaneseCulture);
			if (!otherCulture)
			{
				string translated = this.translations.Get(message);
				bool found = translated != null;
				if (found)
				{
					result = translated;
				}
			}
			return result;
		}

		public static NamedException CreateException(string category, string message, params object[] args)
		{
			NamedException exception = Localizer.CreateError(LocalizedErrors.Instance, category, message, args);
			return exception;
		}

		public static LocalizedErrors Instance = new LocalizedErrors();

		private TypedHashtable<string, string> translations = null;
	}
}
