/*
 * Holds a public counter that starts at one, plus three nested field-only classes that each pair a
 * FormatTemplate or ExpressionNode with a second value.
 */
using System;
using ExpressionNode = Asn1Codec.Expression;
using FormatTemplate = Asn1Codec.FormatParser;

namespace Ciphers
{
    internal sealed partial class ListSorter
    {
        public int Index = 1;
        public void Increment()
        {
            // There is no upper bound check on the counter.
            Index++;
        }
        internal sealed class CertificateQuery
        {
            internal FormatTemplate Primary;
            internal EnumCallback Secondary;
        }
        internal sealed class Operands
        {
            internal ExpressionNode Primary,Secondary;
        }
        internal sealed class State
        {
            internal FormatTemplate ItemTemplate;
            internal EnumCallback Handler;
        }
    }
}
