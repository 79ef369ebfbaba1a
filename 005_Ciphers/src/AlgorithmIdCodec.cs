/*
 * Reads and writes an ASN.1 SEQUENCE (tag 48) made of a name element followed by a value element,
 * each handled by its own child codec, plus two small reflection wrappers and a plain record
 * struct.
 */
using System;
using System.Runtime.InteropServices;

namespace Ciphers {
  class AlgorithmIdCodec : Asn1Element {
    internal RawExtension NameCodec;
    internal NumericTextSegment ValueCodec;

    public AlgorithmIdCodec() {
      NameCodec = new RawExtension();
      this.ValueCodec = new NumericTextSegment();
      Tag = 48;
    }

    public override void Encode(BerStream stream) {
      BerStream ms = new BerStream();
      NameCodec.Encode(ms);
      this.ValueCodec.Encode(ms);
      ms.SetTag(Tag);
      stream.WriteSegment(ms.BuildEncoded());
    }

    /// <summary>
    /// Children are read in encoding order; an unfinished child stops the read and its offset is
    /// returned so decoding can resume there.
    /// </summary>
    protected internal override int ReadValue(byte[] data, int offset) {
      offset = NameCodec.ReadElement(data, offset);
      int result;
      bool done = ((Asn1Element)NameCodec).IsDone;
      if (!done) {
        result = offset;
      } else {
        offset = this.ValueCodec.ReadElement(data, offset);
        done = this.ValueCodec.IsDone;
        if (!done) {
          result = offset;
        } else {
          // Only after both children finish is the sequence's end marker consumed.
          offset = this.SkipEndMarker(data, offset);
          result = offset;
        }
      }
      return result;
    }

    internal static bool IsAbstractType<T0>(T0 type, char seedA, short seedB) where T0 : Type {
      return type.IsAbstract;
    }
    internal static Type GetBaseType<T0>(T0 type, int seedA, char seedB) where T0 : Type {
      return type.BaseType;
    }

    [StructLayout(LayoutKind.Auto)]
    internal struct LabeledEntry {
      internal int Ordinal;
      internal string Label;
      internal string Text;
    }
  }
}
