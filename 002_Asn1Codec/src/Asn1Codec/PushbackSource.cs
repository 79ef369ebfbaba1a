/*
 * Declares an internal contract that pushes either an item or an attribute, each given a name and
 * a type.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface PushbackSource
  {
    void PushItem(string name, string type);

    void PushAttribute(string name, string type);
  }
}
