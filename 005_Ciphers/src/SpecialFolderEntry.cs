/*
 * Pairs a placeholder token with the Environment.SpecialFolder it expands to; both fields are
 * readonly and set only by the constructor.
 */
using System;

namespace Ciphers
{
   internal sealed partial class SpecialFolderEntry
   {
      public readonly string Token;
      
      public readonly Environment.SpecialFolder Folder;

      public SpecialFolderEntry(string keyname, Environment.SpecialFolder env)
      {
         this.Token = keyname;
         this.Folder = env;
      }
   }
}
