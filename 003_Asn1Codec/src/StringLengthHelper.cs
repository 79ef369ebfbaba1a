/*
 * Subclasses TarHeader, passing each constructor's arguments unchanged to the matching base
 * constructor, and nests ParseState, a plain holder of mutable fields.
 */
using System.Data.Common;
using MelmeTro;
#pragma warning disable
namespace Asn1Codec
{
   internal sealed partial class StringLengthHelper : TarHeader
   {
      public StringLengthHelper() 
      {
      }
      public StringLengthHelper(string z) : base(z)
      {
      }
      public StringLengthHelper(string z, string aa) : base(z, aa)
      {
      }
      public StringLengthHelper(string z, StreamAdapter aa) : base(z, aa)
      {
      }
      /// <summary>
      /// ParseState has no logic of its own; every field starts at its default (null, false or
      /// zero) until other code assigns it.
      /// </summary>
      internal sealed class ParseState
      {
         internal ByteBuffer2 Source;
         internal bool IsReady;
         internal Certificate Anchor;
         internal long Position;
         internal bool IsClosed;
         internal StreamAdapter Origin;
         internal bool IsPending;
         internal bool IsAborted;
         internal ParseState()
         {
         }
      }
   }
}
