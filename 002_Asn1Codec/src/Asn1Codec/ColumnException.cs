using System;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
  /// <summary>
  /// Exception type whose nested Entry struct holds an array of uint values.
  /// </summary>
  internal sealed class ColumnException : Exception
  {
    /// <summary>The column whose value the row lacks.</summary>
    internal ColumnException(string column) : base(column)
    {
    }

    /// <summary>
    /// LayoutKind.Auto lets the runtime choose the field layout, so the struct cannot be marshalled
    /// to unmanaged code.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct Entry
    {
      internal uint[] Values;

    }
  }
}
