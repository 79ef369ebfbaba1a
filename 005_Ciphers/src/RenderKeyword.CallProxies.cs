using System;
using System.IO;
using System.Text.RegularExpressions;
using MelmeTro;

namespace Ciphers {
    internal sealed partial class RenderKeyword {
    internal static string GetUriScheme<T0>(T0 uri, int g, char l) where T0 : Uri {
      return uri.Scheme;
    }
    }
}
