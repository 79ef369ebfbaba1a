/*
 * Declares callbacks for received messages, arrays, text, named values, lists, codes, records,
 * seven-int ranges and data blocks, plus a text notification. The range and block calls take
 * cancel arrays the handler can write into.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IServerEventSink
    {
        void OnMessageReceived(int code, string message);
        void OnArrayReceived(int code, string[] values);
        void OnTextReceived(int code, string text);
        void OnNamedValueReceived(string name, int code, string value);
        void OnListReceived(string[] values);
        void OnCodeReceived(int code, string text);
        void OnRecordReceived(string name, string value, string type, string[] values, bool flag);
        void OnRangeReceived(string name, int value1, int value2, int value3, int value4, int value5, int value6, int value7, bool[] cancel);
        void OnBlockReceived(byte[] data, string name, string value, string type, string encoding, string extra, bool[] cancel);
        void OnTextNotified(string text);
    }
}
