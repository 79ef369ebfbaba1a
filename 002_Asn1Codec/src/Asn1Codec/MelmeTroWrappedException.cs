/*
 * Internal exception deriving from MIRORELException whose constructors only forward their
 * arguments to the matching base constructors.
 */
using System;
using MelmeTro;

namespace Asn1Codec
{
  internal sealed class MelmeTroWrappedException : MIRORELException
  {
    internal MelmeTroWrappedException(String c, String d) : base(c, d)
    {
    }

    internal MelmeTroWrappedException(String c, String d, String e) : base(c, d, e)
    {
    }

    /// <summary>
    /// Rebuilds from c's ErrorCode, Message and GetDetails(); a null c throws when dereferenced.
    /// </summary>
    internal MelmeTroWrappedException(MIRORELException c)
      : base(c.ErrorCode, c.Message, c.GetDetails())
    {
    }
  }
}
