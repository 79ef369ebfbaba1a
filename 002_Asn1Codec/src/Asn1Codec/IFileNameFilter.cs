/*
 * Declares an internal predicate: Accepts answers true or false for a FileItem and a name.
 */
namespace Asn1Codec
{
  internal interface IFileNameFilter
  {
    bool Accepts(FileItem file, string name);
  }
}
