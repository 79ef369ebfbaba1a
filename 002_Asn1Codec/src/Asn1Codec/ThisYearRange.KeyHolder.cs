using System.Runtime.InteropServices;
using EvdeFen.Sql;
using execmodel;

namespace Asn1Codec
{
	internal sealed partial class ThisYearRange
	{
		internal sealed class KeyHolder
		{
			internal Poly1305Stream Payload;

			internal KeyHolder()
			{
			}
		}
	}
}
