/*
 * Holds the data types passed in and out of DataConverter2, plus the filter and sort descriptions
 * used over tabular data. ParsedTable and FieldValue are get/set holders: ParsedTable keeps its
 * columns and title in a TableDescriptor, and FieldValue splits its properties between its own
 * string fields and a ResourceEntry. FilterCondition tests one value against a pattern using a
 * comparison or LIKE operator. SortSpec turns a column name with a direction prefix into a column
 * index and an order. EncodedData pairs the encoded bytes with the text that WriteRecordsCore
 * produces.
 */
using System;
using System.Text.RegularExpressions;

namespace Asn1Codec
{
	public partial class ParsedTable
	{
		private MelmeTro.ApiOps.GetProviderTables.TableDescriptor descriptor = new MelmeTro.ApiOps.GetProviderTables.TableDescriptor();

		public FieldValue[] GetFields()
		{
			return descriptor.Columns;
		}

		public void SetFields(FieldValue[] s)
		{
			descriptor.Columns = s;
		}

		public string GetTitle()
		{
			return descriptor.Caption;
		}

		public void SetTitle(string s)
		{
			descriptor.Caption = s;
		}

		public ParsedTable()
		{
		}
	}

	public class FieldValue
	{
		public const int Kind0 = 0;
		public const int Kind1 = 1;
		public const int Kind2 = 2;
		public const int Kind3 = 3;
		public const int Kind4 = 4;

		private string key;
		private string label;
		private string source;
		private string note;
		private string value;

		/// <summary>
		/// entry backs DisplayText (Name), Index (Length), Content (Payload), Ordinal (Offset),
		/// Format (Label) and Tag (Description); the other five properties live in the string
		/// fields above.
		/// </summary>
		private MelmeTro.help.odata.pg_apiresources_rst.ResourceEntry entry = new MelmeTro.help.odata.pg_apiresources_rst.ResourceEntry();

		public string GetKey()
		{
			return key;
		}

		public void SetKey(string s)
		{
			key = s;
		}

		public string GetLabel()
		{
			return label;
		}

		public void SetLabel(string s)
		{
			label = s;
		}

		public string GetSource()
		{
			return source;
		}

		public void SetSource(string s)
		{
			source = s;
		}

		public string GetDisplayText()
		{
			return entry.Name;
		}

		public void SetDisplayText(string s)
		{
			entry.Name = s;
		}

		public string GetNote()
		{
			return note;
		}

		public void SetNote(string s)
		{
			note = s;
		}

		public int GetIndex()
		{
			return entry.Length;
		}

		public void SetIndex(int s)
		{
			entry.Length = s;
		}

		public string GetValue()
		{
			return value;
		}

		public void SetValue(string s)
		{
			value = s;
		}

		public byte[] GetContent()
		{
			// Loading happens only when no payload is held, Value is non-empty and StringUtil.P
			// accepts it. The bytes are then read through a LockHandle on that path and cached in
			// Payload, so later calls return them without reading again.
			if (entry.Payload == null && !String.IsNullOrEmpty(value) && StringUtil.P(value))
			{
				try
				{
					OutputStream fileStream = new LockHandle(value);
					entry.Payload = StringUtil.B(fileStream);
				}
				catch (Exception)
				{
				}
			}
			return entry.Payload;
		}

		public void SetContent(byte[] s)
		{
			// Setting null here allows GetContent to load from Value again.
			entry.Payload = s;
		}

		public int GetOrdinal()
		{
			return entry.Offset;
		}

		public void SetOrdinal(int s)
		{
			entry.Offset = s;
		}

		public string GetFormat()
		{
			return entry.Label;
		}

		public void SetFormat(string s)
		{
			entry.Label = s;
		}

		public string GetTag()
		{
			return entry.Description;
		}

		public void SetTag(string s)
		{
			entry.Description = s;
		}

		public FieldValue()
		{
		}
	}

	public class EncodedData
	{
		private string text;

		/// <summary>
		/// buffer holds the encoded bytes; text is kept in its own field.
		/// </summary>
		private CommandHandlerBase.ByteBuffer buffer = new CommandHandlerBase.ByteBuffer();

		public byte[] GetBytes()
		{
			return buffer.Bytes;
		}

		public void SetBytes(byte[] s)
		{
			buffer.Bytes = s;
		}

		public string GetText()
		{
			return text;
		}

		public void SetText(string s)
		{
			text = s;
		}

		public EncodedData()
		{
		}
	}

	public class FilterCondition
	{
		public const string Equal = "=";
		public const string NotEqual = "<>";
		public const string Greater = ">";
		public const string Less = "<";
		public const string GreaterOrEqual = ">=";
		public const string LessOrEqual = "<=";
		public const string Like = "LIKE";
		public const string PercentWildcard = "%";
		public const string SingleCharWildcard = "?";

		private const string RegexStart = "^";
		private const string RegexEnd = "$";
		private const string AnyCharsPattern = "(.|\n)*";
		private const string AnyCharPattern = "(.|\n)";

		/// <summary>
		/// Position backs GetIndex, Name holds the operator and Alias holds the pattern or
		/// comparison value.
		/// </summary>
		private execmodel.ConditionExecutor.ConditionState state;

