using System;
using System.Collections;
using System.IO;
using System.Web;
using MelmeTro;
using MelmeTro.Formatters;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class BreakOutsideLoopException
	{
		internal static object LookupValue<T0, T1>(T0 reader, T1 name, int unused1, short unused2) where T0 : System.Data.Common.DbDataReader where T1 : class{
			object value=null;
			{
				value= (reader)[(string)(object)name];
			}
			return (value);
		}
	}
}
