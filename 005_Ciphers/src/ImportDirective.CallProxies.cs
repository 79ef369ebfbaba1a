using System;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class ImportDirective
	{
    internal static bool IsSuccessfulMatch<T0>(T0 match, char marker, short variant) where T0 : System.Text.RegularExpressions.Group {
      return match.Success;
    }
	}
}
