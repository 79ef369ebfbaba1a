/*
 * Declares record, message, block and list callbacks that are shared by IGroupEmitter and
 * IGroupWriter, which both extend this interface.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IGroupBase
    {
        void OnRecord(string name, string value, string type, string[] values, bool flag);
        void OnMessage(string message);
        void OnBlock(byte[] data, string name, string value, string type, string encoding, string extra, bool[] cancel);
        void OnList(string[] values);
    }
}
