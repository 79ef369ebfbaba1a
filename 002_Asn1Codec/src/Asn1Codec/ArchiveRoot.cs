/*
 * Declares a public one-member contract that sets the text of a cell chosen by an integer index.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface ArchiveRoot
  {
    void SetCellText (int index, string text);

  }
}
