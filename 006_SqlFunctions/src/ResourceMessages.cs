/*
 * Supplies message text for the data access layer's errors and log lines, translating through a
 * table of message keys only when the Japanese culture is requested. Format and CreateException
 * pass the shared Default instance to Localizer, which calls Localize through the ITranslator
 * member. Any other culture, or a key missing from the table, gives back the key text itself.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ResourceMessages : ITranslator
	{
        private TypedHashtable<String, String> map = null;
        /// <summary>
        /// Shared translator used by Format and CreateException; it is built once with the full
        /// table.
        /// </summary>
        public static ResourceMessages Default = new ResourceMessages();

		protected internal ResourceMessages()
			: base()
		{
			// Keys are the exact format strings callers pass, placeholders included, so a key must
			// match character for character to be found; Replace means a repeated key keeps its
			// last value.
			this.map = new TypedHashtable<String, String>();

			// This entry's value differs from its key only in the capital C of Connection; every
			// other entry maps to identical text.
			this.map.Replace("The '{0}' connection is not opened", "The '{0}' Connection is not opened");
			this.map.Replace("The IDataConnection must be set.", "The IDataConnection must be set.");
			this.map.Replace("The '{0}' connection open failed: {1}", "The '{0}' connection open failed: {1}");
			this.map.Replace("The '{0}' data type is not supported.", "The '{0}' data type is not supported.");
            this.map.Replace("The query string is empty.", "The query string is empty.");
			this.map.Replace("The merge operation is not supported in {0} data base.", "The merge operation is not supported in {0} data base.");
			this.map.Replace("The drop table operation is not supported in {0} data base.", "The drop table operation is not supported in {0} data base.");
			this.map.Replace("The create temp table operation is not supported in {0} data base.", "The create temp table operation is not supported in {0} data base.");
			this.map.Replace("'{0}' operation is not supported in '{1}' database.", "'{0}' operation is not supported in '{1}' database.");
			this.map.Replace("The create '{0}' temp table operation failed.", "The create '{0}' temp table operation failed.");
			this.map.Replace("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
			this.map.Replace("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
			this.map.Replace("The value [{0}] for column [{1}] is not suitable for type: [{2}].", "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
			this.map.Replace("Prepared Parameters: {0}.", "Prepared Parameters: {0}.");
			this.map.Replace("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "[Parameter Column:{0}, DataType:{1}, Value:{2}]");
			this.map.Replace("Started transaction", "Started transaction");
			this.map.Replace("Ended transaction", "Ended transaction");
			this.map.Replace("Executing merge from [{0}] to [{1}]", "Executing merge from [{0}] to [{1}]");
			this.map.Replace("Cache server or cache driver does not support batch operations. Using single statements.", "Cache server or cache driver does not support batch operations. Using single statements.");
			this.map.Replace("Column name '{0}' does not match the name '{1}' found in the cache.", "Column name '{0}' does not match the name '{1}' found in the cache.");
			this.map.Replace("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
			this.map.Replace("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
			this.map.Replace("Data time [{0}] does not fall within the expected range.", "Data time [{0}] does not fall within the expected range.");
			this.map.Replace("The data type {0} is not supported in DDL statement.", "The data type {0} is not supported in DDL statement.");
		}

        /// <summary>
        /// The interface member forwards its arguments unchanged to Localize.
        /// </summary>
        string ITranslator.v(string culture, string text) { return Localize(culture, text); }
        public String Localize(String lang, String text)
		{
            String val = text;

			// Only an exact match with Localizer.JapaneseCulture consults the table; any other
			// culture gets the text back as passed, even when it is a key.
			if (lang.Equals(Localizer.JapaneseCulture))
			{
                String value = map.Get(text);
                if (value != null)
                {
                    val = value;
                }
			}

			return val;
		}

        public static String Format(String textFormat, params Object[] args)
		{
            String msg = Localizer.Translate(ResourceMessages.Default, textFormat, args);
			return msg;
		}

        public static NamedException CreateException(String type, String textFormat, params Object[] args)
		{
            return Localizer.CreateError(ResourceMessages.Default, ToType(type), textFormat, args);
		}

		// type could be for example: Standard
        private static String ToType(String type)
		{
            // For example, Standard becomes StandardDataAccess, the exception type handed to
            // Localizer.CreateError.
            String val = type + "DataAccess";
			return val;
		}
	}
}
