using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;

namespace Ciphers
{
	sealed partial class EncryptedDataEncoder
	{
    internal static System.Web.HttpCookieCollection GetCookies<T0>(T0 response, int key1, int key2)
    {
        return ((System.Web.HttpResponse)(object)response).Cookies;
    }
	}
}
