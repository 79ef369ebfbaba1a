/*
 * Extends IFileSink with the twelve callbacks of IRecordSink, plus OnRecord for a four-string
 * record and OnPair for a name-value pair. It does not extend IRecordSink, so its implementers
 * cannot be passed where an IRecordSink is expected.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRecordWriter : IFileSink
    {
        void OnRecord(string name, string value, string type, string extra);
        void OnPair(string name, string value);
        void OnError(int code, string message);
        void OnLog(string source, int level, string message);
        void OnStatus(int code, string message);
        void OnHeader(string name, string value);
        void OnPrompt(string text, bool[] cancel);
        void OnEntry(string name, string path, string size, string time, string permissions, bool isDirectory);
        void OnNotice(string source, int level, string message);
        void OnBegin(int id);
        void OnData(int id, long position, int percent, byte[] data);
        void OnEnd(int id);
        void OnWarning(int code, string message);
        void OnMessage(int code, string name, string value);
    }
}
