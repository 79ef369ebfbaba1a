/*
 * Extends IGroupBase with callbacks for errors, logs, status, warnings and notices, and named
 * begin, data and end. It also covers entries, verification, keys, text, and a range of seven ints
 * with a cancel array.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IGroupEmitter : IGroupBase
    {
        void OnError(int code, string message);
        void OnLog(string source, int level, string message);
        void OnStatus(int code, string message);
        void OnWarning(int code, string message);
        void OnBegin(string name);
        void OnData(string name, byte[] data);
        void OnEnd(string name);
        void OnEntry(string name, string value, string type, int size, string extra, int flags, bool[] cancel);
        /// <summary>
        /// The handler writes its answer into accept, and the caller reads it after the call; the
        /// cancel arrays of OnEntry and OnRange work the same way.
        /// </summary>
        void OnVerify(string name, string value, byte[] data, bool[] accept);
        void OnKey(string name, string value, byte[] data);
        void OnText(string text);
        void OnRange(string name, int value1, int value2, int value3, int value4, int value5, int value6, int value7, bool[] cancel);
        void OnNotice(string text);
    }
}
