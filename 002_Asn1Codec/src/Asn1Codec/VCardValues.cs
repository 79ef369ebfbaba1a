/*
 * Static helpers that let callers treat null and blank strings the same way.
 */
using System;
using MelmeTro;
using MelmeTro.Formatters;

namespace Asn1Codec {
  internal sealed class VCardValues {
    
    
    /// <summary>
    /// Whitespace-only text counts as blank, so "  " is treated like null.
    /// </summary>
    public static bool IsBlank(string text) {
      bool blank;
      if (text == null || text.Trim().Equals(""))
      {
        blank = true;
      }
      else
      {
        blank = false;
      }
      return blank;
    }

    public static string ToStringOrEmpty(object value) {
      return value == null ? "" : value.ToString();
    }

    public VCardValues() {
    }
  }
}
