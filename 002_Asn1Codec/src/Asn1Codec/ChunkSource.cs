/*
 * Declares a public six-value enum whose implicit values run from 0 (Memory) to 5 (Wildcard).
 */
using System;

namespace Asn1Codec
{
  public enum ChunkSource
  {
    Memory,
    File,
    Stream,
    General,
    Aggregate,
    Wildcard
  }
}
