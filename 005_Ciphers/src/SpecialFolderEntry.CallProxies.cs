using System;
namespace Ciphers
{
   internal sealed partial class SpecialFolderEntry
   {
      /// <summary>
      /// The last two arguments are ignored.
      /// </summary>
      internal static int Minimum(int first, int second, short code, short marker)
      {
         return Math.Min(first, second);
      }

      internal sealed class StreamCursor
      {
         internal byte[] buffer;

         internal StreamWrapper reader;

         internal long position;
      }

      internal sealed class EntryRecord
      {
         internal string Key;

         internal string Value;

         internal FeedNode Owner;

         internal int Size;

         internal int Flags;
      }
   }
}
