using System;

namespace Asn1Codec
{
	internal static partial class ArrayCopyHelper
	{
		internal static void F(Array source, int sourceIndex, Array target, int targetIndex, int count)
		{
			Array.Copy(source, sourceIndex, target, targetIndex, count);
		}
	}
}
