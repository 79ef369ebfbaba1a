/*
 * A ConversionBase subclass whose constructors pass their arguments to the base; the parameterless
 * one passes 0.
 */
using System.Security.Cryptography;

using MelmeTro;

namespace Ciphers
{
    internal class ValueTable : ConversionBase
    {
        public ValueTable() : base(0)
        {
        }
        public ValueTable(int param) : base(param)
        {
        }
        public ValueTable(int param, string param2) : base(param, param2)
        {
        }
        public ValueTable(string param) : base(param)
        {
        }

        /// <summary>
        /// Static and shared by every instance; it stays null until assigned.
        /// </summary>
        internal static int[] Values;
    }
}
