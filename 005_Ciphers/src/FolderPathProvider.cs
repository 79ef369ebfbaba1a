/*
 * A NumericTextSegment subtype adding nothing to its base's behavior.
 */
using System;

namespace Ciphers
{
  sealed partial class FolderPathProvider : NumericTextSegment
  {
    public FolderPathProvider()
    {

    }
  }
}
