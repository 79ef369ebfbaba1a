/*
 * String pass-through converter for connection string properties. It offers a drop-down of choices
 * taken from the property's CandidateValueAttribute when one is present.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace System.Data.CData.MySQL {
    public class MySQLConnectionStringBuilderConverter : TypeConverter {

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            // Claims every conversion is possible. The actual conversions below only pass strings
            // through.
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
            return true;
        }

        /// <summary>
        /// Returns the value when it is a string, and null otherwise, whatever destType was asked
        /// for.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            return value as string;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            return value as string;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        /// <summary>
        /// Splits the attribute's list on commas with no trimming. For example, "a,b, c" gives "a",
        /// "b" and " c". Without the attribute, the base converter's values are used.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            CandidateValueAttribute attrib = context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)] as CandidateValueAttribute;
            if (attrib != null) {
                string items = attrib.Value;
                return new StandardValuesCollection(items.Split(new char[] { ',' }));
            }

            return base.GetStandardValues(context);
        }
    }
}
