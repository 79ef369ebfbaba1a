using System;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The name of a function: its class name.</summary>
        internal static string Fn(object function) { return function.GetType().Name; }

        /// <summary>The full text of an error, with its stack, for the details of the error it causes.</summary>
        internal static string cx(Exception error) { return error.ToString(); }

        /// <summary>The date a text gives, read in the format named, or in one found from the text when none is named;
        /// the default when there is no text.</summary>
        internal static FlexDate gd(string text, FlexDate defaultValue, string format)
        {
            if (IsNullOrEmpty(text))
                return defaultValue;
            return format == null ? FlexDate.TryParse(text) : FlexDate.ParseExact(text, format);
        }
    }
}
