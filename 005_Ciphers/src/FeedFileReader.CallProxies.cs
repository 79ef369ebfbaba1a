using MelmeTro;
using MelmeTro.FeedOps;
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace Ciphers
{
	internal sealed partial class FeedFileReader
	{
        internal static void AddCookie<T0, T1>(T0 cookies, T1 cookie, int key1, int key2)
        {
            ((System.Web.HttpCookieCollection)(object)cookies).Add((System.Web.HttpCookie)(object)cookie);
        }
	}
}
