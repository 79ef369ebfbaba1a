/*
 * Declares one method that returns a field size as an int.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface ICounter
    {
        int GetFieldSize();
    }
}
