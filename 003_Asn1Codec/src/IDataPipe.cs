/*
 * Extends IFileSink with callbacks for errors, logs, status and warnings, headers, and id-tagged
 * data with a last-part flag. It also covers completion, a prompt with a cancel array, and
 * directory-style entries whose size and time are strings.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IDataPipe : IFileSink
    {
        void OnError(int code, string message);
        void OnLog(string source, int level, string message);
        void OnData(int id, byte[] data, bool isLast);
        void OnStatus(int code, string message);
        void OnWarning(int code, string message);
        void OnHeader(string name, string value);
        void OnComplete();
        void OnPrompt(string text, bool[] cancel);
        void OnEntry(string name, string path, string size, string time, string permissions, bool isDirectory);
    }
}
