/*
 * Extends IFileSink with error, log, status, warning and notice callbacks, headers, coded
 * messages, a prompt with a cancel array, directory-style entries, and id-tagged begin, data and
 * end.
 */
namespace Asn1Codec
{
    using System.Dynamic;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    internal interface IRecordEditor : IFileSink
    {
        void OnError(int code, string message);
        void OnLog(string source, int level, string message);
        void OnStatus(int code, string message);
        void OnHeader(string name, string value);
        void OnPrompt(string text, bool[] cancel);
        /// <summary>
        /// Size and time arrive as strings here, and isDirectory tells which kind of entry it is.
        /// </summary>
        void OnEntry(string name, string path, string size, string time, string permissions, bool isDirectory);
        void OnNotice(string source, int level, string message);
        void OnMessage(int code, string name, string value);
        void OnBegin(int id);
        void OnData(int id, long position, int percent, byte[] data);
        void OnEnd(int id);
        void OnWarning(int code, string message);
    }
}
