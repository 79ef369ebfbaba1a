/*
 * Adds to the IBatchWriter callbacks one handler that takes an int code and a string array.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IArrayDispatcher : IBatchWriter
    {
        void HandleIgnoredEvent(int code, string[] values);
    }
}
