using System;

namespace Asn1Codec
{
	internal sealed class TextConverter
	{
		public static string ToStringOrNull(string text)
		{
			object converted = EvdeFen.Sql.ReNameTableAction.t<string>(text, 438, 498);
			string result = converted as string;
			return result;
		}

		public static string BytesToString(byte[] bytes)
		{
			object encoded = MelmeTro.help.odata.pg_serveriistls_rst.EncodeBytes(bytes, '̄', '̅');
			string result = (string)encoded;
			return result;
		}

		public static string ToComparableString(string text)
		{
			IComparable comparable = EvdeFen.Sql.ReNameTableAction.t<string>(text, 553, 620);
			string result = (string)comparable;
			return result;
		}
	}
}
