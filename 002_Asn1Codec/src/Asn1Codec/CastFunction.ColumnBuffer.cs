using System.Collections.Generic;

namespace Asn1Codec
{
  internal sealed partial class CastFunction
  {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct ColumnBuffer
    {
      internal List<NamespaceDeclaration> Columns;
      internal List<List<NamespaceDeclaration>> Groups;
    }
  }
}
