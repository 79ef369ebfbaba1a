/*
 * Returns the upper-case hex form of one argument. Integers and doubles go through their long
 * value, strings become the concatenated hex codes of their characters, null becomes the text
 * NULL, and other types throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class HEXFunction : NativeFunction
    {
        public HEXFunction() : base("HEX", 16, 1, 1)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            IComparable result = "";
            if (args[0] == null)
            {
                result = "null";
            }
            else if (args[0] is System.Int64 || args[0] is System.Int32 || args[0] is System.Double)
            {
                long num = Values.GetLong(args[0], 0L);
                // Base-16 Convert.ToString gives lowercase two's complement, so 255 becomes "ff"
                // and -1 becomes sixteen f's, both upper-cased at the end.
                result = ((IComparable)Convert.ToString(num, 0x10));
            }
            else if (args[0] is System.String)
            {
                IEnumerable<char> en = Values.GetString(args[0], null);
                int i = 0;
                while (i < ((String)en).Length)
                {
                    int num2 = ((System.String)en)[i];
                    // Codes are not zero-padded: "AB" gives "4142", but a tab (9) adds just "9".
                    result = ((System.String)result + String.Format("{0:X}", num2));
                    i++;
                }
            }
            else
            {
                throw FunctionResources.Create("Function", FunctionResources.Get(FunctionResources.ParametersNotValidValue));
            }
            object obj = ((System.String)result).ToUpper();
            return obj;
        }
    }
}
