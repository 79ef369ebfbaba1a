/*
 * Static helpers for string arrays and ArrayLists used when selecting fields. They match a value
 * against a list, join items, convert lists to string arrays with empty entries turned into null,
 * and expand a lone "*" into the metadata field list. Two further helpers fill an eight-byte array
 * using a new GUID and set a control's size.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class StringArrayHelpers
    {
        /// <summary>
        /// Linear scan that returns on the first match, so an empty array gives false.
        /// </summary>
        internal static bool MatchesAnyPattern(string[] c, string d)
        {
            for (int i = 0; i < c.Length; i++)
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(c[i], d, 314, 324))
                {
                    return true;
                }
            }
            return false;
        }

        internal static byte[] GenerateKeyBytes()
        {
            // Each call allocates a new eight-byte array and passes it, with its length, to the
            // call below before returning it.
            var baseKey = new byte[8];
            Guid g = MelmeTro.SchedulerOps.ListTasks.CreateGuid(996, 1023);
            MelmeTro.OdataOps.GetOAuthAuthorizationURL.e<Array, Array>(GuidFormatter.E(ref g, 'ı', 329), baseKey, baseKey.Length, 1018, 1017);
            return baseKey;
        }

        public static string JoinWithSeparator(ArrayList value, string delimiter)
        {
            StringBuilder sb = new StringBuilder();
            // The loop stops one item short, so the delimiter only goes between items:
            // ["a","b","c"] with "," gives "a,b,c", and an empty list gives "".
            for (int j = 0; j < value.Count - 1; j++)
            {
                sb.Append(FileAttachment.GetListItem<ArrayList>(value, j, 'ƫ', 462)).Append(delimiter);
            }
            if (value.Count > 0)
            {
                sb.Append(value[value.Count - 1]);
            }
            return sb.ToString();
        }

        internal static string[] ToStringArray(ArrayList c)
        {
            string[] array = new string[c.Count];
            for (int i = 0; i < array.Length; i++)
            {
                // Each item is cast to string, and entries measured at length 0 become null, so
                // later code tests for null rather than for empty text.
                array[i] = (string)FileAttachment.GetListItem<ArrayList>(c, i, '̿', 858);
                if (ValueHelper.MeasureStringLength<string>(array[i], 203, 222) == 0)
                {
                    array[i] = null;
                }
            }
            return array;
        }

        internal static string[] ToWildcardArray(ArrayList c)
        {
            string[] strings = StringArrayHelpers.ToStringArray(c);
            for (int i = 0; i < strings.Length; i++)
            {
                // Null entries are skipped, and any entry ending in ".*", such as "t.*", is
                // replaced as a whole by "*".
                if (strings[i] != null && AuthenticatedAesStream.CheckSuffix<string, string>(strings[i], ".*", 207, 240))
                {
                    strings[i] = '*'.ToString();
                }
            }
            return strings;
        }

        internal static void SetFirstColumnValues(ref string[] fields, ref string[] aliases, string[] metadataFields)
        {
            // Expansion happens only when the selection is exactly one "*". The fields then refer
            // to the metadata array itself, and the first alias, if any, fills every new alias
            // slot. For example, fields {"*"} with aliases {"x"} and three metadata fields give
            // aliases {"x","x","x"}; with no aliases, every slot stays null.
            if (fields.Length == 1 && MelmeTro.unauth_rst.StringsEqual<string, string>(fields[0], '*'.ToString(), 236, 146))
            {
                fields = metadataFields;
                string alias = aliases != null ? aliases[0] : null;
                aliases = new string[fields.Length];
                if (!(alias is null))
                {
                    for (int j = 0; j < aliases.Length; j++)
                    {
                        aliases[j] = alias;
                    }
                }
            }
        }

        public StringArrayHelpers()
        {
        }

        /// <summary>
        /// The seed and tag are ignored; only the size is applied.
        /// </summary>
        internal static void ApplySize<T0>(T0 control, Size size, short seed, char tag) where T0 : Control
        {
            control.Size = size;
        }
    }
}
