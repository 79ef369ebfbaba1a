/*
 * Holds a name and a text value, with the name compared ignoring case. The value can be built up
 * token by token.
 */
using System;


namespace Asn1Codec
{
	internal sealed class TextAccumulator : KeyBase
	{
		private String u;

		private String _mode;


		public TextAccumulator()
			: this("", "")
		{ }



		public TextAccumulator(string command, string mode)
		{
			this.u = "";
			_mode = "";
			this.u = command;
			_mode = mode;
		}


		public void SetName(string command)
		{
			this.u = command;
		}



		public String GetName()
		{
			return this.u;
		}



		public void SetValue(String mode)
		{
			_mode = mode;
		}


		public String GetValue()
		{
			return _mode;
		}


		/// <summary>
		/// Adds a space only when text is already present, e.g. "" then "a" then "b" gives "a b".
		/// </summary>
		public void AppendToken(String param)
		{
			if (_mode.Length > 0)
			{
				_mode = _mode + " ";
			}
			_mode = _mode + param;
		}


		/// <summary>
		/// Same as AppendToken when separate is true. When false, the segment is joined with no
		/// space, e.g. "ab" plus "c" gives "abc".
		/// </summary>
		public void AppendSegment(string param, bool separate)
		{
			if (_mode.Length > 0 && separate)
			{
				_mode = _mode + " ";
			}
			_mode = _mode + param;
		}


		/// <summary>Names match in any case, as header names do.</summary>
		public bool MatchesName(String command)
		{
			return PemEncodingHelper.EqualsIgnoreCase(command, this.u);
		}



		internal sealed class ColumnMetadata
		{
			internal string keyName;
			internal string label;
			internal string hint;
			internal bool isSet;
			internal string alias;
			internal bool isRequired;

			internal ColumnMetadata()
			{
			}
		}
	}
}
