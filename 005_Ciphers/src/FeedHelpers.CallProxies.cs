using MelmeTro.BeldeVio;
using MelmeTro.FeedOps;
using MelmeTro;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Text;
using System.Threading;
using System;

namespace Ciphers
{
	internal sealed partial class FeedHelpers
	{
    internal static DateTime ToUtcOrDefault(ref DateTime value, int e, char g)
    {
      return value.ToUniversalTime();
    }
	}
}
