/*
 * Holds a one-based occurrence number for a property name, and the number grows by one each time
 * Advance is called.
 */
using System;
using MelmeTro;
using MelmeTro.Formatters;

namespace Asn1Codec {
    internal sealed class PropertyCounter {
        public void Advance() {
            this.Index = this.Index + 1;
        }
        public int Index = 1;
        public PropertyCounter() {
        }
    }
}
