/*
 * Code builder returned for "jsp"; it also reinterprets 64-bit patterns as doubles.
 */
using System;

namespace Ciphers
{
  internal sealed class JspCodeBuilder : CodeBuilder
  {
    public override string GetLanguageName() => "JSP Code Builder";

    internal static double ToDouble(long bits, char tag, int mask)
    {
      return BitConverter.Int64BitsToDouble(bits);
    }
  }
}
