/*
 * Declares two methods that each take a whole byte array, one named for sending and one for
 * receiving.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IBytePipe
    {
        void Send(byte[] data);
        void Receive(byte[] data);
    }
}
