using System.Data.Common;

namespace Asn1Codec
{
	internal sealed partial class SessionHelper
	{
		internal static void SetParameterSize<T>(T parameter, int size, int key1, int key2) where T : DbParameter
		{
			parameter.Size = size;
		}
	}
}
