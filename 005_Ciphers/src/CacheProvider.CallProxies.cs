using MelmeTro;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Data;
using System.Security;
using System.Web.SessionState;
using System.Web;
using System.Xml;
using System;

namespace Ciphers
{
	internal sealed partial class CacheProvider
	{
    internal static int EvaluateClientTrust(byte[][] chain, short key1, int key2) {
      if ((key1 ^ key2) - 79 == 0) {
        return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(chain);
      }
      return key2;
    }
	}
}
