using System;

namespace Asn1Codec
{
	internal sealed partial class RdnSequenceElement
	{
		internal static int GetHashCodeOf<T>(T value, int key1, int key2)
		{
			return value.GetHashCode();
		}

internal static bool IsSuccess<T0>(T0 d,int n,char p)where T0:System.Text.RegularExpressions.Group
{
bool s=((p ^ n) - 73)==0;
if(!s)
{
return false;
}
return d.Success;
}
	}
}
