using System;

namespace Asn1Codec
{
	internal sealed class TextConverter
	{
		public static string ToStringOrNull(string text)
		{
			object converted = EvdeFen.Sql.ReNameTableAction.t<string>(text, 438, 498);
			return converted as string;
		}

		public static string BytesToString(byte[] bytes)
		{
			object encoded = MelmeTro.help.odata.pg_serveriistls_rst.EncodeBytes(bytes, '̄', '̅');
			return (string)encoded;
		}

		public static string ToComparableString(string text)
		{
			IComparable comparable = EvdeFen.Sql.ReNameTableAction.t<string>(text, 553, 620);
			return (string)comparable;
		}
	}
}
