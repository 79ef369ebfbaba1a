/*
 * Forwards Euk lookups and creation to EML, and declares a nested holder class for one RZF value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace kwo170n
{
    internal sealed class EMu
    {
        public static string J(Euk item)
        {
            global::System.IComparable<string> result = EML.Q(item);
            // The value is cast through object to string, so anything else returned by EML.Q
            // throws InvalidCastException.
            return (string)(object)result;
        }
        
        public static Euk u(string name, string value)
        {
            Euk result = EML.Q(name, value);
            return result;
        }
        
        public static Euk E(int index, string name)
        {
            Euk result = EML.N(index, name);
            return result;
        }

        /// <summary>
        /// The empty internal constructor leaves o at its default until code in this assembly
        /// assigns it.
        /// </summary>
        internal sealed class w
        {
            internal RZF o;
            
            internal w()
            {
            }
        }
    }
}
