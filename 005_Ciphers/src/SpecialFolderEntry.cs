using System;

namespace Ciphers
{
   /// <summary>
   /// Pairs a path token with the special folder it expands to.
   /// </summary>
   internal sealed class SpecialFolderEntry
   {
      public readonly string Token;
      
      public readonly Environment.SpecialFolder Folder;

      public SpecialFolderEntry(string keyname, Environment.SpecialFolder env)
      {
         this.Token = keyname;
         this.Folder = env;
      }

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
