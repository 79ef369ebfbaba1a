/*
 * Declares two callbacks: one sends named bytes with type, encoding and disposition strings and a
 * cancel array, and one takes a header.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IBlockSender
    {
        void OnSend(string name, byte[] data, string type, string encoding, string disposition, bool[] cancel);
        void OnHeader(string name, string value);
    }
}
