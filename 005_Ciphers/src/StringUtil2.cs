/*
 * Static helpers for text and paths: a blank check that trims first, escaping for parameter
 * values, null-tolerant conversion to text, a selector-driven choice among temporary-path values,
 * and thin wrappers over File.Exists and Path.HasExtension.
 */
using System;
using System.Net.Mail;
using System.IO;
using MelmeTro;
using System.Web;
using System.Data.Common;

using nsoftware.Sys;

namespace Ciphers {
  internal sealed class StringUtil2 {
    /// <summary>
    /// Null is blank, and so is any text whose TrimText result equals the empty string, so this is
    /// wider than IsNullOrEmpty below.
    /// </summary>
    public static Boolean IsBlank(String text) {
      Boolean blank;
      if (text == null || ObjectStack.AreStringsEqual(ValidateTag.TrimText(text, 668, '\u02FF'), "", 728, 678)) {
        blank = true;
      } else {
        blank = false;
      }

      return blank;
    }

    public static Boolean IsNullOrEmpty(String text) {
      return String.IsNullOrEmpty(text);
    }

    /// <summary>
    /// Escapes a parameter value the way StringLiteral.Unescape reads it back: a backslash is
    /// doubled and a line break becomes backslash n.
    /// </summary>
    public static String EscapeValue(String text) {
      if (text == null) {
        return null;
      }
      // Backslashes are doubled first so the ones added for line breaks are not doubled again, and
      // CRLF is replaced before a lone LF so it becomes a single backslash n.
      return text.Replace("\\", "\\\\").Replace("\r\n", "\\n").Replace("\n", "\\n");
    }

    public static String ToStringOrEmpty(Object value) {
      return value == null ? "" : MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString(value, 883, 876);
    }

    internal static String ResolveTempPath(Int16 selector, Int32 key) {
      // The case is (key XOR selector) minus 86: key 88 with selector 0 gives 2 and returns the
      // temp directory, and any result outside 0 to 2 returns null.
      switch ((key ^ selector) - 86) {
        case 0:
          return Path.GetRandomFileName();
        case 1:
          return nsoftware.Sys.Internal.Public.RtlLib.FormatLastError();
        case 2:
          return Path.GetTempPath();
        default:
          return null;
      }
    }

    internal static Boolean FileExists<T0>(T0 path, Int32 key, Char salt) where T0 : class {
      return File.Exists(path as String);
    }
    internal static bool HasExtension<T0>(T0 path, int key1, int key2) where T0 : class
    {
        return System.IO.Path.HasExtension((string)(object)path);
    }
  }
}
