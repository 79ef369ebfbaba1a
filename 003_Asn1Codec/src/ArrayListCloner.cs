/*
 * Declares a sealed CryptoStreamProcessor that passes its owner and context to the base
 * constructor with the fixed value 10. It also declares a nested TransformOptions class with four
 * fields and no behaviour.
 */
using System;

namespace Asn1Codec
{
    internal sealed class ArrayListCloner: CryptoStreamProcessor
    {
        internal sealed class TransformOptions
        {
            internal bool IsEnabled;
            internal string Name;
            internal string Uri;
            internal string Label;
            internal TransformOptions() {}
        }
        
        public ArrayListCloner(object owner, object context): base(owner, context, 10) {}
    }
}
