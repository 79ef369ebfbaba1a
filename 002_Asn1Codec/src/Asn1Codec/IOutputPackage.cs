/*
 * Declares an internal output contract: ensure a directory exists, write named bytes into a
 * directory, delete files matching a pattern, and close.
 */
using System.Data.Common;

namespace Asn1Codec
{
  internal interface IOutputPackage
  {
    void EnsureDirectory();

    void Close();

    void WriteFile(string directory, string name, byte[] data);

    void DeleteFiles(string directory, string pattern);
  }
}
