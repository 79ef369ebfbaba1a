using System;
using System.Collections;
using MelmeTro.FeedOps;

namespace Ciphers
{
	internal sealed partial class TreeNode
	{
		internal static bool HasKeys<T0>(T0 cookie, int key1, int key2)
		{
			return ((System.Web.HttpCookie)(object)cookie).HasKeys;
		}
	}
}
