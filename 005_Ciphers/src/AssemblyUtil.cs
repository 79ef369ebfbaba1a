/*
 * Holds shared namespace declaration snippets, the names of the eval and op list files, and small
 * static file helpers that share no state. One helper creates a directory and reports failures to
 * the console instead of throwing. Another compares an .info file's write time against a built
 * .dll or .exe. A third passes straight through to OperationInfo.BuildInfoXml.
 */
using System;
using MelmeTro;
using System.IO;

namespace Ciphers 
{
  internal sealed class AssemblyUtil
  {
    /// <summary>
    /// Each field is ns element markup that pairs a prefix with a namespace name.
    /// </summary>
    internal static string FeedNamespaceDecl = "<ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";
    internal static string InfoNamespaceDecl = "<ns prefix='info' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";
    internal static string FileNamespaceDecl = "<ns prefix='file' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";
    internal static string DateNamespaceDecl = "<ns prefix='date' name='http://www.melmetro.com/formatters/date' />";
    internal static string HtmlNamespaceDecl = "<ns prefix='html' name='http://www.melmetro.com/formatters/html' />";
    internal static string MiscNamespaceDecl = "<ns prefix='misc' name='http://www.melmetro.com/formatters/misc' />";
    internal static string MathNamespaceDecl = "<ns prefix='math' name='http://www.melmetro.com/formatters/math' />";
    internal static string FormatNamespaceDecl = "<ns prefix='format' name='http://www.melmetro.com/formatters/format' />";
    internal static string StringNamespaceDecl = "<ns prefix='string' name='http://www.melmetro.com/formatters/string' />";
    internal static string MirorelNamespaceDecl = "<ns prefix='mirorel' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";
    internal static string RfcNamespaceDecl = "<ns prefix='rfc' name=http://www.melmetro.com/ns?rfc1123/>";
    internal static string EvalListFileName = "evallist.xml";
    internal static string OpListFileName = "oplist.xml";

    public AssemblyUtil()
    {
    }

    /// <summary>
    /// Creates the directory only when it is missing. Any failure is printed to the console and
    /// swallowed, so callers get no signal that the directory is absent.
    /// </summary>
    internal static void ExecuteSafely(string path)
    {
      try
      {
        if (!System.IO.Directory.Exists(path))
          System.IO.Directory.CreateDirectory(path);
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
      }
    }

    /// <summary>
    /// Returns true only when path1/file.info was written later than path2/file.dll, or than
    /// path2/file.exe when no .dll exists. It returns false when neither binary exists, when the
    /// times are equal or older, or when any exception is thrown. Example: file 'x' whose x.info is
    /// newer than x.dll gives true.
    /// </summary>
    internal static bool IsStale(string path1, string path2, string file)
    {
      try
      {
        DateTime dt1 = System.IO.File.GetLastWriteTime(System.IO.Path.Combine(path1, file + ".info"));
        DateTime dt2 = default(DateTime);

        if (System.IO.File.Exists(System.IO.Path.Combine(path2, file + ".dll")))
          dt2 = System.IO.File.GetLastWriteTime(System.IO.Path.Combine(path2, file + ".dll"));
        else if (System.IO.File.Exists(System.IO.Path.Combine(path2, file + ".exe")))
          dt2 = System.IO.File.GetLastWriteTime(System.IO.Path.Combine(path2, file + ".exe"));
        else
          return false;

        if (dt1.CompareTo(dt2) > 0)
          return true;
      }
      catch (Exception) { }

      return false;
    }

    internal static string GetRequestName(OperationInfo obj)
    {
      return obj.BuildInfoXml();
    }
  }
}
