using System;
using System.Text.RegularExpressions;

namespace kwo170n
{
    /**
    * Specifies a condition to use when filtering.
    * <p> A field and the value assigned to it describe what field to look at
    * to compare and what value to compare it to. The operator describes what sort
    * of comparison is being done.</p>
    */
    internal class EQT
    {
        /**
         * The "equal to" operator string.
        */
        public const string Q = "=";

        /**
         * The "not equal to" operator string.
        */
        public const string W = "<>";
        /**
         * The "greater than" operator string.
        */
        public const string t = ">";

        /**
         * The "less than" operator string.
        */
        public const string J = "<";
        /**
         * The "greater than"/"equal to" operator string.
        */
        public const string i = ">=";

        /**
         * The "less than"/"equal to" operator string.
        */
        public const string U = "<=";
        /**
         * The "like" operator string.
        */
        public const string fko = "LIKE";

        /**
         * The string used as a wildcard for any number of any character.
        */
        public const string F = "%";

        /**
         * The string used as a wildcard for a single character of any kind.
        */
        public const string R = "?";

        /// <summary>
        /// A LIKE value becomes an anchored regular expression. The default constructors set the
        /// operator to "=" and the value to an empty string.
        /// </summary>
        private const string Start = "^";
        private const string End = "$";
        /// <summary>
        /// (.|\n) also matches newlines, which "." alone does not, so wildcards can span lines.
        /// </summary>
        private const string MultiCharPattern = "(.|\n)*";
        private const string SingleCharPattern = "(.|\n)";

        // The field the filter applies to.
        private int _field;

        // The operator used for the comparison.
        private string _operator;

        // The value of the filter.
        private EdY.SharedText _value;

        // The field the filter applies to.
        public int K()
        {
            int value = _field;
            return value;
        }

        // The operator used for the comparison.
        public string H()
        {
            return _operator;
        }

        // The value of the filter.
        public string O()
        {
            return _value.F;
        }

        // The field the filter applies to.
        public void S(int value)
        {
            _field = value;
        }

        // The operator used for the comparison.
        public void D(string value)
        {
            _operator = value;
        }

        // The value of the filter.
        public void v(string value)
        {
            _value.F = value;
        }

        internal EQT()
        {
            _value = new EdY.SharedText();
            _operator = Q;
            _value.F = "";
        }

        /**
       * Creates a filter condition that uses the "equal to" operator.
       * @param field The field the filter applies to.
       * @param value The value of the filter.
       */
        public EQT(int field, string value)
        {
            _value = new EdY.SharedText();
            _operator = Q;
            _value.F = "";
            _field = field;
            _value.F = value;
        }

        /**
           * Creates a filter condition.
           * @param field The field the filter applies to.
           * @param op The operator that will be used for the comparison.
           * @param value The value of the filter.
           */
        public EQT(int field, string op, string value)
        {
            _value = new EdY.SharedText();
            _operator = Q;
            _value.F = "";
            _field = field;
            _operator = op;
            _value.F = value;
        }

        /**
        * Determines whether the given field value satisfies the filter applied.
        * @param field The value of the field to test.
        * @param compareType How the values are compared.
        */
        public bool P(string field, nk compareType)
        {
            if (("LIKE".Equals(this._operator)))
            {
                // A null field is matched as an empty string, so "%" matches it.
                if (field == null)
                {
                    field = "";
                }

                // Only % and ? are translated; other regex metacharacters in the value are not
                // escaped and keep their regex meaning. For example, "a%b?" becomes
                // ^a(.|\n)*b(.|\n)$. The single-character pattern is not optional, so ? matches
                // exactly one character.
                string template = EQS.i(_value.F, "%", MultiCharPattern);
                template = EQS.i(template, "?", SingleCharPattern);


                // Multiline lets ^ and $ match at line breaks too, so the pattern can match a
                // single line of a multi-line field.
                object oRegEx = new System.Text.RegularExpressions.Regex(Start + template + End, RegexOptions.Multiline);

                return (RZg.c((oRegEx as Regex), field, 155, 150).Success);
            }
            else
            {
                // The filter value is compared against the field, not the field against the value,
                // so the sign is inverted. For example, for ">" the field is greater when the
                // comparison result is negative.
                int compareResult = EQS.O(_value.F, field, compareType);
                if ("=".Equals(this._operator))
                {
                    return compareResult == 0;
                }
                else if ("<>".Equals(this._operator))
                {
                    return compareResult != 0;
                }
                else if (">".Equals(this._operator))
                {
                    return compareResult < 0;
                }
                else if ("<".Equals(this._operator))
                {
                    return compareResult > 0;
                }
                else if ((EQT.i).Equals(this._operator))
                {
                    return compareResult <= 0;
                }
                else if (("<=").Equals(this._operator))
                {
                    return compareResult >= 0;
                }
                else
                {
                    // Any operator other than the seven listed throws, including a lowercase
                    // "like".
                    throw (new Asn1Codec.LocalizedException("Invalid operator " + this._operator));
                }


            }

        }
    }


    /**
     * Specifies a field to use when sorting, and whether to sort ascending or descending.
    */
    internal class EQj
    {
        public const string t = "+";

        public const string fkq = "-";

        private FRu.aks _sort = new FRu.aks();

        // Offset of the field.
        public int v()
        {
            return _sort.y;
        }

        // True when sorting in ascending order.
        public bool P()
        {
            return _sort.N;
        }

        // Offset of the field.
        public void T(int value)
        {
            _sort.y = value;
        }

        // True when sorting in ascending order.
        public void B(bool value)
        {
            _sort.N = value;
        }

        /**
         * Creates a sort field that sorts by the given offset in ascending order.
         * @param offset Offset of the field.
        */
        public EQj(int offset)
        {
            _sort.y = offset;
            _sort.N = true;
        }

        /**
         * Creates a sort field.
         * @param offset Offset of the field.
         * @param ascending If true, items will be returned in ascending order of this field, if false,
         * in descending order of this field.
        */
        public EQj(int offset, bool ascending)
        {
            _sort.y = offset;
            _sort.N = ascending;
        }
        /**
         * Creates a sort field from a string of the format +|-Field, where + sorts
         * ascending and - sorts descending.
         * @param text The sort string.
         * @param searchObj The context in which this sort is being created.
         */
        public static EQj f(string text, EQd searchObj)
        {
            // At least two characters are required: a sign followed by a field name of one or more
            // characters.
            if (EQS.L(text) || text.Length <= 1)
            {
                throw (new Asn1Codec.LocalizedException("Invalid sort argument."));
            }


            string sign = text.Substring(0, 1);
            string fieldName = text.Substring(1);
            // The field name is checked against the context before the offset lookup; this call is
            // expected to reject unknown names, and H maps the name to its offset.
            EQS.S(fieldName, (searchObj as EQd).Q());
            EQj sorter = new EQj((searchObj as EQd).H(fieldName));

            // Only "+" or "-" is accepted as the first character; anything else throws, even if
            // the field name is valid.
            if (EQj.t.Equals(sign))
            {
                (sorter as EQj).B(true);
            }

            else if (EQj.fkq.Equals(sign))
            {
                sorter.B(false);
            }

            else
            {
                throw (new Asn1Codec.LocalizedException("Invalid sort argument."));
            }

            return sorter;

        }
    }
}
