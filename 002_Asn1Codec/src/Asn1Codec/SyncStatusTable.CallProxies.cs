using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.Common;

namespace Asn1Codec
{
	public partial class SyncStatusTable
	{
		internal static string SubstringFrom<T0>(T0 value, int start, short first, short second) where T0 : class
		{
			return ((string)(object)value).Substring(start);
		}
	}
}
