/*
 * Declares a delegate type that maps one object to another object.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal delegate object ObjectConverter(object value);
}
