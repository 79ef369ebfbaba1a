/*
 * Declares an internal value-kind enum numbered implicitly from None 0 to Variant 26; Custom and
 * Unknown are set explicitly to 100 and 101.
 */
using System;

namespace Asn1Codec
{
  internal enum ValueKind
  {
    None,
    Boolean,
    SByte,
    Byte,
    Int16,
    UInt16,
    Int32,
    UInt32,
    Int64,
    UInt64,
    Single,
    Double,
    Decimal,
    Date,
    Time,
    DateTime,
    DateTimeOffset,
    TimeSpan,
    Char,
    String,
    Guid,
    Binary,
    Xml,
    Json,
    Array,
    Object,
    Variant,
    /// <summary>
    /// No name here uses the values 27 through 99.
    /// </summary>
    Custom = 100,
    Unknown = 101
  }
}
