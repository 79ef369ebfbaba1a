/*
 * Builds the provider's error exceptions and localizes their messages. One shared instance holds a
 * table keyed by the English message text; TranslateKey swaps in the stored text only for the
 * Japanese culture, and FormatMessage hands that instance to Localizer.Translate. The Create
 * methods join a numeric code with that code's fixed default text and return a MySQLException,
 * whose constructor puts the code in brackets at the front of the message.
 */
using System;
using System.Data.Common;
using System.Data.CData.MySQL;

namespace SqlFunctions
{
	internal class ErrorMessages3 : ITranslator
	{
		/// <summary>
		/// Keys are the exact English messages, so a key must match character for character to be
		/// swapped.
		/// </summary>
		private TypedHashtable<string, string> translations = null;

		/// <summary>
		/// Created once, on first use of the class, and shared by every FormatMessage call.
		/// </summary>
		private static ErrorMessages3 instance = new ErrorMessages3();

		public ErrorMessages3()
		{
			this.translations = new TypedHashtable<string, string>();
			// Each pair is inserted with Replace, and the empty message also gets an entry.
			this.translations.Replace("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
			this.translations.Replace("The command could not be executed within the specified timeout.", "TBD");
			this.translations.Replace("The connection is already open.", "TBD");
			this.translations.Replace("Cannot execute a command on a closed connection.", "TBD");
			this.translations.Replace("You must specify a connection object before executing the command.", "TBD");
			this.translations.Replace("Cannot read a closed data reader.", "TBD");
			this.translations.Replace("Cannot access values on result set without calling Read() at least once.", "TBD");
			this.translations.Replace("Cannot read past the last record in the result set.", "TBD");
			this.translations.Replace("This method or property cannot be called on Null values.", "TBD");
			this.translations.Replace("The specified command cannot be executed when offline.", "TBD");
			this.translations.Replace("", "TBD");
			this.translations.Replace("A connection must be opened before it can be tested.", "TBD");
			this.translations.Replace("Invalid attempt to call NextResult when reader is closed.", "TBD");
			this.translations.Replace("The requested collection ({0}) is not defined.", "TBD");
			this.translations.Replace("The provider does not support bytes type now.", "TBD");
			this.translations.Replace("Invalid parameters.", "TBD");
		}

		/// <summary>
		/// Codes without a case, and code 500, give the empty string, so callers then see only
		/// their own text after the "--" separator.
		/// </summary>
		private static string GetDefaultMessage(int code)
		{
			string result;
			if (code == 101)
			{
				result = "The command could not be executed within the specified timeout.";
			}
			else if (code == 240)
			{
				result = "You must specify a connection object before executing the command.";
			}
			else if (code == 300)
			{
				result = "Cannot read a closed data reader.";
			}
			else if (code == 301)
			{
				result = "Cannot access values on result set without calling Read() at least once.";
			}
			else if (code == 302)
			{
				result = "Cannot read past the last record in the result set.";
			}
			else if (code == 401)
			{
				result = "This method or property cannot be called on Null values.";
			}
			else if (code == 450)
			{
				result = "The specified command cannot be executed when offline.";
			}
			else if (code == 500)
			{
				result = "";
			}
			else if (code == 200)
			{
				result = "The connection is already open.";
			}
			else if (code == 201)
			{
				result = "Cannot execute a command on a closed connection.";
			}
			else
			{
				result = "";
			}
			return result;
		}

		public static Exception WrapException(Exception exception)
		{
			// Code 500 has no default text, so the result is "[500] " plus the wrapped exception's
			// message, with the original kept as the inner exception.
			return new MySQLException(500, exception.Message, exception);
		}

		string ITranslator.v(string culture, string text) { return TranslateKey(culture, text); }
		public string TranslateKey(string culture, string key)
		{
			string result = key;
			// A null culture throws here, and any culture other than the Japanese one returns the
			// key unchanged.
			if (culture.Equals(Localizer.JapaneseCulture))
			{
				string text = this.translations.Get(key);
				if (text != null)
				{
					result = text;
				}
			}
			return result;
		}

		public static string FormatMessage(string key, params object[] args)
		{
			return Localizer.Translate(ErrorMessages3.instance, key, args);
		}

		public static DbException CreateDbException(int code, string message, params object[] args)
		{
			DbException result;
			// Only the first extra argument is used, and only as the inner exception; if it is not
			// an Exception the inner exception is null. Example: code 300 and message "x" give
			// "[300] Cannot read a closed data reader.--x".
			if (args != null && args.Length > 0)
			{
				result = ErrorMessages3.CreateError(code, ErrorMessages3.GetDefaultMessage(code) + "--" + message, args[0] as Exception);
			}
			else
			{
				result = ErrorMessages3.CreateError(code, ErrorMessages3.GetDefaultMessage(code) + "--" + message, null);
			}
			return result;
		}

		public static MySQLException CreateException(int code)
		{
			return ErrorMessages3.CreateError(code, ErrorMessages3.GetDefaultMessage(code), null);
		}

		public static MySQLException CreateError(int code, string message)
		{
			return ErrorMessages3.CreateError(code, message, null);
		}

		public static MySQLException CreateError(int code, string message, Exception innerException)
		{
			return new MySQLException(code, message, innerException);
		}
	}
}
