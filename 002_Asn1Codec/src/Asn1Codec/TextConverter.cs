using System;

namespace Asn1Codec
{
	internal sealed class TextConverter
	{
		public static string ToStringOrNull(string text)
		{
			return EvdeFen.Sql.ReNameTableAction.t<string>(text, 438, 498);
		}

		public static string BytesToString(byte[] bytes)
		{
			return MelmeTro.help.odata.pg_serveriistls_rst.EncodeBytes(bytes, '̄', '̅');
		}

		public static string ToComparableString(string text)
		{
			return EvdeFen.Sql.ReNameTableAction.t<string>(text, 553, 620);
		}
	}
}
