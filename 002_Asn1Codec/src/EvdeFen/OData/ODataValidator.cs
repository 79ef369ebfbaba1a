using System;
using Asn1Codec;

namespace EvdeFen.OData
{
	/// <summary>
	/// Checks a request against what the API declares: the columns of its table and the inputs
	/// of its procedure. Where nothing is declared, anything passes.
	/// </summary>
	public static class ODataValidator
	{
		/// <summary>
		/// Every column the request names must be one of the declared columns (keyed in lower case).
		/// </summary>
		public static void Validate(ODataParser parser, TypedHashtable<string, string> columns)
		{
			if (parser == null || columns == null || columns.GetCount() == 0)
			{
				return;
			}
			for (int i = 0; i < parser.Columns.GetCount(); i++)
			{
				string column = parser.Columns.ReadAt(i);
				if (!columns.ContainsKey(column.ToLowerInvariant()))
				{
					throw new ArgumentException("The column '" + column + "' is not defined.");
				}
			}
		}

		/// <summary>
		/// Every declared input whose value is "true" (required) must be among the inputs given.
		/// </summary>
		public static void ValidateSPInputs(string[] inputs, TypedHashtable<string, string> procedureInputs)
		{
			if (procedureInputs == null)
			{
				return;
			}
			foreach (string name in procedureInputs.Keys)
			{
				if (!StringUtil.rP(procedureInputs.Get2(name), "true"))
				{
					continue;
				}
				bool given = false;
				foreach (string input in inputs ?? new string[0])
				{
					given |= StringUtil.rP(input, name);
				}
				if (!given)
				{
					throw new MelmeTro.MIRORELException("ExecuteSP", "The input '" + name + "' is required.");
				}
			}
		}
	}
}
