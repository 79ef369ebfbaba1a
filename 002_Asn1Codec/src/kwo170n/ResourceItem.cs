/*
 * Holds one listing item (name, href, collection flag, length and tag) in fields that other code
 * in the assembly can also write, with getters and a shallow Clone. A static Combine helper uses
 * the value of mode XOR flags to choose between concatenating three strings, running a regex
 * replacement over them, or returning null.
 */
using System;
using System.Text.RegularExpressions;

namespace kwo170n
{

    internal sealed class ResourceItem : Asn1Codec.KeyBase
    {

        protected internal string Name;

        protected internal string Href;

        protected internal bool IsCollection;

        protected internal long Length;

        protected internal string Tag;

        public ResourceItem(string name, string href, bool isCollection, long length, string tag)
        {
            Name = name;
            Href = href;
            IsCollection = isCollection;
            Length = length;
            Tag = tag;
        }

        /// <summary>
        /// The defaults are empty strings and zero length, not null.
        /// </summary>
        public ResourceItem()
        {
            Name = "";
            Href = "";
            IsCollection = false;
            Length = 0L;
            Tag = "";
        }

        public string GetName()
        {
            string result;
            result = Convert.ToString(Name);
            return result;
        }

        public string GetHref()
        {
            string result;
            result = Convert.ToString(Href);
            return result;
        }

        public bool GetIsCollection()
        {
            bool result;
            result = IsCollection;
            return result;
        }

        public long GetLength()
        {
            long result;
            result = Length;
            return result;
        }

        public string GetTag()
        {
            string result;
            result = Convert.ToString(Tag);
            return result;
        }


        public override object Clone()
        {
            object result;
            // The fields declared here are strings, a bool and a long, so the shallow copy gives
            // the clone its own values for each of them.
            result = base.MemberwiseClone();
            return result;
        }


        internal static string Combine<T0, T1, T2>(T2 first, T1 second, T0 third, char mode, short flags)
            where T0 : class
            where T1 : class
            where T2 : class
        {
            string result;

            // mode ^ flags yields an int, and subtracting 54 picks the branch: with flags 0, mode
            // 54 gives case 0 and mode 55 gives case 1; with flags 1, mode 55 becomes 54 and gives
            // case 0.
            switch ((mode ^ flags) - 54)
            {
                case 0:

                    // Each argument is cast with as, so one that is not a string becomes null,
                    // which string.Concat treats as empty.
                    result = string.Concat(first as string, second as string, third as string);
                    break;

                case 1:

                    // first is the input, second is the regex pattern and third is the replacement
                    // text.
                    result = Regex.Replace(first as string, second as string, third as string);
                    break;

                default:

                    // An unmatched selector returns null instead of throwing, so callers get no
                    // string back.
                    result = null;
                    break;
            }

            return result;
        }
    }
}
