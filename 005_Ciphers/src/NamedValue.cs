/*
 * Represents a key/value entry that belongs to a group and may carry a prefix. Its equality
 * accepts either a plain name string or another entry. Two static helpers sit alongside it: one
 * fills a byte buffer from a random number generator, and one runs a StartsWith or Equals
 * comparison. Each helper acts only when its key arguments combine to an expected value.
 */
using System;
using System.Security.Cryptography;

namespace Ciphers
{
    internal sealed class NamedValue : CommandBase
    {
        internal string Key;

        internal string Group;

        internal string Prefix;

        internal string Content;

        public NamedValue(string key, string group, string prefix, string content)
        {
            this.Key = key;
            this.Group = group;
            this.Prefix = prefix;
            this.Content = content;
        }

        /// <summary>
        /// Starts all four fields as empty strings rather than null, so the getters never hand back
        /// null for a default-built entry.
        /// </summary>
        public NamedValue()
        {
            this.Key = "";
            this.Group = "";
            this.Prefix = "";
            this.Content = "";
        }

        public string GetLocalName()
        {
            return this.Key;
        }

        public string GetGroup()
        {
            return this.Group;
        }

        public string GetPrefix()
        {
            return this.Prefix;
        }

        public string GetContent()
        {
            return this.Content;
        }

        public bool MatchesName(string name)
        {
            bool result;
            // A name whose colon is reported past position zero is compared with the prefixed form
            // built from Prefix, a colon and Key. Otherwise only Key is compared, so a plain "x"
            // matches Key "x" whatever the prefix is.
            if (DotIndexFinder.f<string>(name, ':', 789, 883) > 0)
            {
                result = ObjectStack.AreStringsEqual<string, string>(name, Pbkdf2.JoinStrings<string, string, string>(this.Prefix, ":", this.Key, 'ʇ', 'ʏ'), 910, 1008);
            }
            else
            {
                result = name.Equals(this.Key);
            }
            return result;
        }

        public override bool Equals(object other)
        {
            bool result;
            // A string argument is matched by name. Another entry counts as equal when Group and
            // Key agree, and its Prefix and Content are ignored.
            if (other is string)
            {
                result = this.MatchesName((string)other);
            }
            else if (other is NamedValue)
            {
                NamedValue value = (NamedValue)other;
                result = ObjectStack.AreStringsEqual<string, string>(this.Group, value.Group, 527, 625) &&
                         ObjectStack.AreStringsEqual<string, string>(this.Key, value.Key, 990, 928);
            }
            else
            {
                result = base.Equals(other);
            }
            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            object obj = new TextBuilder();
            if (AtomFeedWriter3.GetStringLength<string>(this.Prefix, '̀', 892) > 0)
            {
                (obj as TextBuilder).AppendString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.Prefix, ":", 487, 412));
            }
            // Picks single quotes when Content holds a double quote past position zero, and double
            // quotes otherwise. For example, Key k with Content a"b produces k='a"b'.
            char c = DotIndexFinder.f<string>(this.Content, '"', 526, 616) > 0 ? '\'' : '"';
            (obj as TextBuilder).AppendString(string.Concat(new object[]
            {
                this.Key,
                "=",
                c,
                this.Content,
                c
            }));
            return (obj as TextBuilder).ToString();
        }

        public override object Clone()
        {
            // Copies the four string references. Strings are immutable, so reassigning a field on
            // the copy leaves the original unchanged.
            object result = MemberwiseClone();
            return result;
        }

        internal static void FillRandom<T0>(T0 generator, byte[] buffer, short key1, int key2) where T0 : RandomNumberGenerator
        {
            // Fills the buffer only when the XOR of the two keys, minus the constant, is zero.
            // Otherwise the buffer is left untouched.
            if ((key1 ^ key2) - 53 == 0)
            {
                generator.GetBytes(buffer);
            }
        }

        internal static bool CompareStrings<T0, T1>(T0 first, T1 second, StringComparison comparison, char key1, short key2) where T0 : class where T1 : class
        {
            // The XOR of the keys minus the constant picks the comparison: zero runs StartsWith,
            // one runs Equals, and any other value returns false. Both arguments are cast with as,
            // so an argument that is not a string becomes null.
            switch ((key2 ^ key1) - 69)
            {
                case 0:
                    return (first as string).StartsWith(second as string, comparison);
                case 1:
                    return (first as string).Equals(second as string, comparison);
                default:
                    return false;
            }
        }
    }
}
