/*
 * Keeps MIRORELItem objects in a LookupCollection keyed by each item's ColumnName attribute, and
 * reads their NAME and VALUE attributes by position or by key. Key lookups depend on GetKey below,
 * and ordering goes through Compare on the same ColumnName attribute.
 */
using System.Runtime.InteropServices;
using MelmeTro;

namespace Asn1Codec
{
    public class MirorelItemAttributes : LookupCollection<MIRORELItem>
    {
        public MirorelItemAttributes(MIRORELItem[] items) : base(items)
        {
        }

        public string GetNameByIndex(int index)
        {
            return GetAt(index).GetAttr("NAME");
        }

        public string GetNameByKey(string key)
        {
            return GetByKey(key).GetAttr("NAME");
        }

        public string GetValueByIndex(int index)
        {
            return GetAt(index).GetAttr("VALUE");
        }

        /// <summary>
        /// Hides the base ContainsKey with new and returns the VALUE attribute of the item under
        /// the key as a string, not a bool.
        /// </summary>
        public new string ContainsKey(string key)
        {
            return GetByKey(key).GetAttr("VALUE");
        }

        public override int Compare(MIRORELItem first, MIRORELItem second)
        {
            // A null on either side counts as equal, and then no attribute is read.
            if (first == null || second == null)
            {
                return 0;
            }
            // Keys are compared in this order and the loop stops at the first one that differs, so
            // names added here act as further tie-breakers.
            string[] keys = new string[] { "ColumnName" };
            int result = 0;
            // An MIRORELException while reading attributes is swallowed, leaving the result from the
            // keys compared so far, 0 if none.
            try
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    result = SetElement.CompareValues<string, string>(first.GetAttr(keys[i]), second.GetAttr(keys[i]), '\u02F5', 663);
                    if (result != 0)
                    {
                        break;
                    }
                }
            }
            catch (MIRORELException)
            {
            }
            return result;
        }

        protected internal override string GetKey(MIRORELItem item)
        {
            // Items with no readable ColumnName get the empty key, which is not indexed, so they
            // are found by position only.
            string key;
            try
            {
                key = item.GetAttr("ColumnName");
            }
            catch (MIRORELException)
            {
                key = "";
            }
            return key;
        }

        internal sealed class PropertyHolder
        {
            internal TypedHashtable<string, string> Properties;

            internal PropertyHolder()
            {
            }
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct FormatterHolder
        {
            internal MIRORELFeedFormatter Formatter;
        }
    }
}
