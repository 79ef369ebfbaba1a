/*
 * Declares callbacks for text, for errors, and for a record that carries a name, a type, a value,
 * nine int fields and bytes.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IChunkSink
    {
        void OnText(string text);
        void OnError(int code, string message);
        void OnRecord(string name, int type, string value, int field1, int field2, int field3, int field4, int field5, int field6, int field7, int field8, int field9, byte[] data);
    }
}
