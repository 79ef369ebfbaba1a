/*
 * Static pass-throughs to EOY. Two methods hand over a name or a list together with a flag, and
 * three return EOY results converted to string or ECu.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace kwo170n
{
    internal sealed class EMi
    {
        public static void i(string name, bool flag)
        {
            EOY.N(name, flag);
        }
        
        public static void w(System.Collections.IList items, bool flag)
        {
            EOY.u(items, flag);
        }
        
        public static string w()
        {
            global::System.IComparable<string> result = EOY.w();
            // The value is cast through object, so a result that is not a string throws
            // InvalidCastException. D converts its result the same way.
            return (string)(object)result;
        }
        
        public static string D(string name, string value)
        {
            global::System.IConvertible result = EOY.L(name, value);
            return (string)(object)result;
        }
        
        public static ECu P()
        {
            object result = EOY.Q();
            return (ECu)result;
        }
    }
}
