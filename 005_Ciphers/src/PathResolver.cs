/*
 * Expands a path that starts with %APPDATA% or %PROGRAMFILES% into the real folder path from
 * Environment.SpecialFolder. Any other path, or one that cannot be expanded, is returned
 * unchanged. The token list is built once, lazily, under a lock.
 */
using System;
using System.Collections.Generic;

namespace Ciphers
{
   internal class PathResolver
   {
      private static List<SpecialFolderEntry> entries = null;
      
      private static object syncRoot = new object();

      public static string Resolve(string path)
      {
         if (ExpressionEvaluator.IsNullOrEmpty(path))
         {
            return path;
         }
         lock ( PathResolver.syncRoot )
         {
            if (PathResolver.entries == null)
            {
               PathResolver.entries = new List<SpecialFolderEntry>();
               PathResolver.entries.Add(new SpecialFolderEntry("%APPDATA%", Environment.SpecialFolder.ApplicationData));
               PathResolver.entries.Add(new SpecialFolderEntry("%PROGRAMFILES%", Environment.SpecialFolder.ProgramFiles));
            }
         }
         // The token test uses this transformed copy, but the remainder is cut from the original
         // path.
         object obj = OtherPrimeInfoList.FormatText(path, 738, 647);
         foreach (SpecialFolderEntry entry in PathResolver.entries)
         {
            if (ZipEntryMetadata.EvaluateStringCondition((string)obj, entry.Token, 367, 286))
            {
               string obj2 = ByteConverter.SubstringFromIndex(path, entry.Token.Length);
               if (obj2.Length > 0)
               {
                  // A remainder that does not start with '/' or '\\' stops the search, and the
                  // path is returned unchanged.
                  if (obj2[0] != '/' && obj2[0] != '\\')
                  {
                     break;
                  }
                  obj2 = ByteConverter.SubstringFromIndex(obj2, 1);
               }
               string obj3 = FolderPathProvider.GetSpecialFolderPath(entry.Folder, 738, 668);
               if (ExpressionEvaluator.IsNullOrEmpty(obj3))
               {
                  break;
               }
               // When "%APPDATA%\\a.txt" matches, the remainder is "a.txt". The result is the
               // folder path, one Asn1Codec.FileItem.Separator and then "a.txt".
               return string.Concat(PathResolver.TrimSeparator(obj3), Asn1Codec.FileItem.Separator, obj2);
            }
         }
         return path;
      }

      private static string TrimSeparator(string path)
      {
         // Removes at most one trailing separator.
         if (path.EndsWith("/") || path.EndsWith("\\"))
         {
            path = ByteConverter.Substring(path, 0, path.Length - 1);
         }
         return path;
      }
   }
}
