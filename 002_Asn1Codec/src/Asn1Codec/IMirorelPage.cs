/*
 * Declares an internal contract that returns a root KeywordBase and runs ExecMIROREL against a
 * RequestContext.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface IMirorelPage
  {
    KeywordBase GetRootKeyWord();

    void ExecMIROREL(RequestContext context);
  }
}
