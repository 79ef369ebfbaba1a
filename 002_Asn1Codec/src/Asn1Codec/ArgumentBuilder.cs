/*
 * Keeps a prefix and a space-separated argument string together in one RdnSequence.NameValuePair,
 * with the prefix in its Type and the accumulated arguments in its Value. Callers set or read
 * either part, append arguments one after another, and test a string against the prefix.
 */
namespace Asn1Codec
{
    internal sealed class ArgumentBuilder : ProtocolBase
    {

        private RdnSequence.NameValuePair pair;

        public ArgumentBuilder() : this("", "")
        {
        }

        public ArgumentBuilder(string prefix, string suffix)
        {
            this.pair.Type = "";
            this.pair.Value = "";
            this.pair.Type = prefix;
            this.pair.Value = suffix;
        }

        public void SetPrefix(string value)
        {
            this.pair.Type = value;
        }
        public string GetPrefix()
        {
            return this.pair.Type;
        }

        public void SetSuffix(string value)
        {
            this.pair.Value = value;
        }
        public string GetSuffix()
        {
            return this.pair.Value;
        }

        /// <summary>
        /// Puts a single space between arguments. When the measured length of the current suffix is
        /// positive, a space goes in first. Appending "a" then "b" to an empty suffix gives "a b",
        /// and the first argument gets no leading space.
        /// </summary>
        public void AppendArgument(string name)
        {
            if (ValueHelper.MeasureStringLength<string>(this.pair.Value, 435, 422) > 0)
            {
                this.pair.Value = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.pair.Value, " ", 488, '\u01D1');
            }
            this.pair.Value = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.pair.Value, name, 338, '\u016B');
        }

        /// <summary>
        /// Works like AppendArgument, except the separating space is added only when isGlobal is
        /// true. With isGlobal false the id is joined straight onto the suffix, so "a" plus "b"
        /// gives "ab".
        /// </summary>
        public void AppendOptionalArgument(string id, bool isGlobal)
        {
            if (ValueHelper.MeasureStringLength<string>(this.pair.Value, 975, 986) > 0 && isGlobal)
            {
                this.pair.Value = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.pair.Value, " ", 782, '\u0337');
            }
            this.pair.Value = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.pair.Value, id, 316, '\u0105');
        }

        /// <summary>
        /// Tests searchString against the prefix only, never against the appended arguments.
        /// </summary>
        public bool ContainsArgument(string searchString)
        {
            return ByteConverter.EqualsOrdinalIgnoreCase(searchString, this.pair.Type);
        }
        internal sealed class ParseState
        {
            internal bool hasValue;
            internal bool isOptional;
            internal bool isEscaped;
            internal bool isRequired;
            internal bool isMultiple;
            internal bool isDefault;
            internal int position;
            internal int length;
            internal int count;
            internal int index;
            internal string text;
            internal IBufferStream source;
        }
    }
}
