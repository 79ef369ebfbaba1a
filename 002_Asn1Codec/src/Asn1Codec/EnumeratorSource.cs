/*
 * Declares an internal delegate type that any method taking one object and returning an object can
 * satisfy.
 */
namespace Asn1Codec
{
  internal delegate object EnumeratorSource(object item);
}
