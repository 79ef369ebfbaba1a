using System;
using System.Collections.Specialized;
using System.Data.Common;
using System.IO;
using System.Net.Sockets;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed partial class DsaSubjectKey
	{
  internal static bool ContainsText(string text, string value, short first, short second) {
    return text.Contains(value);
  }
	}
}
