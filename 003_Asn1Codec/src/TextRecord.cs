/*
 * Subclasses TarEntry, passing each constructor's arguments to the matching base constructor, and
 * nests LayoutBlock, a struct wrapping one BigNumber2 value.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.AppServerExtensions;
using EvdeFen.AppServer;
#pragma warning disable
namespace Asn1Codec
{
   internal sealed class TextRecord : TarEntry
   {
      public TextRecord() 
      {
      }
      public TextRecord(string z) : base(z)
      {
      }
      public TextRecord(string z, string aa) : base(z, aa)
      {
      }
      public TextRecord(string z, BufferedStreamBase aa) : base(z, aa)
      {
      }
      /// <summary>
      /// LayoutKind.Auto lets the runtime arrange fields, so this struct cannot be marshaled to
      /// native code.
      /// </summary>
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      internal struct LayoutBlock
      {
         internal BigNumber2 Value;
      }
   }
}
