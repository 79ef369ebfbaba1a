using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Asn1Codec
{
	internal sealed partial class AesKeyStrength2
	{
		internal static System.Data.Common.DbDataReader ExecuteReader<T0>(T0 d, short e, char j) where T0:
			System.Data.Common.DbCommand
		{
			return d.ExecuteReader();
		}

		/// <summary>Call proxy: the input stream of an HTTP request.</summary>
		internal static System.IO.Stream h<T0>(T0 request, int key1, int key2) where T0 : class
		{
			return ((System.Web.HttpRequest)(object)request).InputStream;
		}
	}
}
