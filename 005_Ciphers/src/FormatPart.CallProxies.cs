using System;
using System.Collections;
using System.Data.Common;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Web.UI;
using MelmeTro;

namespace Ciphers {
    internal sealed partial class FormatPart {
	internal static string ReplaceText<T0, T1, T2>(T2 b, T0 e, T1 g, short i, int k)
		where T0 : class
		where T1 : class
		where T2 : class
	{
		return ((string)(object)b).Replace((string)(object)e, (string)(object)g);
	}
    }
}
