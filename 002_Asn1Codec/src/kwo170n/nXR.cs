/*
 * Serves ENDSWITH: a null text returns false without looking at the suffix, and a null suffix
 * throws. Otherwise string.EndsWith decides, giving 1 or 0.
 */
using System;

namespace kwo170n
{
    public class nXR : nvi
    {
        public nXR()
            : base("ENDSWITH", 11, 2, 2)
        {
        }

        public override object kF(object[] c)
        {
            this.T(c);
            string text;
            string suffix;
            object result;
            if (c[0] == null)
            {
                result = false;
            }
            else
            {
                if (c[1] == null)
                {
                    throw nXj.f("Function", nXj.S("The parameter is not a valid value.", new object[0]), new object[0]);
                }
                text = ResultColumn.F<string>(nvi.b.w(c[0], ""), 645, 'ʸ');
                suffix = ResultColumn.F<string>(nvi.b.w(c[1], ""), 607, 'ɢ');
                // EndsWith with one string argument compares case-sensitively using the current
                // culture; an empty suffix gives 1.
                result = (text.EndsWith(suffix) ? 1 : 0);
            }
            return (result);
        }
    }
}
