using System;

namespace MelmeTro
{
  /// <summary>Helpers operations and hosts share for reading inputs.</summary>
  public static class MIRORELUtils
  {
    /// <summary>An input flag: "true" in any case, blanks around it ignored; anything else, or no value, is false.</summary>
    public static bool GetAsBool(string value)
    {
      return value != null && String.Equals(value.Trim(), "true", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The same as GetAsBool, called on the input: context.GetInput("force").ToBool().</summary>
    public static bool ToBool(this string value)
    {
      return GetAsBool(value);
    }
  }
}
