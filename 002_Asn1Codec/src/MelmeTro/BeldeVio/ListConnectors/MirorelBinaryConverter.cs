using System;
using System.ComponentModel;
using System.Globalization;
using MelmeTro.Utils;

namespace MelmeTro.BeldeVio
{
partial class ListConnectors
{
  /// <summary>
  /// Property-grid converter that routes string values through MirorelUtil using mode 1 in both
  /// directions.
  /// </summary>
  internal sealed class MirorelBinaryConverter : StringConverter
  {
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        return true;
    }
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return typeof(byte[]) == destinationType || typeof(string) == destinationType || base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// String targets are reformatted as strings, and byte-array targets are converted to bytes
    /// first. Any other value or target falls to the base converter.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (typeof(string) == destinationType && value is string)
        return MirorelUtil.FormatString(1, (string)value);
      if (typeof(byte[]) == destinationType && value is string)
        return MirorelUtil.FormatBytes(1, MirorelUtil.ToBytes((string)value));
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type destinationType)
    {
      return typeof(byte[]) == destinationType || typeof(string) == destinationType || base.CanConvertFrom(context, destinationType);
    }

    /// <summary>
    /// The byte[] branch passes the value on as bytes, so it can only run once the string branch has
    /// not matched.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
        return MirorelUtil.ParseString(1, (string)value);
      if (value is byte[])
        return MirorelUtil.ParseBytes(1, (byte[])value);
      return base.ConvertFrom(context, culture, value);
    }

    public MirorelBinaryConverter()
    {
    }
  }
}
}