		public int GetIndex()
		{
			return state.Position;
		}

		public string GetOperator()
		{
			return state.Name;
		}

		public string GetValue()
		{
			return state.Alias;
		}

		public void SetIndex(int s)
		{
			state.Position = s;
		}

		public void SetOperator(string s)
		{
			state.Name = s;
		}

		public void SetValue(string s)
		{
			state.Alias = s;
		}

		/// <summary>
		/// Defaults to operator Equal with an empty pattern; Position keeps its ConditionState
		/// default.
		/// </summary>
		internal FilterCondition()
		{
			state = new execmodel.ConditionExecutor.ConditionState();
			state.Name = Equal;
			state.Alias = "";
		}

		public FilterCondition(int sel, string pat)
		{
			state = new execmodel.ConditionExecutor.ConditionState();
			state.Name = Equal;
			state.Alias = "";
			state.Position = sel;
			state.Alias = pat;
		}

		/// <summary>
		/// op is not checked here; an unknown operator throws only when Evaluate runs.
		/// </summary>
		public FilterCondition(int sel, string op, string pat)
		{
			state = new execmodel.ConditionExecutor.ConditionState();
			state.Name = Equal;
			state.Alias = "";
			state.Position = sel;
			state.Name = op;
			state.Alias = pat;
		}

		public bool Evaluate(string val, ObjectHashtable type)
		{
			bool result;
			// LIKE treats a null value as an empty string. % matches any run of characters,
			// including newlines, and ? matches exactly one character. Other regex metacharacters
			// in the pattern are not escaped.
			if (Like.Equals(state.Name))
			{
				if (val == null)
					val = "";

				// For example, "a%c" becomes "^a(.|\n)*c$", which matches "abc" and "ac", while
				// "a?c" gives "^a(.|\n)c$", which matches "abc" but not "ac".
				string pattern = state.Alias.Replace(PercentWildcard, AnyCharsPattern);
				pattern = pattern.Replace(SingleCharWildcard, AnyCharPattern);
				// Because of Multiline, ^ and $ also match at line breaks, so a pattern can match
				// a single line inside val: "a%" matches "x\nabc".
				Regex regex = new Regex(RegexStart + pattern + RegexEnd, RegexOptions.Multiline);
				result = regex.Match(val).Success;
			}
			else
			{
				// The pattern is the first argument and val the second, so each ordering test
				// checks the opposite sign: Greater holds when the result is below zero, and Less
				// when it is above zero.
				int comparison = JoinHelpers.CompareValues(state.Alias, val, type);
				if (Equal.Equals(state.Name))
					result = comparison == 0;
				else if (NotEqual.Equals(state.Name))
					result = comparison != 0;
				else if (Greater.Equals(state.Name))
					result = comparison < 0;
				else if (Less.Equals(state.Name))
					result = comparison > 0;
				else if (GreaterOrEqual.Equals(state.Name))
					result = comparison <= 0;
				else if (LessOrEqual.Equals(state.Name))
					result = comparison >= 0;
				else
					throw new LocalizedException("Invalid operator " + state.Name);
			}
			return result;
		}
	}

	public class SortSpec
	{
		public const string Ascending = "+";
		public const string Descending = "-";

		private bool ascending;
		private ProviderLimits.ValueHolder column = new ProviderLimits.ValueHolder();

		// Gets the column index
		public int GetColumnIndex()
		{
			return column.Value;
		}

		// Returns true when sorting in ascending order
		public bool IsAscending()
		{
			return this.ascending;
		}

		// Sets the column index
		public void SetColumnIndex(int s)
		{
			column.Value = s;
		}

		// Sets whether the sorting order is Ascending/Descending
		public void SetAscending(bool s)
		{
			this.ascending = s;
		}

		public SortSpec(int iField)
		{
			column.Value = iField;
			this.ascending = true;
		}

		public SortSpec(int iField, bool a)
		{
			column.Value = iField;
			this.ascending = a;
		}

		public static SortSpec Parse(string sortArgument, TabularData c)
		{
			// The first character gives the direction and the rest is the column name. For
			// example, "+Name" sorts Name ascending and "-Age" sorts Age descending. null, "" or
			// "+" fail the length check, and "xName" fails on its direction.
			if (JoinHelpers.IsEmpty(sortArgument) || sortArgument.Length <= 1)
				throw new LocalizedException("Invalid sort argument.");

			string direction = ByteConverter.Substring(sortArgument, 0, 1);
			string columnName = ByteConverter.SubstringFrom(sortArgument, 1);
			// The name is passed to ValidateColumn with the headers before GetColumnIndex looks up
			// its index.
			JoinHelpers.ValidateColumn(columnName, c.GetHeaders());
			// The constructor defaults to ascending, and the direction check below then sets the
			// actual order.
			SortSpec spec = new SortSpec(c.GetColumnIndex(columnName));
			if (Ascending.Equals(direction))
				spec.SetAscending(true);
			else if (Descending.Equals(direction))
				spec.SetAscending(false);
			else
				throw new LocalizedException("Invalid sort argument.");

			return spec;
		}
	}
}
