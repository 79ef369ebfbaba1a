/*
 * Property-grid string converter that never shows the stored text: converting a string to a string
 * yields 15 mask characters whatever the value, which hides both its content and its length.
 */
using System;
using System.ComponentModel;

namespace MelmeTro
{
  #region class MirorelInt16Converter
  internal sealed class MirorelInt16Converter : StringConverter
  {
    /// <summary>
    /// Limits the values to the standard list.
    /// </summary>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (typeof(string) == destinationType && value is string)
            return new string(maskChar, 15);
        else
            return base.ConvertTo(context, culture, value, destinationType);
    }

    public MirorelInt16Converter()
    {
    }

    private static char maskChar = '\x25cf';
  }
  #endregion
}
