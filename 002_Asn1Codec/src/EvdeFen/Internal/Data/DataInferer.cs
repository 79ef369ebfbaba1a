using System;
using System.Collections.Generic;
namespace EvdeFen.Internal.Data
{
    /// <summary>
    /// Keeps one type inferer per column and reports the data type inferred from the text values of each column.
    /// </summary>
    internal class DataInferer
    {
        public const string _string = "string";
        public const string _boolean = "boolean";
        public const string _integer = "integer";
        public const string _long = "long";
        public const string _double = "double";
        public const string _date = "date";
        public const string _datetime = "datetime";
        public const string _currency = "currency";
        public const string _unknown = "unknown";

        // Map of column names to inferers
        private Dictionary<string, DataInfererType> _columnInferers = new Dictionary<string, DataInfererType>();
        private string _dateFormat = String.Empty;
        private string[] _inferenceFormats = new string[] { };
        private bool _inferBool = true;
        private bool _inferCurrency = true;
        private bool _inferDate = true;
        private bool _inferDateTime = true;
        private bool _inferDouble = true;
        private bool _inferInt = true;
        private bool _inferLong = true;

        /// <summary>
        /// Basic constructor, sets everything to true
        /// </summary>
        public DataInferer() : this(true, true, true, true, true, true, true)
        {
        }

        public DataInferer(bool inferBool, bool inferCurrency, bool inferDate, bool inferDateTime, bool inferDouble, bool inferInt, bool inferLong)
        {
            _inferBool = inferBool;
            _inferCurrency = inferCurrency;
            _inferDate = inferDate;
            _inferDateTime = inferDateTime;
            _inferDouble = inferDouble;
            _inferInt = inferInt;
            _inferLong = inferLong;
        }

        /// <summary>
        /// Sets the culture name handed to new column inferers
        /// </summary>
        public void SetDateFormat(string dateFormat)
        {
            _dateFormat = dateFormat;
        }

        public void SetInferenceFormatFormats(string[] inferenceFormats)
        {
            _inferenceFormats = inferenceFormats;
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by the caller alter this mapper's state.
        /// </summary>
        public Dictionary<string, DataInfererType> GetColumnTypeMap()
        {
            return _columnInferers;
        }

        /// <summary>
        /// Returns true if there is already a column inferer for the column
        /// </summary>
        /// <param name="column">Text of the column to be checked</param>
        /// <returns></returns>
        public bool InfererMapHasColumn(string column)
        {
            return _columnInferers.ContainsKey(column);
        }

        public string GetInferedTypeForColumn(string column)
        {
            // Should not be running before an infererer has been set for the column
            if (_columnInferers.ContainsKey(column))
                return _columnInferers[column].InferType();
            // A column with no values appended or overridden yet reports unknown rather than
            // failing.
            return _unknown;
        }

        /// <summary>
        /// Adds the text to the inferer of the given column, creating the inferer if needed,
        /// and returns the type inferred for the column
        /// </summary>
        /// <param name="column">Column text</param>
        public string SetOrAppendColumnInference(string column, string text)
        {
            if (_columnInferers.ContainsKey(column))
                return _columnInferers[column].Append(text);
            else
            {
                // New inferers receive the enabled-type flags plus the stored culture name and
                // date formats; inferers already in the map keep the settings they were created
                // with.
                DataInfererType newInferer = new DataInfererType(column, _inferBool, _inferCurrency, _inferDate, _inferDateTime, _inferDouble, _inferInt, _inferLong);

                // An empty culture name is not passed on, so the inferer keeps its
                // invariant-culture separators.
                if (!String.IsNullOrEmpty(_dateFormat))
                    newInferer.SetDateFormat(_dateFormat);

                // An empty format list is not passed on, which leaves the inferer parsing dates
                // with DateTime.TryParse.
                if (_inferenceFormats.Length > 0)
                    newInferer.SetInferenceFormats(_inferenceFormats);
                _columnInferers[column] = newInferer;
                return newInferer.Append(text);
            }
        }

        public void OverrideColumnInfererType(string column, string t)
        {
            if (_columnInferers.ContainsKey(column))
                _columnInferers[column].OverrideType(t);
            else
            {
                // An overridden column that was never appended to gets an inferer with every type
                // enabled and no culture or date formats, whatever this mapper was configured
                // with.
                _columnInferers[column] = new DataInfererType(column);
                _columnInferers[column].OverrideType(t);
            }
        }
    }
}
