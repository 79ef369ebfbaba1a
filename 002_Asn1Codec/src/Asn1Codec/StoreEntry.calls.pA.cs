using System;

namespace Asn1Codec
{
	internal sealed partial class StoreEntry
	{
        internal static string GetMemberName<T0>(T0 c, int d, char e)
        where T0 : System.Reflection.MemberInfo
        {
            if (((d ^ e) - 30) == 0)
            {
                return c.Name;
            }
            return null;
        }
	}
}
